// Level 0 built in code, as the scene would hold it: objects, components, fields, tags and prefabs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Level
{
    /// <summary>
    /// Text and Image behaviours that Screen reports, in the order they were added; Label adds each
    /// text and the life loop adds the three images.
    /// </summary>
    static List<Behaviour> screen = new List<Behaviour>();

    public static void Build()
    {
        // Engine.LoadLevel runs this builder again on every load of level 0, so the list is
        // emptied first. Visible checks activeSelf, not whether an object was dropped, so texts
        // left from the previous scene would otherwise still be reported.
        screen.Clear();
        var cam = Add<Camera>("Main Camera", null);
        // Camera.main looks the camera up by this tag.
        cam.tag = "MainCamera";
        cam.backgroundColor = Color.white;
        cam.transform.position = new Vector3(0, 0, -10);

        var background = Add<MeshRenderer>("Background", null).gameObject.AddComponent<MoveUV>();
        background.MoveSpeed = new Vector2(0, 0.1f);
        background.transform.position = new Vector3(0, 0, 5);

        var vine = Add<Trail>("Vine", null);
        vine.GrowthCurve = AnimationCurve.Linear(0, 0, 1, 1);

        var bean = Add<BeanFollower>("Bean", null);
        bean.Speed = 2;
        bean.MaxAngle = 40;
        bean.MainStalk = vine;
        vine.PlayerPtr = bean.transform;

        var pete = Add<SpriteRenderer>("Pete", null);
        pete.tag = "Player";
        pete.transform.position = new Vector3(-0.1f, 0, -0.1f);
        pete.gameObject.AddComponent<Animator>();
        // Pete's object is the one with a Rigidbody, so in Physics.Step its sphere is the side
        // tested against the blossom spheres and the thorn mesh colliders. Because the body is
        // kinematic and has no gravity, Physics.Step never moves it.
        pete.gameObject.AddComponent<SphereCollider>().radius = 0.3f;
        var body = pete.gameObject.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        var player = pete.gameObject.AddComponent<Player>();
        player.TargetTrail = vine;
        player.MovementSpeed = 2;
        player.TeleportParticles = Add<ParticleSystem>("TeleportParticles", pete.transform);
        player.RunningParticles = Add<ParticleSystem>("RunningParticles", pete.transform);

        var follow = cam.gameObject.AddComponent<FollowTarget>();
        follow.Speed = 2;
        follow.Target = pete.transform;
        follow.Target2 = bean.transform;

        var game = Add<GameManager>("GameManager", null);
        game.MainVine = vine;
        game.MainCam = cam;
        game.PeteRenderer = pete;
        game.HitColor = new Color(1, 0.6f, 0.6f, 1);
        // The music starts while the scene is being built, before any Awake or Start runs.
        game.AudioPlayer = game.gameObject.AddComponent<AudioSource>();
        game.AudioPlayer.Play();
        game.TeleportSFX = new AudioClip { name = "teleport" };
        game.HitSFX = new AudioClip { name = "hit" };
        game.PickupSFX = new AudioClip { name = "pickup" };

        // GameUI is a plain parent for the HUD labels and life images. Visible walks up to it, so
        // deactivating it hides all of them at once.
        game.GameUI = new GameObject("GameUI");
        game.DistanceText = Label("DistanceText", game.GameUI, "");
        game.BlossomText = Label("BlossomText", game.GameUI, "");
        game.CountDownText = Label("CountDownText", game.GameUI, "");
        var life = new Sprite { name = "Life" };
        game.LifeFull = new Image[3];
        // The three images go into screen after the three HUD texts, so Screen lists them in that
        // order, each starting with the Life sprite.
        for (int i = 0; i < 3; i++)
        {
            game.LifeFull[i] = Add<Image>("Life", game.GameUI.transform);
            game.LifeFull[i].sprite = life;
            screen.Add(game.LifeFull[i]);
        }
        game.LifeEmpty = new Sprite { name = "Empty" };
        // Visible treats a CanvasGroup with alpha 0 as hidden, so MenuText shows or hides with
        // this group's alpha.
        game.MainMenu = Add<CanvasGroup>("MainMenu", null);
        Label("MenuText", game.MainMenu.gameObject, "A, D or the arrows start; M switches the music");

        var end = Add<GameOverScreen>("EndScreen", null);
        end.GameOverPanel = new GameObject("GameOverPanel");
        end.GameOverPanel.transform.parent = end.transform;
        // The panel starts inactive, which hides every end-screen label. DistanceText, ScoreText
        // and ContinueText also start disabled, so each needs the panel active and its own flag on
        // to show. BlossomText additionally needs BlossomGameObject active.
        end.GameOverPanel.SetActive(false);
        end.DistanceText = Label("DistanceText", end.GameOverPanel, "", false);
        end.BlossomGameObject = new GameObject("BlossomGameObject");
        end.BlossomGameObject.transform.parent = end.GameOverPanel.transform;
        end.BlossomGameObject.SetActive(false);
        end.BlossomText = Label("BlossomText", end.BlossomGameObject, "");
        end.ScoreText = Label("ScoreText", end.GameOverPanel, "", false);
        end.ContinueText = Label("ContinueText", end.GameOverPanel, "A, D or the arrows to continue", false);
        game.EndScreen = end;

        var stalk = Add<RandomStalk>("Stalk", null);
        // The stalk is a template. Being inactive, it gets no Start or Update and physics ignores
        // it. Instantiate copies its whole tree, including StalkTrail, and activates the copy.
        stalk.gameObject.SetActive(false);
        stalk.Speed = 1.5f;
        stalk.GrowLength = 0.6f;
        stalk.Frequency = 4;
        stalk.Magnitude = 120;
        stalk.TargetTrail = Add<Trail>("StalkTrail", stalk.transform);
        stalk.TargetTrail.tag = "Thorn";
        stalk.TargetTrail.PlayerPtr = stalk.transform;
        // This shares the vine's AnimationCurve object rather than a copy.
        stalk.TargetTrail.GrowthCurve = vine.GrowthCurve;
        stalk.TargetTrail.Size = new float[] { 0, 0.4f };
        stalk.TargetTrail.ScalingLength = 1;
        stalk.TargetTrail.DistBetweenPoints = 0.04f;
        // In the stub physics, a MeshCollider touches nothing until its sharedMesh is set, and a
        // fresh one has none.
        stalk.TargetTrail.gameObject.AddComponent<MeshCollider>();
        bean.StalkPrefab = stalk;

        var petals = Add<ParticleSystem>("Petals", null);
        // Petals and Blossom are inactive templates in the same way. Blossom's 0.3 sphere against
        // Pete's 0.3 sphere touches when their centres are under 0.6 apart in x and y.
        petals.gameObject.SetActive(false);
        var blossom = Add<CherryBlossom>("Blossom", null);
        blossom.gameObject.SetActive(false);
        blossom.PetalParticlePrefab = petals.gameObject;
        blossom.gameObject.AddComponent<SphereCollider>().radius = 0.3f;
        blossom.gameObject.AddComponent<Animator>();
        blossom.gameObject.AddComponent<AnimationSpeedModifier>();
        bean.CherryBlossomPrefab = blossom.transform;
    }

    // The screen as one line: every visible text and the sprite name of every visible image.
    public static string Screen()
    {
        // The list holds only Text and Image, so anything that is not a Text is cast to Image.
        var shown = screen.Where(Visible).Select(b => b is Text ? ((Text)b).text : ((Image)b).sprite.name);
        // Empty strings are dropped, so blank labels leave no gap. With DistanceText "12", the
        // other HUD texts blank and three visible life images, the line starts "12 | Life | Life |
        // Life".
        return string.Join(" | ", shown.Where(s => s != ""));
    }

    static bool Visible(Behaviour b)
    {
        // Walks from the behaviour's own object up through every parent; one inactive object, or
        // one CanvasGroup at alpha 0, anywhere on the way hides it.
        for (Transform t = b.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (!t.gameObject.activeSelf || group != null && group.alpha == 0)
                return false;
        }
        // Only when the whole chain shows does the behaviour's own enabled flag decide.
        return b.enabled;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        // The GameObject constructor registers the object with the engine; a null parent leaves it
        // at the root.
        var g = new GameObject(name);
        g.transform.parent = parent;
        return g.AddComponent<T>();
    }

    static Text Label(string name, GameObject parent, string text, bool enabled = true)
    {
        var label = Add<Text>(name, parent.transform);
        label.text = text;
        // A label created with enabled false stays in screen but is skipped by Visible until it is
        // enabled.
        label.enabled = enabled;
        screen.Add(label);
        return label;
    }
}
