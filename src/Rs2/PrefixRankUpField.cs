/*
 * Runs the panel where prefix scrolls are placed into a fixed set of slots, priced by grade and
 * merged once every slot is filled. gevRankUpPrefix sends the slot item ids to ContentManager, and
 * the reply arrives through showRankUpEffect. That method plays an animation, and the animation
 * event handler then calls showPrefixResult. The result panel can close, reroll (answered through
 * showRerollResult) or confirm (answered through setPromotedPrefix). In tutorial mode a local
 * result is built and the server is skipped, and setBlock stops closing while work is in flight.
 */
using System.Collections;
using System.Collections.Generic;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public class PrefixRankUpField : MonoBehaviour
	{
		[SerializeField]
		private PrefixResult prefixResult;
		[SerializeField]
		private PrefixRankUpSlot[] rankUpSlots;

		[SerializeField]
		private UIButton rankUpBtn;
		[SerializeField]
		private string enableButtonSprite;
		[SerializeField]
		private string disableButtonSpirte;
		[SerializeField]
		private UIButton closeBtn;

		[SerializeField]
		private UILabel rankUpCostLabel;

		[SerializeField]
		private Animation effectAnimation;
		[SerializeField]
		private GuiAnimationEventHandler animationEventHandler;

		[SerializeField]
		private GameObject block;

		private DialogEquipment _dialogEquipment;
		/// <summary>
		/// Cost for the grade of the scroll added most recently, shown on the cost label; it is
		/// zero when no slot is filled.
		/// </summary>
		private int _rankUpCost;
		private PrefixData _resultData;
		/// <summary>
		/// Overwritten by each setItem, so it holds the grade of the last scroll added, and that
		/// grade is sent with the promote request.
		/// </summary>
		private PrefixData.Grade _currentGrade;
		[System.NonSerialized]
		private List<ulong> _resourceIds = new List<ulong>();

		/// <summary>
		/// While true, gevClose ignores closing, including the depth object's close event.
		/// </summary>
		private bool menuBlocked;
		#region tutorial
		private bool isPlayingTutorial
		{
			get 
			{
				return MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.prefixComposite);
			}
		}
		#endregion


		private void	Awake()
		{
			GUIDepthObject depthObj = GetComponent<GUIDepthObject>();
			// Sends the depth object's close event through gevClose so that the menuBlocked check
			// also covers it.
			depthObj.closeEvent = delegate
			{
				gevClose();
			};
		}

		public int getFilledSlotCount()
		{
			int count = 0;
			for(int i=0, length = this.rankUpSlots.Length; i < length; ++i)
			{
				if(!rankUpSlots[i].isEmpty)
				{
					count += 1;
				}
			}

			return count;
		}

		/// <summary>
		/// Returns -1 when every slot is filled, and setItem uses that to drop any extra scroll.
		/// </summary>
		public int getEmptyIndex()
		{
			for(int i=0, length = rankUpSlots.Length; i < length; ++i)
			{
				if(rankUpSlots[i].isEmpty)
				{
					return i;
				}
			}

			return -1;
		}

		public void	setBlock(bool blockScreen)
		{
			block.SetActive(blockScreen);
			this.menuBlocked = blockScreen;
		}

		public void open(DialogEquipment dialogEquipment)
		{
			for(int i=0, length = rankUpSlots.Length; i < length; ++i)
			{
				rankUpSlots[i].setDialoEquipment(dialogEquipment);
			}


			_dialogEquipment = dialogEquipment;

			resetItems();
		}

		/// <summary>
		/// The cost label is recomputed from this scroll's grade on every add. The rank-up button
		/// is unlocked only on the add that fills the last slot, and only during the tutorial or
		/// with enough gold; otherwise it stays locked from resetItems or removeItem.
		/// </summary>
		public void setItem(int prefixIndex, PrefixData data)
		{
			int emptyIndex = getEmptyIndex();
			if (emptyIndex != -1)
			{
				_currentGrade = data.prefixGrade;
				rankUpSlots[emptyIndex].setIcon(prefixIndex, data);
				
				_rankUpCost = PrefixRankUpCostRate.getCost(data.prefixGrade);
				rankUpCostLabel.text = L10n.toIntString(_rankUpCost);

				bool hasEnoughGold = Singleton<Account>.instance.hasEnoughPayment(PaymentMethod.Gold, (uint)_rankUpCost);
				// With three slots, for example, the second add counts two filled slots, which is
				// not three, so it returns before the button is unlocked.
				if (getFilledSlotCount() != rankUpSlots.Length)
				{
					return;
				}

				if (isPlayingTutorial || hasEnoughGold)
				{
					lockRankUpBtn(false);
				}
			}
		}

		public void removeItem(int prefixIndex)
		{
			// A prefixIndex that is in no slot makes the call do nothing.
			int slotIndex = getSlotIndex(prefixIndex);
			if (-1 == slotIndex)
			{
				return;
			}

			rankUpSlots[slotIndex].removeSlot();

			// The cost is cleared only when the last scroll leaves; otherwise the label keeps the
			// cost of the last scroll added.
			if (getFilledSlotCount() == 0)
			{
				_rankUpCost = 0;
				rankUpCostLabel.text = _rankUpCost.ToString();
			}

			lockRankUpBtn(true);
		}

		public void resetItems()
		{
			for (int i = 0, length = rankUpSlots.Length; i < length; i++)
			{
				rankUpSlots[i].removeSlot();
			}

			lockCloseBtn(false);
			lockRankUpBtn(true);

			_rankUpCost = 0;
			rankUpCostLabel.text = _rankUpCost.ToString();
		}


		public void showRankUpEffect(PrefixRankupResult result)
		{
			// Builds the result from the server's scroll and drops the consumed scrolls from the
			// local inventory before the animation starts.
			_resultData = new PrefixData(result.prefix.prefixCode, result.prefix.prefixId, result.prefix.blessed);
			Singleton<Account>.instance.prefixInventory.removeScrolls(_resourceIds);
			effectAnimation.Play("Prefix_EnhancementAni");

			for(int i=0, length = rankUpSlots.Length; i < length; ++i)
			{
				rankUpSlots[i].showEffect(true);
			}

			// The animation's event runs showPrefixResult, so the result panel opens once the
			// effect reaches that point.
			animationEventHandler.animationEvent = showPrefixResult;
		}

		public void showPrefixResult()
		{
			for (int i = 0, length = rankUpSlots.Length; i < length; i++)
			{
				rankUpSlots[i].showEffect(false);
			}

			// The callbacks are bound again on each showing because promoteEffectEnd shares the
			// same panel.
			prefixResult.closePrefixResult = closePrefixResult;
			prefixResult.confirmPromotedPrefix = confirmPromotedPrefix;
			prefixResult.rerollPrefix = rerollPrefix;
			prefixResult.gameObject.SetActive(true);
			prefixResult.updateData(_resultData);

			if (isPlayingTutorial)
			{
				StartCoroutine(waitAndTryNextTutorialStep());
			}
		}

		private IEnumerator waitAndTryNextTutorialStep()
		{
			// Waits one second after the panel opens so the next tutorial step starts after the
			// result is shown.
			yield return new WaitForSeconds(1.0f);
			MonoSingleton<TutorialManager>.instance.tryNextStep();
		}

		private void closePrefixResult()
		{
			prefixResult.gameObject.SetActive(false);
			setBlock(false);
			_dialogEquipment.resetPrefixInventory();
		}

		private void rerollPrefix()
		{
			// The reroll price comes from a property key built from the result's grade. The
			// request is sent only after the player confirms with PurchaseOk.
			uint payment = PropertyTable.getUint32("cost.prefix_reroll_" + _resultData.grade.ToString());
			MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(PaymentMethod.Cash, payment, L10n.getText("txt_ui_purchase_reroll"), L10n.getText("txt_prefix_reroll_msg"), delegate(PaymentMessageBoxAction clickedType)
			{
				if (clickedType == PaymentMessageBoxAction.PurchaseOk)
				{
					MonoSingleton<ContentManager>.instance.reqRerollPrefix(this, _resultData.itemId);
				}
			}, null);
		}

		public void showRerollResult(PrefixRerollResult result, ulong uid)
		{
			prefixResult.gameObject.SetActive(false);
			setBlock(true);
			// Keeps the uid passed in as the id of the new result, then reopens the panel and
			// unblocks the screen.
			_resultData = new PrefixData(result.prefix.prefixCode, uid, result.prefix.blessed);

			promoteEffectEnd();
		}

		private void promoteEffectEnd()
		{
			prefixResult.closePrefixResult = closePrefixResult;
			prefixResult.confirmPromotedPrefix = confirmPromotedPrefix;
			prefixResult.rerollPrefix = rerollPrefix;
			prefixResult.gameObject.SetActive(true);
			setBlock(false);
			prefixResult.updateData(_resultData);
		}

		private void confirmPromotedPrefix()
		{
			MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_prefix_confirm_rerolled_prefix"), _resultData.getNameWithLevel()), delegate(MessageBoxAction clickedType)
			{
				if (clickedType != MessageBoxAction.Yes)
				{
					return;
				}

				// In the tutorial the result is accepted locally and no confirm request is sent.
				if (isPlayingTutorial)
				{
					closePrefixResult();
				}
				else
				{
					MonoSingleton<ContentManager>.instance.reqConfirmPromotedPrefix(this, _resultData.itemId);
				}
			});
		}

		public void setPromotedPrefix(ulong uid)
		{
			// Keeps the prefix code and blessed type, but takes the server's uid, before adding
			// the scroll to the inventory.
			_resultData = new PrefixData(_resultData.prefixCode, uid, _resultData.blessedType);
			Singleton<Account>.instance.prefixInventory.addScroll(_resultData);
			closePrefixResult();
		}

		private int getSlotIndex(int prefixIndex)
		{
			for (int i = 0, length = rankUpSlots.Length; i < length; i++)
			{
				if (rankUpSlots[i].prefixIndex == prefixIndex)
				{
					return i;
				}
			}

			return -1;
		}

		private void lockCloseBtn(bool btnLock)
		{
			closeBtn.enabled = !btnLock;
			closeBtn.gameObject.GetComponent<Collider>().enabled = !btnLock;
		}

		/// <summary>
		/// Locking greys the first child's label, swaps to the disabled sprite and turns off both
		/// the button and its collider so it can't be clicked.
		/// </summary>
		private void lockRankUpBtn(bool btnLock)
		{
			Transform child = rankUpBtn.transform.GetChild(0);
			if (null != child)
			{
				UILabel component = child.GetComponent<UILabel>();
				if (component != null)
				{
					component.color = ((!btnLock) ? Color.white : Color.gray);
				}
			}

			if (!btnLock)
			{
				rankUpBtn.normalSprite = enableButtonSprite;
			}
			else
			{
				rankUpBtn.normalSprite = disableButtonSpirte;
			}

			rankUpBtn.enabled = !btnLock;
			rankUpBtn.gameObject.GetComponent<Collider>().enabled = !btnLock;
		}

		public void gevClose()
		{
			if (menuBlocked)
			{
				return;
			}

			_dialogEquipment.closeRankUpField();
		}

		public void	gevRankUpPrefix()
		{
			// The tutorial advances its step, blocks the screen and builds a result from the
			// tutorial's output data code, so no request is sent.
			if (isPlayingTutorial)
			{
				MonoSingleton<TutorialManager>.instance.tryNextStep();
				setBlock(true);

				DataCode.Value outputDataCode = MonoSingleton<ContentManager>.instance.getOutputDataCode(Rs2.Protocol.TutorialCategory.prefixComposite);
				PrefixScroll prefixScroll = new PrefixScroll();
				prefixScroll.itemCode = (uint)outputDataCode;
				PrefixRankupResult prefixRankupResult = new PrefixRankupResult();
				prefixRankupResult.prefix = prefixScroll;
				showRankUpEffect(prefixRankupResult);
				return;
			}

			if (getFilledSlotCount() != rankUpSlots.Length)
			{
				return;
			}

			// The result is cleared and the ids are collected in slot order, and the grade sent is
			// the grade of the last scroll added.
			_resourceIds.Clear();
			_resultData = null;
			for (int i = 0, length = this.rankUpSlots.Length; i < length; i++)
			{
				_resourceIds.Add(rankUpSlots[i].prefixData.itemId);
			}

			MonoSingleton<ContentManager>.instance.reqPromotePrefix(this, _resourceIds, _currentGrade);
		}

		public void gevHelpTutorial_PrefixComposition()
		{
			// Looks up the DialogEquipment in the scene instead of using the stored
			// _dialogEquipment.
			DialogEquipment dialogEquipment = FindObjectOfType<DialogEquipment>();
			dialogEquipment.helpTutorial_PrefixComposition();
		}
	}
}
