/*
 * Shows a loading bar while scene 3 loads in the background with activation held back. Each frame
 * Update copies the load progress into the fill. At 0.8 it fills the bar, unloads scene 1 and lets
 * scene 3 activate. Escape quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Intro : MonoBehaviour
{
    [SerializeField] private Image m_loadingFill;
    [SerializeField] private Animator m_animator;

    private bool m_isDone;
    private AsyncOperation m_loadOp;

	void Start ()
    {
        m_isDone = false;
        loadGameScreen();
	}

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        if (!m_isDone)
        {
            // A load held with allowSceneActivation false reports progress only up to about 0.9,
            // so the finish check uses 0.8, which the progress can reach.
            if (m_loadingFill.fillAmount >= 0.8f)
            {
                m_isDone = true;
                m_loadingFill.fillAmount = 1f;
                SceneManager.UnloadScene(1);
                m_loadOp.allowSceneActivation = true;
            }
            else
            {
                m_loadingFill.fillAmount = m_loadOp.progress;
            }
        }
    }

    private void loadGameScreen()
    {
        m_loadOp = SceneManager.LoadSceneAsync(3);
        m_loadOp.allowSceneActivation = false;
    }
}
