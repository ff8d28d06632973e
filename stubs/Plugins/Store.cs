// Stand-in for the Ultimate Mobile store plug-in (UM_*, Android billing): a shop of coin packs that answers every purchase unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;

namespace SA.Common.Pattern
{
    /// <summary>
    /// A component on a hidden object of its own, made on first use and made again once destroyed.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }
    }
}

public static class UM_InAppPurchaseManager
{
    // The products as the store's settings list them; the digits that end an id are the coins.
    public static List<UM_InAppProduct> InAppProducts { get; } = new List<UM_InAppProduct>
    {
        new UM_InAppProduct("coins_500", "Handful of coins", "$0.99"),
        new UM_InAppProduct("coins_1200", "Bag of coins", "$1.99"),
        new UM_InAppProduct("coins_3000", "Chest of coins", "$3.99"),
        new UM_InAppProduct("coins_8000", "Vault of coins", "$8.99")
    };

    public static UM_InAppClient Client { get { return UM_InAppClient.Instance; } }
}

public class UM_InAppProduct
{
    public UM_InAppProduct(string id, string displayName, string localizedPrice)
    {
        this.id = id;
        DisplayName = displayName;
        LocalizedPrice = localizedPrice;
    }

    public string id { get; private set; }
    public string DisplayName { get; private set; }
    public string LocalizedPrice { get; private set; }
    // Coin packs are bought again and again.
    public bool IsConsumable { get { return true; } }
    // The packs have no icons here.
    public Texture2D Texture { get; private set; }
    public bool IsPurchased { get { return UM_InAppPurchaseManager.Client.IsProductPurchased(this); } }
}

public class GooglePurchaseTemplate
{
    public GooglePurchaseTemplate(string token)
    {
        Token = token;
    }

    public string Token { get; private set; }
}

public class UM_PurchaseResult
{
    public UM_PurchaseResult(UM_InAppProduct product, GooglePurchaseTemplate purchaseInfo)
    {
        this.product = product;
        Google_PurchaseInfo = purchaseInfo;
    }

    public UM_InAppProduct product { get; private set; }
    // Only a paid purchase carries the store's purchase info.
    public GooglePurchaseTemplate Google_PurchaseInfo { get; private set; }
    public bool isSuccess { get { return Google_PurchaseInfo != null; } }
}

public class UM_BillingConnectionResult
{
    public UM_BillingConnectionResult(bool isSuccess)
    {
        this.isSuccess = isSuccess;
    }

    public bool isSuccess { get; private set; }
}

/// <summary>
/// The store's client. Its state lives on its hidden object, so EngineHost.Reset starts a fresh
/// store.
/// </summary>
public class UM_InAppClient : Singleton<UM_InAppClient>
{
    private readonly Dictionary<string, GooglePurchaseTemplate> _owned = new Dictionary<string, GooglePurchaseTemplate>();
    private bool _connecting;
    private bool _answerPaid;

    public event Action<UM_BillingConnectionResult> OnServiceConnected;
    public event Action<UM_PurchaseResult> OnPurchaseFinished;

    public bool IsConnected { get; private set; }

    // The store answers on the next frame, as a real one does after its round trip.
    public void Connect()
    {
        _connecting = true;
    }

    private void Update()
    {
        if (!_connecting) return;
        _connecting = false;
        IsConnected = true;
        if (OnServiceConnected != null) OnServiceConnected(new UM_BillingConnectionResult(true));
    }

    /// <summary>
    /// Test hook, and the only way to make the store take payment: nothing in the game or the
    /// host calls it.
    /// </summary>
    public void AnswerPaid(bool paid)
    {
        _answerPaid = paid;
    }

    public void Purchase(UM_InAppProduct product)
    {
        GooglePurchaseTemplate info = null;
        if (_answerPaid && IsConnected && !_owned.ContainsKey(product.id))
        {
            info = new GooglePurchaseTemplate(Guid.NewGuid().ToString("N"));
            _owned[product.id] = info;
        }
        Debug.Log("[Store] purchase " + product.id + (info == null ? ": not paid" : ": paid"));
        if (OnPurchaseFinished != null) OnPurchaseFinished(new UM_PurchaseResult(product, info));
    }

    public bool IsProductPurchased(UM_InAppProduct product)
    {
        return product != null && _owned.ContainsKey(product.id);
    }

    public void Consume(string productId)
    {
        _owned.Remove(productId);
    }

    // Purchases still owned are answered again.
    public void RestorePurchases()
    {
        foreach (var product in UM_InAppPurchaseManager.InAppProducts)
        {
            GooglePurchaseTemplate info;
            if (_owned.TryGetValue(product.id, out info) && OnPurchaseFinished != null)
            {
                OnPurchaseFinished(new UM_PurchaseResult(product, info));
            }
        }
    }
}

public class AndroidInAppPurchaseManager
{
    public static AndroidInAppPurchaseManager Client { get; } = new AndroidInAppPurchaseManager();

    // The details come from the store's catalog, which here is the product list itself.
    public void RetrieveProducDetails()
    {
        if (!UM_InAppPurchaseManager.Client.IsConnected)
        {
            Debug.Log("[Store] product details: not connected");
            return;
        }
        foreach (var product in UM_InAppPurchaseManager.InAppProducts)
        {
            Debug.Log("[Store] " + product.id + ": " + product.DisplayName + ", " + product.LocalizedPrice);
        }
    }
}

public static class TextureExtensions
{
    public static Sprite ToSprite(this Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
