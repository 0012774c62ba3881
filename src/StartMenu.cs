/*
 * Ready screen: each player toggles readiness with their pickup button, and the toggles mirror the
 * flags. Once both players are ready, the next scene in build order loads after delayToStartGame
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartMenu : MonoBehaviour
{
    public float shakeStrenght = 5f;
    public int shakeVibrato = 1;

    public float delayToStartGame = 3f;

    public Transform background;
    [Space]
    public Toggle p1Toggle;
    public Toggle p2Toggle;

    private bool isPlayer1Ready;
    private bool isPlayer2Ready;
    private bool isStartingGame;

    // Start is called before the first frame update
    void Start()
    {
        p1Toggle.isOn = isPlayer1Ready;
        p2Toggle.isOn = isPlayer2Ready;

        // DOTween shakes the background for 10 seconds with randomness 90, no snapping and no
        // fade, and SetLoops(-1) repeats it endlessly.
        background.DOShakePosition(10, shakeStrenght, shakeVibrato, 90, false, false).SetLoops(-1);
    }

    // Update is called once per frame
    void Update()
    {
        if(isStartingGame)
        {
            return;
        }

        if (Input.GetButtonDown("Pickup_P1"))
        {
            isPlayer1Ready = !isPlayer1Ready;
            p1Toggle.isOn = isPlayer1Ready;
        }

        if (Input.GetButtonDown("Pickup_P2"))
        {
            isPlayer2Ready = !isPlayer2Ready;
            p2Toggle.isOn = isPlayer2Ready;
        }

        if(isPlayer1Ready && isPlayer2Ready)
        {
            // StartGame sets isStartingGame before its first yield, so from the next frame Update
            // returns early and the coroutine starts only once.
            StartCoroutine(StartGame());
        }
    }

    IEnumerator StartGame()
    {
        isStartingGame = true;

        yield return new WaitForSeconds(delayToStartGame);

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
