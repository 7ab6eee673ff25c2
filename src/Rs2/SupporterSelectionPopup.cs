/*
 * A popup that lets the player pick one supporter from a selection group tied to a consumable post
 * item, then claim it. setSelectionInfo resets the pick, finds the group through the item's
 * template and starts a coroutine that fills the grid with one card per entry that has an NPC
 * template. Clicking a card fills the status panel and records the selection and NPC codes.
 * gevSelectSupporter then acts on the payment type set through setSelectionPayment: for Free it
 * shows a confirmation box, and on confirmation reqGetItemFree sends the pick to the server,
 * closes the popup and passes the received item to the caller's callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Rs2
{
    public class SupporterSelectionPopup : MonoBehaviour
    {
        /// <summary>
        /// The status panel is hidden whenever new selection info is set and is shown again on the
        /// first card click.
        /// </summary>
        [SerializeField] private GUISupporterStatus guiStatus;
        [SerializeField] private UIScrollView       scrollView = null;
        [SerializeField] private GridController     gridController = null;
        [SerializeField] private UILabel            popupTitle = null;
        [SerializeField] private UILabel            selectButtonLabel = null;

        //--------------------------------------------

        private Action<PostItem, Protocol.ReceivedPostItem> _getPostItem = null;

        /// <summary>
        /// Holds the table's group list until updateContent runs, then the filtered list whose
        /// indices line up with the grid cards.
        /// </summary>
        private List<SelectionTemplate> _selectionSupporters = null;

        /// <summary>
        /// Kept so gevClose can stop a grid fill that is still running.
        /// </summary>
        private Coroutine _updateContentCoroutine = null;

        private PostItem _postItem = null;

        /// <summary>
        /// Both codes are Invalid until a card is clicked; gevSelectSupporter tests
        /// _selectedNpcCode to tell whether anything has been chosen.
        /// </summary>
        private DataCode.Value _selectionCode;
        private DataCode.Value _selectedNpcCode;

        private SelectionPayment _selectionPayment;


		//--------------------------------------------
		public SupporterSelectionPopup () {}


        //--------------------------------------------
        private void	Awake()
        {
            GUIDepthObject guiDepthObject = gameObject.GetComponent<GUIDepthObject>();
            if (null != guiDepthObject) {
                // The null check lets the popup work without a GUIDepthObject, in which case there
                // is simply no external close hook.
                guiDepthObject.closeEvent = CloseEvent;
            }
        }


        //--------------------------------------------
        public void setSelectionInfo(DataCode.Value consumableItemCode, PostItem postItem, Action<PostItem, Protocol.ReceivedPostItem> getPostItem)
        {
            // Clears the previous pick, so a reused popup starts with nothing selected and the
            // select button shows the no-selection message.
            guiStatus.baseObject.SetActive(false);
            _selectionCode = DataCode.Value.Invalid;
            _selectedNpcCode = DataCode.Value.Invalid;

            _getPostItem = getPostItem;
            ConsumableItemTemplate consumableItemTemplate = ConsumableItemTable.instance.getTemplate(consumableItemCode);
            popupTitle.text = L10n.getDataCodeName(consumableItemTemplate.consumableItemCode);

            _selectionSupporters = SelectionTable.instance.getGroup(consumableItemTemplate.groupIndex);
            // When the group is missing, the method stops before _postItem is stored and before
            // the grid is refilled.
            if (null == _selectionSupporters)	return;

            _postItem = postItem;
            
            // The handle is stored so that closing the popup can cancel a fill that is still in
            // progress.
            _updateContentCoroutine = StartCoroutine(updateContent());
        }

        //--------------------------------------------
        public void setSelectionPayment(SelectionPayment payment)
        {
            _selectionPayment = payment;
        }

        //--------------------------------------------
        private IEnumerator updateContent()
        {
            gridController.removeAllItem();
            // Yields one frame between clearing the grid and adding the new cards.
            yield return null;

            // The group list is the table's own, so the shown entries go to a new list.
            List<SelectionTemplate> groupSupporters = _selectionSupporters;
            List<SelectionTemplate> shownSupporters = new List<SelectionTemplate>();
            _selectionSupporters = shownSupporters;

	        for (int i = 0; i < groupSupporters.Count; ++i)
	        {
	            NpcTemplate npcTemplate    = NpcTable.instance.getTemplate(groupSupporters[i].targetItemCode);
	            // Entries with a missing template get no card and are left out of the list, so
	            // grid indices keep matching list indices in fillSupporterInfo.
	            if (null == npcTemplate) continue;

	            shownSupporters.Add(groupSupporters[i]);
	            GameObject	contentsGObj = gridController.addItem(true);
	            SupporterCardItem	supporterCardItem = contentsGObj.GetComponent<SupporterCardItem>();
	            supporterCardItem.updateSupporterContents(npcTemplate, null, true);

	            contentsGObj.GetComponent<GridItemClick>().eventClicked += doSelect;

	            // Yields a frame after every fourth group position (i = 3, 7, 11, ...), so card
	            // creation is spread over frames. Because the count is by group position, a
	            // skipped entry at such a position also skips that yield.
	            if (0 == (i+1) % 4) yield return null;
	        }

            // Runs only after every card has been added, moving the scroll view back to its start.
            scrollView.ResetPosition();
        }


        //--------------------------------------------
        private void	doSelect(int index)
        {
            fillSupporterInfo(index);
        }

        //--------------------------------------------
        private void	fillSupporterInfo(int index)
        {	
            // The panel was hidden in setSelectionInfo, so the first click makes it visible.
            if (!guiStatus.baseObject.activeInHierarchy)
            {
                guiStatus.baseObject.SetActive(true);
            }

            NpcTemplate npcTemplate = NpcTable.instance.getTemplate(_selectionSupporters[index].targetItemCode);
            guiStatus.avatarCard.updateSupporterContents(npcTemplate, null, true);
            setNpcStatus(npcTemplate);    

            // The selection code is what the server request sends; the NPC code drives the
            // validity check and the confirmation text.
            _selectionCode = _selectionSupporters[index].selectionCode;
            _selectedNpcCode = npcTemplate.npcCode;
        }


        //--------------------------------------------
        private void	setNpcStatus(NpcTemplate npcTemplate)
        {       
            guiStatus.weaponLabel.text    = EquipType.getString(npcTemplate.mainWeaponUseType);
            guiStatus.typeIcon.spriteName = ContentHelper.Supporter.getMarkByType(npcTemplate.roleType);
            guiStatus.attributeIcon.spriteName = Elements.getIconName(npcTemplate.elementType);
            guiStatus.typeLabel.text      = string.Format("{0} {1}", SubRoleType.getString(npcTemplate.subRoleType), RoleType.getString(npcTemplate.roleType));
            guiStatus.subWeaponLabel.text = EquipType.getString(npcTemplate.subWeaponUseType);
            guiStatus.attributeLabel.text = ContentHelper.Etc.getElementName(npcTemplate.elementType, true);
        }

        //--------------------------------------------
        private void getItemFree()
        {
            // Branches on whether the chosen code has an NPC template: with one, the summon-style
            // selection box is shown, otherwise the generic free-item box. Both paths call
            // reqGetItemFree only on PurchaseOk, so any other action leaves the popup as it is.
            NpcTemplate npcTemplate = NpcTable.instance.getTemplate(_selectedNpcCode);
            if (npcTemplate != null)
            {
                MonoSingleton<CommonPayBox>.instance.getItemFreeSummonSelection(_selectedNpcCode,
                                                                   L10n.getDataCodeName(_selectedNpcCode),
                                                                   L10n.getText("txt_msg_selection_selected"),
                                                                   L10n.getText("txt_ui_selection_getitem"),
                                                                   (action) =>
                                                                         {
                                                                             if (action == PaymentMessageBoxAction.PurchaseOk)
                                                                             {
                                                                                 reqGetItemFree();
                                                                             }
                                                                         });
            }
            else
            {
                MonoSingleton<CommonPayBox>.instance.getItemFree(_selectedNpcCode,
                                                               L10n.getDataCodeName(_selectedNpcCode),
                                                               L10n.getText("txt_msg_selection_selected"),
                                                               L10n.getText("txt_ui_selection_getitem"),
                                                               (action) =>
                                                                     {
                                                                         if (action == PaymentMessageBoxAction.PurchaseOk)
                                                                         {
                                                                             reqGetItemFree();
                                                                         }
                                                                     });
            }
        }

        //--------------------------------------------
        private void reqGetItemFree()
        {
            // Sends the account id, the post's id and the selection code; _postItem must already
            // have been set by setSelectionInfo.
            MonoSingleton<SessionManager>.instance.receiveSelectionCoupon(Singleton<Account>.instance.id, _postItem.postData.postId, _selectionCode,
                                                                          (requestResultCode, value, retryCallback) => 
                                                                          {
                                                                              if (SessionManager.isOK(requestResultCode))
                                                                              {
                                                                                  // A success reply with a null value leaves the popup
                                                                                  // open and does not call the callback.
                                                                                  if (value != null)
                                                                                  {
                                                                                      // The popup closes before the callback runs, so the
                                                                                      // caller handles the received item with this popup
                                                                                      // already hidden.
                                                                                      gevClose();
                                                                                      _getPostItem.Invoke(_postItem, value);
                                                                                  }
                                                                              }
                                                                              else
                                                                              {
                                                                                  MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                                                                              }
                                                                          });
        }


        //--------------------------------------------
		public void	gevSelectSupporter()
		{
            // Only a card click sets _selectedNpcCode, so this test stands for "the player has
            // picked a supporter".
            if (DataCode.isValid(_selectedNpcCode))
            {
                switch (_selectionPayment)
                {
                    case SelectionPayment.Free:
                    {
                        getItemFree();
                        break;
                    }
                    case SelectionPayment.SinglePay:
                    case SelectionPayment.MultiplePay:
                    {
                        break;
                    }
                }
            }
            else
            {
                // Pressing select before clicking any card shows the no-selection message, and its
                // callback does nothing.
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_selection_null"), (action) => {});
            }
		}


        //--------------------------------------------
        public void gevClose()
        {
            gameObject.SetActive(false);
            // The handle is cleared after stopping, so a second close skips StopCoroutine.
            if (null != _updateContentCoroutine)
            {
                StopCoroutine(_updateContentCoroutine);
                _updateContentCoroutine = null;
            }		
        }


        //--------------------------------------------
        private void    CloseEvent()
        {
            gevClose();
        }
    }
}
