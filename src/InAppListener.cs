/*
 * Handles finished store purchases. When verification is on, it hands the purchase to
 * BillingManager for server checks; when it is off, it credits coins directly and logs analytics.
 * BillingManager calls back into ProcessPurchasedProduct once the server confirms a payment, and
 * the wallet is credited there.
 */
using UnityEngine;
using System.Collections.Generic;

using SA.Common.Pattern;
using PG.Services.Analytics;
using PG.Services.InApp;

using AssemblyCSharp;

public class InAppListener : SingletonMonoBehaviour<InAppListener>
{
    /// <summary>
    /// Chooses whether purchases pass through the billing server or credit the wallet at once.
    /// </summary>
    public bool VERIFY_PAYMENTS_ENABLE = true;

    private void OnEnable()
    {
        UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFinishedHandler;
    }

    private void OnDisable()
    {
        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFinishedHandler;
    }

    /// <summary>
    /// With verification on, isSuccess is only logged and not checked; a purchase without Google
    /// purchase info is ignored.
    /// </summary>
    private void OnPurchaseFinishedHandler(UM_PurchaseResult result)
    {
        if (VERIFY_PAYMENTS_ENABLE)
        {
            UM_InAppProduct product = result.product;

            Debug.Log("###### [InAppListener] -> OnPurchaseFinished " + result.product.id + result.isSuccess + UM_InAppPurchaseManager.Client.IsProductPurchased(result.product));

            if (result.Google_PurchaseInfo != null)
            {
				// A product counts as a subscription when its id contains "subscription", which
				// selects command codes 3 and 4 in BillingManager.
				bool isSubscription = product.id.Contains("subscription");
                // The owned state reported by the store client becomes the flag that later decides
                // whether the confirmed payment is credited.
                SendMessageToBillingServer(result, UM_InAppPurchaseManager.Client.IsProductPurchased(product), isSubscription, product.IsConsumable);
            }
        }
        else
        {
            if (!result.isSuccess)
                return;

            UM_InAppProduct product = result.product;
            int value = PG.Services.InApp.InAppHelper.GetValue(product);
            Wallet.AddGold(value);
            SendAnalytic(result);
        }
    }

    /// <summary>
    /// Credits nothing when isProductPurchased is false.
    /// </summary>
    public void ProcessPurchasedProduct(UM_PurchaseResult result, bool isProductPurchased)
    {
        UM_InAppProduct product = result.product;

        if (isProductPurchased)
        {
            BillingManager.Instance.ProcessPurchasedProduct(product, isProductPurchased);
        }
    }

    private void SendMessageToBillingServer(UM_PurchaseResult purchaseResult, bool isProductPurchased, bool isSubscription, bool isConsumable)
    {
        BillingManager.Instance.WritePurchaseData(purchaseResult, isProductPurchased, isSubscription, isConsumable);
    }

    /// <summary>
    /// Logs a "Buy" event whose label joins the coin amount and the product id.
    /// </summary>
    private void SendAnalytic(UM_PurchaseResult result)
    {
        UM_InAppProduct product = result.product;

        Dictionary<string, string> analitycParameters = new Dictionary<string, string>();
        int value = InAppHelper.GetValue(product);
        analitycParameters.Add("action", "Coins");
        analitycParameters.Add("label", string.Format("BuyCoins {0} Pack {1}", value, product.id));

        AnalyticsController.Instance.LogEvent("Buy", analitycParameters);
    }
}
