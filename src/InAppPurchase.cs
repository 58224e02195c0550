/*
 * Static wrapper over native in-app purchase functions linked into the iOS player. Each method
 * calls its native counterpart only on iPhone; on other platforms it does nothing or returns a
 * fallback of false, an empty string or -1. The string getters receive a native pointer as an int
 * and copy it into a managed ANSI string.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class InAppPurchase : MonoBehaviour
{
    /// <summary>
    /// "__Internal" binds to functions statically linked into the player binary rather than to a
    /// separate library.
    /// </summary>
    [DllImport("__Internal")]
    private static extern bool iapIsAvailable();
    
    [DllImport("__Internal")]
    private static extern void iapInit();
    
    [DllImport("__Internal")]
    private static extern void iapSetGameObjectName(string name);
    
    [DllImport("__Internal")]
    private static extern void iapDestroy();
    
    [DllImport("__Internal")]
    private static extern void iapRequestProductInformation(string productIdentifier);
    
    /// <summary>
    /// Returns a pointer to a C string as an int; the wrappers below turn it into an IntPtr.
    /// </summary>
    [DllImport("__Internal")]
    private static extern int iapGetProductTitle();
    
    [DllImport("__Internal")]
    private static extern int iapGetProductDescription();
    
    [DllImport("__Internal")]
    private static extern float iapGetProductPrice();

    [DllImport("__Internal")]
    private static extern int iapGetProductPriceFormated();
    
    [DllImport("__Internal")]
    private static extern void iapBuy(string productIdentifier);
    
    [DllImport("__Internal")]
    private static extern int iapGetTransactionResult();
    
    [DllImport("__Internal")]
    private static extern void iapRestoreCompletedTransactions();
    
    /// <summary>
    /// False on every platform but iPhone.
    /// </summary>
    public static bool IsAvailable()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return iapIsAvailable();
        return false;
    }
    
    public static void Init()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            iapInit();
    }
    
    public static void SetGameObjectName(string name)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            iapSetGameObjectName(name);
    }
    
    public static void Destroy()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            iapDestroy();
    }
    
    public static void RequestProductInformation(string productIdentifier)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            iapRequestProductInformation(productIdentifier);
    }
    
    public static string GetProductTitle()
    {
        // The int is turned into a pointer and copied as ANSI text; off iPhone the result is
        // empty.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return Marshal.PtrToStringAnsi(new IntPtr( iapGetProductTitle()) );
        return string.Empty;
    }
    
    public static string GetProductDescription()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return Marshal.PtrToStringAnsi(new IntPtr( iapGetProductDescription()) );
        return string.Empty;
    }
    
    public static float GetProductPrice()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return iapGetProductPrice();
        // -1 marks the non-iPhone case.
        return -1.0f;
    }

    public static string GetProductPriceFormated()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return Marshal.PtrToStringAnsi(new IntPtr(iapGetProductPriceFormated()) );
        return string.Empty;
    }
    
    public static void Buy(string productIdentifier)
    {
        Debug.Log("InAppPurchaseBinding.Buy");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            iapBuy(productIdentifier);
    }
    
    /// <summary>
    /// -1 off iPhone; any other code comes from the native side.
    /// </summary>
    public static int GetTransactionResult()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return iapGetTransactionResult();
        return -1;
    }
    
    public static void RestoreCompletedTransactions()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            iapRestoreCompletedTransactions();
    }
}
