/*
 * Previews and animates a trade of experience between two supporters, either by exchanging their
 * levels (ExChange) or by pooling both amounts into one of them (Movement). open stores the pair
 * and calls changeTab, which fills one slot pair of avatarinfo (0/1 for movement, 2/3 for
 * exchange) with cards, predicted levels and three overlaid bars showing current, lost and gained
 * experience. The payment handlers open a pay box and register resultEffect as its result handler;
 * resultEffect plays an animation and starts two coroutines that roll each bar to its predicted
 * value. While _enableButton is false, every gev handler is ignored; the left coroutine sets it
 * back to true, calls the reset callback and closes the popup.
 */
namespace Rs2
{
	using System;
	using System.Collections;
	using UnityEngine;
	using Rs2.Protocol;

	public class ExpChangePopup : MonoBehaviour
	{
		/// <summary>
		/// Selects which panel, which avatarinfo slot pair, which potion payment and which result
		/// animation are used.
		/// </summary>
		public enum ExpChangeType
		{
			Movement = 0, ExChange = 1
		}

		[SerializeField]
		private UILabel title;
		
		// cost
		[SerializeField]
		private UILabel exchangeCashCost;
		[SerializeField]
		private UILabel exchangePotionCost;
		[SerializeField]
		private UILabel movementCashCost;
		[SerializeField]
		private UILabel movementPotionCost;
		
		[Serializable]
		public struct GUIExpChange
		{
			public AvatarCard avatarCard;
			public UILabel avatarName;
			public GUIExpProgressbar progressbar;
		}
		
		[Serializable]
		public struct GUIExpProgressbar
		{
			public UIProgressBar avatarCurrentExp;
			public UIProgressBar avatarMinusExp;
			public UIProgressBar avatarPlusExp;
			public UILabel avatarlevel;
			public UILabel avatarExpLabel;
		}
		
		/// <summary>
		/// Must hold at least four entries, because the code uses fixed indices: 0 and 1 are the
		/// movement left and right slots, and 2 and 3 are the exchange left and right slots.
		/// </summary>
		[SerializeField]
		private GUIExpChange[] avatarinfo;
		
		[SerializeField]
		private GameObject _expExchange;
		[SerializeField]
		private GameObject _expMovement;
		[SerializeField]
		private GameObject _movementResult;
		[SerializeField]
		private GameObject _exchangeResult;
		
		[SerializeField]
		private Animation _movementResultEffect;
		[SerializeField]
		private Animation _exchangeResultEffect;
		
		/// <summary>
		/// Invoked by gevClose after the popup is hidden.
		/// </summary>
		private Action _callback;
		/// <summary>
		/// Invoked once by the left progress coroutine after the result animation, just before the
		/// popup closes itself.
		/// </summary>
		private Action _resetSupporter;

		private DataCode.Value _leftAvatar;
		private DataCode.Value _rightAvatar;

		private GameObject _expChagnePayBoxObject;
		private ExpChangePayBox _expChangePaybox;
		private Coroutine _resultEffectCoroutine;
		
		/// <summary>
		/// Signed level change from the current level to the predicted level; a negative gap makes
		/// the coroutines run the bar downward, and its size (capped at 10) sets how many full
		/// sweeps they make.
		/// </summary>
		private int _leftGapLevel;
		private int _rightGapLevel;
		/// <summary>
		/// Predicted final fill (0..1) that each coroutine's bar settles on.
		/// </summary>
		private float _leftResultExp;
		private float _rightResultExp;
		
		/// <summary>
		/// Cleared by resultEffect and restored by the left coroutine, so buttons cannot reopen the
		/// pay box, swap, or close the popup mid-animation.
		/// </summary>
		private bool _enableButton;

		private ExpChangeType _currentChangeType;
		
		
		private HelpPage helpPageExchange = null;
		public GUIHelpPage guiHelpPageExchange;
		
		private HelpPage helpPageMovement = null;
		public GUIHelpPage guiHelpPageMovement;
		
        /// <summary>
        /// Resets the popup for a new pair: re-enables buttons, draws the chosen tab, sets the
        /// title and costs, and hides any result objects left active from an earlier run.
        /// </summary>
        public void open(DataCode.Value left, DataCode.Value right, ExpChangeType type)
        {
			_leftAvatar = left;
			_rightAvatar = right;

			_enableButton = true;

			changeTab(type);

			if(ExpChangeType.ExChange == type)
			{
				title.text = L10n.getText("txt_msg_expchange_exchange");
				
				exchangeCashCost.text = PropertyTable.costExpchangeExchange.ToString();
				exchangePotionCost.text = "1";
			}
			else
			{
				title.text = L10n.getText("txt_msg_expchange_movement");
				
				movementCashCost.text = PropertyTable.costExpchangeMovement.ToString();
				movementPotionCost.text = "1";
			}

			_movementResult.SetActive(false);
			_exchangeResult.SetActive(false);
        }

