using UnityEngine;

/// <summary>
/// Attached (Preys) Effect Loop, to Character Element. 
/// </summary>

public class Rotate : MonoBehaviour 
{
	

	Transform m_transform;
	
	
	
	void Awake()
	{
		m_transform = transform;
	}
	
	void Update () 
	{

		// Spins about Z at 10 degrees per second, independent of frame rate.
		m_transform.Rotate(0.0F, 0.0F, Time.deltaTime*10);
	}

}
