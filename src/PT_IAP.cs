using UnityEngine;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Public facade over the billing plug-in. Product prices are handed to the shop when the store
/// answers; purchases are reported to the shop by the plug-in's own events.
/// </summary>
public class PT_IAP {

    private const string PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    private static string[] productIds = { "pantybundle_small", "pantybundle_large", "pantybundle_promo", "pantybundle_xl" };

    /// <summary>
    /// Safe to call again: the store answers are listened to once.
    /// </summary>
    public static void InitIAPSystem(){
        GoogleIABManager.queryInventorySucceededEvent -= ProductsReceivedEvent;
        GoogleIABManager.queryInventorySucceededEvent += ProductsReceivedEvent;
        GoogleIABManager.queryInventoryFailedEvent -= ProductsFailedEvent;
        GoogleIABManager.queryInventoryFailedEvent += ProductsFailedEvent;
        GoogleIAB.init(PUBLIC_KEY);
    }

    public static void RequestProducts(){
        GoogleIAB.queryInventory(productIds);
    }

    public static void PurchaseConsumable(string p_productId){
        GoogleIAB.purchaseProduct(p_productId);
    }

    public static void PurchaseNonConsumable(string p_productId){
        GoogleIAB.purchaseProduct(p_productId);
    }

    public static void ConsumeProduct(string p_productId){
        GoogleIAB.consumeProduct(p_productId);
    }

    private static void ProductsReceivedEvent(List<GooglePurchase> p_purchases, List<GoogleSkuInfo> p_skus){
        List<IAPProduct> products = new List<IAPProduct>();
        foreach(GoogleSkuInfo sku in p_skus){
            products.Add(new IAPProduct { productId = sku.productId, price = sku.price, currencyCode = sku.priceCurrencyCode });
        }
        ShopHandler.Instance.setShopPrices(products);
    }

    /// <summary>
    /// A failed request hands the shop null, which it reports as a failed product request.
    /// </summary>
    private static void ProductsFailedEvent(string p_error){
        Debug.Log("PT_IAP: product request failed: " + p_error);
        ShopHandler.Instance.setShopPrices(null);
    }
}
