/*
 * Drives one penguin for either player. Each frame it reads that player's axes and buttons, feeds
 * the animator and footstep audio, moves a CharacterController with manual gravity, and handles
 * picking up and dropping Piece objects. Pickup state is shared with Piece: Piece.OnTriggerEnter
 * stores itself in nearbyPiece, an accepted ChangePickedUp leads to NewHoldingPickup moving it
 * into holdingPiece, and StopHolding hands it back. Reset teleports the penguin to its spawn point
 * and blocks movement and pickup for a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;


[RequireComponent(typeof(CharacterController))]

public class PenguinController : MonoBehaviour
{
    //player movement
    CharacterController controller;
    AudioSource playerAudio;

    [SerializeField] private Animator penguinAnimator;

    [Space]
    [SerializeField] private float movementSpeed = 5f;
    [SerializeField] private float gravity = -9.81f;
    [SerializeField] private float groundDistance = 0.1f;
    /// <summary>
    /// Chooses which input set this penguin reads, the _P1 or the _P2 axes and buttons.
    /// </summary>
    [SerializeField] private PlayerN playerN;

    Vector3 currentVelocity;

    [Header("Groundcheck")]
    [SerializeField] Transform groundcheck;
    [SerializeField] LayerMask groundMask;
    bool isGrounded;


    //player pickups

    [Header("Pickup")]
    [SerializeField] private Transform holder;
    Piece nearbyPiece;
    Piece holdingPiece;
    bool isHolding;

    [Header("Throw/kick")]
    [SerializeField] private float throwForce = 300f;
    [SerializeField] private float upMultiplier = 0.5f;
    [SerializeField] private float kickRange = 1f;
    [SerializeField] private float kickHeight = 1f;

    [Header("Death/Reset")]
    [SerializeField] private float respawnTimer = 5f;
    Vector3 originalPos;
    bool isRespawning;





    private void Awake()
    {
        // Captured in Awake so the spawn point is known before any Start, including GameManager's,
        // calls Reset.
        originalPos = transform.position;
    }

    // Start is called before the first frame update
    void Start()
    {
        controller = GetComponent<CharacterController>();
        playerAudio = GetComponent<AudioSource>();

        //si no la ponen en el gameobject padre de la animator la busca
        if (penguinAnimator == null)
        {
            penguinAnimator = GetComponentInChildren<Animator>();
        }

    }

    // Update is called once per frame
    void Update()
    {
        //movimiento

        float xAxis = 0f;
        float zAxis = 0f;

        bool kick = false;



        switch (playerN)
        {
            case PlayerN.Player1:
                xAxis = Input.GetAxisRaw("Horizontal_P1");
                zAxis = Input.GetAxisRaw("Vertical_P1");

                kick = Input.GetButtonDown("Kick_P1");

                break;
            case PlayerN.Player2:
                xAxis = Input.GetAxisRaw("Horizontal_P2");
                zAxis = Input.GetAxisRaw("Vertical_P2");

                kick = Input.GetButtonDown("Kick_P2");

                break;
        }

        penguinAnimator.SetFloat("Horizontal_Input", xAxis);
        penguinAnimator.SetFloat("Vertical_Input", zAxis);


        if (xAxis != 0 || zAxis != 0)
        {
            if (!playerAudio.isPlaying)
            {
                playerAudio.Play();
            }

        }
        if (xAxis == 0 && zAxis == 0)
        {
            playerAudio.Stop();
        }


        // Kick runs before the respawn check, so a frozen penguin can still kick; only movement
        // and pickup are skipped.
        if (kick)
        {
            Kick();
        }

        if (isRespawning)
        {
            //no se puede mover cuando hay respawning
            return;
        }

        isGrounded = Physics.CheckSphere(groundcheck.position, groundDistance, groundMask);

        //para que cuando toque el suelo la velocidad sea 0
        if (isGrounded && currentVelocity.y < 0)
        {
            // -2 rather than 0 keeps a small downward move each frame, so the controller stays
            // pressed onto the ground.
            currentVelocity.y = -2f;
        }

        // Axes are not normalised: with speed 5, pressing both gives (5, 0, 5), about 7.07 units
        // per second diagonally.
        Vector3 move = (Vector3.right * xAxis + Vector3.forward * zAxis) * movementSpeed;

        if (move != Vector3.zero)
        {
            // The penguin turns only when there is input, so an idle penguin keeps its last facing
            // instead of looking along a zero vector.
            transform.rotation = Quaternion.LookRotation(move);
        }

        controller.Move(move * Time.deltaTime);

        // Vertical speed accumulates: falling from rest adds 9.81 units per second for every
        // second in the air, until the ground check resets it.
        currentVelocity.y += gravity * Time.deltaTime;

        controller.Move(currentVelocity * Time.deltaTime);



        penguinAnimator.SetBool("Holding", isHolding);

        bool pickupInput = false;

        switch (playerN)
        {
            case PlayerN.Player1:
                pickupInput = Input.GetButtonDown("Pickup_P1");

                break;
            case PlayerN.Player2:
                pickupInput = Input.GetButtonDown("Pickup_P2");

                break;
        }

        if (pickupInput)
        {
            if (!isHolding && nearbyPiece != null)
            {
                // ChangePickedUp applies its own cooldown and proximity checks; holdingPiece is
                // set, through NewHoldingPickup, only if it accepts.
                isHolding = true;
                nearbyPiece.ChangePickedUp(true, this);
            }
            else if (isHolding)
            {
                StopHolding();
            }
        }
    }

    public void Reset(float timer)
    {
        //pone al penguino en la ubicacion original y desactiva los inputs
        transform.position = originalPos;
        // Each call starts its own timer, and with overlapping calls the first to finish clears
        // isRespawning. For example, Reset(4) and then Reset(5) one second later unfreezes at 4
        // seconds, not 6.
        StartCoroutine(RespawnTimers(timer));
    }

    IEnumerator RespawnTimers(float timer)
    {
        isRespawning = true;
        yield return new WaitForSeconds(timer);
        isRespawning = false;
    }


    //if you drop a piece, will you get a new piece if another is colliding
    //YES
    public void StopHolding()
    {
        if (holdingPiece != null)
        {
            holdingPiece.ChangePickedUp(false, this);
            holdingPiece = null;
        }

        // A nearby pickable piece is grabbed at once and isHolding stays true; otherwise both
        // holding fields clear.
        if (nearbyPiece != null && nearbyPiece.CheckIfCanPickup())
        {
            nearbyPiece.ChangePickedUp(true, this);
        }
        else
        {
            isHolding = false;
            nearbyPiece = null;
        }
    }

    private void Kick()
    {
        penguinAnimator.SetTrigger("Kicking");

        Vector3 fwd = transform.TransformDirection(Vector3.forward);

        // The ray starts kickHeight above the pivot and runs kickRange along the facing, the same
        // segment that OnDrawGizmos draws.
        if (Physics.Raycast(transform.position + Vector3.up*kickHeight, fwd, out RaycastHit hit, kickRange))
        {
            if (hit.transform.gameObject.CompareTag("Player"))
            {
                // A kicked penguin drops whatever it holds, and may immediately grab another piece
                // near it.
                hit.transform.gameObject.GetComponent<PenguinController>().StopHolding();
            }

            if(hit.transform.gameObject.CompareTag("RobotPiece"))
            {
                hit.transform.gameObject.GetComponent<Rigidbody>().AddForce(fwd*100f);
            }
        }
    }

    public void NewNearbyPickup(Piece newPiece)
    {
        nearbyPiece = newPiece;
    }

    public void NewHoldingPickup()
    {
        // Assumes nearbyPiece is the piece that just accepted the pickup; Piece.OnPickUp calls
        // this.
        holdingPiece = nearbyPiece;
        nearbyPiece = null;
    }

    public Transform GetHolder()
    {
        return holder;
    }

    public float GetThrowForce()
    {
        return throwForce;
    }

    public float GetRespawnTime()
    {
        return respawnTimer;
    }

    public float GetThrowUpMultiplier()
    {
        return upMultiplier;
    }



    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawRay(transform.position + Vector3.up * kickHeight,
            transform.TransformDirection(Vector3.forward) * kickRange);
    }
}

[Serializable]
public enum PlayerN
{
    Player1,
    Player2
}
