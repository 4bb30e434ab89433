// Tests: one per job of the game through level 0 as the example builds it, then the rules the jobs rest on.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit builds a new GameTests for each test, so these are re-read from a freshly loaded level
    /// every time.
    /// </summary>
    GameManager game;
    Trail vine;
    Transform bean, pete;
    BeanFollower spawner;
    FollowTarget follow;

    /// <summary>
    /// Seeding Random with 3 makes spawns repeat from run to run; the closing Run(0.1f) lets
    /// startup code run before any test acts.
    /// </summary>
    public GameTests()
    {
        Random.InitState(3);
        Engine.Load(0, Level.Build);
        game = GameManager.ins;
        vine = game.MainVine;
        bean = vine.PlayerPtr;
        spawner = bean.GetComponent<BeanFollower>();
        pete = game.PeteRenderer.transform;
        follow = game.MainCam.GetComponent<FollowTarget>();
        Run(0.1f);
    }

    /// <summary>
    /// Steps 1/60 s frames while i &lt; seconds × 60, so a non-whole frame count rounds up;
    /// Run(1.5f) steps 90 frames.
    /// </summary>
    static void Run(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
            Engine.Step(1 / 60f);
    }

    /// <summary>
    /// The key is queued, then one frame is stepped so scripts handle it before the next assertion.
    /// </summary>
    static void Press(KeyCode key)
    {
        Engine.Press(key);
        Engine.Step(1 / 60f);
    }

    /// <summary>
    /// Matches the exact name and skips objects that are no longer live; gives an empty array when
    /// none match.
    /// </summary>
    static GameObject[] Live(string name)
    {
        return Engine.objects.Where(g => g.name == name && g.live).ToArray();
    }

    /// <summary>
    /// Smallest 2D distance from Pete to any vine point; Min throws on an empty trail. Under 0.8 is
    /// read as on the vine, over 1.2 as jumped off.
    /// </summary>
    float Gap()
    {
        return vine.trailPoints.Min(p => Vector2.Distance(pete.position, p.Pos));
    }

    [Fact]
    public void MenuWaitsForADirectionKeyThenCountsDown()
    {
        // M alone does not start play: a second later time is still frozen and the menu text is
        // unchanged.
        Press(KeyCode.M);
        Run(1);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("A, D or the arrows start; M switches the music", Level.Screen());
        Press(KeyCode.LeftArrow);
        // The HUD reads distance, blossom count, countdown, then three hearts.
        Assert.Equal("0.00m | x0 | 3 | Life | Life | Life", Level.Screen());
        // At 1.5 s the countdown shows 2 and the camera does not follow yet; by 3.5 s it shows Go!
        // and follow is on; by 4.5 s the countdown field is gone.
        Run(1.5f);
        Assert.Contains("| 2 |", Level.Screen());
        Assert.False(follow.enabled);
        Run(2);
        Assert.Contains("| Go! |", Level.Screen());
        Assert.True(follow.enabled);
        Run(1);
        Assert.Matches(@"^\d+\.\d\dm \| x0 \| Life \| Life \| Life$", Level.Screen());
    }

    [Fact]
    public void MSwitchesTheMusic()
    {
        // M toggles the music, so two presses bring it back to playing.
        Press(KeyCode.M);
        Assert.False(game.AudioPlayer.isPlaying);
        Press(KeyCode.M);
        Assert.True(game.AudioPlayer.isPlaying);
    }

    [Fact]
    public void VineGrowsBehindTheBeanAndItsPointsWidenWithAge()
    {
        Press(KeyCode.D);
        Run(15);
        Assert.True(bean.position.y > 20);
        Assert.NotEqual(0, bean.position.x);
        Assert.True(vine.trailPoints.Count > 20);
        // The vine mesh holds two vertices per trail point.
        Assert.Equal(vine.trailPoints.Count * 2, vine.GetComponent<MeshFilter>().mesh.vertices.Length);
        string distance = string.Format("{0:0.00}m", vine.TotalDistanceTraveled);
        // The label is read one frame after the distance is formatted, so it matches only if it
        // shows the distance from before that frame.
        Engine.Step(1 / 60f);
        Assert.Equal(distance, game.DistanceText.text);
        float[] widths = vine.trailPoints.Select(p => p.Width).ToArray();
        // The first point is 0.5 wide; widths fall through the middle to the last and never rise
        // between neighbours.
        Assert.Equal(0.5f, widths[0], 0.0001f);
        Assert.True(widths[0] > widths[widths.Length / 2] && widths[widths.Length / 2] > widths.Last());
        Assert.True(widths.Zip(widths.Skip(1), (a, b) => a >= b).All(x => x));
    }

    [Fact]
    public void SpeedModifierGrowsAndSpeedsTheBean()
    {
        Press(KeyCode.D);
        Run(10);
        // After 10 s of play the modifier has reached 1.2, within 0.005.
        Assert.Equal(1.2f, game.SpeedModifier, 0.005f);
        float speed = game.SpeedModifier;
        Vector3 before = bean.position;
        Engine.Step(0.1f);
        // One 0.1 s step moves the bean 2 × modifier × dt, about 2 × 1.2 × 0.1 = 0.24 units.
        Assert.Equal(2 * speed * 0.1f, (bean.position - before).magnitude, 0.0001f);
    }

    [Fact]
    public void StalksAndBlossomsSproutFromTwoSecondsOnPinnedBesideTheVine()
    {
        Press(KeyCode.D);
        Run(1.9f);
        Assert.Empty(Live("StalkTrail"));
        // Waits at most 1200 frames (20 s) for the first blossom, then 2 s more so stalks have
        // grown points.
        for (int i = 0; i < 1200 && Live("Blossom").Length == 0; i++)
            Engine.Step(1 / 60f);
        Run(2);
        var stalks = Live("StalkTrail");
        var blossoms = Live("Blossom");
        Assert.NotEmpty(stalks);
        Assert.NotEmpty(blossoms);
        Assert.True(stalks.Any(s => s.GetComponent<Trail>().trailPoints.Count > 2));
        // Stalks sit at 0.7 of a point's width from the vine, blossoms at the full width.
        Assert.True(stalks.All(s => Pinned(s.transform, 0.7f)));
        Assert.True(blossoms.All(b => Pinned(b.transform, 1)));
    }

    bool Pinned(Transform t, float share)
    {
        // True when t lies share × width from some vine point, within 0.001, measured in 2D.
        return vine.trailPoints.Any(p => System.Math.Abs(Vector2.Distance(t.position, p.Pos) - share * p.Width) < 0.001f);
    }

    [Fact]
    public void StalkStopsGrowingAfterItsGrowLength()
    {
        Press(KeyCode.D);
        // Spawned at x 20, away from Pete, unlike the thorn test, which spawns one on him.
        var stalk = Object.Instantiate(spawner.StalkPrefab, new Vector3(20, 0, 0), Quaternion.identity);
        // Stalk and trail stay enabled until 0.1 s before GrowLength and are off by 0.1 s after
        // it; from then on point count and tip stay fixed.
        Run(stalk.GrowLength - 0.1f);
        Assert.True(stalk.enabled && stalk.TargetTrail.enabled);
        Run(0.2f);
        Assert.False(stalk.enabled || stalk.TargetTrail.enabled);
        int points = stalk.TargetTrail.trailPoints.Count;
        Vector3 tip = stalk.transform.position;
        Run(1);
        Assert.Equal(points, stalk.TargetTrail.trailPoints.Count);
        Assert.Equal(tip, stalk.transform.position);
    }

    [Fact]
    public void StalkCurlsAlikeAtAnyFrameRate()
    {
        // The turn after half a second at 240 and at 30 fps must agree within a factor of two, so
        // the curl follows elapsed time, not frame count.
        Assert.InRange(StalkTurn(240) / StalkTurn(30), 0.5f, 2);
    }

    static float StalkTurn(int fps)
    {
        // Reloads the level itself because the test calls this twice; fps / 2 frames of 1/fps make
        // half a second.
        Engine.Load(0, Level.Build);
        Press(KeyCode.D);
        var stalk = Object.Instantiate(GameManager.ins.MainVine.PlayerPtr.GetComponent<BeanFollower>().StalkPrefab, new Vector3(20, 0, 0), Quaternion.identity);
        for (int i = 0; i < fps / 2; i++)
            Engine.Step(1f / fps);
        return Quaternion.Angle(Quaternion.identity, stalk.transform.rotation);
    }

    [Fact]
    public void PeteRunsAlongTheVineThreeSecondsAfterTheStart()
    {
        Press(KeyCode.D);
        Vector3 start = pete.position;
        // Pete holds still for 2.9 s; by 5.9 s he has climbed over 0.5, is on the vine and trails
        // the bean by more than 8.
        Run(2.9f);
        Assert.Equal(start, pete.position);
        Run(3);
        Assert.True(pete.position.y > start.y + 0.5f);
        Assert.True(Gap() < 0.8f);
        Assert.True(bean.position.y - pete.position.y > 8);
    }

    [Fact]
    public void OtherSideKeyTeleportsOnceWithinATenthOfASecond()
    {
        Press(KeyCode.D);
        Run(4);
        Assert.Equal(1, pete.localScale.x);
        // With x scale 1, RightArrow hides Pete and turns off his collider.
        Press(KeyCode.RightArrow);
        Assert.False(game.PeteRenderer.enabled || pete.GetComponent<Collider>().enabled);
        // A key pressed while hidden does not add a second teleport: within 0.2 s Pete is back,
        // colliding, facing x scale -1.
        Press(KeyCode.A);
        Run(0.2f);
        Assert.True(game.PeteRenderer.enabled && pete.GetComponent<Collider>().enabled);
        Assert.Equal(-1, pete.localScale.x);
    }

    [Fact]
    public void OwnSideKeyJumpsOffTheVineAndBack()
    {
        Press(KeyCode.D);
        Run(4);
        // With x scale 1, A is the own-side key: the collider stays on, Pete is off the vine 0.25
        // s later and back on by 0.75 s, still facing the same way.
        Press(KeyCode.A);
        Assert.True(pete.GetComponent<Collider>().enabled);
        Run(0.25f);
        Assert.True(Gap() > 1.2f);
        Run(0.5f);
        Assert.True(Gap() < 0.8f);
        Assert.Equal(1, pete.localScale.x);
    }

    [Fact]
    public void TouchingABlossomCountsItAndRemovesIt()
    {
        Press(KeyCode.D);
        // A blossom spawned on Pete is taken within 0.1 s: counted, shown as x1, destroyed, and
        // one Petals object is left.
        var blossom = Object.Instantiate(spawner.CherryBlossomPrefab, pete.position, Quaternion.identity);
        Run(0.1f);
        Assert.Equal(1, game.BlossomCounter);
        Assert.Contains("| x1 |", Level.Screen());
        Assert.True(blossom.gameObject.dead);
        Assert.Single(Live("Petals"));
    }

    [Fact]
    public void ThornEmptiesOneHeartAndNoMoreDuringTheFlash()
    {
        Press(KeyCode.D);
        Vector3 cam = game.MainCam.transform.position;
        // A stalk spawned on Pete hits him: within 0.05 s the background takes HitColor, Pete
        // fades to alpha 0.25 and the camera shakes.
        Object.Instantiate(spawner.StalkPrefab, pete.position, Quaternion.identity);
        Run(0.05f);
        Assert.Equal(game.HitColor, game.MainCam.backgroundColor);
        Assert.Equal(0.25f, game.PeteRenderer.color.a);
        Assert.NotEqual(cam, game.MainCam.transform.position);
        // A second stalk during the flash costs nothing: after a second only the last heart is
        // empty and Lives is 2.
        Object.Instantiate(spawner.StalkPrefab, pete.position, Quaternion.identity);
        Run(1);
        Assert.EndsWith("| Life | Life | Empty", Level.Screen());
        Assert.Equal(2, game.Lives);
    }

    [Fact]
    public void FourthHitEndsTheGameAndShowsTheEndScreenLineByLine()
    {
        Press(KeyCode.D);
        // Stopping the spawner's coroutines keeps stalks and blossoms from adding hits or points.
        spawner.StopAllCoroutines();
        Run(4);
        for (int i = 2; i >= 0; i--)
        {
            game.GetHit();
            // Each 1.3 s wait outlasts the hit flash, so every GetHit empties the next heart, from
            // index 2 down, while play goes on.
            Run(1.3f);
            Assert.Equal("Empty", game.LifeFull[i].sprite.name);
            Assert.True(game.GameUI.activeSelf && vine.enabled);
        }
        // The fourth hit, with no hearts left, ends play: within 0.5 s the HUD, vine, camera
        // follow, spawner and Player are off and Pete then falls.
        game.GetHit();
        Run(0.5f);
        Assert.False(game.GameUI.activeSelf || vine.enabled || follow.enabled);
        Assert.False(spawner.enabled || pete.GetComponent<Player>().enabled);
        float y = pete.position.y;
        Run(3);
        Assert.True(pete.position.y < y - 1);
        // End-screen lines appear a second apart: distance, blossoms × 300, score (distance × 10
        // truncated, as no blossoms), then the prompt.
        string distance = string.Format("{0:0.00}m", vine.TotalDistanceTraveled);
        Assert.Equal(distance, Level.Screen());
        Run(1);
        Assert.Equal(distance + " | 0 x 300", Level.Screen());
        Run(1);
        Assert.Equal(distance + " | 0 x 300 | Total Score: " + (int)(vine.TotalDistanceTraveled * 10), Level.Screen());
        Run(1);
        Assert.EndsWith("| A, D or the arrows to continue", Level.Screen());
    }

    [Fact]
    public void ScoreIsTenAMetrePlus300ABlossomTruncated()
    {
        // 12.34 m × 10 = 123.4, truncated to 123, plus 2 × 300 = 600, gives 723.
        game.EndScreen.ShowEndScreen(12.34f, 2);
        Assert.Equal("Total Score: 723", game.EndScreen.ScoreText.text);
        Assert.Equal("2 x 300", game.EndScreen.BlossomText.text);
        Assert.Equal("12.34m", game.EndScreen.DistanceText.text);
    }

    [Fact]
    public void DirectionKeyAfterTheEndScreenLoadsTheMenuAgain()
    {
        Press(KeyCode.D);
        Run(4);
        // With Lives at 0 a single hit ends play; 6.5 s covers the fall and every end-screen line.
        game.Lives = 0;
        game.GetHit();
        Run(6.5f);
        Press(KeyCode.LeftArrow);
        // A direction key reloads the menu: a new GameManager, frozen time and the menu text.
        Assert.NotSame(game, GameManager.ins);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("A, D or the arrows start; M switches the music", Level.Screen());
    }

    [Fact]
    public void CameraEasesTowardTheMidpointOfPeteAndTheBean()
    {
        Press(KeyCode.D);
        Run(5);
        Vector3 cam = game.MainCam.transform.position;
        // Expected camera: a Lerp from where it is toward the midpoint of Pete and the bean by dt
        // × 2 × modifier; z is left as it was.
        Vector3 goal = Vector3.Lerp(cam, pete.position + (bean.position - pete.position) * 0.5f, 0.1f * 2 * game.SpeedModifier);
        Engine.Step(0.1f);
        Assert.Equal(goal.x, game.MainCam.transform.position.x, 0.0001f);
        Assert.Equal(goal.y, game.MainCam.transform.position.y, 0.0001f);
        Assert.Equal(cam.z, game.MainCam.transform.position.z);
    }

    [Fact]
    public void BackgroundTextureScrollsWithTime()
    {
        var background = Live("Background")[0];
        // The texture's y offset tracks 0.1 × Time.time both on the menu and during play.
        Assert.Equal(0.1f * Time.time, background.GetComponent<Renderer>().material.offsets["_MainTex"].y, 0.0001f);
        Press(KeyCode.D);
        Run(1);
        Assert.Equal(0.1f * Time.time, background.GetComponent<Renderer>().material.offsets["_MainTex"].y, 0.0001f);
    }

    [Fact]
    public void BlossomAnimatorSpeedIsScaledBySpeedModifier()
    {
        game.SpeedModifier = 2;
        var blossom = Object.Instantiate(spawner.CherryBlossomPrefab, new Vector3(20, 0, 0), Quaternion.identity);
        // The animator speed is set from SpeedModifier as soon as the blossom is spawned.
        Assert.Equal(2, blossom.GetComponent<Animator>().speed);
    }
}
