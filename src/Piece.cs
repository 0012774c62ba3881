/*
 * A robot part that spawns with a random type and family, colours and reshapes its child mesh to
 * match, and destroys itself after lifetime seconds unless picked up first. Its trigger tracks
 * nearby penguins and offers itself to them. PenguinController then calls ChangePickedUp, which
 * checks cooldown and proximity before OnPickUp attaches the piece to the penguin's holder or
 * OnDrop throws it. Robot reads its type, family and holder, then drops and deactivates it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Piece : MonoBehaviour
{
    Rigidbody rb;

    [SerializeField] RobotPieces typeOfPiece;
    [SerializeField] private RobotFamilies family;

    bool onCooldown;

    [SerializeField] private float lifetime = 20f;
    [SerializeField] private float preDeathWarningTime = 4f;

    [SerializeField] private List<PenguinController> nearbyPlayers = new List<PenguinController>();

    [SerializeField] Transform followTarget;
    bool following;

    bool canBePickedUp;
    bool pickedUp;

    [SerializeField] private float pickUpCooldown = 0.5f;

    IEnumerator timerRoutine;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();



        int pieceTypeCount = Enum.GetValues(typeof(RobotPieces)).Length;
        // Random.Range with ints excludes the upper bound, so this picks 0 to 4 over the five part
        // types, overwriting any value set in the inspector.
        typeOfPiece = (RobotPieces)UnityEngine.Random.Range(0, pieceTypeCount);


        // Random family over every RobotFamilies value, 0 to 3.
        int familyCount = Enum.GetValues(typeof(RobotFamilies)).Length;
        family = (RobotFamilies)UnityEngine.Random.Range(0, familyCount);
        int familyIndex = (int)family;

        
        switch(typeOfPiece)
        {
            case RobotPieces.Arm:
                transform.GetComponentInChildren<Renderer>().material.SetColor("_BaseColor", Color.red);
                // The family index selects the mesh, so each RobotInfo list needs an entry per
                // family; the colour marks the part type, and Robot later copies it.
                transform.GetChild(0).GetComponent<MeshFilter>().mesh = RobotInfo.instance.arms[familyIndex];
                break;
            case RobotPieces.Leg:
                transform.GetComponentInChildren<Renderer>().material.SetColor("_BaseColor", Color.blue);
                transform.GetChild(0).GetComponent<MeshFilter>().mesh = RobotInfo.instance.legs[familyIndex];
                break;
            case RobotPieces.Head:
                transform.GetComponentInChildren<Renderer>().material.SetColor("_BaseColor", Color.green);
                transform.GetChild(0).GetComponent<MeshFilter>().mesh = RobotInfo.instance.heads[familyIndex];
                break;
            case RobotPieces.Torso:
                transform.GetComponentInChildren<Renderer>().material.SetColor("_BaseColor", Color.yellow);
                transform.GetChild(0).GetComponent<MeshFilter>().mesh = RobotInfo.instance.torsos[familyIndex];
                break;
            case RobotPieces.Pelvis:
                transform.GetComponentInChildren<Renderer>().material.SetColor("_BaseColor", Color.magenta);
                transform.GetChild(0).GetComponent<MeshFilter>().mesh = RobotInfo.instance.pelves[familyIndex];
                break;
            default:
                transform.GetComponentInChildren<Renderer>().material.SetColor("_BaseColor", Color.black);
                break;
        }

        timerRoutine = TimedDestruction();
        // The enumerator is kept so OnPickUp can stop this exact coroutine.
        StartCoroutine(timerRoutine);

    }

    // Update is called once per frame
    void Update()
    {
        if(following)
        {
            transform.position = followTarget.position;
        }

        if(!canBePickedUp || pickedUp)
        {
            transform.localScale = Vector3.one;
        }
    }


    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !pickedUp)
        {
            //ponerle al jugador la ultima pieza cercana
            PenguinController controller = other.GetComponent<PenguinController>();

            nearbyPlayers.Add(controller);

            // The last piece entered wins: it replaces whatever the penguin had in nearbyPiece.
            controller.NewNearbyPickup(this);

            canBePickedUp = true;

            
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Enter is ignored while held and so is the holder's exit, so the holder stays in the list
        // until the drop.
        if (other.CompareTag("Player") && (!pickedUp || other.GetComponent<PenguinController>() != GetPenguinHolder()))
        {
            nearbyPlayers.Remove(other.GetComponent<PenguinController>());

            if(nearbyPlayers.Count <= 0)
            {
                canBePickedUp = false;
            }
        }
    }

    public void ChangePickedUp(bool isPickedUp, PenguinController controller)
    {
        // Every drop starts pickUpCooldown, 0.5 seconds by default, and during it both pick-up and
        // drop requests are ignored.
        if(onCooldown)
        {
            return;
        }

        // The caller must currently be inside the trigger.
        if (canBePickedUp && nearbyPlayers.Contains(controller))
        {
            if (isPickedUp)
            {
                if (pickedUp)
                {
                    // A held piece can't be taken by another penguin; it must be dropped first.
                    return;
                }

                OnPickUp(controller);
            }
            else
            {
                OnDrop(controller.GetThrowForce(), controller.GetThrowUpMultiplier());
            }
        }
    }

    private void OnPickUp(PenguinController controller)
    {
        if (timerRoutine != null)
        {
            // Once picked up, the piece no longer expires, because nothing restarts the
            // destruction timer.
            StopCoroutine(timerRoutine);
        }


        pickedUp = true;

        followTarget = controller.GetHolder();
        following = true;

        // Only solid colliders are turned off, so the trigger keeps reporting penguins while the
        // piece is carried.
        foreach (Collider col in GetComponentsInChildren<Collider>())
        {
            if (!col.isTrigger)
            {
                col.enabled = false;
            }
        }

        // Kinematic so gravity and collisions don't pull it off the holder, whose position Update
        // copies every frame.
        rb.isKinematic = true;

        controller.NewHoldingPickup();
    }


    public void OnDrop(float throwForce, float upMultiplier)
    {
        pickedUp = false;
        StartCoroutine(CooldownRoutine());

        foreach (Collider col in GetComponentsInChildren<Collider>())
        {
            if (!col.isTrigger)
            {
                col.enabled = true;
            }
        }

        rb.isKinematic = false;

        following = false;


        // The throw uses the holder's axes: force 300 with multiplier 0.5 gives 300 forward plus
        // 150 up. followTarget stays set, so GetPenguinHolder still returns the last holder.
        rb.AddForce((followTarget.forward + followTarget.up * upMultiplier) * throwForce);


    }
    IEnumerator CooldownRoutine()
    {
        onCooldown = true;
        yield return new WaitForSeconds(pickUpCooldown);
        onCooldown = false;
    }



    public bool CheckIfCanPickup()
    {
        return canBePickedUp;
    }



    public bool CheckIfPickedUp()
    {
        return pickedUp;
    }

    public RobotPieces GetPiece()
    {
        return typeOfPiece;
    }

    public RobotFamilies GetFamily()
    {
        return family;
    }

    public PenguinController GetPenguinHolder()
    {
        if (followTarget == null)
        {
            return null;
        }
        // Searches up from the holder transform to find the penguin it belongs to.
        return followTarget.GetComponentInParent<PenguinController>();
    }


    IEnumerator TimedDestruction()
    {
        // Two waits that add up to lifetime: 16 and then 4 seconds with the defaults.
        yield return new WaitForSeconds(lifetime-preDeathWarningTime);


        yield return new WaitForSeconds(preDeathWarningTime);
        Destroy(this.gameObject);
    }
}

public enum RobotPieces
{
    Arm,
    Leg,
    Head,
    Torso,
    Pelvis
}
/// <summary>
/// Declaration order is the index into RobotInfo's mesh lists, used by both Piece and Robot.
/// </summary>
public enum RobotFamilies
{
    Bear,
    Lynx,
    Orca,
    Walrus
}
