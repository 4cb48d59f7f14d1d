/*
 * Each frame, passes the target's x and y to this transform's updatePosition.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    [SerializeField] private Transform target;
    void Update()
    {
        transform.updatePosition(target.position.x, target.position.y);
    }
}
