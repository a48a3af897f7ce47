/*
 * Runs the shop screen: spending one in-game currency to gain another, and buying currency bundles
 * for real money through the Prime31 Google billing plugin via PT_IAP. Enabling the object hooks
 * up the billing events, starts IAP once, requests products and flags the menu as in-shop;
 * disabling removes the hooks and clears the flag. Fetched products fill the price labels and
 * unlock purchases. Each buy stores the chosen item so the later success handler knows how much to
 * add, and sets fromShop so the gain handlers know whether to just close the gain popup or open
 * the save-me panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Xml.Serialization;
using Prime31;

public class ShopHandler : MonoBehaviour {
	/// <summary>
	/// Set in Awake; other scripts reach the shop through it.
	/// </summary>
	public static ShopHandler Instance; 

	[SerializeField]
	private Transform scrollContentTransform;	
	
	[SerializeField]
	private List<Text> m_iapPricesTextList;
	
	private List<IAPProduct> m_productList;

	/// <summary>
	/// Lets PT_IAP.InitIAPSystem run only on the first OnEnable, while products are requested on
	/// every enable.
	/// </summary>
	private bool m_bIsInitialLoad = true;
	private ShopItemScript m_currentShopItem;
	private IAPShopItemScript m_currentIAPShopItem;
	
	private int pantyPoints;
	private int grannyPoints;
	/// <summary>
	/// Set by the buy methods, then read and cleared by afterGain and afterGainPP to choose how the
	/// gain popup closes.
	/// </summary>
	private bool fromShop;

	/// <summary>
	/// False until setShopPrices gets a list, and false again on a null list; buyConsumableIAPItem
	/// won't buy while it is false.
	/// </summary>
	private bool m_productsFetched;

	void Awake () {
		Instance = this;
	}

	void Start () {
		fromShop = false;
		m_productList = new List<IAPProduct> ();
	}
	
	void OnEnable(){
		// Every handler added here is removed with the same method in OnDisable and Reset, so a
		// disabled shop doesn't react to billing events.
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

		scrollContentTransform.position = new Vector3(scrollContentTransform.position.x, -2500, scrollContentTransform.position.z);

		if (m_bIsInitialLoad) {
			m_bIsInitialLoad = false;

			PT_IAP.InitIAPSystem ();
		}

		PT_IAP.RequestProducts ();
		MenuController.Instance.setInShop (true);
	}
	
	void OnDisable(){		
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;

		MenuController.Instance.setInShop (false);
	}

	/// <summary>
	/// Shows the max popup once the stored amount reaches 999, an insufficient popup when the
	/// menu's points are below the item price, and otherwise a confirm popup; outside the max case
	/// the item is kept for buyGP.
	/// </summary>
	public void checkPointsInShop(ShopItemScript item){
		SoundHandler.Instance.PlaySFX (SoundHandler.SFX.button_confirm, 1f, false);

		// This local hides the field of the same name and is used only for the check below.
		int grannyPoints = DataManager.Instance.grannyPanty;

		if (grannyPoints >= 999) {
			PopupManager.Instance.ShowWithoutHide ((int)PopupManager.POPUP.maxGPPanel);
		} else {
			//pass quantity to confirm popup
			pantyPoints = MenuController.Instance.pPoints;

			m_currentShopItem = item;
			if (pantyPoints < m_currentShopItem.price) {
				PopupManager.Instance.ShowWithoutHide ((int)PopupManager.POPUP.insufficientPanel);
			} else {
				PopupManager.Instance.setConfirmGP (item);
				PopupManager.Instance.ShowWithoutHide ((int)PopupManager.POPUP.ConfirmBuyGP);
			}
		}
	}
	
	
	/// <summary>
	/// Stores the item for purchaseSucceededEvent and buys only if products were fetched. At
	/// exactly 99999 points a max popup shows; if the bundle would pass 99999, such as 99950 + 100,
	/// a continue popup appears and the buy then goes through continuePurchaseIAPItem; otherwise
	/// the purchase starts now.
	/// </summary>
	public void buyConsumableIAPItem(IAPShopItemScript item){
		SoundHandler.Instance.PlaySFX (SoundHandler.SFX.button_confirm, 1f, false);
		fromShop = true;

		m_currentIAPShopItem = item;

		int currPantyPoints = MenuController.Instance.pPoints;

		if(m_productsFetched){
			if(currPantyPoints == 99999) {
				PopupManager.Instance.ShowWithoutHide((int)PopupManager.POPUP.maxPPPanel);
			} else if((currPantyPoints + m_currentIAPShopItem.quantity) > 99999){
				PopupManager.Instance.ShowWithoutHide((int)PopupManager.POPUP.continuePurchasePanel);
			} else {
				PT_IAP.PurchaseConsumable(item.productID);
			}
		} else {
			PopupManager.Instance.ShowOnForce ((int)PopupManager.POPUP.popupOverlay);
			PopupManager.Instance.setLogPanel ("Product request failed. Prices may not be up to date. Check your internet connection.");
			PopupManager.Instance.ShowOnIndex ((int)PopupManager.POPUP.logPanel);
		}
	}
	
	/// <summary>
	/// Uses the item stored by buyConsumableIAPItem, so it must follow that call.
	/// </summary>
	public void continuePurchaseIAPItem(){
		PT_IAP.PurchaseNonConsumable (m_currentIAPShopItem.productID);
	}

	/// <summary>
	/// Runs after the confirm popup and relies on m_currentShopItem from checkPointsInShop.
	/// Example: 500 points with price 200 and quantity 3 leaves 300 points and adds 3 to the stored
	/// amount, which goes to the save-me panel, DataManager and both popups.
	/// </summary>
	public void buyGP() {
		SoundHandler.Instance.PlaySFX (SoundHandler.SFX.purchase_success, 1f, false);
		fromShop = true;
		//add points
		grannyPoints = DataManager.Instance.grannyPanty;
		grannyPoints = grannyPoints + m_currentShopItem.quantity;
		
		//deduct points
		pantyPoints = MenuController.Instance.pPoints;
		pantyPoints = pantyPoints - m_currentShopItem.price;
		// Both the menu value and the DataManager value are written so the two stay in step.
		MenuController.Instance.pPoints = pantyPoints;
		
		GameController.Instance.updateSaveMePanel (grannyPoints);
		DataManager.Instance.updatePantyPoints (pantyPoints);
		DataManager.Instance.updateGrannyPanty (grannyPoints);
		
		PopupManager.Instance.setGainPopup (m_currentShopItem.quantity);
		PopupManager.Instance.setSaveMePopup (m_currentShopItem.quantity);
		
		PopupManager.Instance.ShowWithoutHide ((int)PopupManager.POPUP.GainGP);
		
		//send to analytics
		AnalyticsHandler.Instance.LogEvent ("BUY_GrannyPanty", "Granny Panty", m_currentShopItem.quantity.ToString());
	}


	/// <summary>
	/// Closes both overlays, then hides the gain popup if the gain came from the shop or opens the
	/// save-me panel if not; fromShop is cleared for the next gain.
	/// </summary>
	public void afterGain(){
		PopupManager.Instance.HideMainSpecific ((int)PopupManager.POPUP.mediumPanelOverlay);
		PopupManager.Instance.HideMainSpecific ((int)PopupManager.POPUP.popupOverlay);

		if (fromShop) {
			PopupManager.Instance.HideSpecific ((int)PopupManager.POPUP.GainGP);
		} else {
			PopupManager.Instance.ShowOnIndex ((int)PopupManager.POPUP.saveMePanel);
		}
		
		fromShop = false;
	}

	public void afterGainPP(){
		if (fromShop) {
			PopupManager.Instance.HideSpecific((int)PopupManager.POPUP.GainPP);
		}
		
		fromShop = false;



	}

	/// <summary>
	/// A null list means the request failed: purchases stay blocked and an error panel shows.
	/// Otherwise each returned product is consumed, and for the four known ids its label shows the
	/// currency code, a space and the price, such as "USD 0.99"; other ids are only consumed.
	/// </summary>
	public void setShopPrices(List<IAPProduct> p_productList) {
		if (p_productList != null) {
			m_productsFetched = true;
			m_productList = p_productList;

			for (int i = 0; i < p_productList.Count; i++) {
				PT_IAP.ConsumeProduct(p_productList[i].productId);
				switch(p_productList[i].productId){
				case "pantybundle_small":
					m_iapPricesTextList [0].text = p_productList [i].currencyCode + " " + p_productList [i].price;
					break;
				case "pantybundle_large":
					m_iapPricesTextList [1].text = p_productList [i].currencyCode + " " + p_productList [i].price;
					break;
				case "pantybundle_promo":
					m_iapPricesTextList [2].text = p_productList [i].currencyCode + " " + p_productList [i].price;
					break;
				case "pantybundle_xl":
					m_iapPricesTextList [3].text = p_productList [i].currencyCode + " " + p_productList [i].price;
					break;
				default:
					break;
				}
			}
		} else {
			m_productsFetched = false;
			PopupManager.Instance.ShowOnForce ((int)PopupManager.POPUP.popupOverlay);
			PopupManager.Instance.setLogPanel ("Product request failed. Prices may not be up to date. Check your internet connection.");
			PopupManager.Instance.ShowOnIndex ((int)PopupManager.POPUP.logPanel);
		}
	}
	
	#region Event Listeners
	
	void billingSupportedEvent()
	{
		Debug.Log("billingSupportedEvent");
	}
	
	
	void billingNotSupportedEvent( string error )
	{
		Debug.Log("billingNotSupportedEvent: " + error);
	}
	
	
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Debug.Log( string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ));
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );
	}
	
	
	void queryInventoryFailedEvent( string error )
	{
		Debug.Log( "queryInventoryFailedEvent: " + error );
	}
	
	
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}
	
	
	/// <summary>
	/// Reads m_currentIAPShopItem, so buyConsumableIAPItem must have stored the item first. The
	/// total is capped: 99950 + 500 would be 100450 and is stored as 99999.
	/// </summary>
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		SoundHandler.Instance.PlaySFX (SoundHandler.SFX.purchase_success, 1f, false);

		Debug.Log( "purchaseSucceededEvent: " + purchase );

		pantyPoints = MenuController.Instance.pPoints;
		pantyPoints = pantyPoints + m_currentIAPShopItem.quantity;

		if (pantyPoints >= 99999) {
			pantyPoints = 99999;
		}
		
		MenuController.Instance.pPoints = pantyPoints;
		DataManager.Instance.updatePantyPoints (pantyPoints);

		// The popup shows the full bundle quantity even when the cap cut the amount added.
		PopupManager.Instance.setGainPPPopupQuantity (m_currentIAPShopItem.quantity);

		PopupManager.Instance.ShowWithoutHide ((int)PopupManager.POPUP.GainPP);

		AnalyticsHandler.Instance.LogEvent("BUY_PantyPoints", "Panty Points", m_currentIAPShopItem.quantity.ToString());
	}
	
	
	void purchaseFailedEvent( string error, int response )
	{
		Debug.Log( "purchaseFailedEvent: " + error + ", response: " + response );
	}
	
	
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
	}
	
	
	void consumePurchaseFailedEvent( string error )
	{
		Debug.Log( "consumePurchaseFailedEvent: " + error );
	}
	
	/// <summary>
	/// Removes the same handlers as OnDisable but leaves the menu's in-shop flag alone.
	/// </summary>
	public void Reset() {
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}
	
	
	#endregion
}
