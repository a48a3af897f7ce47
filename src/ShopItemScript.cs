/*
 * Exposes a shop item's Inspector-set quantity and price as read-only properties.
 */
using UnityEngine;

public class ShopItemScript : MonoBehaviour {

    [SerializeField]
	private int itemQuantity;
	[SerializeField]
	private int itemPrice;

	public int quantity{
		get{ return itemQuantity; }
	}

	public int price{
		get{ return itemPrice; }
	}
}
