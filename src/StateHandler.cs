/*
 * Component with one method that passes a resume request to GameController's singleton.
 */
using UnityEngine;

public class StateHandler : MonoBehaviour {

    public void ResumeGame()
    {
        GameController.Instance.resumeGame();
    }
}
