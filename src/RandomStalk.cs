/*
 * Grows a side branch: this object moves forward with a random wobble while its Trail records the
 * path, and both stop after a randomized time.
 */
using UnityEngine;

public class RandomStalk : MonoBehaviour
{
    public float Speed;
    public float GrowLength;
    public float Frequency;
    public float Magnitude;
    public Trail TargetTrail;

    void Awake()
    {
        // The trail becomes a root object and this mover its child, so moving the trail (as
        // BeanFollower does) carries the mover along.
        TargetTrail.transform.parent = null;
        transform.parent = TargetTrail.transform;

        // For example, GrowLength 2 at multiplier 2 becomes 1–2.5 seconds.
        GrowLength *= Random.Range(1f, 2.5f) / GameManager.ins.SpeedModifier; 
        TargetTrail.ScalingLength /= GameManager.ins.SpeedModifier;

        Invoke("Stop", GrowLength);

    }
	
	void Update ()
    {
        transform.Translate(Vector3.up * Time.deltaTime * Speed * GameManager.ins.SpeedModifier);
        // The random factors are re-rolled every frame, so the wobble jitters instead of following
        // a smooth sine.
        transform.Rotate(new Vector3(0, 0, Mathf.Sin(Time.time * Frequency * Random.Range(0.3f, 1f)) * (Magnitude * Random.Range(0.3f, 1f)) * Time.deltaTime));
	}

    void Stop()
    {
        // Disabling the Trail stops its growth coroutine; the mesh built so far remains.
        TargetTrail.enabled = false;
        enabled = false;
    }
}
