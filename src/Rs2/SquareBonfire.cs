/*
 * Runs one bonfire spot in a square. It switches the lit and unlit visuals, scales and enables an
 * area trigger, and reacts to players entering, staying in or leaving that trigger. initialize
 * must run first: it subscribes to the trigger's events, caches the trigger's collider, creates
 * the head-message UI and puts the spot in the unlit state. While the spot is unlit, the local
 * player touching the trigger is stopped and offered a purchase. A confirmed purchase with enough
 * gold sends a server request, and a successful reply calls makeFire. makeFire derives the
 * remaining lifetime from the server end time and schedules extinguishFire through a coroutine.
 */
using System;
using System.Collections;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
    public class SquareBonfire : MonoBehaviour
    {
        [SerializeField]
		private GameObject bonfireOn;
		[SerializeField]
		private GameObject bonfireOff;
		[SerializeField]
		private GameObject fxFireSmall;
		[SerializeField]
		private GameObject fxFireBig;

        /// <summary>
        /// Assigned in addHeadMessage, so it is null until initialize has run.
        /// </summary>
        public SquareBonfireHeadMessageHelper headMessage { get; private set; }
		
        private Transform _transform;

        private AreaTrigger _areaTrigger;

        private Collider _triggerCollider;

        /// <summary>
        /// Chooses the lit or unlit path in onEventEnter and onEventStay; true only between
        /// makeFire and the next extinguishFire.
        /// </summary>
        private bool _onFire;

        /// <summary>
        /// Identifies this spot in the player, session and chat calls.
        /// </summary>
        private byte _slot;

        /// <summary>
        /// Handle of the pending burn-out timer, kept so it can be stopped; null when no timer
        /// runs.
        /// </summary>
        private Coroutine _extinguishLifeTimeisOverCoroutine;

        private void Awake()
		{
            this._transform = base.transform;
		}

        private void OnDisable()
		{
            // Assumes initialize has run, since _areaTrigger is otherwise null; removing a handler
            // that is no longer subscribed does nothing, so running both OnDisable and OnDestroy
            // is harmless.
            this._areaTrigger.eventPlayerEnter -= new AreaTrigger.EventDelegate(this.onEventEnter);
            this._areaTrigger.eventPlayerStay -= new AreaTrigger.EventDelegate(this.onEventStay);
            this._areaTrigger.eventPlayerLeave -= new AreaTrigger.EventDelegate(this.onEventLeave);
            if (this._extinguishLifeTimeisOverCoroutine != null)
			{
                base.StopCoroutine(this._extinguishLifeTimeisOverCoroutine);
                this._extinguishLifeTimeisOverCoroutine = null;
			}
		}

        private void OnDestroy()
		{
            this._areaTrigger.eventPlayerEnter -= new AreaTrigger.EventDelegate(this.onEventEnter);
            this._areaTrigger.eventPlayerStay -= new AreaTrigger.EventDelegate(this.onEventStay);
            this._areaTrigger.eventPlayerLeave -= new AreaTrigger.EventDelegate(this.onEventLeave);
            if (this._extinguishLifeTimeisOverCoroutine != null)
			{
                base.StopCoroutine(this._extinguishLifeTimeisOverCoroutine);
                this._extinguishLifeTimeisOverCoroutine = null;
			}
		}
		
		/// <summary>
		/// Order matters: the collider must be cached before enableTriggerCollider, and headMessage
		/// must exist before extinguishFire calls showBtn on it.
		/// </summary>
		public void initialize(byte bonfireSlot, AreaTrigger areaTrigger, GameObject headMsgPrefab)
		{
            this._slot = bonfireSlot;
            this._areaTrigger = areaTrigger;
            this._areaTrigger.eventPlayerEnter += new AreaTrigger.EventDelegate(this.onEventEnter);
            this._areaTrigger.eventPlayerStay += new AreaTrigger.EventDelegate(this.onEventStay);
            this._areaTrigger.eventPlayerLeave += new AreaTrigger.EventDelegate(this.onEventLeave);
            this._triggerCollider = areaTrigger.GetComponent<Collider>();
            this.enableTriggerCollider(false);
            this.addHeadMessage(headMsgPrefab);
            this.extinguishFire(false);
		}

        /// <summary>
        /// True only when both the collider and the AreaTrigger component are enabled;
        /// enableTriggerCollider always sets the two together.
        /// </summary>
        public bool isTriggerOn()
		{
            return this._triggerCollider.enabled && this._areaTrigger.enabled;
		}

        public void enableTriggerCollider(bool value)
		{
            this._triggerCollider.enabled = value;
            this._areaTrigger.enabled = value;
		}

        public void makeFire(CampfireInfo info)
		{
            DateTime serverTimeUTC = TimeManager.serverTimeUTC;
            // Example: end time 10:05:00 and server time 10:04:30 give 30 seconds; a zero or
            // negative result leaves the spot unlit.
            TimeSpan timeSpan = info.endTimeUTC.Subtract(serverTimeUTC);
            float lifeTime = (float)timeSpan.TotalSeconds;
            if (lifeTime <= 0f)
			{
                this.extinguishFire(false);
                return;
			}
            // After lifeTime seconds the coroutine calls extinguishFire(false).
            this._extinguishLifeTimeisOverCoroutine = base.StartCoroutine(this.extinguishLifeTimeisOver(lifeTime));
            // A lit spot uses a trigger scaled by 4, against 2 when unlit and 0 after a
            // disconnect.
            this._areaTrigger.transform.localScale = Vector.one3 * 4f;
            // Size 1 counts as the big fire throughout, choosing the big effect and the flag
            // passed here.
            this.headMessage.showHostName(info.nickname, info.size == 1);
			this.bonfireOn.SetActive(true);
            this.bonfireOff.SetActive(false);
            this.fxFireBig.SetActive(info.size == 1);
            this.fxFireSmall.SetActive(info.size != 1);
            this._onFire = true;
            this.enableTriggerCollider(true);
		}

        /// <summary>
        /// With disconnected true the button is hidden and the trigger shrinks to zero; otherwise
        /// the button is shown and the scale becomes 2. In both cases the trigger ends up disabled
        /// and the local player's charge on this slot is stopped if a SquareManager exists.
        /// </summary>
        public void extinguishFire(bool disconnected)
		{
            if (this._extinguishLifeTimeisOverCoroutine != null)
			{
                base.StopCoroutine(this._extinguishLifeTimeisOverCoroutine);
                this._extinguishLifeTimeisOverCoroutine = null;
			}
            if (disconnected)
			{
                this.headMessage.hideBtn();
                this._areaTrigger.transform.localScale = Vector.zero3;
			}
            else
            {
                this.headMessage.showBtn();
                this._areaTrigger.transform.localScale = Vector.one3 * 2f;
            }
            this.bonfireOff.SetActive(true);
            this.bonfireOn.SetActive(false);
            this._onFire = false;
            this.enableTriggerCollider(false);
            if (MonoSingleton<SquareManager>.hasInstance())
			{
                MonoSingleton<SquareManager>.instance.localPlayer.stopChargeBonfire(this._slot);
			}
		}
		
		private void addHeadMessage(GameObject headMsgPrefab)
		{
            // Parents the UI under the manager's hudRoot, so a SquareManager instance must already
            // exist.
            GameObject headMessageObject = NGUITools.AddChild(MonoSingleton<SquareManager>.instance.hudRoot, headMsgPrefab);
            this.headMessage = headMessageObject.GetComponent<SquareBonfireHeadMessageHelper>();
            this.headMessage.setBonfire(this);
            this.headMessage.setTarget(this._transform);
		}

        /// <summary>
        /// Only the local player gets the dialog; disabling the trigger stops further enter or stay
        /// events from reopening it while it is shown.
        /// </summary>
        private void offFireEvent(BaseCharacter character)
		{
            if (!character.isLocalPlayer())
			{
                return;
			}
            character.cachedCharacterMovement.stop();
            this.enableTriggerCollider(false);
			// The callback goes on only when the player confirms the purchase.
			MonoSingleton<CommonPayBox>.instance.purchaseCampfire(delegate(PaymentMessageBoxAction clickedType)
            {
                if (clickedType != PaymentMessageBoxAction.PurchaseOk)
                {
                    return;
                }
				this.purchaseFire();
            }, null);
		}

        /// <summary>
        /// CampfireCount grows on every fire; CampfireBigCount grows as well for a big one.
        /// </summary>
        private void updateCampfireQuests(bool isBigFire)
        {
            Account account = Singleton<Account>.instance;
            account.questMgr.addCount(QuestTargetType.CampfireCount, 1u);
            if (isBigFire)
            {
                account.questMgr.addCount(QuestTargetType.CampfireBigCount, 1u);
            }
        }

        /// <summary>
        /// Applies to any Player, not only the local one, and passes onExtinguishFire as the
        /// callback.
        /// </summary>
        private void onFireEvent(BaseCharacter character)
		{
            if (!(character is Player))
			{
                return;
			}
            Player player = character as Player;
            player.setFrontOfBonfire(this._slot, true, new Action(this.onExtinguishFire));
		}

        /// <summary>
        /// Charging can start only on enter, and only for a local player who is already sitting.
        /// </summary>
        private void isPlayerReady(BaseCharacter character)
		{
            if (!character.isLocalPlayer())
			{
                return;
			}
            Player player = character as Player;
            if (!player.currentState.isSitting())
			{
                return;
			}
            player.startChargeBonfire();
		}

        private void onEventEnter(BaseCharacter character, AreaTrigger trigger)
		{
            // Enter also checks whether charging can start, which stay does not.
            if (this._onFire)
            {
                this.onFireEvent(character);
                this.isPlayerReady(character);
                return;
			}
            this.offFireEvent(character);
		}

        private void onEventStay(BaseCharacter character, AreaTrigger trigger)
		{
            if (this._onFire)
			{
                this.onFireEvent(character);
                return;
			}
            this.offFireEvent(character);
		}

        /// <summary>
        /// Clears the front-of-bonfire state whether the spot is lit or not.
        /// </summary>
        private void onEventLeave(BaseCharacter character, AreaTrigger trigger)
		{
            if (!(character is Player))
			{
                return;
			}
            Player player = character as Player;
            player.setFrontOfBonfire(this._slot, false, null);
		}

        private IEnumerator extinguishLifeTimeisOver(float lifeTime)
		{
            // Waits in scaled game time, so changes to Unity's time scale stretch or shrink the
            // burn time.
            yield return new WaitForSeconds(lifeTime);
            this.extinguishFire(false);
            yield break;
		}
		
		private void purchaseFire()
		{
            // Gold is checked on the client before any request; if it is short, a localized
            // message is shown and nothing is sent.
            bool flag = Singleton<Account>.instance.hasEnoughGold(PropertyTable.costCampfire);
            if (!flag)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"), null);
                return;
            }
			this.reqMakeCampfire();
		}
		
        private void reqMakeCampfire()
        {
            // Returns without feedback when chat is not connected, because the request needs the
            // current channel id.
            if (!MonoSingleton<ChatManager>.instance.isConnected)
            {
                return;
            }
            MonoSingleton<SessionManager>.instance.makeCampfire(Singleton<Account>.instance.id, (uint)MonoSingleton<ChatManager>.instance.currentChannelId, this._slot, delegate(RequestResultCode requestResultCode, CampfireInfo value, Action retryCallback)
            {
                // On failure, error handling, including any retry, is passed to
                // requestErrorAction.
                if (!SessionManager.isOK(requestResultCode))
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                    return;
                }
                // The spot is lit locally first; then the slot is broadcast, a big fire adds a
                // chat alert, the gold spend is recorded and quests are counted.
                this.makeFire(value);
                bool isBigFire = value.size == 1;
                MonoSingleton<ChatManager>.instance.sendCampfireMessage(this._slot, isBigFire);
                if (isBigFire)
                {
                    string nickname = Singleton<Account>.instance.accountNick;
                    string message = string.Format(L10n.getText("txt_alert_campfire_makebigfire"), nickname);
                    MonoSingleton<ChatManager>.instance.addBonfireMessage(message, true);
                }
                MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Gold, PropertyTable.costCampfire);
                this.updateCampfireQuests(isBigFire);
            });
        }
		
		/// <summary>
		/// Wraps extinguishFire(false) in the parameterless Action shape that setFrontOfBonfire
		/// takes.
		/// </summary>
		private void onExtinguishFire()
		{
            this.extinguishFire(false);
		}
	}
}
