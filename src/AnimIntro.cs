/*
 * Plays the intro sequence. A timed coroutine starts the background music after 0.2 seconds, and
 * after 31 seconds in total, or when SkipAnimIntro is called earlier, it shows a black overlay and
 * loads scene 2 one second later. Pressing Escape stops both coroutines and quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AnimIntro : MonoBehaviour
{
    [SerializeField] private Animator m_uiAnimator;
    [SerializeField] private AudioSource m_bgmSource;

    void Start()
    {
        // The coroutine is started by its name string so that StopCoroutine with the same string
        // can cancel it from Update and SkipAnimIntro.
        StartCoroutine("LoadNextScene");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            StopCoroutine("LoadNextScene");
            StopCoroutine("StartLoadScene");
            SceneManager.UnloadScene(1);
            Application.Quit();
        }
    }

    IEnumerator LoadNextScene()
    {
        yield return new WaitForSeconds(0.2f);
        m_bgmSource.Play();
        yield return new WaitForSeconds(30.8f);
        SkipAnimIntro();
    }

    IEnumerator StartLoadScene()
    {
        SceneManager.UnloadScene(0);
        yield return new WaitForSeconds(1.0f);
        SceneManager.LoadScene(2);
    }

    void runOverlay()
    {
        m_uiAnimator.Play("ui_black_overlay_show");
    }

    public void SkipAnimIntro()
    {
        StopCoroutine("LoadNextScene");
        runOverlay();
        StartCoroutine("StartLoadScene");
    }
}
