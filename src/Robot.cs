/*
 * One player's build station. A held piece entering the trigger fills the matching empty slot on
 * robotBody with the piece's colour and family mesh; the holder is then made to drop it and the
 * piece is deactivated. Arms and legs fill the right slot first, then the left. After each
 * placement CheckIfIsComplete asks GameManager to end the match for parentPlayer once the required
 * slots are set.
 */
using DG.Tweening;
using UnityEngine;

public class Robot : MonoBehaviour
{
    [SerializeField] private PlayerN parentPlayer;
    [SerializeField] private Transform robotBody;
    [SerializeField] private AudioClip assemblingAudio;

    [Space]
    [SerializeField] private bool hasHead;
    [SerializeField] private bool hasLArm;
    [SerializeField] private bool hasRArm;
    [SerializeField] private bool hasTorso;
    [SerializeField] private bool hasPelvis;
    [SerializeField] private bool hasLLeg;
    [SerializeField] private bool hasRLeg;

    [Header("Indexes")]
    [SerializeField] private int headIndex = 0;
    [SerializeField] private int torsoIndex = 1;
    [SerializeField] private int pelvisIndex = 2;
    [SerializeField] private int rArmIndex = 3;
    [SerializeField] private int lArmIndex = 4;
    [SerializeField] private int rLegIndex = 5;
    [SerializeField] private int lLegIndex = 6;


    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("RobotPiece"))
        {
            Piece piece = other.GetComponent<Piece>();

            // Only pieces currently held count; loose or thrown pieces pass through.
            if (!piece.CheckIfPickedUp())
            {
                return;
            }

            int familyIndex = 0;

            // This follows the enum's own order, the same index Piece used to pick its mesh.
            switch(piece.GetFamily())
            {
                case RobotFamilies.Bear:
                    familyIndex = 0;
                    break;
                case RobotFamilies.Lynx:
                    familyIndex = 1;
                    break;
                case RobotFamilies.Orca:
                    familyIndex = 2;
                    break;
                case RobotFamilies.Walrus:
                    familyIndex = 3;
                    break;
                default:
                    Debug.LogError("ERROR?!?!?!?");
                    break;
            }

            switch (piece.GetPiece())
            {
                case RobotPieces.Arm:
                    if(hasRArm && hasLArm)
                    {
                        // With both arms filled, the piece is left untouched and stays in the
                        // penguin's hands.
                        return;
                    }

                    if (hasRArm)
                    {
                        // The colour comes from the piece's renderer, which Piece set from its
                        // part type, so an arm is red.
                        robotBody.GetChild(lArmIndex).GetComponent<Renderer>().material.SetColor("_BaseColor", other.GetComponentInChildren<Renderer>().material.GetColor("_BaseColor"));

                        robotBody.GetChild(lArmIndex).GetComponent<MeshFilter>().mesh = RobotInfo.instance.arms[familyIndex];
                        

                        hasLArm = true;
                    }
                    else
                    {
                        robotBody.GetChild(rArmIndex).GetComponent<Renderer>().material.SetColor("_BaseColor", other.GetComponentInChildren<Renderer>().material.GetColor("_BaseColor"));
                        robotBody.GetChild(rArmIndex).GetComponent<MeshFilter>().mesh = RobotInfo.instance.arms[familyIndex];
                        hasRArm = true;
                    }
                    break;
                case RobotPieces.Leg:
                    if (hasRLeg && hasLLeg)
                    {
                        // Legs follow the same right-then-left rule as arms.
                        return;
                    }

                    if (hasRLeg)
                    {
                        robotBody.GetChild(lLegIndex).GetComponent<Renderer>().material.SetColor("_BaseColor", other.GetComponentInChildren<Renderer>().material.GetColor("_BaseColor"));
                        robotBody.GetChild(lLegIndex).GetComponent<MeshFilter>().mesh = RobotInfo.instance.legs[familyIndex];
                        hasLLeg = true;
                    }
                    else
                    {
                        robotBody.GetChild(rLegIndex).GetComponent<Renderer>().material.SetColor("_BaseColor", other.GetComponentInChildren<Renderer>().material.GetColor("_BaseColor"));
                        robotBody.GetChild(rLegIndex).GetComponent<MeshFilter>().mesh = RobotInfo.instance.legs[familyIndex];
                        hasRLeg = true;
                    }
                    break;
                case RobotPieces.Head:
                    if(hasHead)
                    {
                        return;
                    }

                    robotBody.GetChild(headIndex).GetComponent<Renderer>().material.SetColor("_BaseColor", other.GetComponentInChildren<Renderer>().material.GetColor("_BaseColor"));

                    robotBody.GetChild(headIndex).GetComponent<MeshFilter>().mesh = RobotInfo.instance.heads[familyIndex];


                    hasHead = true;
                    break;
                case RobotPieces.Torso:
                    if (hasTorso)
                    {
                        return;
                    }
                    robotBody.GetChild(torsoIndex).GetComponent<Renderer>().material.SetColor("_BaseColor", other.GetComponentInChildren<Renderer>().material.GetColor("_BaseColor"));
                    robotBody.GetChild(torsoIndex).GetComponent<MeshFilter>().mesh = RobotInfo.instance.torsos[familyIndex];
                    hasTorso = true;
                    break;
                case RobotPieces.Pelvis:
                    if (hasPelvis)
                    {
                        return;
                    }
                    robotBody.GetChild(pelvisIndex).GetComponent<Renderer>().material.SetColor("_BaseColor", other.GetComponentInChildren<Renderer>().material.GetColor("_BaseColor"));
                    robotBody.GetChild(pelvisIndex).GetComponent<MeshFilter>().mesh = RobotInfo.instance.pelves[familyIndex];
                    hasPelvis = true;
                    break;
                default:
                    transform.GetComponentInChildren<Renderer>().material.SetColor("_BaseColor", Color.black);
                    break;
            }

            // Runs after the slot flag is set, so the piece just placed counts.
            CheckIfIsComplete();

            // StopHolding clears the penguin's holding state and may hand it another nearby piece
            // at once.
            piece.GetPenguinHolder().StopHolding();

            // Called directly, skipping ChangePickedUp's cooldown and proximity checks, so the
            // piece is released even if that request was refused.
            piece.OnDrop(100, 1);

            // A pitch variation of 0.1 makes SoundManager play at a pitch between 0.9 and 1.1.
            SoundManager.instance.PlaySpecificSoundEffect(assemblingAudio, 0.1f);


            // Deactivating hides the piece and stops its coroutines; the slot keeps only the
            // copied mesh and colour.
            other.gameObject.SetActive(false);
        }
    }

    private void CheckIfIsComplete()
    {
        // During play a left slot fills only after its right one, so with no slots preset this
        // equals all seven parts.
        if (hasHead && hasLLeg && hasLArm && hasTorso && hasPelvis)
        {
            //change to victory screen

            if(parentPlayer == PlayerN.Player1)
            {
                GameManager.instance.Player1HasWon();
            }
            else if(parentPlayer == PlayerN.Player2)
            {
                GameManager.instance.Player2HasWon();
            }
        }
    }
}
