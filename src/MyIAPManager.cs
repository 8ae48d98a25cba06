/*
 * Connects the game to Unity's in-app purchasing service for one non-consumable product that
 * unlocks the game. The constructor registers the product with per-store identifiers and starts
 * initialization with itself as the listener; the service then calls back OnInitialized or
 * OnInitializeFailed. A processed purchase sets UnlockedGame in Main's save data, saves and raises
 * OnPurchaseSucceededEvent, while failures raise OnPurchaseFailedEvent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class MyIAPManager : IStoreListener
{
    /// <summary>
    /// Both stay null until OnInitialized stores them.
    /// </summary>
    public IStoreController controller;
    public IExtensionProvider extensions;

    public Action<PurchaseEventArgs> OnPurchaseSucceededEvent;
    public Action<Product, PurchaseFailureReason> OnPurchaseFailedEvent;

    public MyIAPManager()
    {
        Debug.Log("Starting InApp - somtbos_unlockalllevels");
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct("somtbos_unlockalllevels", ProductType.NonConsumable, new IDs() { { "somtbos_unlockalllevels", AppleAppStore.Name, GooglePlay.Name, WinRT.Name }, { "somtbos_unlockalllevels_mac", MacAppStore.Name } });
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
        Debug.Log("Success - InApp Started");

        foreach (var product in controller.products.all)
        {
            Debug.Log(product.metadata.localizedTitle);
            Debug.Log(product.metadata.localizedDescription);
            Debug.Log(product.metadata.localizedPriceString);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("InApp initialization failed - " + error);
    }

    /// <summary>
    /// Unlocks the game for whatever product is processed, and Save runs only when the flag
    /// actually changes; returning Complete tells the service the purchase needs no later
    /// confirmation.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (Main.main.SaveData.UnlockedGame == false)
        {
            Main.main.SaveData.UnlockedGame = true;
            Main.main.Save();
        }
        Debug.Log("Purchase Completed - Game Unlocked");
        if (OnPurchaseSucceededEvent != null)
            OnPurchaseSucceededEvent(e);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("Purchase Failed - " + i.ToString() + " - " + p);
        if (OnPurchaseFailedEvent != null)
            OnPurchaseFailedEvent(i, p);
    }
}
