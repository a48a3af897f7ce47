/*
 * Exposes an inspector-set product identifier and purchase quantity, read-only, for a shop entry.
 */
using UnityEngine;

public class IAPShopItemScript : MonoBehaviour
{
	[SerializeField] private string itemProductID;
	[SerializeField] private int itemQuantity;
	
	public string productID
	{
		get { return itemProductID; }
	}
	public int quantity
	{
		get { return itemQuantity; }
	}
}
