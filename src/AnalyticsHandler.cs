/*
 * Wraps analytics event logging behind an Inspector switch. When ANALYTICS_ENABLED is off, no
 * session starts and every log call does nothing.
 */
using UnityEngine;
using Analytics;
using System.Collections.Generic;

public class AnalyticsHandler : MonoBehaviour {

	private const string IOS_API_KEY	= "YOUR_FLURRY_IOS_API_KEY";
	private const string ANDROID_API_KEY= "YOUR_FLURRY_ANDROID_API_KEY";

    public static AnalyticsHandler Instance;

	[SerializeField]
	private bool ANALYTICS_ENABLED;

	private Dictionary<string,string> _paramsString = new Dictionary<string, string>();
	private Dictionary<string,int> _paramsInt = new Dictionary<string, int>();

	void Awake(){

        // Static access point; if there are several instances, the last one to wake wins.
        Instance = this;

		if(ANALYTICS_ENABLED){
			Flurry.Instance.StartSession(IOS_API_KEY,ANDROID_API_KEY);
		}

	}

    public void LogEvent(string p_id, string p_key, string p_value){
		if(ANALYTICS_ENABLED){
			// Cleared first so each event carries only this one pair; Add would throw on a key
			// that is already present.
			_paramsString.Clear();
			_paramsString.Add(p_key,p_value);
			Flurry.Instance.LogEvent(p_id,_paramsString);
		}
    }

	public void LogSimpleEvent(string p_event){
		if(ANALYTICS_ENABLED){
			Flurry.Instance.LogEvent(p_event);
		}
	}
}
