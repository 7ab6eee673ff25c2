/*
 * Keeps the top-bar status display in sync with the account singleton: gold, cash, sub-cash,
 * fatigue, candy count and the new-post and new-whisper badges. OnEnable starts two repeating
 * coroutines, one redrawing fatigue every half second and one refreshing the sub-cash progress bar
 * every second with a daily reset, then refreshes the badges. Callers report gains and uses
 * through gainUIUpdate and useUIUpdate, which play a sound and either redraw a label with a scale
 * pulse or animate gold counting toward the account's current value. Button handlers open menus,
 * toggle the candy popup and spend candy through a confirm dialog and a session request.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
    public class DialogGameInfoUI : MonoBehaviour
    {
        /// <summary>
        /// When at least one handler is subscribed, gevClose calls it instead of hiding this object
        /// and the identity object, so the subscriber takes over closing entirely.
        /// </summary>
        public event System.Action doExit;

        #region IN_MONOBEHAVIOUR

        [SerializeField] private GUIGameInfo guiLinker;
        [SerializeField] private GUIGameInfoButtons guiButtons;

        [SerializeField] private GameObject arrowBtn = null;
        [SerializeField] private GameObject postNew = null;
        [SerializeField] private GameObject chatNew = null;

        /// <summary>
        /// Set through setIdentity and only used by gevClose, which hides it together with this
        /// dialog when no doExit handler is subscribed.
        /// </summary>
        private GameObject _identityObject = null;
        /// <summary>
        /// Coroutine handles are kept so each loop can be stopped before it is restarted, which
        /// keeps a single instance of each loop writing to its label.
        /// </summary>
        private Coroutine _updateFatigueCoroutine = null;
        private Coroutine _updateSubCashCoroutine = null;
        private Coroutine _goldCountingCoroutine = null;

        void OnEnable()
        {
            // The candy popup always starts closed whenever the dialog is shown, so gevCandy's
            // toggle begins from a known state.
            guiLinker.candyPopup.SetActive(false);

            if(null != _updateFatigueCoroutine)
            {
                StopCoroutine(_updateFatigueCoroutine);
                _updateFatigueCoroutine = null;
            }

            _updateFatigueCoroutine = StartCoroutine(updateFatigue());

            if(null != _updateSubCashCoroutine)
            {
                StopCoroutine(_updateSubCashCoroutine);
                _updateSubCashCoroutine = null;
            }

	        _updateSubCashCoroutine = StartCoroutine(updateSubCashTime());

	        // Reopens the chat dialog if the chat window had been open, so enabling this bar
	        // restores that state.
	        if(MonoSingleton<ChatManager>.instance.wasChatWindowOpened == true)
		    {
			    MonoSingleton<ChatDialogManager>.instance.gevOpenChatDialog();
		    }

		    updatePostNewFlag();

	        updateChatNewFlag();
        }

        public void updatePost()
        {
			// updatePostNewFlag is passed as the completion callback, so the post badge is redrawn
			// once the mail list request comes back.
			Singleton<Account>.instance.reqUpdateMailList(updatePostNewFlag);
        }

	    public void updateChat()
	    {
		    updateChatNewFlag();
	    }

        public void setTitle(string titleName)
        {
            if (guiLinker.titleText != null)
                guiLinker.titleText.text = titleName;
        }

        public void setIdentity(GameObject identityObject)
        {
            _identityObject = identityObject;
        }

        public void activate(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void isLobbyMenu(bool isLobby)
        {
            MonoSingleton<ChatDialogManager>.instance.setIsLobbyMenu(isLobby);
        }

        public void setChatLobbyMessage(ChatLobbyMessage msg)
        {
            MonoSingleton<ChatDialogManager>.instance.setChatLobbyMessage(msg);
        }

        public void showButtons(bool show)
        {
			guiButtons.goldButton.SetActive(show);
			guiButtons.fatigueButton.SetActive(show);
			guiButtons.cashButton.SetActive(show);
			guiButtons.subCashButton.SetActive(show);
        }

        /// <summary>
        /// Redraws all currency labels from the account in one pass; the running gold animation is
        /// stopped first, otherwise its next frame would overwrite the gold text with an
        /// intermediate count.
        /// </summary>
        public void updateContent()
        {
            if(_goldCountingCoroutine != null)
            {
                StopCoroutine(_goldCountingCoroutine);
                _goldCountingCoroutine = null;
            }

            guiLinker.cashText.text = L10n.toIntString(Singleton<Account>.instance.cash);
            guiLinker.goldText.text = L10n.toIntString(Singleton<Account>.instance.gold);
            guiLinker.subCashText.text = L10n.toIntString(Singleton<Account>.instance.subCash);

            updateFatigueText();
            updatePostNewFlag();
        }


        /// <summary>
        /// Only acts when isHide is true; passing false leaves everything unchanged. Needs arrowBtn
        /// to have at least one child and a UISprite component.
        /// </summary>
        public void hideBackButton(bool isHide)
        {
            if (null == arrowBtn)
            {
	            return;
            }

	        if(isHide)
	        {
                // The arrow sprite is re-parented under the title text at x = -30 so it stays
                // visible after the button object is deactivated below.
                Transform arrowSprite = arrowBtn.transform.GetChild(0);
                arrowSprite.parent = guiLinker.titleText.transform;
                arrowSprite.localPosition = new Vector3(-30, 0, 0);

                float width = arrowBtn.GetComponent<UISprite>().width;
                // Shifts the title left to where the button was, offset by a fifth of the button
                // width; for a 100-wide button at x = 50 the title moves to x = 30, keeping its y.
                guiLinker.titleText.transform.localPosition = new Vector3(arrowBtn.transform.localPosition.x - width * 0.2f, guiLinker.titleText.transform.localPosition.y, 0);

                arrowBtn.SetActive(false);
	        }
        }

        /// <summary>
        /// Types not listed in the switch are ignored. Shoes stands for fatigue; Cash and SubCash
        /// only redraw their label with a pulse, while Gold animates counting by amount.
        /// </summary>
        public void gainUIUpdate(ConsumableItemType.Value type, uint amount)
        {
            switch (type)
            {
                case ConsumableItemType.Value.Shoes:
                    {
                        addFatigue();
                        break;
                    }
                case ConsumableItemType.Value.Cash:
                    {
                        cashEffect();
                        break;
                    }
                case ConsumableItemType.Value.Gold:
                    {
                        addGold(amount);
                        break;
                    }
                case ConsumableItemType.Value.SubCash:
                    {
                        subCashEffect();
                        break;
                    }
            }
        }

        /// <summary>
        /// Mirrors gainUIUpdate but uses the loss paths for fatigue and gold; fatigue use redraws
        /// without a pulse, and cash types behave the same as on gain.
        /// </summary>
        public void useUIUpdate(ConsumableItemType.Value type, uint amount)
        {
            switch (type)
            {
                case ConsumableItemType.Value.SubCash:
                {
                    subCashEffect();
                    break;
                }
                case ConsumableItemType.Value.Shoes:
                    {
                        useFatigue();
                        break;
                    }
                case ConsumableItemType.Value.Gold:
                {
                    useGold(amount);
                    break;
                }
                case ConsumableItemType.Value.Cash:
                {
                    cashEffect();
                    break;
                }
            }
        }

        public void updateCandyCount()
        {
            int itemAmount = Singleton<Account>.instance.inventory.getItemAmount(PropertyTable.fatigueCode);
            // The candy count is the inventory amount of the item with PropertyTable.fatigueCode,
            // the same item gevUseCandy spends.
            guiLinker.candyAmount.text = string.Format(L10n.getText("txt_ui_candy_amout"), itemAmount);
        }

        private void addGold(uint amount)
        {
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Sell_001");

            // Any running count is stopped first so two animations never write the gold label at
            // once; the new one starts from the account's already-updated gold.
            if(null != _goldCountingCoroutine)
            {
                StopCoroutine(_goldCountingCoroutine);
                _goldCountingCoroutine = null;
            }

            _goldCountingCoroutine = StartCoroutine(goldCounting(amount, true));
        }

        private void useGold(uint amount)
        {
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Sell_001");

            if(_goldCountingCoroutine != null)
            {
                StopCoroutine(_goldCountingCoroutine);
                _goldCountingCoroutine = null;
            }

            _goldCountingCoroutine = StartCoroutine(goldCounting(amount, false));
        }

        private void addFatigue()
        {
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Take Off_001");

            updateFatigueText();

            gainEffect(guiLinker.fatigueText.gameObject);
        }

        private void useFatigue()
        {
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Sell_001");
            updateFatigueText();
        }

        /// <summary>
        /// With no argument the account's current active avatar is read; with no avatar at all the
        /// label is cleared rather than left showing stale values.
        /// </summary>
        private void updateFatigueText(Avatar avatar = null)
        {
	        if(avatar == null)
	        {
		        avatar = Singleton<Account>.instance.activeAvatar;
	        }

	        if(avatar != null)
	        {
		        // Renders as "current / max" in bold followed by the value returned by
		        // GameManager.updateFatigue() in superscript, using the label's BBCode markup.
		        guiLinker.fatigueText.text = string.Format("[b]{0} / {1}[/b] [sup]{2}[/sup]",
			        avatar.fatigue, avatar.getMaxFatigueLimit(), MonoSingleton<GameManager>.instance.updateFatigue());
	        }
	        else
	        {
		        guiLinker.fatigueText.text = string.Empty;
	        }
        }

        private void cashEffect()
        {
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Sell_001");
            guiLinker.cashText.text = L10n.toIntString(Singleton<Account>.instance.cash);
            gainEffect(guiLinker.cashText.gameObject);
        }

        private void subCashEffect()
        {
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Sell_001");
            guiLinker.subCashText.text = L10n.toIntString(Singleton<Account>.instance.subCash);
            gainEffect(guiLinker.subCashText.gameObject);
        }

        private void gainEffect(GameObject target)
        {
            // An existing TweenScale is reused, so repeated gains restart the same tween instead
            // of stacking components.
            TweenScale tw = target.GetComponent<TweenScale>();

            if (null == tw)
            {
                tw = target.AddComponent<TweenScale>();
            }

            // The pulse starts at one and a half times the current scale and plays for 0.3 seconds
            // toward the tween's target; the curve rises past 1, dips below it and ends at 1,
            // giving a bounce.
            tw.from = target.transform.localScale * 1.5f;
			tw.ignoreTimeScale = false;
            tw.duration = 0.3f;
            tw.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4069866f, 1.094346f), new Keyframe(0.7382281f, 0.8008013f), new Keyframe(1f, 1f));
            tw.ResetToBeginning();
            tw.PlayForward();
        }

        /// <summary>
        /// Animates the gold label between the old and new totals in about one second. The account
        /// gold is already the final value, so the start is derived backwards: gaining 100 with 500
        /// gold starts at 400, and after 0.25 seconds of lerp the label shows 425.
        /// </summary>
        IEnumerator goldCounting(uint amount, bool isGain)
        {
            uint endGold = Singleton<Account>.instance.gold;
            uint startGold = 0;
            uint count = 0;
            float lerp = 0f;

            if(isGain)
            {
                startGold = endGold - amount;
            }
            else
            {
                startGold = endGold + amount;
            }

            while (true)
            {
                lerp += Time.deltaTime;

                if (isGain == true)
                {
                    count = startGold + (uint)((float)amount * lerp);
                    // The loop also stops when the count reaches or passes the end value, so a
                    // frame with a large deltaTime cannot draw beyond the final total.
                    if (count >= endGold)
                        break;
                }
                else
                {
                    count = startGold - (uint)((float)amount * lerp);
                    if (count <= endGold)
                        break;
                }

                if (lerp >= 1f)
                    break;

                guiLinker.goldText.text = L10n.toIntString(count);
                yield return null;
            }

            // The final text is always set to the account value, so the label ends exact even when
            // truncation or an early break skipped the last step.
            guiLinker.goldText.text = L10n.toIntString(endGold);
        }

        IEnumerator updateFatigue()
        {
	        // The avatar is captured once, so if the active avatar changes the loop keeps drawing
	        // the captured one until the dialog is re-enabled; with no avatar the loop never runs.
	        Avatar avatar = Singleton<Account>.instance.activeAvatar;
	        if(avatar == null)
	        {
		        yield break;
	        }

	        // The WaitForSeconds object is created once and reused each iteration rather than
	        // allocated every half second.
	        WaitForSeconds waitTime = new WaitForSeconds(0.5f);
	        while(true)
	        {
		        updateFatigueText(avatar);

		        yield return waitTime;
	        }
        }

		private void updateCashPoint()
		{
			Account account = Singleton<Account>.instance;

			// 가지고 있는 캐시 포인트
			float currentValue = (float)account.cashPoint;

			// 캐시 포인트 맥스값까지 시간체크.
			currentValue += (TimeManager.serverTime.Hour + 1) * 2;

			// 캐시 포인트가 max값을 넘을경우 max 값 셋팅.
			if(currentValue > (float)PropertyTable.countMaxCashPoint)
			{
				currentValue = (float)PropertyTable.countMaxCashPoint;
			}

			// Fills the bar as cash point plus two per hour of server time counted from one,
			// clamped to the max. With cash point 10 at hour 5 the value is 10 + 12 = 22, and with
			// a max of 50 the bar shows 0.44.
			guiLinker.subCashProgressBar.value = currentValue / (float)PropertyTable.countMaxCashPoint;
		}

        IEnumerator updateSubCashTime()
        {
	        WaitForSeconds waitTime = new WaitForSeconds(1);
	        // The update time is copied locally and compared each second; once it no longer falls
	        // on today, the account's cash point is reset, the bar redrawn and the new update time
	        // copied so the reset happens once per day.
	        System.DateTime cashPointUpdateTime = Singleton<Account>.instance.cashPointUpdateTime;

	        while(true)
	        {
		        updateCashPoint();

		        if(DateTimeUtil.isToDay(cashPointUpdateTime) == false)
		        {
			        Singleton<Account>.instance.resetCashPoint();
			        updateCashPoint();
			        cashPointUpdateTime = Singleton<Account>.instance.cashPointUpdateTime;
		        }

		        yield return waitTime;
	        }
        }

	    /// <summary>
	    /// New-post and whisper flags are only touched for scene types below Tutorial or after
	    /// ScenarioStage. This relies on the declared order of the SceneType enum.
	    /// </summary>
	    private bool isCheckableSceneType()
	    {
		    SceneType currentSceneType = MonoSingleton<SceneManager>.instance.currentSceneType;

		    if(currentSceneType < SceneType.Tutorial)
		    {
			    return true;
		    }

		    if(SceneType.ScenarioStage < currentSceneType)
		    {
			    return true;
		    }

		    return false;
	    }

	    private void updatePostNewFlag()
	    {
            // Unity's overloaded equality reports a destroyed component as null, so this guard
            // stops the callback from updatePost from touching the badge after the dialog has been
            // destroyed.
            if (null == this)
                return;

            if (false == isCheckableSceneType())
            {
                return;
            }

            // Outside the checkable scene types the badge keeps whatever state it already had
            // rather than being hidden.
            postNew.SetActive(Singleton<Account>.instance.hasNewPosts());
        }

	    private void updateChatNewFlag()
	    {
            if (null == this)
                return;
            if (false == isCheckableSceneType())
            {
                return;
            }

            chatNew.SetActive(MonoSingleton<ChatManager>.instance.hasNewWhisper);
        }

        #endregion

        #region BUTTON_EVENTS

        /// <summary>
        /// Starts the recharge and then toggles the candy popup, which closes it if it was open.
        /// </summary>
        public void gevBuyFatigue()
        {
            MonoSingleton<ContentManager>.instance.tryRechargeFatigue();
            gevCandy();
        }

        public void gevUseCandy()
        {
            Account account = Singleton<Account>.instance;

            Avatar avatar = Singleton<Account>.instance.activeAvatar;

            // The popup is toggled before any check, so pressing use closes an open popup even
            // when no avatar exists and nothing else happens.
            gevCandy();

            if (null == avatar)
            {
                return;
            }

            int amount = account.inventory.getItemAmount(PropertyTable.fatigueCode);

            // Checks run in order: no candy shows one message, full fatigue shows another, and
            // only otherwise is confirmation asked with the current candy count.
            if (0 >= amount)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_nothing_candy"), null);
            }
            else if (avatar.fatigue >= avatar.getMaxFatigueLimit())
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_cant_charge_fatigue_full"), L10n.getText("txt_ui_fatigue")), null);
            }
            else
            {
                MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_chargecandy"), amount), (action) =>
                    {
                        if (action == MessageBoxAction.Yes)
                        {
                            InventoryItem item = account.inventory.getItem(PropertyTable.fatigueCode);
                            MonoSingleton<SessionManager>.instance.useItem(account.id, item.itemId, (requestResultCode, retryCallback) =>
                            {
                                if (SessionManager.isOK(requestResultCode))
                                {
                                    // On a successful server response the local inventory drops by
                                    // one candy and fatigue is raised by the avatar's maximum
                                    // limit through the account's gain path.
                                    account.inventory.decreaseAmount(item.itemCode, 1);
                                    
                                    account.gain(ConsumableItemType.Value.Shoes, avatar.getMaxFatigueLimit());

                                    // The count is re-read after the decrease so the popup label
                                    // matches the inventory rather than the amount captured before
                                    // confirmation.
                                    amount = Singleton<Account>.instance.inventory.getItemAmount(PropertyTable.fatigueCode);

                                    guiLinker.candyAmount.text = string.Format(L10n.getText("txt_ui_candy_amout"), amount);
                                }
                                else
                                {
                                    // Failures go to the session manager's error handling with the
                                    // retry callback, leaving inventory and fatigue untouched.
                                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                                }
                            });
                        }
                    });
            }
        }

        public void gevCandy()
        {
            // Flips the popup's own active state; the count is refreshed only when opening, since
            // a closed popup is not shown.
            bool isVisible = (false == guiLinker.candyPopup.activeSelf);
            guiLinker.candyPopup.SetActive(isVisible);

            if (isVisible)
            {
                updateCandyCount();
            }
        }

        public void gevBuyGold()
        {
            MonoSingleton<DialogMenuManager>.instance.openShopMenu(ShopCategory.Gold);
        }

        public void gevBuyCash()
        {
            MonoSingleton<DialogMenuManager>.instance.openShopMenu(ShopCategory.Cash);
        }

        public void gevPost()
        {
	        MonoSingleton<DialogMenuManager>.instance.openPost();
        }

	    public void gevOpenChatDialog()
	    {
		    MonoSingleton<ChatManager>.instance.toggleChatDialog();
	    }

        public void gevOpenCarrotPointDialog()
        {
            MonoSingleton<DialogMenuManager>.instance.openCarrotPoint();
        }

        public void gevClose()
        {
            if (null != doExit)
            {
                doExit();
            }
            else
            {
                // Without a doExit handler the dialog hides itself and, if one was set through
                // setIdentity, the identity object as well.
                gameObject.SetActive(false);

                if(null != _identityObject)
                {
                    _identityObject.SetActive(false);
                }
            }
        }

        #endregion
    }
}
