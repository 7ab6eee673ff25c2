/*
 * Drives a potion quick-use button. It shows how many uses are left (at most five, taken from the
 * inventory), spends one potion per click and then runs a cooldown that dims the button and counts
 * down on a fill sprite and a label. initialize must run before updateState or any click, because
 * both read the owner and the template. The stored coroutine handle stops cooldowns from
 * overlapping and makes clicks do nothing while one runs. Cooldown progress lives in fields, so
 * OnEnable can resume the countdown after the object was disabled.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class PotionButton : MonoBehaviour
    {
        public UIButton uiButton;
        public UISprite itemIcon;
        public UILabel leftLabel;
        public UISprite flashSprite;
		public UISprite cooldownSprite;
		public UILabel cooldownLabel;

        private Player _owner;

        private ConsumableItemTemplate _itemTemplate;
        private InventoryItem _item;
        /// <summary>
        /// Use count for this button only: set once in initialize, lowered by one on each
        /// successful use, and not read again from the inventory.
        /// </summary>
        private ObscuredInt _leftCount;

        private bool _isCoolingDown = false;
        /// <summary>
        /// Mirrors uiButton.isEnabled, so updateButtonState changes the widgets only when usability
        /// actually flips.
        /// </summary>
        private bool _isButtonEnabled = false;

        /// <summary>
        /// Not null while a cooldown is running; gevClicked ignores clicks in that state.
        /// </summary>
        private Coroutine _coroutine;

        // 현재 포션의 쿨타임
        private float coolDownDuration;
        // 현재까지 진행된 쿨타임
        private float currentCoolTime = 0f;

        protected virtual void Awake()
        {
            if (uiButton != null)
            {
                _isButtonEnabled = uiButton.isEnabled;
            }

            cooldownSprite.fillAmount = 1f;
        }

        void OnEnable()
        {
            // Zero means no potion has started a cooldown yet, so there is nothing to resume.
            if (coolDownDuration == 0f)
            {
                return;
            }

            // Unity stops coroutines when the object is deactivated, so the countdown restarts
            // from the saved progress. For example, a duration of 10 with 3.2 elapsed shows "7".
            if (currentCoolTime < coolDownDuration)
            {
                var remainTime = Mathf.CeilToInt(coolDownDuration - currentCoolTime);
                if (remainTime > 0)
                {
                    cooldownLabel.text = remainTime.ToString();
                }

                refillCoolDown();
            }
        }

        private IEnumerator refillCoolDownTime()
        {
			// 포션의 쿨타임 만큼 지속적으로 UI 업데이트
			while (currentCoolTime < coolDownDuration)
			{
                currentCoolTime += TimeManager.gameDeltaTime;

				// The fill shrinks from 1 to 0; after 2.5 of 10 seconds it is 0.75.
				cooldownSprite.fillAmount = 1f - (currentCoolTime / coolDownDuration);

				var remaining = Mathf.CeilToInt(coolDownDuration - currentCoolTime);

				// Skips writing "0" on the last frame; cooledDown hides the label right after.
				if (remaining > 0)
				{
					cooldownLabel.text = remaining.ToString();
				}

				yield return null;
			}

			// cooledDown(true) clears the cooling flag and calls updateState before the flash
			// plays.
			cooledDown(true);
            StartCoroutine(Gui.flashWidget(flashSprite, 1.0f));

            _coroutine = null;
        }

		public void initialize(Player owner, DataCode.Value potionCode)
		{
			_owner = owner;
			_itemTemplate = ConsumableItemTable.instance.getTemplate(potionCode);
			_item = Account.instance.inventory.getItem(potionCode);
            // Capped at five, so 12 in the inventory shows x5; a missing item gives 0.
            _leftCount = _item != null ? Mathf.Min(_item.amount, 5) : 0;
            setPotionIconAtlas();
        }

        public void gevClicked()
        {
            if (_coroutine != null) return;
            
            usePosition();
        }

        public void updateState()
        {
            var usable = _leftCount > 0 && _owner.canDrinkPotion(_itemTemplate.consumableItemCode);
            updateAmount();
            updateButtonState(usable);
        }

        public void resetCooldownTime() 
        {
            // Stops every coroutine on this component, including a flash that is still running.
            base.StopAllCoroutines();

            _coroutine = null;
            // Marks the cooldown as finished so OnEnable will not resume it.
            currentCoolTime = coolDownDuration;

            cooledDown(true);
        }

        private void setPotionIconAtlas()
        {
            itemIcon.atlas = ContentHelper.Item.getAtlas(_itemTemplate.consumableItemCode);
        }

        private void updateAmount()
        {
            leftLabel.text = _leftCount <= 0 ? string.Empty : "x" + _leftCount;
        }

        private void updateButtonState(bool usable)
        {
            // The button stays disabled during a cooldown; cooledDown(true) applies the state
            // again when it ends.
            if (_isCoolingDown)
            {
                return;
            }

            if (_isButtonEnabled != usable)
            {
                uiButton.isEnabled = usable;
                _isButtonEnabled = usable;
                itemIcon.color = usable ? Color.white : Colors.disabledColor;
            }
        }

        /// <summary>
        /// Potion 사용
        /// </summary>
        private void usePosition()
        {
            if (_owner.avatarStats.isDied())
            {
                return;
            }

            // The local count drops only after the inventory has removed the potion.
            if (Account.instance.inventory.use(_itemTemplate.consumableItemCode, 1))
            {
                MonoSingleton<AudioManager>.instance.playEffectSound("UI_Drinking Potion_001");
            }
            else
            {
                return;
            }

			_leftCount--;

			updateAmount();

			// With none left, no cooldown starts and updateState disables the button; otherwise
			// the template's cooldown starts from zero.
			if (_leftCount <= 0)
			{
				updateState();
			}
			else
			{
				coolDownDuration = _itemTemplate.entry.cooldown_time;

				currentCoolTime = 0f;

				refillCoolDown();
			}

			// The server is asked only after the local UI has changed; quest counters rise only on
			// success and only for the CP and HP types.
			MonoSingleton<PlayManager>.instance.reqUseItem(_item, (isSucceeded) =>
            {
                if (isSucceeded == false)
                {
					return;
                }

                if (_itemTemplate.itemType == ConsumableItemType.Value.CP)
                {
                    Account.instance.questMgr.addCount(QuestTargetType.CpPotionUseCount, 1);
				}
                else if (_itemTemplate.itemType == ConsumableItemType.Value.HP)
                {
                    Account.instance.questMgr.addCount(QuestTargetType.HpPotionUseCount, 1);
				}				
            });
        }

        private void cooledDown(bool on)
        {
            // on means the cooldown has finished: the overlay is hidden and the flag is cleared so
            // updateState can take effect.
            _isCoolingDown = !on;
			cooldownLabel.enabled = !on;
			cooldownSprite.enabled = !on;

			if (on)
			{
				// 쿨타임이 끝나면 UI associating Lock clear
				updateState();
			}
		}

		private void refillCoolDown()
		{
			// Must run before cooledDown(false), because updateButtonState does nothing once
			// _isCoolingDown is set.
			updateButtonState(false);

            cooledDown(false);

			// Replaces any running countdown so that only one coroutine drives the fill.
			if(_coroutine != null)
            {
				base.StopCoroutine(_coroutine);

				_coroutine = null;
            }

			_coroutine = base.StartCoroutine(refillCoolDownTime());
        }
    }
}
