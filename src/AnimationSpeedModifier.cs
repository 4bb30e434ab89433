/*
 * Multiplies this object's Animator speed once, on wake, by the global speed multiplier.
 */
using UnityEngine;

public class AnimationSpeedModifier : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Animator>().speed *= GameManager.ins.SpeedModifier;
    }
}
