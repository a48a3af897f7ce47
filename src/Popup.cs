/*
 * Exposes a read-only animation key string set in the Inspector.
 */
using UnityEngine;

public class Popup : MonoBehaviour {

    [SerializeField]
    private string animKey;

    public string key
    {
        get { return animKey; }
    }

}
