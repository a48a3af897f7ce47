/*
 * Waits 1.8 seconds after start, then loads scene 1 asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashSystem : MonoBehaviour {
	// Use this for initialization

    void Start () {
        Invoke("_LoadNextScene", 1.8f);
	}

    void _LoadNextScene()
    {
        SceneManager.LoadSceneAsync(1);
    }

}
