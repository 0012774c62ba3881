/*
 * Each LateUpdate turns this object toward target around the vertical axis only; aiming at a point
 * at its own height keeps it from tilting.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
    [SerializeField] private Transform target;

    private Camera mainCamera;
    private void Start()
    {
        mainCamera = Camera.main;
    }

    private void LateUpdate()
    {
        Vector3 flatTarget = new Vector3(target.position.x, transform.position.y, target.position.z);
        transform.LookAt(flatTarget);
    }
}
