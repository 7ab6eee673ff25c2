/*
 * Lets the player choose a myth option for one equipment item and then request the upgrade from
 * the server. openMythUpgradePopup resets the popup's state, fills the grid with options for the
 * item's equipment category and auto-selects the first one. Selecting an option shows its two
 * materials and the gold cost, both taken from the ExpTable row for the item's level. gevUpgrade
 * checks materials and then gold before it opens the confirm popup, whose eventUpgrade calls
 * reqMythUpgrade. A successful reply changes the item locally, deducts the costs and plays the
 * effect until upgradeEnd hides the popup.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
    public class DialogMythUpgradePopup : MonoBehaviour
    {
        [SerializeField]
        private GridController gridCtrlr;
        [SerializeField]
        private UIScrollView scrollView;
        [SerializeField]
        private MythMaterialGUI guiLinker;
        [SerializeField]
        private GameObject materialTooltip = null;

        /// <summary>
        /// Tooltip passed in by openMythUpgradePopup. upgradeEnd checks it for null before
        /// refreshing its slot and recentring it, and the upgrade coroutine toggles its
        /// mythEffectDim.
        /// </summary>
        private  ItemTooltip _curTooltip = null;

        private EquipmentItem _displayItem = null;

        /// <summary>
        /// Created again by initialization on every open, refilled by setOption, and walked by
        /// setSelectEffect to move the highlight.
        /// </summary>
        private System.Collections.Generic.List<MythOptionItem> _optionItemList = null;
        /// <summary>
        /// Null until an option is selected, and gevUpgrade does nothing while it is null. The
        /// material display, the shortage checks, reqMythUpgrade and the material tooltips all read
        /// it.
        /// </summary>
        private MythOptionTemplate _curOptionTemplate = null;

        public GameObject mythShortageMaterialObject  = null;
        /// <summary>
        /// Created on the first open under this object's parent and kept hidden until gevUpgrade
        /// finds a material shortage.
        /// </summary>
        private GameObject _mythShortageMaterialPopup = null;
        private ShortageMaterialPopup _mythShortageMaterial = null;

        public GameObject mythUpgradeObject  = null;
        /// <summary>
        /// Created once like the shortage popup. Its eventUpgrade is what finally sends the upgrade
        /// request.
        /// </summary>
        private GameObject _mythUpgradePopup  = null;
        private MythUpgradePopup _mythUpgrade  = null;

        public GameObject mythUpgradeEffect = null;

        public Animation mythUpgradeAnimation = null;
        /// <summary>
        /// Holds the wait coroutine started after a successful upgrade so that upgradeEnd can stop
        /// it early.
        /// </summary>
        private Coroutine _upgradeCoroutine = null;

        public GUIHelpPage guiHelpPage;
        /// <summary>
        /// Created the first time gevHelpPage runs and reused after that.
        /// </summary>
        private HelpPage helpPage = null;


        /// <summary>
        /// Raised by gevClose with a null argument, and only while no upgrade animation is playing.
        /// </summary>
        public event System.Action<string> eventClose;

        /// <summary>
        /// A null item returns with no change. initialization must run before updateContents,
        /// because setOption clears the list that initialization creates.
        /// </summary>
        public void openMythUpgradePopup(EquipmentItem item, ItemTooltip tooltip)
        {
            if (item == null)
                return;

            initialization();

            _displayItem = item;
            updateContents();
            _curTooltip = tooltip;

            firstHelppageCheck();
        }

        /// <summary>
        /// Called through each option item's eventSelected, including the automatic click on the
        /// first item. The template is stored first because setMaterial's shortage checks read
        /// _curOptionTemplate.
        /// </summary>
        public void selectedItem(MythOptionTemplate optionTemp)
        {
            if (optionTemp == null)
                return;

            _curOptionTemplate = optionTemp;
            setSelectEffect(optionTemp.optionCode);
            setMaterial(optionTemp);

        }

        public void popupClose()
        {
            upgradeEnd();
        }

        /// <summary>
        /// Both popupClose and the end of the upgrade coroutine arrive here. It stops any running
        /// coroutine, hides the effect, refreshes and recentres the caller's tooltip, and
        /// deactivates this popup. It also works when no upgrade is running.
        /// </summary>
        public void upgradeEnd()
        {
            if (_upgradeCoroutine != null)
                StopCoroutine(_upgradeCoroutine);

            mythUpgradeEffect.SetActive(false);

            if (_curTooltip != null)
                _curTooltip.inventorySlotUpdate(true);

            _upgradeCoroutine = null;
            mythUpgradeAnimation.Stop();

            if (_curTooltip != null)
            {
                _curTooltip.tooltipCenterPostion(true);
            }

            gameObject.SetActive(false);
        }

        void initialization()
        {
            if (_mythShortageMaterialPopup == null)
            {
                _mythShortageMaterial = GUIObject.activate<ShortageMaterialPopup>(ref _mythShortageMaterialPopup, mythShortageMaterialObject, transform.parent);
                _mythShortageMaterialPopup.SetActive(false);
            }

            if (_mythUpgradePopup == null)
            {
                _mythUpgrade = GUIObject.activate<MythUpgradePopup>(ref _mythUpgradePopup, mythUpgradeObject, transform.parent);
                _mythUpgradePopup.SetActive(false);
                // Subscribed inside the creation branch, so reopening the popup does not add the
                // handler twice.
                _mythUpgrade.eventUpgrade += reqMythUpgrade;
            }

            _optionItemList = new System.Collections.Generic.List<MythOptionItem>();

            _curOptionTemplate = null;

            // Clears the material display so that no values from the previous item remain if no
            // option ends up selected.
            guiLinker.materialSprite1.spriteName  = string.Empty;
            guiLinker.materialSprite2.spriteName = string.Empty;
            guiLinker.materialAmount1.text = string.Empty;
            guiLinker.materialAmount2.text = string.Empty;
            guiLinker.cost.text = string.Empty;

            mythUpgradeEffect.SetActive(false);
        }

        void firstHelppageCheck()
        {
            // The help page opens by itself only until gevHelpPage has stored this key.
            if (!PlayerPrefs.HasKey("MYTHITEMHELPPAGE"))
                gevHelpPage();
        }

        void updateContents()
        {
            if (_displayItem == null)
                return;

            setOption();
        }

        void setOption()
        {
            gridCtrlr.removeAllItem();
            _optionItemList.Clear();

            // Keeps templates whose category matches the item's equipment type and whose
            // additionRate is zero. All other templates are skipped.
            foreach(MythOptionTemplate template in BaseDataTable<MythOptionTable, MythOptionTemplate, DataCode.Value>.instance.templates)
            {
                if (!compareEquipType(template.equipCategory))
                    continue;

                if (template.additionRate != 0)
                    continue;

                GameObject itemObj = gridCtrlr.addItem(false);
                MythOptionItem item = itemObj.GetComponent<MythOptionItem>();
                // Every newly added item is wired to selectedItem before setItem fills it.
                item.eventSelected += selectedItem;
                item.setItem(template);
                _optionItemList.Add(item);
            }

            // Simulates a click on the first option so the highlight and material display fill in.
            // If no template matched, nothing is selected and gevUpgrade stays inert.
            if (_optionItemList.Count > 0)
                _optionItemList[0].gevClicked();

            scrollView.ResetPosition();
            gridCtrlr.reposition();
        }

        /// <summary>
        /// Called from selectedItem, where the template argument and _curOptionTemplate are the
        /// same object. Each count shows as owned/required: owning 3 of 5 prints "3/5" in red, and
        /// owning 7 prints "7/5" in white. If the item's level has no ExpTable row, the icons are
        /// set but the amounts and cost keep their cleared text.
        /// </summary>
        void setMaterial(MythOptionTemplate template)
        {
            guiLinker.materialSprite1.spriteName = ContentHelper.Item.getIconName((DataCode.Value)(int)template.additionMaterial1);
            guiLinker.materialSprite2.spriteName = ContentHelper.Item.getIconName((DataCode.Value)(int)template.additionMaterial2);

            int ownedAmount1 = getManaShard((DataCode.Value)(int)_curOptionTemplate.additionMaterial1);
            int ownedAmount2 = getManaShard((DataCode.Value)(int)_curOptionTemplate.additionMaterial2);

            Color amountColor1 = isShortageMaterial1() ? Color.red : Color.white;
            Color amountColor2 = isShortageMaterial2() ? Color.red : Color.white;

            ExpTemplate expTemplate = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByLevel(_displayItem.level);
            if (expTemplate == null)
                return;

            guiLinker.materialAmount1.text = ContentHelper.Etc.changeNormalColor(string.Format("{0}/{1}", ownedAmount1, expTemplate.mythMaterialAmount1.ToString()), amountColor1);

            guiLinker.materialAmount2.text = ContentHelper.Etc.changeNormalColor(string.Format("{0}/{1}", ownedAmount2, expTemplate.mythMaterialAmount2.ToString()), amountColor2);

            guiLinker.cost.text = ContentHelper.Etc.changeNormalColor(Rs2.L10n.toIntString(expTemplate.mythGoldCost), Singleton<Account>.instance.gold < expTemplate.mythGoldCost ? Color.red : Color.white);
        }

        /// <summary>
        /// Each item receives the selected code and decides for itself whether to show its
        /// highlight.
        /// </summary>
        void setSelectEffect(uint code)
        {
            for (int i = 0; i < _optionItemList.Count; i++)
            {
                _optionItemList[i].enableSelectEffect(code);
            }
        }

        /// <summary>
        /// Maps the template's MythCategory to the matching EquipSlot test. Any other category
        /// value returns false, so that template is never listed.
        /// </summary>
        bool compareEquipType(uint type)
        {
            if(type == (uint)Rs2.Protocol.MythCategory.weapon)
            {
                return EquipSlot.isWeapon(_displayItem.equipType);
            }
            else if (type == (uint)Rs2.Protocol.MythCategory.gear)
            {
                return EquipSlot.isGear(_displayItem.equipType);
            }
            else if (type == (uint)Rs2.Protocol.MythCategory.accessory)
            {
                return EquipSlot.isAccessory(_displayItem.equipType);
            }

            return false;
        }

        bool isShortageMaterial()
        {
            if (isShortageMaterial1() || isShortageMaterial2())
                return true;

            return false;
        }

        int getManaShard(DataCode.Value code)
        {
            return Singleton<Account>.instance.getManaShard(code);
        }

        /// <summary>
        /// A shortage exists only when the required amount exceeds the owned amount, so an exact
        /// match passes. The ExpTable row is looked up again on every call.
        /// </summary>
        bool isShortageMaterial1()
        {
            int ownedAmount1 = getManaShard((DataCode.Value)(int)_curOptionTemplate.additionMaterial1);
            ExpTemplate expTemplate = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByLevel(_displayItem.level);

            if (expTemplate.mythMaterialAmount1 > ownedAmount1)
                return true;

            return false;
        }

        bool isShortageMaterial2()
        {
            int ownedAmount2 = getManaShard((DataCode.Value)(int)_curOptionTemplate.additionMaterial2);
            ExpTemplate expTemplate = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByLevel(_displayItem.level);

            if (expTemplate.mythMaterialAmount2 > ownedAmount2)
                return true;

            return false;
        }

        /// <summary>
        /// Dims the tooltip, then yields one frame per pass while the animation plays. If the
        /// animation is not playing at the first check, the loop exits at once. Afterwards it
        /// undims and calls upgradeEnd, which closes the popup.
        /// </summary>
        IEnumerator mythUpgradeCoroutine()
        {
            _curTooltip.mythEffectDim.SetActive(true);

            while(true)
            {
                if(mythUpgradeAnimation.isPlaying)
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }

            _curTooltip.mythEffectDim.SetActive(false);
            upgradeEnd();
        } 

        /// <summary>
        /// Returns true when the account has less gold than the cost for the item's level, meaning
        /// the gold is short.
        /// </summary>
        bool checkGold()
        {
            ExpTemplate expTemplate = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByLevel(_displayItem.level);

            return Singleton<Account>.instance.gold < expTemplate.mythGoldCost;
        }

        /// <summary>
        /// Sends the account id, the item id and the selected option code. On failure the error
        /// handler receives the retry callback and the item is left unchanged. On success the local
        /// item gains one rarity step, its fourth option slot gets the chosen code, and its enchant
        /// resets to 0.
        /// </summary>
        void reqMythUpgrade()
        {
            MonoSingleton<SessionManager>.instance.myth(Singleton<Account>.instance.id, _displayItem.itemId, (int)_curOptionTemplate.optionCode, (RequestResultCode requestResultCode, Protocol.PublicResult value, System.Action retryCallback) =>
            {
                if (!SessionManager.isOK(requestResultCode))
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                    return;
                }

                _displayItem.rarity = (byte)(_displayItem.rarity + 1);
                _displayItem.options[3] = (DataCode.Value)(int)_curOptionTemplate.optionCode;
                _displayItem.enchant = 0;

                mythUpgradeEffect.SetActive(true);

                // The effect and its coroutine start before the ExpTable lookup. If the row is
                // missing, the effect still plays but gold and shards are not updated.
                _upgradeCoroutine = StartCoroutine(mythUpgradeCoroutine());

                ExpTemplate expTemplate = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByLevel(_displayItem.level);
                if (expTemplate == null)
                    return;

                // The account's gold is set from the result value in the server reply.
                MonoSingleton<ContentManager>.instance.setGoldwithUIEffect((uint)value.result);

                // Deducts exactly the required amounts shown in setMaterial for the item's level.
                Singleton<Account>.instance.decreaseManaShard((DataCode.Value)(int)_curOptionTemplate.additionMaterial1, (int)expTemplate.mythMaterialAmount1);
                Singleton<Account>.instance.decreaseManaShard((DataCode.Value)(int)_curOptionTemplate.additionMaterial2, (int)expTemplate.mythMaterialAmount2);
            });
        }

        public void gevClose()
        {
            if (mythUpgradeAnimation.isPlaying)
                return;

            if (eventClose != null)
                eventClose(null);
        }

        /// <summary>
        /// Checks run in order: animation, selection, materials, gold. If both materials and gold
        /// are short, only the shortage popup appears.
        /// </summary>
        public void gevUpgrade()
        {
            if (mythUpgradeAnimation.isPlaying)
                return;

            if (_curOptionTemplate == null)
                return;

            if (isShortageMaterial())
            {
                _mythShortageMaterialPopup.SetActive(true);
                _mythShortageMaterial.openShortageMaterialPopup(_curOptionTemplate, _displayItem.level);
                return;
            }

            if (checkGold())
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"), null);
                return;
            }

            _mythUpgradePopup.SetActive(true);
            _mythUpgrade.openMythUpgradePopup(_curOptionTemplate);
        }

        /// <summary>
        /// A reused page restarts at page 0. Otherwise the page is loaded under addRoot and
        /// initialised for the mythItem category. The key is stored either way, so the page will
        /// not open by itself again.
        /// </summary>
        public void gevHelpPage()
        {
            if (helpPage != null)
            {
                helpPage.setStartPage(0);
                helpPage.gameObject.SetActive(true);
            }
            else
            {
                GameObject helpPagePrefab = MonoSingleton<ResourceManager>.instance.loadTutorialPrefab(guiHelpPage.prefabName);

                GameObject helpPageObj = NGUITools.AddChild(guiHelpPage.addRoot, helpPagePrefab);

                if (null != helpPageObj)
                {
                    helpPage = helpPageObj.GetComponent<HelpPage>();
                    helpPage.initialize(Rs2.Protocol.TutorialCategory.mythItem, 0);
                }
            }

            PlayerPrefs.SetString("MYTHITEMHELPPAGE", "1");
        }

        /// <summary>
        /// Shows the first material in the shared tooltip object as a new ConsumableItem built from
        /// the material's code. It returns early if no tooltip object is assigned.
        /// </summary>
        public void gevMaterial1()
        {
            if (materialTooltip == null)
                return;

            materialTooltip.SetActive(true);

            DataCode.Value dataCode = (DataCode.Value)(int)_curOptionTemplate.additionMaterial1;

            ItemTooltip tooltip = materialTooltip.GetComponent<ItemTooltip>();
            tooltip.display(new Rs2.ConsumableItem(dataCode), null, Singleton<Rs2.Account>.instance.activeAvatar, Rs2.TooltipSource.CharacterSlot);
        }

        public void gevMaterial2()
        {
            if (materialTooltip == null)
                return;

            materialTooltip.SetActive(true);

            DataCode.Value dataCode = (DataCode.Value)(int)_curOptionTemplate.additionMaterial2;

            ItemTooltip tooltip = materialTooltip.GetComponent<ItemTooltip>();
            tooltip.display(new Rs2.ConsumableItem(dataCode), null, Singleton<Rs2.Account>.instance.activeAvatar, Rs2.TooltipSource.CharacterSlot);
        }
    }
}