		public void setCallback(Action callback, Action resetSupporter)
		{
			_callback = callback;
			_resetSupporter = resetSupporter;
		}

		/// <summary>
		/// Records the type first, because resultEffect, the payment handlers and the get/set
		/// progress helpers all read _currentChangeType to pick slots.
		/// </summary>
		private void changeTab(ExpChangeType type)
		{
			_currentChangeType = type;

			if(type == ExpChangeType.ExChange)
			{
				updateExchangeUI();
			}
			else if(type == ExpChangeType.Movement)
			{
				updateMovementUI();
			}
		}

		/// <summary>
		/// Looks both supporters up again from Account on every call, so resultEffect can use it to
		/// show their state after the trade.
		/// </summary>
		private void updateAvatarUI(int lIndex, int rIndex)
		{
			Supporter left = Account.instance.getSupporter(_leftAvatar);
			Supporter right = Account.instance.getSupporter(_rightAvatar);
			
			avatarinfo[lIndex].avatarCard.setAvatarCard(left, true, PartyType.None, true);
			avatarinfo[rIndex].avatarCard.setAvatarCard(right, true, PartyType.None, true);
			
			avatarinfo[lIndex].avatarName.text = L10n.getDataCodeName(_leftAvatar);
			avatarinfo[rIndex].avatarName.text = L10n.getDataCodeName(_rightAvatar);
		}

		private void updateExchangeUI()
		{
			_expExchange.SetActive(true);
			_expMovement.SetActive(false);

			updateAvatarUI(2, 3);
			expExchangeLevel(2, 3);
		}

		private void updateMovementUI()
		{
			_expExchange.SetActive(false);
			_expMovement.SetActive(true);
			
			updateAvatarUI(0, 1);
			expMovementLevel(0, 1);
		}

		/// <summary>
		/// In an exchange, each side is predicted to take the other's level and experience ratio.
		/// For example, if left is level 5 and right is level 8, then _leftGapLevel is 3 and
		/// _rightGapLevel is -3.
		/// </summary>
		private void expExchangeLevel(int lIndex, int rIndex)
		{
			Supporter left = Account.instance.getSupporter(_leftAvatar);
			Supporter right = Account.instance.getSupporter(_rightAvatar);
			
			// level
			avatarinfo[lIndex].progressbar.avatarlevel.text = string.Format(L10n.getText("txt_msg_expchange_expinfo"), left.currentLevel, getLevelColorText(left.currentLevel, right.currentLevel));
			avatarinfo[rIndex].progressbar.avatarlevel.text = string.Format(L10n.getText("txt_msg_expchange_expinfo"), right.currentLevel, getLevelColorText(right.currentLevel, left.currentLevel));
			
			// gap level
			_leftGapLevel = right.currentLevel - left.currentLevel;
			_rightGapLevel = left.currentLevel - right.currentLevel;
			
			_leftResultExp = right.currentExpRatio;
			_rightResultExp = left.currentExpRatio;
			
			// exp label
			avatarinfo[lIndex].progressbar.avatarExpLabel.text = getLevelPercent(right.currentExperience);
			avatarinfo[rIndex].progressbar.avatarExpLabel.text = getLevelPercent(left.currentExperience);
			
			// progressbar (left)
			if(left.currentLevel < right.currentLevel)
			{
				avatarinfo[lIndex].progressbar.avatarCurrentExp.value = 0f;
				avatarinfo[lIndex].progressbar.avatarPlusExp.value = right.currentExpRatio;
				avatarinfo[lIndex].progressbar.avatarMinusExp.value = 0f;
			}
			else if(left.currentLevel > right.currentLevel)
			{
				avatarinfo[lIndex].progressbar.avatarCurrentExp.value = right.currentExpRatio;
				avatarinfo[lIndex].progressbar.avatarMinusExp.value = 1f;
				avatarinfo[lIndex].progressbar.avatarPlusExp.value = 0f;
			}
			else if(left.currentExpRatio < right.currentExpRatio)
			{
				avatarinfo[lIndex].progressbar.avatarCurrentExp.value = left.currentExpRatio;
				avatarinfo[lIndex].progressbar.avatarMinusExp.value = 0f;
				avatarinfo[lIndex].progressbar.avatarPlusExp.value = right.currentExpRatio;
			}
			else
			{
				avatarinfo[lIndex].progressbar.avatarCurrentExp.value = right.currentExpRatio;
				avatarinfo[lIndex].progressbar.avatarMinusExp.value = left.currentExpRatio;
				avatarinfo[lIndex].progressbar.avatarPlusExp.value = 0f;
			}

			// progressbar (right)
			if(left.currentLevel > right.currentLevel)
			{
				avatarinfo[rIndex].progressbar.avatarCurrentExp.value = 0f;
				avatarinfo[rIndex].progressbar.avatarPlusExp.value = left.currentExpRatio;
				avatarinfo[rIndex].progressbar.avatarMinusExp.value = 0f;
			}
			else if(left.currentLevel < right.currentLevel)
			{
				avatarinfo[rIndex].progressbar.avatarCurrentExp.value = left.currentExpRatio;
				avatarinfo[rIndex].progressbar.avatarMinusExp.value = 1f;
				avatarinfo[rIndex].progressbar.avatarPlusExp.value = 0f;
			}
			else if(left.currentExpRatio > right.currentExpRatio)
			{
				avatarinfo[rIndex].progressbar.avatarCurrentExp.value = right.currentExpRatio;
				avatarinfo[rIndex].progressbar.avatarMinusExp.value = 0f;
				avatarinfo[rIndex].progressbar.avatarPlusExp.value = left.currentExpRatio;
			}
			else
			{
				avatarinfo[rIndex].progressbar.avatarCurrentExp.value = left.currentExpRatio;
				avatarinfo[rIndex].progressbar.avatarPlusExp.value = 0f;
				avatarinfo[rIndex].progressbar.avatarMinusExp.value = right.currentExpRatio;
			}
		}

