/*
 * Fills the end panel with distance, blossoms and score, reveals its parts one per second after a
 * two-second pause, then waits for a left or right key to reload the scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameOverScreen : MonoBehaviour
{
    public GameObject GameOverPanel;
    public Text DistanceText;
    public Text BlossomText;
    public GameObject BlossomGameObject;
    public Text ScoreText;
    public Text ContinueText;

    public void ShowEndScreen(float dist, int blossoms)
    {
        DistanceText.text = string.Format("{0:0.00}m", dist);
        BlossomText.text = string.Format("{0} x 300", blossoms);
        // Score is ten points per metre plus 300 per blossom, truncated: 12.34 m and 2 blossoms
        // gives 723.
        ScoreText.text = "Total Score: " + (int)(dist * 10 + blossoms * 300);
        StartCoroutine(AnimateScreen());

    }

    IEnumerator AnimateScreen()
    {
        float delay = 1;
        yield return new WaitForSeconds(2);
        GameOverPanel.SetActive(true);
        yield return new WaitForSeconds(delay);

        DistanceText.enabled = true;
        yield return new WaitForSeconds(delay);

        BlossomGameObject.SetActive(true);
        yield return new WaitForSeconds(delay);

        ScoreText.enabled = true;
        yield return new WaitForSeconds(delay);

        ContinueText.enabled = true;

        // Polled once per frame; these are the same keys that start a game.
        while (!Input.GetKeyDown(KeyCode.A) && !Input.GetKeyDown(KeyCode.D) && !Input.GetKeyDown(KeyCode.LeftArrow) && !Input.GetKeyDown(KeyCode.RightArrow))
        {
            yield return null;
        }

        // Reloading the scene runs GameManager.Awake again, which returns to the frozen menu.
        Application.LoadLevel(Application.loadedLevel);
    }
}
