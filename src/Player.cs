/*
 * Runs the player sprite along one edge of the main trail. Run sums segment lengths over
 * TargetTrail.trailPoints until it finds the segment containing progress. It then interpolates
 * between the two points' edge positions, offset by Width plus any jump offset, and eases the
 * transform there. Speed drops as the player nears the trail's growing tip and rises with the
 * global multiplier. A key toward the current side jumps outward; a key toward the other side
 * teleports across. Thorn triggers report hits to GameManager.
 */
using UnityEngine;
using System.Collections;

public class Player : MonoBehaviour
{
    public Trail TargetTrail;
    public float MovementSpeed = 1f;
    public ParticleSystem TeleportParticles, RunningParticles;
    float progress = 0;
    /// <summary>
    /// -1 is one edge and 1 the other; the value also mirrors the sprite's x scale.
    /// </summary>
    int side = -1;
    bool isGrounded = true;
    bool canTeleport = true;
    Vector3 nextpos;
    Trail.Point previousPoint;
    Quaternion previousRot;
    Animator animator;
    float peteSize;
    /// <summary>
    /// Index of the segment found last frame. Together with curDist and previousPoint it lets the
    /// search resume there instead of restarting from the first point.
    /// </summary>
    int lastPos;
    bool isRunning;
    float jumpOffset;
    Collider col;
    float originalScalingLength;
    SpriteRenderer spriteRenderer;

    public Trail.Point PreviousPoint
    {
        get
        {
            return previousPoint;
        }
    }


    void OnDisable()
    {
        
        animator.Stop();
        StopAllCoroutines();
    }

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Kept so Update can divide the original value by the multiplier each frame instead of
        // compounding.
        originalScalingLength = TargetTrail.ScalingLength;
        col = GetComponent<Collider>();
        peteSize = transform.localScale.x;
        animator = GetComponent<Animator>();
        StartCoroutine(Run());

    }

    IEnumerator Run()
    {
        yield return new WaitForSeconds(3);
        Debug.Log("run");
        float curDist = 0;
        float speedModifier = 1;
        isRunning = true;
        animator.speed = 1.5f;
        animator.SetFloat("walkSpeed", 1);
        while (true)
        {
            for (int i = lastPos; i < TargetTrail.trailPoints.Count; i++)
            {
                Trail.Point point = TargetTrail.trailPoints[i];

                // The first point only seeds previousPoint. The segment matches once the
                // cumulative length at its end reaches progress.
                if (previousPoint != null && curDist + point.Length >= progress)
                {
                    Vector3 pointBottom = (Vector3)previousPoint.Pos + previousPoint.Rot * new Vector3((previousPoint.Width + jumpOffset) * side, 0, 0);
                    Vector3 pointTop = (Vector3)point.Pos + point.Rot * new Vector3((point.Width + jumpOffset) * side, 0, 0);

                    // curDist is the length up to the segment's start, so the factor runs from 0
                    // to -1. For example, curDist 10, progress 10.5 and Length 2 give -0.25,
                    // placing nextpos a quarter of the way from bottom to top.
                    Vector3 dist = (pointBottom - pointTop) * ((curDist - progress) / point.Length);
                    nextpos = pointBottom + dist;

                    Debug.DrawLine(Vector3.zero, pointBottom, Color.red);
                    Debug.DrawLine(Vector3.zero, pointTop, Color.blue);
                    Debug.DrawLine(pointBottom, pointBottom + dist, Color.yellow);

                    nextpos.z = -0.1f;

                    if (lastPos != i)
                    {
                        lastPos = i;
                    }
                    transform.localScale = new Vector3(peteSize * -side, peteSize, peteSize);
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.FromToRotation(Vector3.right, dist.normalized * -side), Time.deltaTime * 20);
                    
                    // Gap between the trail's total length and progress: 8 or less gives 0.2, 10
                    // or more gives 1.2, and 9 gives 0.7, so the player slows as it nears the tip.
                    speedModifier = Mathf.InverseLerp(8, 10, TargetTrail.TotalDistanceTraveled - progress) + 0.2f;
                    // Scaling by centreline length over edge length keeps the speed along the edge
                    // steady; on the outside of a bend the edge is longer, so progress advances
                    // less.
                    progress += MovementSpeed * speedModifier * GameManager.ins.SpeedModifier * (point.Length / (pointBottom - pointTop).magnitude) * Time.deltaTime;
                    break;
                }
                curDist += point.Length;
                previousPoint = point;
            }


            // If no segment matched this frame, nextpos keeps its previous value.
            transform.position = Vector3.Lerp(transform.position, nextpos, Time.deltaTime * 15);

            yield return null;

        }
    }

    void Update()
    {
        // A smaller ScalingLength makes trail points reach full width sooner as the game speeds
        // up.
        if (isRunning)
            TargetTrail.ScalingLength = originalScalingLength / GameManager.ins.SpeedModifier;

        if (isRunning && isGrounded)
        {
            
            if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                if (side == -1)
                {
                    Jump();
                }
                else if (canTeleport)
                {
                    StartCoroutine(Teleport());
                    // The side flips at once while the sprite is hidden for 0.1 s.
                    side = -1;
                }
            }
            if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                if (side == 1)
                {
                    Jump();
                }
                else if (canTeleport)
                {
                    StartCoroutine(Teleport());
                    side = 1;
                }
            }
        }
    }

    void Jump()
    {
        if (isGrounded)
        {
            isGrounded = false;
            StartCoroutine(Jumping());
        }
    }

    IEnumerator Jumping()
    {
        float timer = 0;
        float sine = 0;
        while (timer < 1)
        {
            // timer reaches 1 after 0.5 s, so jumpOffset traces half a sine wave that peaks at 1.5
            // after 0.25 s.
            timer += Time.deltaTime * 2;
            sine = Mathf.Lerp(0, 180, timer);
            jumpOffset = Mathf.Sin(sine * Mathf.Deg2Rad * 1) * 1.5f;
            yield return null;
        }

        jumpOffset = 0;
        isGrounded = true;
    }

    IEnumerator Teleport()
    {
        TeleportParticles.Emit(30);
        GameManager.ins.PlayTeleportSound();

        spriteRenderer.enabled = false;
        // With the collider off during the teleport, thorns cannot register a hit.
        col.enabled = false;
        canTeleport = false;
        yield return new WaitForSeconds(0.1f);
        TeleportParticles.Emit(30);
        spriteRenderer.enabled = true;
        col.enabled = true;

        canTeleport = true;
    }

    public void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Thorn")
        {
            GameManager.ins.GetHit();
        }

    

    }
}