		/// <summary>
		/// Puts each current bar back to its supporter's own ratio, without touching the Minus or
		/// Plus bars.
		/// </summary>
		private void expExchangeProgressbar(int lIndex, int rIndex)
		{	
			Supporter left = Account.instance.getSupporter(_leftAvatar);
			Supporter right = Account.instance.getSupporter(_rightAvatar);

			avatarinfo[lIndex].progressbar.avatarCurrentExp.value = left.currentExpRatio;
			avatarinfo[rIndex].progressbar.avatarCurrentExp.value = right.currentExpRatio;
		}

		/// <summary>
		/// Movement pools both experiences onto the right avatar; the left keeps only the overflow
		/// beyond the table's max exp. Example: max 1000, left 300 and right 900 give exp 1200 and
		/// remainExp 200.
		/// </summary>
		private void expMovementLevel(int lIndex, int rIndex)
		{
			Supporter left = Account.instance.getSupporter(_leftAvatar);
			Supporter right = Account.instance.getSupporter(_rightAvatar);

			ulong exp = left.currentExperience + right.currentExperience;
			ulong remainExp = 0;

			int leftLevel;
			int rightLevel;

			// Without overflow, remainExp stays 0, so the left avatar is predicted at the level
			// for zero experience.
			if(exp > BaseDataTable<ExpTable, ExpTemplate, int>.instance.getMaxExp())
			{
				remainExp = exp - BaseDataTable<ExpTable, ExpTemplate, int>.instance.getMaxExp();
			}

			leftLevel = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByExp(remainExp).level;
			rightLevel = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByExp(exp).level;

			// level
			avatarinfo[lIndex].progressbar.avatarlevel.text = string.Format(L10n.getText("txt_msg_expchange_expinfo"), left.currentLevel, getLevelColorText(left.currentLevel, leftLevel));
            avatarinfo[rIndex].progressbar.avatarlevel.text = string.Format(L10n.getText("txt_msg_expchange_expinfo"), right.currentLevel, getLevelColorText(right.currentLevel, rightLevel));
			
			// gap level
			_leftGapLevel = leftLevel - left.currentLevel;
			_rightGapLevel = rightLevel - right.currentLevel;

			_leftResultExp = expGetChangeExpRatio(remainExp);
			_rightResultExp = expGetChangeExpRatio(exp);
			
			// exp label
			avatarinfo[lIndex].progressbar.avatarExpLabel.text = getLevelPercent(remainExp);
			avatarinfo[rIndex].progressbar.avatarExpLabel.text = getLevelPercent(exp);
			
			// progressbar
			avatarinfo[lIndex].progressbar.avatarCurrentExp.value = expGetChangeExpRatio(remainExp);

			// If the left avatar's level changes, the whole bar is marked as lost. Otherwise Minus
			// spans from its own ratio down to the predicted one.
			if(left.currentLevel != leftLevel)
			{
				avatarinfo[lIndex].progressbar.avatarMinusExp.value = 1f;
			}
			else
			{
				avatarinfo[lIndex].progressbar.avatarMinusExp.value = left.currentExpRatio;
			}

			// If the right avatar levels up, its current bar starts empty and Plus shows the new
			// ratio. Otherwise Plus extends past its current ratio.
			if(right.currentLevel != rightLevel)
			{
				avatarinfo[rIndex].progressbar.avatarCurrentExp.value = 0f;
			}
			else
			{
				avatarinfo[rIndex].progressbar.avatarCurrentExp.value = right.currentExpRatio;
			}

			avatarinfo[rIndex].progressbar.avatarPlusExp.value = expGetChangeExpRatio(exp);
		}

