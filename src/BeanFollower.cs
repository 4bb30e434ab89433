/*
 * Drives the vine head: it moves forward along its own up axis, eases toward a randomly chosen
 * heading, and spawns side stalks or blossoms beside the main trail's newest point. SpawnOthers
 * captures MainStalk.lastPoint by reference. The OffsetSubTrail and OffsetBlossom coroutines then
 * re-place the spawned object beside that Point every frame. So the object tracks the tip while
 * the Point is still the moving tip, and keeps up with the Point's Width after it has been fixed.
 * Movement and spawn timing scale with GameManager.ins.SpeedModifier.
 */
using UnityEngine;
using System.Collections;

public class BeanFollower : MonoBehaviour
{
    public float Speed = 1f;
    public float RotateSpeed = 1f;
    public float MaxAngle = 90f;
    public Trail MainStalk;
    public RandomStalk StalkPrefab;
    public Transform CherryBlossomPrefab;

    float sin = 60;
    private Quaternion targetRot;
    private float timeBetweenSpawns = 1;

    void OnDisable()
    {
        StopAllCoroutines();
    }

    private void Start()
    {
        StartCoroutine(SpawnOthers());
        StartCoroutine(Steering());
    }

    IEnumerator SpawnOthers()
    {
        yield return new WaitForSeconds(2);
        while (enabled)
        {
            Trail.Point point = MainStalk.lastPoint;
            // Random.Range(0, 100) returns 0–99, so 51–99 (49 of 100 values) picks -1 and the rest
            // pick 1.
            int dir = Random.Range(0, 100) > 50 ? -1 : 1;
            // Values 11–99, 89 in 100, spawn a stalk; the rest wait briefly and spawn a blossom.
            if (Random.Range(0, 100) > 10)
            {
                var subTrail = Instantiate(StalkPrefab, new Vector3(point.Pos.x, point.Pos.y, 0.5f), Quaternion.identity);
                subTrail.transform.rotation = point.Rot * Quaternion.Euler(0,0, 90 * dir);
                StartCoroutine(OffsetSubTrail(subTrail, point, dir));
            }
            else
            {
                yield return new WaitForSeconds(1f / GameManager.ins.SpeedModifier);
                Transform blossom = Instantiate(CherryBlossomPrefab, new Vector3(point.Pos.x, point.Pos.y, 0.1f), point.Rot * Quaternion.Euler(0, 0, 90 * dir));
                StartCoroutine(OffsetBlossom(blossom, point, dir));
            }

            // With timeBetweenSpawns 1 and multiplier 1 this gives 0.5, so the wait is 0.5–1 s. At
            // multiplier 20 it gives 0.025, which the clamp raises to 0.05.
            float nextSpawn = timeBetweenSpawns / (GameManager.ins.SpeedModifier * 2);
            nextSpawn = Mathf.Clamp(nextSpawn, 0.05f, timeBetweenSpawns);
            yield return new WaitForSeconds(Random.Range(nextSpawn, nextSpawn * 2));
        }
    }

    IEnumerator OffsetBlossom(Transform blossom, Trail.Point point, int dir)
    {
        while (true)
        {
            // Puts the blossom one half-width out along the point's local x on the side opposite
            // dir. Width is recomputed every frame by the trail, so the blossom stays on the edge
            // as the vine thickens.
            Vector3 offset = (Vector3)point.Pos + point.Rot * new Vector3(point.Width * 1.0f * -dir, 0, 0);
            offset.z = blossom.position.z;
            blossom.position = offset;
            yield return null;
        }
    }

    IEnumerator OffsetSubTrail(RandomStalk subTrail, Trail.Point point, int dir)
    {
        while (true)
        {
            // The 0.7 factor sets the branch base slightly inside the edge, so it appears to grow
            // out of the vine.
            Vector3 offset = (Vector3)point.Pos + point.Rot * new Vector3(point.Width * 0.7f * -dir, 0, 0);
            offset.z = subTrail.TargetTrail.transform.position.z;
            subTrail.TargetTrail.transform.position = offset;
            yield return null;
        }
    }

    IEnumerator Steering()
    {
        while (true)
        {
            // The int overload excludes the upper bound, so the next heading change comes after 1
            // or 2 seconds.
            yield return new WaitForSeconds(Random.Range(1,  3));
            targetRot = Quaternion.Euler(0, 0, Random.Range(-MaxAngle, MaxAngle));
        }
    }

    void Update()
    {
        transform.Translate(Vector3.up * Speed * GameManager.ins.SpeedModifier * Time.deltaTime);
        // The blend factor is deltaTime alone, so turning speed does not scale with SpeedModifier.
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, Time.deltaTime * 1);
    }



}
