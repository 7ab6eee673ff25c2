/*
 * Warns a guest player before a purchase. The static show loads the popup prefab through
 * ResourceManager, activates it and stores the caller's callback. Each button handler then runs
 * that callback, starts linking the default platform account, or just closes, and every path
 * destroys the popup.
 */
using UnityEngine;
using System;
using Rs2;

namespace Rs2
{
    public class GuestPurchaseWarningPopup : MonoBehaviour
    {
        public Action purchaseCallback;

        public void gevCancel()
        {
            hide();
        }

        public void gevPurchase()
        {
            // The callback runs before hide, while the popup still exists.
            purchaseCallback();
            hide();
        }

        public void gevLinkGameCenter()
        {
            PlatFormService.linkDefaultPlatform(null);
            hide();
        }

        public static void show(Action purchaseCallback)
        {
            GameObject popupObject = MonoSingleton<ResourceManager>.instance.loadGui("guest_purchase_warning_popup");
            popupObject.SetActive(true);

            GuestPurchaseWarningPopup popup = popupObject.GetComponent<GuestPurchaseWarningPopup>();
            popup.purchaseCallback = purchaseCallback;
        }

        private void hide()
        {
            Destroy(gameObject);
        }
    }
}