		/// <summary>
		/// Position of exp within its level's [minExp, maxExp] span; for example, min 100, max 300
		/// and exp 250 give 150/200 = 0.75. It returns 0 at the max level and for an empty or
		/// negative span, which also avoids dividing by zero.
		/// </summary>
		private float expGetChangeExpRatio(ulong exp)
		{
			ExpTemplate template = default(ExpTemplate);
			template = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByExp(exp);
			
			if(template.level == PropertyTable.maxAvatarLevel)
			{
				return 0;
			}
			
			if(template.maxExp - template.minExp <= 0)
			{
				return 0;
			}
			
			return (float)(exp-template.minExp) / (float)(template.maxExp-template.minExp);
		}
		
		/// <summary>
		/// Returns the predicted level: green when it rises, red when it falls, and uncolored when
		/// unchanged.
		/// </summary>
		private string getLevelColorText(int curLevel, int changeLevel)
		{
			if(curLevel < changeLevel)
			{
				return Colors.makeColorNGUIText(changeLevel.ToString(), Color.green);
			}
			
			if(curLevel > changeLevel)
			{
				return Colors.makeColorNGUIText(changeLevel.ToString(), Color.red);
			}
			
			return changeLevel.ToString();
		}

		/// <summary>
		/// Builds a two-decimal percent label, or "MAX" at the top level.
		/// </summary>
		private string getLevelPercent(ulong experience)
		{
			ExpTemplate template;
			float ratio;
			
			template = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByExp(experience);

			if(template.level == PropertyTable.maxAvatarLevel)
			{
				return "MAX";
			}

			ratio = expGetChangeExpRatio(experience);

			// Clamps ratios at or above 0.9999 to 99.99. Otherwise a value like 0.99996 would
			// become 99.996 and format as "100.00" for a level that is not complete.
			if(ratio>=0.9999f)
			{
				ratio = 99.99f;
			}
			else
			{
				ratio *= 100;
			}

			return string.Format("{0}%", ratio.ToString("N2"));
		}

		// result
		private void resultEffect()
		{
			_enableButton = false;

			if(_currentChangeType == ExpChangeType.ExChange)
			{
				_exchangeResultEffect.Play();
				updateAvatarUI(2, 3);
			}
			else
			{
				_movementResultEffect.Play();
				updateAvatarUI(0, 1);
			}

			hideVirtualProgressbar();

			StartCoroutine(leftProgressbarEffect());
			StartCoroutine(rightProgressbarEffect());
		}

