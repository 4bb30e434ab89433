/*
 * Builds a ribbon mesh along the path of PlayerPtr. GrowStalk stores each point as PlayerPtr's
 * offset from this object. The newest point follows the pointer every frame, and a new point is
 * appended once it has moved far enough from the one before or turned far enough. Each frame
 * CalculateTrail rebuilds the whole mesh: two vertices per point, set apart by a width that grows
 * with the point's age, UVs that advance with distance, and two triangles per segment. It also
 * stores each point's Length and half-width and the summed TotalDistanceTraveled that Player and
 * GameManager read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]

public class Trail : MonoBehaviour
{
    /// <summary>
    /// GrowStalk compares this with a squared distance, so 4 means 2 units.
    /// </summary>
    public float DistBetweenPoints = 1;
    public float AngleBetweenPoints = 20;
    public float[] Size = new float[] {0, 1};
    /// <summary>
    /// A point's age is divided by this before GrowthCurve is evaluated, so larger values make
    /// points widen more slowly.
    /// </summary>
    public float ScalingLength = 10;

    public Transform PlayerPtr;
    public List<Point> trailPoints = new List<Point>();
    public Point lastPoint;

    public AnimationCurve GrowthCurve;
    public float TotalDistanceTraveled;

    MeshRenderer meshRenderer;
    MeshFilter meshFilter;
    Mesh mesh;

    Transform helper;
    private MeshCollider collider;


    void Awake()
    {
        collider = GetComponent<MeshCollider>();
        // Scratch transform used only to turn a point's position and rotation into vertex
        // positions.
        helper = new GameObject("helper").transform;
        meshRenderer = GetComponent<MeshRenderer>();
        meshFilter = GetComponent<MeshFilter>();
        mesh = new Mesh();
        meshFilter.mesh = mesh;
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void Start()
    {
        StartCoroutine(GrowStalk());
    }
    
    IEnumerator GrowStalk()
    {
        // Two points start at the same spot: the first stays fixed, and the second becomes the
        // moving tip, so trailPoints[Count - 2] always exists.
        lastPoint = new Point(PlayerPtr.position - transform.position, PlayerPtr.rotation);
        trailPoints.Add(lastPoint);
        lastPoint = new Point(PlayerPtr.position - transform.position, PlayerPtr.rotation);
        trailPoints.Add(lastPoint);

        while (true)
        {
            // Update also resets the tip's creation time, so the tip stays at the starting width
            // until a newer point replaces it.
            lastPoint.Update(PlayerPtr.position - transform.position, PlayerPtr.rotation);

            float angle = Quaternion.Angle(PlayerPtr.rotation, trailPoints[trailPoints.Count - 2].Rot);
            if ((trailPoints[trailPoints.Count - 2].Pos - lastPoint.Pos).sqrMagnitude > DistBetweenPoints || angle >= AngleBetweenPoints)
            {
                lastPoint = new Point(PlayerPtr.position - transform.position, PlayerPtr.rotation);
                trailPoints.Add(lastPoint);
            }
            CalculateTrail();
            yield return null;
        }
    }

    void CalculateTrail()
    {
        List<Vector3> verts = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uv = new List<Vector2>();

        float marcher = 0.25f;
        float v = 0;
        // Vertices go out by ±0.5 × maxWidth, so the full ribbon width equals maxWidth.
        float width = 0.5f;
        float maxWidth = 0;

        float timeMarcher = 0;

        TotalDistanceTraveled = 0;

        for (int i = 0; i < trailPoints.Count; i++)
        {
            if (i == 0)
            {
                timeMarcher = 0;
                trailPoints[i].Length = 0;
            }
            else
            {
                trailPoints[i].Length = Vector2.Distance(trailPoints[i - 1].Pos, trailPoints[i].Pos);
                // Example: a segment of length 2 with DistBetweenPoints 1 gives 2, and after the
                // quarter below, v advances by 0.5.
                timeMarcher = trailPoints[i].Length / DistBetweenPoints;
            }

            TotalDistanceTraveled += trailPoints[i].Length;
            // Example: age 5 with ScalingLength 10 feeds 0.5 into GrowthCurve, and that result
            // blends Size[0] to Size[1] with SmoothStep.
            maxWidth = trailPoints[i].TimeAlive / ScalingLength;
            maxWidth = Mathf.SmoothStep(Size[0], Size[1], GrowthCurve.Evaluate(maxWidth));

            helper.position = trailPoints[i].Pos;
            helper.rotation = trailPoints[i].Rot;

            verts.Add(helper.TransformPoint(width * maxWidth, 0, 0));
            verts.Add(helper.TransformPoint(-width * maxWidth, 0, 0));
            marcher = timeMarcher / 4;
            // U runs from 0 to 1 across the ribbon.
            uv.Add(new Vector2(0.5f - width, v + marcher));
            uv.Add(new Vector2(0.5f + width, v + marcher));
            v += marcher;
            // Stores the half-width, so Player and BeanFollower offsets by Width land on the
            // ribbon's edge.
            trailPoints[i].Width = width * maxWidth;
            if (i > 0)
            {
                // Joins the previous pair (Count-4, Count-3) to the current pair (Count-2,
                // Count-1) with two triangles forming a quad.
                triangles.Add(verts.Count - 4);
                triangles.Add(verts.Count - 3);
                triangles.Add(verts.Count - 1);

                triangles.Add(verts.Count - 4);
                triangles.Add(verts.Count - 1);
                triangles.Add(verts.Count - 2);

            }
        }

        // Clearing first keeps old triangle indices from referencing vertices the new, possibly
        // shorter, array lacks.
        mesh.Clear();
        mesh.vertices = verts.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uv.ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        meshFilter.mesh = mesh;

        if (collider != null)
        {
            // Clearing and then reassigning makes the collider take the updated geometry instead
            // of keeping the mesh it already holds.
            collider.sharedMesh = null;
            collider.sharedMesh = mesh;
        }

    }

    void OnDrawGizmosSelected()
    {
        foreach (Point p in trailPoints)
        {
            Gizmos.DrawCube(p.Pos, Vector2.one * 0.1f);
        }
    }

    [System.Serializable]
    public class Point
    {
        public Vector2 Pos;
        public Quaternion Rot;
        public float Width;
        public float MaxWidth;
        public Vector2 Offset;
        public float Length;

        float timeCreated;

        /// <summary>
        /// Seconds since creation, or since the last Update call on this point.
        /// </summary>
        public float TimeAlive { get { return Time.time - timeCreated; } }

        public Point (Vector2 pos, Quaternion rot)
        {
            Offset = new Vector2(Random.Range(-0.03f, 0.03f), Random.Range(-0.03f, 0.03f));
            timeCreated = Time.time;
            MaxWidth = Random.Range(0.8f, 1.2f);
            MaxWidth = 1;
            Pos = pos;
            Rot = rot;
        }

        public void Update(Vector2 pos, Quaternion rot)
        {
            timeCreated = Time.time;
            Pos = pos;
            Rot = rot;
        }
    }
}
