/*
 * A singleton holding shared run state (speed multiplier, lives, blossom count) and driving the
 * menu, countdown, HUD, audio, hits and game over. Awake freezes time and shows the menu. The
 * first left or right key unfreezes it and starts a countdown, after which the camera follower is
 * enabled. SpeedModifier grows every frame, so every script reading it speeds up over time. Player
 * reports thorn contacts through GetHit; falling below zero lives halts the vine, player and
 * camera, throws the player sprite with physics and passes the totals to the end screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; every other script reads it, so it is null until this Awake has run.
    /// </summary>
    public static GameManager ins;
    
    public int BlossomCounter;
    /// <summary>
    /// Grows by 0.02 per second of scaled time, for example from 1 to 2 after 50 seconds.
    /// </summary>
    public float SpeedModifier = 1f;
    /// <summary>
    /// After each decrement this value also indexes LifeFull: hits empty icons 2, 1, 0, and the
    /// fourth hit reaches -1 and ends the run.
    /// </summary>
    public int Lives = 3;

    [Header("UI")]
    public Text DistanceText, BlossomText;
    public Trail MainVine;
    
    [Space]
    public Camera MainCam;

    [Space]
    public Image[] LifeFull;
    public Sprite LifeEmpty;

    [Space]
    public SpriteRenderer PeteRenderer;
    public Color HitColor;

    [Space]
    public GameOverScreen EndScreen;

    [Space(10)]
    public GameObject GameUI;
    public CanvasGroup MainMenu;
    public Text CountDownText;

    [Header("Audio")]
    public AudioSource AudioPlayer;
    public AudioClip TeleportSFX, HitSFX, PickupSFX;

    private bool gameStarted;
    /// <summary>
    /// Cleared for the whole hit flash (4 × 2 × 0.15 = 1.2 s), so contacts during it cost no lives.
    /// </summary>
    private bool canGetHit = true;

    void Awake()
    {
        ins = this;
        GameUI.SetActive(false);
        MainMenu.gameObject.SetActive(true);
        MainCam.GetComponent<FollowTarget>().enabled = false;
        // With timeScale 0, deltaTime and WaitForSeconds stall, so Player's start delay and the
        // multiplier's growth wait for the first key press.
        Time.timeScale = 0;
    }
    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            if (AudioPlayer.isPlaying)
                AudioPlayer.Stop();

            else AudioPlayer.Play();
        }

        if (!gameStarted)
        {
            if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                gameStarted = true;
                GameUI.SetActive(true);
                Time.timeScale = 1;
                // The menu is only made transparent; its object stays active.
                MainMenu.alpha = 0;
                StartCoroutine(Countdown());
            }
        }

        SpeedModifier += 0.02f * Time.deltaTime;
        DistanceText.text = string.Format("{0:0.00}m", MainVine.TotalDistanceTraveled);
        BlossomText.text = string.Format("x{0}", BlossomCounter);

    
    }

    IEnumerator Countdown()
    {
        // Shows 3, 2, 1 one second apart, matching Player's 3-second wait before it starts
        // running, then shows "Go!" for one more second.
        int i = 3;
        while (i > 0)
        {
            CountDownText.text = i.ToString();
            yield return new WaitForSeconds(1);
            i--;
        }

        MainCam.GetComponent<FollowTarget>().enabled = true;
        CountDownText.text = "Go!";
        yield return new WaitForSeconds(1);
        CountDownText.text = string.Empty;
    }

    public void PlayPickupSound()
    {
        AudioPlayer.PlayOneShot(PickupSFX);
    }

    public void GetHit()
    {
        if (canGetHit) {
            StartCoroutine(CameraShake());
            StartCoroutine(HitAnimation());
        }

    }

    public void PlayTeleportSound()
    {
        AudioPlayer.PlayOneShot(TeleportSFX);
    }

    IEnumerator HitAnimation()
    {
        Lives--;
        canGetHit = false;
        if (Lives >= 0)
        {
            AudioPlayer.PlayOneShot(HitSFX);
            // Lives has already been decremented, so this empties the icon of the life just lost.
            LifeFull[Lives].sprite = LifeEmpty;
            yield return StartCoroutine(HitFlash());
            canGetHit = true;
        }
        else
        {
            
            // Not awaited: the rest of the shutdown runs in the same frame, and only the
            // background flashes.
            StartCoroutine(HitFlash(false));
            AudioPlayer.Stop();
            AudioPlayer.PlayOneShot(HitSFX);
            MainVine.enabled = false;
            MainVine.PlayerPtr.GetComponent<BeanFollower>().enabled = false;
            MainCam.GetComponent<FollowTarget>().enabled = false;
            PeteRenderer.GetComponent<Player>().enabled = false;
            PeteRenderer.GetComponent<Rigidbody>().isKinematic = false;
            PeteRenderer.GetComponent<Rigidbody>().useGravity = true;
            // Pushes the sprite with a fixed magnitude of 300 along the direction from the
            // player's previous trail point toward its current position.
            PeteRenderer.GetComponent<Rigidbody>().AddForce((PeteRenderer.transform.position - (Vector3)PeteRenderer.GetComponent<Player>().PreviousPoint.Pos).normalized * 300);
            GameUI.SetActive(false);
            EndScreen.ShowEndScreen(MainVine.TotalDistanceTraveled, BlossomCounter);
        }

        yield return null;
    }

    IEnumerator HitFlash(bool blinkPete = true)
    {
        float delay = 0.15f;
        for (int i = 0; i < 4; i++)
        {
            // The background flashes only on the first pass, while Pete blinks on all four.
            if (i == 0)
                MainCam.backgroundColor = HitColor;

            if (blinkPete)
                PeteRenderer.color = new Color(1, 1, 1, 0.25f);

            yield return new WaitForSeconds(delay);

            if (i == 0)
                MainCam.backgroundColor = Color.white;

            if (blinkPete)
                PeteRenderer.color = new Color(1, 1, 1, 1);

            yield return new WaitForSeconds(delay);

        }
    }

    IEnumerator CameraShake()
    {
        float timer = 0f;
        float shakeStrength = 0.15f;
        while (timer < 1.0f)
        {
            // The factor 8 makes the shake last about 1/8 second. The offsets add up across
            // frames, and only the camera follower, when enabled, eases them back.
            timer += Time.deltaTime * 8;
            Camera.main.transform.position += new Vector3(Random.Range(-shakeStrength, shakeStrength), Random.Range(-shakeStrength, shakeStrength), 0);
            yield return null;
        }
    }
}