		/// <summary>
		/// First it rolls through whole levels: progress runs from 0 to gap over 1.5 s, and
		/// setCurrentProgressbarValue keeps only the fraction, so the bar wraps once per level. The
		/// start time is offset by the bar's current fill; for example, gap 3 with the bar at 0.4
		/// gives time 0.2 and progress 0.4.
		/// </summary>
		private IEnumerator leftProgressbarEffect()
		{
			float progress = 0.0f;
			float time = 0.0f;
			int gap = Mathf.Min(Mathf.Abs(_leftGapLevel), 10);
			float customEffectTime;
			float targetValue;

			// When gap is 0 this value is never used, because the loop below is skipped and time
			// is reset afterward.
			time = 1.5f / gap * getCurrentProgressbarValue(true);

			while(gap > 0)
			{
				progress = time / 1.5f * gap;

				if(progress >= gap)
				{
					break;
				}

				// For a level drop, the count runs backward; for example, gap 3 with progress 0.4
				// draws 2.6, which shows as 0.6.
				if(_leftGapLevel < 0)
				{
					progress = gap - progress;
				}

				setCurrentProgressbarValue(true, progress);

				time += Time.deltaTime;

				yield return null;
			}

			time = 0.0f;
			// Settles onto the final ratio in 0.5 s after a level roll, or over a slower 2 s when
			// the level does not change.
			customEffectTime = gap != 0 ? 0.5f : 2.0f;

			while(true)
			{
				targetValue = _leftResultExp;

				// For a drop, the target is mirrored so progress still rises from 0, and mirroring
				// it back makes the bar sweep down from full. For example, a target of 0.3 becomes
				// 0.7, and the bar moves from 1 toward 0.3.
				if(_leftGapLevel < 0)
				{
					targetValue = 1 - targetValue;
				}

				progress = time / customEffectTime * targetValue;

				if(progress >= targetValue)
				{
					break;
				}

				if(_leftGapLevel < 0)
				{
					progress = 1 - progress;
				}

				setCurrentProgressbarValue(true, progress);

				time += Time.deltaTime;

				yield return null;
			}

			// Sets the bar to the exact result, because the loop exits one step before reaching
			// it.
			setCurrentProgressbarValue(true, _leftResultExp);
			
			yield return new WaitForSeconds(3.0f);

			// Restores the flag before calling gevClose, which would otherwise return without
			// closing.
			_enableButton = true;

			if(_resetSupporter != null)
			{
				_resetSupporter();
			}

			gevClose();
		}

		/// <summary>
		/// Same animation as the left side, but it ends at the final value; only the left coroutine
		/// waits, resets the supporters and closes the popup.
		/// </summary>
		private IEnumerator rightProgressbarEffect()
		{
			float progress = 0.0f;
			float time = 0.0f;
			int gap = Mathf.Min(Mathf.Abs(_rightGapLevel), 10);
			float customEffectTime;
			float targetValue;

			time = 1.5f / gap * getCurrentProgressbarValue(false);

			while(gap > 0)
			{
				progress = time / 1.5f * gap;

				if(progress >= gap)
				{
					break;
				}

				if(_rightGapLevel < 0)
				{
					progress = gap - progress;
				}

				setCurrentProgressbarValue(false, progress);

				time += Time.deltaTime;

				yield return null;
			}

			time = 0.0f;
			customEffectTime = gap != 0 ? 0.5f : 2.0f;

			while(true)
			{
				targetValue = _rightResultExp;

				if(_rightGapLevel < 0)
				{
					targetValue = 1 - targetValue;
				}

				progress = time / customEffectTime * targetValue;

				if(progress >= targetValue)
				{
					break;
				}

				if(_rightGapLevel < 0)
				{
					progress = 1 - progress;
				}

				setCurrentProgressbarValue(false, progress);

				time += Time.deltaTime;

				yield return null;
			}
			
			setCurrentProgressbarValue(false, _rightResultExp);
		}

		/// <summary>
		/// Clears the preview overlays on every slot of both tabs, so only the animated current bar
		/// stays visible.
		/// </summary>
		private void hideVirtualProgressbar()
		{
			int i = 0;

			for(; i<avatarinfo.Length; i++)
			{
				avatarinfo[i].progressbar.avatarMinusExp.value = 0f;
				avatarinfo[i].progressbar.avatarPlusExp.value = 0f;
			}
		}

		/// <summary>
		/// Maps a side and the current tab to its avatarinfo slot: 2 or 3 for exchange, 0 or 1 for
		/// movement.
		/// </summary>
		private float getCurrentProgressbarValue(bool left)
		{
			if(left)
			{
				if(_currentChangeType == ExpChangeType.ExChange)
				{
					return avatarinfo[2].progressbar.avatarCurrentExp.value;
				}
				else
				{
					return avatarinfo[0].progressbar.avatarCurrentExp.value;
				}
			}
			else
			{
				if(_currentChangeType == ExpChangeType.ExChange)
				{
					return avatarinfo[3].progressbar.avatarCurrentExp.value;
				}
				else
				{
					return avatarinfo[1].progressbar.avatarCurrentExp.value;
				}
			}
		}

