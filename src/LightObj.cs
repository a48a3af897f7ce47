/*
 * Light that hides itself after a countdown which runs only in the active, parachute or boost
 * states.
 */
using UnityEngine;

public class LightObj : MonoBehaviour
{
	private float timer = 3.7f;
	private bool isActive = true;

	#region "Getter & Setter"

	public bool active
	{
		set { isActive = value; }
	}

	#endregion

	void Update()
	{
		if (isActive)
		{
			if (GameController.Instance.state == GameController.STATE.active
			    || GameController.Instance.state == GameController.STATE.parachute
			    || GameController.Instance.state == GameController.STATE.boost)
			{
				//	Update timer
				timer -= Time.deltaTime;
				
				if (timer < 0.0f)
				{
					isActive = false;
					
					gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// A school girl keeps the light for 6.2 s and any other resident for 3.5 s. The 3.7 s field
	/// default applies only before the first reinit.
	/// </summary>
	public void reinit(Resident.TYPE type)
	{
		isActive = true;

		if (type == Resident.TYPE.school_girl)
			timer = 6.2f;
		else
			timer = 3.5f;
		
		gameObject.SetActive(true);
	}

	public void reset()
	{
		gameObject.SetActive(false);
		isActive = false;
	}
}
