// Stand-in for the app store's billing (the no-ads purchase button of Unity IAP). It takes no
// payment: every purchase answers unpaid, unless a test's own call to PayNextPurchase says the
// next one is paid.
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public class IAPButton : MonoBehaviour
    {
        public string productId;
        public UnityEvent onPurchaseComplete = new UnityEvent();
        public UnityEvent onPurchaseFailed = new UnityEvent();
        static bool paysNext;

        public static void PayNextPurchase() => paysNext = true;

        public void Purchase()
        {
            bool paid = paysNext;
            paysNext = false;
            print("Store: " + productId + (paid ? " paid" : " not paid"));
            if (paid)
                onPurchaseComplete.Invoke();
            else
                onPurchaseFailed.Invoke();
        }
    }
}