		/// <summary>
		/// Drops the whole-level part of a multi-level progress, so 2.6 draws 0.6 and the label
		/// reads 60.00%.
		/// </summary>
		private void setCurrentProgressbarValue(bool left, float value)
		{
			value -= (int)value;

			if(left)
			{
				if(_currentChangeType == ExpChangeType.ExChange)
				{
					avatarinfo[2].progressbar.avatarCurrentExp.value = value;
					avatarinfo[2].progressbar.avatarExpLabel.text = string.Format("{0}%", (value*100f).ToString("N2"));
				}
				else
				{
					avatarinfo[0].progressbar.avatarCurrentExp.value = value;
					avatarinfo[0].progressbar.avatarExpLabel.text = string.Format("{0}%", (value*100f).ToString("N2"));
				}
			}
			else
			{
				if(_currentChangeType == ExpChangeType.ExChange)
				{
					avatarinfo[3].progressbar.avatarCurrentExp.value = value;
					avatarinfo[3].progressbar.avatarExpLabel.text = string.Format("{0}%", (value*100f).ToString("N2"));
				}
				else
				{
					avatarinfo[1].progressbar.avatarCurrentExp.value = value;
					avatarinfo[1].progressbar.avatarExpLabel.text = string.Format("{0}%", (value*100f).ToString("N2"));
				}
			}
		}

		// popabox
		private void openPayBox(PaymentMethod paymentMethod)
		{
			if(_enableButton == false)
			{
				return;
			}

			_expChangePaybox = GUIObject.activate<ExpChangePayBox>(ref _expChagnePayBoxObject, "EXP_Transfer_PayBox", transform);
			_expChangePaybox.open(_leftAvatar, _rightAvatar, _currentChangeType, paymentMethod);
			_expChangePaybox.ExpChangeResult(resultEffect);
		}

        /// <summary>
        /// On first use, loads the help prefab and attaches it under its root; on later calls, it
        /// reshows the existing page from page 0. If the child is not created, the field stays null
        /// and the next press tries again.
        /// </summary>
        public void gevExchangeHelpPage()
        {
            if (_enableButton == false)
            {
                return;
            }

            if (helpPageExchange == null)
            {
                GameObject go = MonoSingleton<ResourceManager>.instance.loadTutorialPrefab(guiHelpPageExchange.prefabName);
                GameObject child = NGUITools.AddChild(guiHelpPageExchange.addRoot, go);

                if (null != child)
                {
                    helpPageExchange = child.GetComponent<HelpPage>();
                    helpPageExchange.initialize(TutorialCategory.supporterExpExChange, 0);
                }
            }
            else
            {
                helpPageExchange.setStartPage(0);
                helpPageExchange.gameObject.SetActive(true);
            }
        }

        public void gevMovementHelpPage()
        {
            if (_enableButton == false)
            {
                return;
            }

            if (helpPageMovement == null)
            {
                GameObject go = MonoSingleton<ResourceManager>.instance.loadTutorialPrefab(guiHelpPageMovement.prefabName);
                GameObject child = NGUITools.AddChild(guiHelpPageMovement.addRoot, go);

                if (null != child)
                {
                    helpPageMovement = child.GetComponent<HelpPage>();
                    helpPageMovement.initialize(TutorialCategory.supporterExpMovement, 0);
                }
            }
            else
            {
                helpPageMovement.setStartPage(0);
                helpPageMovement.gameObject.SetActive(true);
            }
        }
		
		/// <summary>
		/// Hides the popup and calls the owner's callback. It does nothing while _enableButton is
		/// false.
		/// </summary>
		public void gevClose()
		{
			if(_enableButton == false)
			{
				return;
			}
			
			gameObject.SetActive(false);
			
			if(_callback != null)
			{
				_callback();
			}
		}
		
		/// <summary>
		/// Redraws the current tab after the swap, so the predictions are recomputed. This matters
		/// for movement, where only the right avatar receives the pooled experience.
		/// </summary>
		public void gevSwapAvatarPostion()
		{
			if(_enableButton == false)
			{
				return;
			}
			
			DataCode.Value temp = _leftAvatar;
			_leftAvatar = _rightAvatar;
			_rightAvatar = temp;
			
			changeTab(_currentChangeType);
		}
		public void gevPaymentCash()
		{
			openPayBox(PaymentMethod.Cash);
		}
		
		/// <summary>
		/// The potion used depends on the tab.
		/// </summary>
		public void gevPaymentPotion()
		{
			if(_currentChangeType == ExpChangeType.ExChange)
			{
				openPayBox(PaymentMethod.ExpExchangePotion);
			}
			else
			{
				openPayBox(PaymentMethod.ExpMovementPotion);
			}
		}
	}
}
