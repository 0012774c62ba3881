/*
 * Runs one match. Start freezes both penguins for startDelay seconds and schedules the music to
 * begin after the same delay. When a robot reports a win, the matching sprite goes on the end
 * panel and two coroutines run side by side: one shows the panel after 3 seconds, and the other
 * loads the scene one build index earlier after goBackToMenuTimer seconds, 10 by default.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;


    [SerializeField] private PenguinController player1;
    [SerializeField] private PenguinController player2;

    [SerializeField] private float startDelay = 4.0f;
    [SerializeField] private float goBackToMenuTimer = 10.0f;

    [SerializeField] private Image endCanvasPanel;
    [SerializeField] private Sprite p1WinImg;
    [SerializeField] private Sprite p2WinImg;

    [SerializeField] private AudioClip victoryClip;

    private void Awake()
    {
        // Ensure only one instance of the GameManager exists
        if (instance != null && instance != this)
        {
            // A second GameManager destroys its own object, so instance keeps pointing at the
            // first one.
            Destroy(gameObject);
            return;
        }

        instance = this;
    }


    // Start is called before the first frame update
    void Start()
    {
        player1.Reset(startDelay);
        player2.Reset(startDelay);

        //Empezar musica
        StartCoroutine(SoundManager.instance.PlayMusic(startDelay));
    }


    public void Player1HasWon()
    {
        StartCoroutine(GoBackToMenu());
        endCanvasPanel.sprite = p1WinImg;
        StartCoroutine(EndCanvasEntry());
    }

    public void Player2HasWon()
    {
        StartCoroutine(GoBackToMenu());
        endCanvasPanel.sprite = p2WinImg;
        StartCoroutine(EndCanvasEntry());
    }

    IEnumerator EndCanvasEntry()
    {
        //play victory noise, timer

        SoundManager.instance.StopMusic();
        SoundManager.instance.PlaySpecificSoundEffect(victoryClip, 0);

        yield return new WaitForSeconds(3);

        // The panel is revealed by activating its parent object, so the image sits under an
        // inactive container until this point.
        endCanvasPanel.transform.parent.gameObject.SetActive(true);
    }

    IEnumerator GoBackToMenu()
    {
        Debug.Log("Going Back to Menu: " + goBackToMenuTimer + " seconds");

        yield return new WaitForSeconds(goBackToMenuTimer);

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
    }
}
