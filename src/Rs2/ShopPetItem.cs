/*
 * Shows one shop pet and turns a tap on it into a purchase request. updateShopItem stores the shop
 * entry and looks up its template by data code to draw the icon and one or two prices. gevClicked
 * finds the template again from the stored entry, refuses raid-ticket packs the account cannot
 * hold, and otherwise raises eventPurchasePopup.
 */
using System;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2 {
  public class ShopPetItem : MonoBehaviour {
    /// <summary>
    /// Both events start with an empty handler, so raising them with no subscribers does not throw.
    /// </summary>
    public event Action<DataCode.Value, bool, int> eventPurchasePopup = (shopItemCode, hasDiscount, ratio) => { };
    public event Action<int> eventDestroyThis = index => { };

    [Serializable]
    public struct GUIShopPetItem {
      public UITexture itemTexture;

      public GUIPaymentInfo[] paymentInfos;
    }

    [SerializeField]
    private GUIShopPetItem guiLinker;

    private ShopItemInfo _shopItemInfo;

    private int _index;

    public void setIndex(int index) {
      _index = index;
    }

    /// <summary>
    /// Must run before gevClicked, which reads the stored _shopItemInfo to find the template again.
    /// </summary>
    public void updateShopItem(ShopItemInfo shopItemInfo, DateTime utcNow) {
      _shopItemInfo = shopItemInfo;

      var shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>
                                   .instance.getTemplate(_shopItemInfo.shopItemDataCode);

      setPet(shopItemTemplate);
      setItemPaymentInfos(shopItemTemplate);
    }

    private void setPet(ShopItemTemplate shopItemTemplate) {
      guiLinker.itemTexture.mainTexture =
          ResourceManager.instance.loadShopTexture(shopItemTemplate.iconName);
    }

    /// <summary>
    /// Needs paymentInfos to have at least two entries: slot 0 gets the main cost and icon, and
    /// slot 1 gets the second cost or nothing.
    /// </summary>
    private void setItemPaymentInfos(ShopItemTemplate shopItemTemplate) {
      guiLinker.paymentInfos[0].itemCost.text =
          L10n.toIntString(shopItemTemplate.itemCost);

      guiLinker.paymentInfos[0].paymentIcon.enabled = true;

      guiLinker.paymentInfos[0].paymentIcon.atlas = 
        ResourceManager.instance.loadAtlas ("etcItem");

      guiLinker.paymentInfos[0].paymentIcon.spriteName =
          IconPayment.getPaymentIcon(shopItemTemplate.paymentMethod);

      if (shopItemTemplate.hasSubPaymentMethod) {
        guiLinker.paymentInfos[1].itemCost.text =
            L10n.toIntString(shopItemTemplate.itemCost2);

        guiLinker.paymentInfos[1].paymentIcon.enabled = true;

        guiLinker.paymentInfos[1].paymentIcon.atlas = 
          ResourceManager.instance.loadAtlas ("etcItem");

        guiLinker.paymentInfos[1].paymentIcon.spriteName =
            IconPayment.getPaymentIcon(shopItemTemplate.paymentMethod2);
      }
      else {
        guiLinker.paymentInfos[1].itemCost.text = string.Empty;
        guiLinker.paymentInfos[1].paymentIcon.enabled = false;
      }

    }

    public void gevClicked() {
      var shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>
                                   .instance.getTemplate(_shopItemInfo.shopItemDataCode);

      if (PropertyTable.raidTicketCode == (DataCode.Value)(int)shopItemTemplate.entry.target_item_code) {
        var consumableItemTemplate = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>
            .instance.getTemplate(PropertyTable.raidTicketCode)
            ;

        var size = (uint) consumableItemTemplate.entry.max_stack_count;
        var raidTicket = Singleton<Account>.instance.raidTicket;

        // Blocks the purchase when the held count already meets the stack limit, or when the pack
        // would bring it to or past the limit. For example, with a limit of 10, 8 held and a pack
        // of 3, the total is 11, which is at least 10, so the full-inventory message shows and no
        // event fires.
        if (size <= raidTicket || size <= (raidTicket + shopItemTemplate.entry.item_count)) {
          MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_mxg_cant_buy_have_full"));

          return;
        }
      }

      eventPurchasePopup(_shopItemInfo.shopItemDataCode, false
                       , 1);
    }
  }
}
