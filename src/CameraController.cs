using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField] private Transform followTransform;
    [SerializeField] private Transform lookTransform;
    [SerializeField] private Transform penguin1;
    [SerializeField] private Transform penguin2;

    private Vector3 originalPos;

    // Start is called before the first frame update
    void Start()
    {
        // Captured once so the follow offset in Update is always taken from the start position,
        // never accumulated.
        originalPos = followTransform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Midpoint of the two penguins, e.g. x at 0 and 10 gives 10 / 2 = 5.
        lookTransform.position = new Vector3(penguin1.position.x + (penguin2.position.x - penguin1.position.x) / 2, 
                                             penguin1.position.y + (penguin2.position.y - penguin1.position.y) / 2,
                                             penguin1.position.z + (penguin2.position.z - penguin1.position.z) / 2);


        // The camera moves halfway from its start toward the midpoint: start x 0, midpoint x 5
        // gives 2.5.
        followTransform.position = new Vector3(originalPos.x + (lookTransform.position.x - originalPos.x) / 2, 
                                               originalPos.y + (lookTransform.position.y - originalPos.y) / 2,
                                               originalPos.z + (lookTransform.position.z - originalPos.z) / 2);
    }
}
