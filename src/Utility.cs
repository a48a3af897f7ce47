using UnityEngine;

public class Utility {

    /// <summary>
    /// Whether the device reports a network connection.
    /// </summary>
    public static bool HasInternetConnection(){
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
