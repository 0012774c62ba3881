using JetBrains.Annotations;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    [SerializeField] private Vector3 spawnArea;
    [SerializeField] private LayerMask checkMask;
    [SerializeField] private float checkRadious;

    [SerializeField] private float spawnHeight = 10f;

    [SerializeField] private GameObject prefab;

    [Space]

    [SerializeField] private float spawnStart = 0.1f;
    [SerializeField] private float spawnFrequency = 2.2f;

    // Start is called before the first frame update
    void Start()
    {
        InvokeRepeating("Spawn",spawnStart,spawnFrequency);
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    void Spawn()
    {

        // Random offset inside a box spawnArea in size centred on the spawner.
        Vector3 spawnPos = transform.position + new Vector3(Random.Range(-spawnArea.x / 2, spawnArea.x / 2),
                                                            Random.Range(-spawnArea.y / 2, spawnArea.y / 2),
                                                            Random.Range(-spawnArea.z / 2, spawnArea.z / 2));

        // If the spot is blocked it tries another spot on the next frame, so an area blocked
        // everywhere waits until a spot is free.
        if(Physics.CheckSphere(spawnPos, checkRadious,checkMask))
        {
            Invoke("Spawn", 0);
            return;
        }

        // The piece appears spawnHeight above the checked spot and falls in with a random
        // rotation.
        Instantiate(prefab,spawnPos + (Vector3.up*spawnHeight),Random.rotation);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 1, 0, 0.5f);
        Gizmos.DrawCube(transform.position, spawnArea);

        Gizmos.color = new Color(1, 1, 0, 0.5f);
        Gizmos.DrawSphere(transform.position, checkRadious);
    }
}
