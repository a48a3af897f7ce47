using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security;
using System.Security.Cryptography;
using System.Linq;
using System.Text;

public class PTTools : MonoBehaviour 
{
	public static PTTools Instance;
	
	void Awake()
	{
		Instance = this;	
	}

	public void toggleObjects ( List<GameObject> p_objects, bool p_toggle ) {
		for ( int i=0; i<p_objects.Count; i++ ) {
			if ( p_objects[i] )
				p_objects[i].SetActive( p_toggle );
		}
	}
	public string EncryptSHA256(string text)
	{
		Debug.Log ("Encrypt this");
		// Create a byte array from text.
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		
		// create a SHA256 managed object.
		SHA256Managed SHA256 = new SHA256Managed();
		
		// Finally, create the byte[] version of the resulting hashed SHA256 encripted text.
		byte[] hashBytes = SHA256.ComputeHash(bytes);
		
		// last step is to return thru convert all bytes to string
		String result = String.Empty;
		
		foreach (byte b in hashBytes)
		{
			result += String.Format("{0:x2}", b);
		}
		
		return result;
	}

	
	public static void S6Assert( bool condition )
	{
		if( !condition )
		{
			#if UNITY_EDITOR
				UnityEditor.EditorApplication.isPlaying = false;
			#endif

			throw new Exception("Assert condition failure");
		}		
	}

}
