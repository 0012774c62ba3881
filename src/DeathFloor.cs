/*
 * Sends any Player-tagged collider entering this trigger back to its spawn, frozen for that
 * penguin's own respawn time.
 */
using UnityEngine;

public class DeathFloor : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        switch (other.gameObject.tag)
        {
            case "Player":
                //hay que resetearlo
                other.GetComponent<PenguinController>().Reset(other.GetComponent<PenguinController>().GetRespawnTime());
                break;
        }
    }
}
