/*
 * Adds a purchase-complete listener to the IAPButton on the same object, which logs each completed
 * product's id, localized title and price string to Firebase analytics.
 */
using UnityEngine;
using UnityEngine.Purchasing;

[RequireComponent(typeof(IAPButton))]
public class IAPButtonExtend : MonoBehaviour
{
    private void Awake()
    {
        IAPButton iapButton = GetComponent<IAPButton>();
        if (iapButton)
        {
            iapButton.onPurchaseComplete.AddListener(delegate (Product p)
            {
                Debug.Log("onPurchaseComplete " + p.definition.id);
                FirebaseHelper.LogGartaroIAP(p.definition.id, p.metadata.localizedTitle, p.metadata.localizedPriceString);
            });
        }
    }
}
