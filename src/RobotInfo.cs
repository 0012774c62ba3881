/*
 * Scene-wide singleton holding one mesh list per body part; Piece and Robot index these lists by a
 * RobotFamilies value, so each list needs four entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class RobotInfo : MonoBehaviour
{
    public static RobotInfo instance;

    public List<Mesh> heads;
    public List<Mesh> torsos;
    public List<Mesh> arms;
    public List<Mesh> legs;
    public List<Mesh> pelves;

    private void Awake()
    {
        // Ensure only one instance of the RobotInfo exists
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }
}
