/*
 * Each frame, eases this transform toward the midpoint of two targets in x and y, keeping its own
 * depth.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    public float Speed;
    public Transform Target;
    public Transform Target2;

    void Update()
    {
        Vector3 pos = Target.position + (Target2.position - Target.position) * .5f;
        pos.z = transform.position.z;
        // Lerp clamps its factor at 1, so a large Speed times multiplier snaps straight to the
        // midpoint.
        transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * Speed * GameManager.ins.SpeedModifier);
    }
}
