/*
 * A Unity popup for the myth option stored at index 3 of an equipment item's options list, with
 * three tabs: amplification, option change and option info. openMythOptionPopup stores the item
 * and its tooltip, then updateContents toggles the tab roots and fills the chosen tab from the
 * data tables and the account's shard counts. The amplify and change buttons check materials and
 * currency, then send a request through SessionManager. On success the callback writes the new
 * option code back into the item, adjusts local shard counts and currency, and refreshes both the
 * tooltip and this popup. _curOptionTemplate is shared by the option-change selection, the
 * material tooltips and the amplification tab, so whichever of these ran last decides what it
 * holds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rs2;

namespace Rs2
{
    public class DialogMythOptionPopup : MonoBehaviour
    {
	    /// <summary>
	    /// Raised with a null argument by gevClose; popupClose only deactivates the object and does
	    /// not raise it.
	    /// </summary>
	    public event Action<string> eventClose;

	    [SerializeField] private GridController gridCtrlr = null;
	    [SerializeField] private UIScrollView scrollView = null;
	    [SerializeField] private MythOptionGUI guiLinker = null;
	    [SerializeField] private GameObject materialTooltip = null;
	    
	    public GUIHelpPage guiHelpPage;
	    public GameObject additionObject = null;
	    public GameObject optionChangeObject = null;
	    public GameObject optioninfoObject = null;

	    /// <summary>
	    /// Keeps the last shown tab across openings, so reopening returns to it; before any tab
	    /// button is used it holds the enum's default value.
	    /// </summary>
	    private MythPopupTabType _tapType;
	    private EquipmentItem _displayItem = null;
        private List<MythOptionTemplate> _mythOptionList = null;
        private List<MythOptionItem> _optionItemList = null;
        /// <summary>
        /// Last template passed to setMaterial or selectedItem; the change request sends its
        /// optionCode and the material buttons read its materials.
        /// </summary>
        private MythOptionTemplate _curOptionTemplate = null;
        private ItemTooltip _curTooltip = null;
	    private HelpPage helpPage = null;

	    /// <summary>
	    /// A null item is ignored and leaves the previous item and tooltip in place.
	    /// </summary>
	    public void openMythOptionPopup(EquipmentItem item, ItemTooltip tooltip)
	    {
		    if (null != item)
		    {
			    _displayItem = item;
			    initialization();
			    _curTooltip = tooltip;
			    updateContents(_tapType);
		    }
	    }

	    /// <summary>
	    /// Called through each grid entry's eventSelected; it fills the change tab's material
	    /// widgets and highlights the entry whose code matches.
	    /// </summary>
	    public void selectedItem(MythOptionTemplate optionTemp)
	    {
		    if (null != optionTemp)
		    {
			    _curOptionTemplate = optionTemp;
			    setMaterial(optionTemp, guiLinker.optionChange);
                setSelectEffect(optionTemp.optionCode);
		    }
	    }

	    public void popupClose()
	    {
		    gameObject.SetActive(false);
	    }

	    /// <summary>
	    /// Resets the selection but keeps the list instance, which setOption later clears.
	    /// </summary>
	    private void initialization()
	    {
		    _curOptionTemplate = null;
		    
		    if (null == _optionItemList)
		    {
			    _optionItemList = new List<MythOptionItem>();
		    }
	    }

	    /// <summary>
	    /// Each case shows exactly one of the three tab roots before filling it; an enum value
	    /// outside these three cases changes nothing.
	    /// </summary>
	    private void updateContents(MythPopupTabType tapType)
	    {
		    _tapType = tapType;

		    switch (tapType)
		    {
			    case MythPopupTabType.EnhanceOption:
				    additionObject.SetActive(true);
                    optioninfoObject.SetActive(false);
				    optionChangeObject.SetActive(false);
				    setAmplificationInfo();
				    break;
			    case MythPopupTabType.ChangeOption:
				    additionObject.SetActive(false);
                    optioninfoObject.SetActive(false);
				    optionChangeObject.SetActive(true);
				    setOption();
				    break;
			    case MythPopupTabType.OptionInfo:
				    additionObject.SetActive(false);
                    optioninfoObject.SetActive(true);
				    optionChangeObject.SetActive(false);
				    setOptionInfo();
				    break;
		    }
	    }

	    /// <summary>
	    /// Renders the current step, then the next step in the group with its success rate, bonus
	    /// chance, materials and gold cost. With no next step or no enhance entry,
	    /// setAmplificationInfoNull switches the tab to its max state.
	    /// </summary>
	    private void setAmplificationInfo()
	    {
		    DataCode.Value curCode = _displayItem.options[3];
		    MythOptionTemplate curTemplate = BaseDataTable<MythOptionTable, MythOptionTemplate, DataCode.Value>.instance.getTemplate(curCode);

            if (null == curTemplate)
            {
                return;
            }

            // If no template matches the current code, the method returns before this point and
            // the tab keeps whatever text it showed before.
            guiLinker.addition.optionInfo.text = string.Format("{0}{1} : {2}\n", curTemplate.additionRate, L10n.getText("txt_ui_myth_amplification_step"), getBuffInfo(curCode));

            // The scroll widgets are reset to the deactivated state on every render, which is how
            // enableScroll(false) cancels an active scroll.
            guiLinker.addition.scrollAmount.text = Singleton<Account>.instance.getManaShard(ConsumableItemType.ManaShardType.BlessScroll).ToString();
            guiLinker.addition.scrollLabel.text = L10n.getText("txt_ui_deactivate");
            guiLinker.addition.scrollActive.SetActive(false);

            MythOptionTemplate nextTemplate = BaseDataTable<MythOptionTable, MythOptionTemplate, DataCode.Value>.instance.getNextTemplateGroup(curCode);

            if (null == nextTemplate)
            {
                 setAmplificationInfoNull();
                 return;
            }

            // The enhance table is looked up with the current step's additionRate cast to a code,
            // not with the option code itself.
            MythOptionEnhanceTemplate enhanceData = BaseDataTable<MythOptionEnhanceTable, MythOptionEnhanceTemplate, DataCode.Value>.instance.getTemplate((DataCode.Value)(int)curTemplate.additionRate);

            if (null == enhanceData)
            {
                 setAmplificationInfoNull();
                 return;
            }

            guiLinker.addition.nextOptionInfo.text = string.Format("{0}{1} : {2}\n", nextTemplate.additionRate, L10n.getText("txt_ui_myth_amplification_step"), getBuffInfo((DataCode.Value)(int)nextTemplate.optionCode));
            guiLinker.addition.nextOptionArrow.SetActive(true);

            guiLinker.addition.chance.text = string.Format("{0}%", enhanceData.enhanceRate);
            guiLinker.addition.addChance.text = string.Format("{0}%", _displayItem.revisionPoint);

            // setMaterial also stores nextTemplate in _curOptionTemplate, so the material buttons
            // on this tab show the next step's materials.
            setMaterial(nextTemplate, guiLinker.addition.material);

            guiLinker.addition.goldCostIcon.SetActive(true);
            guiLinker.addition.material.cost.text = nextTemplate.goldCost.ToString().toIntString();
            // The cost label is moved aside for the gold icon here and moved back to zero in
            // setAmplificationInfoNull.
            guiLinker.addition.material.cost.transform.localPosition = new Vector3(13f, 0f, 0f);
            guiLinker.addition.goldCostButton.enabled = true;
	    }

	    /// <summary>
	    /// Builds one line per template in the current option's group. For a group of three steps,
	    /// the label gets three lines of step value, step label and buff text.
	    /// </summary>
	    private void setOptionInfo()
	    {
		    DataCode.Value curCode = _displayItem.options[3];
		    MythOptionTemplate curTemplate = BaseDataTable<MythOptionTable, MythOptionTemplate, DataCode.Value>.instance.getTemplate(curCode);

		    if (DataCode.Value.null_ == curCode || null == curTemplate)
		    {
			    return;
		    }

		    string optionInfo = string.Empty;
		    List<MythOptionTemplate> optionTemplates = BaseDataTable<MythOptionTable, MythOptionTemplate, DataCode.Value>.instance.getTemplateGroup(curCode);
		   
		    for (int i = 0; i < optionTemplates.Count; ++i)
		    {
			    string buffInfo = getBuffInfo((DataCode.Value) (int) optionTemplates[i].optionCode);
			    optionInfo += string.Format("{0}{1} : {2}\n", optionTemplates[i].additionRate, L10n.getText("txt_ui_myth_amplification_step"), buffInfo);
		    }

		    guiLinker.optioninfo.info.text = optionInfo;
	    }

	    /// <summary>
	    /// Rebuilds the change list from base-step templates only (additionRate 0) that fit the
	    /// item's equipment category, and marks entries in the item's current group as _prevOption.
	    /// </summary>
	    private void setOption()
	    {
		    gridCtrlr.removeAllItem();
		    _optionItemList.Clear();
		    _curOptionTemplate = null;

		    MythOptionTemplate curTemplate = BaseDataTable<MythOptionTable, MythOptionTemplate, DataCode.Value>.instance.getTemplate(_displayItem.options[3]);

		    if (null == curTemplate)
		    {
			    return;
		    }

		    foreach (object obj in BaseDataTable<MythOptionTable, MythOptionTemplate, DataCode.Value>.instance.templates)
		    {
			    MythOptionTemplate template = obj as MythOptionTemplate;

                if (null != template && template.additionRate == 0 && compareEquipType(template.equipCategory))
			    {
				    GameObject spwanItem = gridCtrlr.addItem(false);
				    MythOptionItem spawnitemCtrlr = spwanItem.GetComponent<MythOptionItem>();
				    spawnitemCtrlr.eventSelected += selectedItem;
                    spawnitemCtrlr._prevOption = (template.groupId == curTemplate.groupId);
                    spawnitemCtrlr.setItem(template);
                    _optionItemList.Add(spawnitemCtrlr);
			    }
		    }

		    // Preselects the first entry outside the current group through gevClicked; if every
		    // entry is in the current group, _curOptionTemplate stays null and reqOptionChange
		    // returns early.
		    for (int i = 0; i < _optionItemList.Count; ++i)
		    {
			    if (false == _optionItemList[i]._prevOption)
			    {
				    _optionItemList[i].gevClicked();
				    break;
			    }
		    }

		    gridCtrlr.reposition();

		    guiLinker.optionChange.cost.text = PropertyTable.getUint32("cost.gear.transcend.option.change.cash").ToString().toIntString();
	    }

	    /// <summary>
	    /// Category 1 matches weapons, 2 gear and 3 accessories; any other category value matches
	    /// nothing.
	    /// </summary>
	    private bool compareEquipType(uint type)
	    {
		    if (2 == type)
		    {
			    return EquipSlot.isGear(_displayItem.equipType);
		    }
		    else if (3 == type)
		    {
			    return EquipSlot.isAccessory(_displayItem.equipType);
		    }
		    else if(1==type)
		    {
			    return EquipSlot.isWeapon(_displayItem.equipType);
		    }
		    return false;
	    }
	    
	    /// <summary>
	    /// Shows "have/need" for both materials, red when short. For example, holding 3 of a shard
	    /// with 5 required shows "3/5" in red.
	    /// </summary>
	    private void setMaterial(MythOptionTemplate template, MythMaterialGUI materialgui)
	    {
		    int haveShardAmount1 = getManaShard((DataCode.Value)(int)template.additionMaterial1);
		    int haveShardAmount2 = getManaShard((DataCode.Value)(int)template.additionMaterial2);

		    materialgui.materialAmount1.text = ContentHelper.Etc.changeNormalColor(string.Format("{0}/{1}", haveShardAmount1, template.materialAmount1.ToString()), isShortageMaterial1(template) ? Color.red : Color.white);
		    materialgui.materialAmount2.text = ContentHelper.Etc.changeNormalColor(string.Format("{0}/{1}", haveShardAmount2, template.materialAmount2.ToString()), isShortageMaterial2(template) ? Color.red : Color.white);
		    materialgui.materialSprite1.spriteName = ContentHelper.Item.getIconName((DataCode.Value)(int)template.additionMaterial1);
		    materialgui.materialSprite2.spriteName = ContentHelper.Item.getIconName((DataCode.Value)(int)template.additionMaterial2);
            _curOptionTemplate = template;
	    }

        /// <summary>
        /// Each entry receives the code and decides for itself whether to show the effect.
        /// </summary>
        private void setSelectEffect(uint code)
        {
            for (int i = 0; i < _optionItemList.Count; ++i)
            {
                _optionItemList[i].enableSelectEffect(code);
            }
        }

	    private int getManaShard(DataCode.Value code)
	    {
		    return Singleton<Account>.instance.getManaShard(code);
	    }

	    /// <summary>
	    /// Maps an option code to its equip option entry, then finds the buff by its label and
	    /// returns that buff's localized description.
	    /// </summary>
	    private string getBuffInfo(DataCode.Value mythoptioncode)
	    {
		    EquipOptionTemplate optionTemp = BaseDataTable<EquipOptionTable, EquipOptionTemplate, DataCode.Value>.instance.getTemplate(mythoptioncode);
		    BuffTemplate buffTemp = BaseDataTable<BuffTable, BuffTemplate, DataCode.Value>.instance.getTemplateByLabel(optionTemp.entry.buff_code);
		    return L10n.getDataCodeDesc(buffTemp.buffCode);
	    }

	    /// <summary>
	    /// The max state: next-step text, arrow, gold icon, cost button, material widgets and
	    /// chance labels are cleared or disabled, and the cost label reads the max text.
	    /// </summary>
	    private void setAmplificationInfoNull()
	    {
		    guiLinker.addition.nextOptionInfo.text = string.Empty;
		    guiLinker.addition.nextOptionArrow.SetActive(false);
		    guiLinker.addition.goldCostIcon.SetActive(false);
		    guiLinker.addition.goldCostButton.enabled = false;

		    guiLinker.addition.material.cost.text = L10n.getText("txt_ui_max");
		    guiLinker.addition.material.cost.transform.localPosition = Vector.zero3;
		    guiLinker.addition.material.materialAmount1.text = string.Empty;
		    guiLinker.addition.material.materialAmount2.text = string.Empty;
		    guiLinker.addition.material.materialSprite1.spriteName = string.Empty;
		    guiLinker.addition.material.materialSprite2.spriteName = string.Empty;

		    guiLinker.addition.addChance.text = string.Empty;
		    guiLinker.addition.chance.text = string.Empty;
	    }
	    
	    /// <summary>
	    /// Enabling needs at least one scroll, a next step and a Yes answer; it only changes the
	    /// display, and reqAmplification later reads scrollActive to decide whether to send the
	    /// bless flag. Disabling re-renders the tab.
	    /// </summary>
	    private void enableScroll(bool enable)
	    {
		    int scrollAmount = Singleton<Account>.instance.getManaShard(ConsumableItemType.ManaShardType.BlessScroll);

		    if (scrollAmount > 0)
		    {
			    if (enable)
			    {
				    if (canNextAmplification(_displayItem.options[3]))
				    {
					    MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_ui_myth_active_scroll"),
						    result =>
						    {
							    if (result == MessageBoxAction.Yes)
							    {
								    // The shown count is one less than the amount read before the
								    // dialog opened; the account value itself is not changed here.
								    guiLinker.addition.scrollAmount.text = (scrollAmount - 1).ToString();
								    guiLinker.addition.scrollLabel.text = L10n.getText("txt_ui_activated");
								    guiLinker.addition.chance.text = "100%";
								    guiLinker.addition.scrollActive.SetActive(enable);
							    }
						    });
				    }
			    }
			    else
			    {
				    setAmplificationInfo();
			    }
		    }
		    else
		    {
			    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_myth_haveno_scroll"), null);
		    }
	    }

	    /// <summary>
	    /// Passes the local count minus curAmount. For example, holding 10 with curAmount 7 passes
	    /// 3, so curAmount is treated as the count remaining after the request. A null_ code is
	    /// skipped.
	    /// </summary>
	    private void decreaseMaterial(DataCode.Value code, int curAmount)
	    {
		    if (DataCode.Value.null_ != code)
		    {
			    int getAmount = Singleton<Account>.instance.getManaShard(code);
			    int leftOver = getAmount - curAmount;
			    Singleton<Account>.instance.decreaseManaShard(code, leftOver);
		    }
	    }
	    
	    private bool canNextAmplification(DataCode.Value code)
	    {
		    MythOptionTemplate template = BaseDataTable<MythOptionTable, MythOptionTemplate, DataCode.Value>.instance.getNextTemplateGroup(code);
		    if (null == template)
		    {
			    return false;
		    }
		    return true;
	    }
	    
	    private bool isShortageMaterial1(MythOptionTemplate template)
	    {
		    int haveAmount = getManaShard((DataCode.Value)(int)template.additionMaterial1);
		    if (template.materialAmount1 > haveAmount)
		    {
		        return true;
		    }

	        return false;
	    }
	    
	    private bool isShortageMaterial2(MythOptionTemplate template)
	    {
		    int haveAmount = getManaShard((DataCode.Value)(int)template.additionMaterial2);
		    if (template.materialAmount2 > haveAmount)
		    {
			    return true;
		    }

		    return false;
	    }

        /// <summary>
        /// Passed as the callback to the tooltip's success and fail effects. It refreshes the
        /// tooltip and redraws the amplification tab only when that tab is the one showing.
        /// </summary>
        private void AmplificationResult()
	    {
		    if (_curTooltip != null)
		    {
                _curTooltip.inventorySlotUpdate(true);
                _curTooltip.updateItemInfo(_displayItem);
		    }

            if (MythPopupTabType.EnhanceOption == _tapType)
            {
                setAmplificationInfo();
            }
	    }
	    
	    /// <summary>
	    /// Guards in order: a selection exists, no option effect is playing, both materials
	    /// suffice, and the account has enough cash for the configured change cost. The first
	    /// failing check shows its message and stops.
	    /// </summary>
	    private void reqOptionChange()
	    {
		    if (null == _curOptionTemplate)
		    {
			    return;
		    }

		    if (_curTooltip.mythOptionEffect.isPlaying == false)
		    {
			    if (isShortageMaterial1(_curOptionTemplate))
			    {
				    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_myth_cant_material_shortage"), null);
			    }
			    else if (isShortageMaterial2(_curOptionTemplate))
			    {
				    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_myth_cant_material_shortage"), null);
			    }
			    else
			    {
				    uint cost = PropertyTable.getUint32("cost.gear.transcend.option.change.cash");

				    if (Singleton<Account>.instance.cash < cost)
				    {
					    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_prefix_not_enough_cash"), null);
				    }
				    else
				    {
					    MonoSingleton<SessionManager>.instance.mythChangeOption(Singleton<Account>.instance.id, _displayItem.itemId, (int)_curOptionTemplate.optionCode,
						    (requestResultCode, value, retryCallback) =>
						    {
							    if (SessionManager.isOK(requestResultCode))
							    {
								    _displayItem.options[3] = (DataCode.Value)value.option;
								    // The local cash is reduced by value.cash. For example, 500
								    // cash with value.cash 100 pushes 400.
								    ulong updateCash = Singleton<Account>.instance.cash - value.cash;
								    MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Cash, (UInt32)updateCash);

								    if (null != _curTooltip)
								    {
									    _curTooltip.inventorySlotUpdate(true);
									    _curTooltip.updateItemInfo(_displayItem);
									    _curTooltip.playOptionSuccessEffect(AmplificationResult);
								    }

								    decreaseMaterial((DataCode.Value)value.materialCode1, value.materialCount1);
								    decreaseMaterial((DataCode.Value)value.materialCode2, value.materialCount2);
								    // The list is rebuilt so the new option's group is marked as
								    // the previous option and another entry is preselected.
								    setOption();
							    }
							    else
							    {
								    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
							    }
						    });
				    }
			    }   
		    }
	    }
	    
	    /// <summary>
	    /// Does nothing unless a next step exists and no effect is playing. Materials and gold are
	    /// checked against the next step's template, because that is what the upgrade costs.
	    /// </summary>
	    private void reqAmplification()
	    {
		    if (null != _displayItem)
		    {
			    if (canNextAmplification(_displayItem.options[3]))
			    {
				    if (_curTooltip.mythOptionEffect.isPlaying == false)
				    {
					    MythOptionTemplate nextTemplate = BaseDataTable<MythOptionTable, MythOptionTemplate, DataCode.Value>.instance.getNextTemplateGroup(_displayItem.options[3]);

					    if (isShortageMaterial1(nextTemplate))
					    {
						    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_myth_cant_material_shortage"), null);
					    }
					    else if (isShortageMaterial2(nextTemplate))
					    {
						    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_myth_cant_material_shortage"), null);
					    }
					    else if (Singleton<Account>.instance.gold < nextTemplate.goldCost)
					    {
						    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"), null);
					    }
					    else
					    {
						    // The bless flag comes only from the scroll widget's state, set
						    // earlier by enableScroll.
						    int isbless = guiLinker.addition.scrollActive.activeSelf ? 1 : 0;
						    Account account = Singleton<Account>.instance;

						    MonoSingleton<SessionManager>.instance.mythAmplification(account.id, _displayItem.itemId, isbless, (requestResultCode, value, retryCallback) =>
							    {
								    if(SessionManager.isOK(requestResultCode))
								    {
									    if (null != _curTooltip)
									    {
										    // A result of 0 plays the fail effect; any other value
										    // plays the success effect, and both end in
										    // AmplificationResult.
										    if (value.result == 0)
											    _curTooltip.playOptionFailEffect(AmplificationResult);
										    else
											    _curTooltip.playOptionSuccessEffect(AmplificationResult);
									    }

									    _displayItem.options[3] = (DataCode.Value)value.option;
                                        _displayItem.revisionPoint = value.point;
									    MonoSingleton<ContentManager>.instance.setGoldwithUIEffect((uint)value.gold);

									    decreaseMaterial((DataCode.Value)value.materialCode1, value.materialCount1);
									    decreaseMaterial((DataCode.Value)value.materialCode2, value.materialCount2);

									    // The bless scroll is consumed only when it was requested.
									    if (isbless == 1)
										    decreaseMaterial((DataCode.Value)value.blessCode, value.blessCount);
								    }
								    else
								    {
									    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
								    }
							    });
					    }
				    }
			    }
		    }
	    }

	    /// <summary>
	    /// Closing is refused while the option effect plays, so the popup stays open until the
	    /// result animation finishes.
	    /// </summary>
	    public void gevClose()
	    {
		    if (_curTooltip.mythOptionEffect.isPlaying == false)
		    {
			    eventClose?.Invoke(null);
		    }
	    }

	    public void gevAdditionTab()
	    {
		    updateContents(MythPopupTabType.EnhanceOption);
	    }

	    public void gevOptionChangeTab()
	    {
		    updateContents(MythPopupTabType.ChangeOption);
	    }

	    public void gevOptioninfoTab()
	    {
		    updateContents(MythPopupTabType.OptionInfo);
	    }

	    /// <summary>
	    /// The change request is sent only after the player confirms with Yes.
	    /// </summary>
	    public void gevOptionChange()
	    {
		    MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_ui_myth_amplification_notice"), result =>
		    {
			    if (result == MessageBoxAction.Yes)
			    {
				    reqOptionChange();
			    }
		    });
	    }

	    /// <summary>
	    /// Flips the scroll state: an inactive scroll triggers the enable path and an active one
	    /// triggers the cancel path.
	    /// </summary>
	    public void gevScroll()
	    {
		    bool isActive = guiLinker.addition.scrollActive.activeSelf;
		    enableScroll(!isActive);
	    }

	    public void gevAmplification()
	    {
		    reqAmplification();
	    }

	    /// <summary>
	    /// The first call builds the help page from its prefab under addRoot and caches it; later
	    /// calls reuse it, reset it to page 0 and show it.
	    /// </summary>
	    public void gevHelpPage()
	    {
		    if (null != helpPage)
		    {
			    helpPage.setStartPage(0);
			    helpPage.gameObject.SetActive(true);
			    return;
		    }

		    GameObject prefab = MonoSingleton<ResourceManager>.instance.loadTutorialPrefab(guiHelpPage.prefabName);
		    GameObject helpPageSummary = NGUITools.AddChild(guiHelpPage.addRoot, prefab);

		    if (null != helpPageSummary)
		    {
			    helpPage = helpPageSummary.GetComponent<HelpPage>();
			    helpPage.initialize(Rs2.Protocol.TutorialCategory.mythItem, 0);
		    }
	    }

	    /// <summary>
	    /// Shows the first material of _curOptionTemplate, which may be the selected change option
	    /// or the next amplification step, whichever was set last.
	    /// </summary>
	    public void gevMaterial1()
	    {
		    if (null != _curOptionTemplate)
		    {
			    if (null != materialTooltip)
			    {
				    materialTooltip.SetActive(true);
				    ItemTooltip tooltip = materialTooltip.GetComponent<ItemTooltip>();
				    DataCode.Value code = (DataCode.Value)(int) _curOptionTemplate.additionMaterial1;
                    tooltip.display(new ConsumableItem(code), null, Singleton<Account>.instance.activeAvatar, TooltipSource.CharacterSlot);
			    }
		    }
	    }

	    /// <summary>
	    /// Same as gevMaterial1 but for the template's second material.
	    /// </summary>
	    public void gevMaterial2()
	    {
		    if (null != _curOptionTemplate)
		    {
			    if (null != materialTooltip)
			    {
				    materialTooltip.SetActive(true);
				    ItemTooltip tooltip = materialTooltip.GetComponent<ItemTooltip>();
				    DataCode.Value code = (DataCode.Value)(int) _curOptionTemplate.additionMaterial2;
                    tooltip.display(new ConsumableItem(code), null, Singleton<Account>.instance.activeAvatar, TooltipSource.CharacterSlot);
			    }
		    }
	    }

	    /// <summary>
	    /// Serialized holder for each tab's widgets, so the inspector can assign them on guiLinker.
	    /// </summary>
	    [Serializable]
	    public class MythOptionGUI
	    {
		    public OptionAdditionGUI addition;
		    public MythMaterialGUI optionChange;
		    public MythOptionInfoGUI optioninfo;
	    }
    }
}
