/*
 * Runs a roulette dialog: it loads a wheel reward list and a weekly accrue reward list, shows
 * timed free-spin stocks and weekly use progress, and plays spins through a RouletteController on
 * the same GameObject. The list data comes from the account cache, from ContentManager requests,
 * or from locally built data when offline. A Ready/Spinning/Waiting state field gates the roulette
 * button and closing, and every setRouletteState call redraws the UI for that state. uiUpdate
 * (re)starts a half-second loop that refreshes timers and progress bars. A spin result arrives
 * through setRouletteResult, which starts a seven-second timer to stop the wheel; pressing the
 * button mid-spin skips to the result instead.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;

using Rs2.Protocol;


namespace Rs2
{
	/// <summary>
	/// Dialog for the roulette menu; the gev* methods are its button handlers, and the set* list
	/// methods take loaded data.
	/// </summary>
	public class DialogRoulette : DialogBase
    {
        /* ========================================
         * Declaration of DataType 
         *=====================================*/

        [Serializable]
        public struct GUIDialogRoulette
        {
            public UILabel menuTitle;                   // Title Label
            public UILabel rewardList;                  // Reward List Button Label
            public UILabel remainCount;                 // RC Count Label
            public UILabel rouletteBtnLabel;            // Roulette Button
            public UIButton rouletteBtn;                // Roulette Button
            /// <summary>
            /// The three sprite names are swapped onto rouletteBtn.normalSprite by setRouletteUI:
            /// enable or disable in Ready, working in Spinning and Waiting.
            /// </summary>
            public string enableButtonSprite;           // Roulette Button Image
            public string disableButtonSprite;          // Roulette Button Image
            public string workingButtonSprite;          // Roulette Button Image
            public UIButton closeBtn;                   // Close Button
            /// <summary>
            /// Turned on only in the Spinning and Waiting states.
            /// </summary>
            public GameObject btnLight;                 // Sprite
            public UILabel rouletteClosedLabel;         // Soldout Label
            public GameObject rouletteClosed;           // Soldout Sprite
        }

        /// <summary>
        /// Widgets for the two progress systems: time-based free-spin stocks and weekly spin-count
        /// rewards.
        /// </summary>
        [Serializable]
        public struct GUIRouletteAccrue
        {   
            public UIProgressBar accrueTimeProgress;    
            public UILabel accrueTotalCount;
            public UIProgressBar accrueCountProgress;
            public UILabel accrueResetTime;
            /// <summary>
            /// Indexed in step with account.rouletteAccrueRewardList, so it needs at least as many
            /// slots as that list has entries.
            /// </summary>
            public GUIRouletteReward[] accrueReward;
            /// <summary>
            /// One entry per timed free spin; the last entry's stockTime is the cap used by
            /// isOverAccrueTime.
            /// </summary>
            public GUIRouletteStock[] stocks;
        }

        [Serializable]
        public struct GUIRouletteReward
        {
            public GameObject rewardEffect;             // lightning effect
            public GameObject getSprite;
            public UILabel rewardAmount;
            public UISprite rewardIcon;
            public UISprite itemGrade;
            /// <summary>
            /// Weekly use count needed for this slot, copied from the list in accrueRewardUI; the
            /// progress math expects these to rise slot by slot.
            /// </summary>
            public int rewardCount;
            public UILabel rewardCountLabel;
        }

        [Serializable]
        public struct GUIRouletteStock
        {
            public GameObject stockActive;
            public GameObject stockUsed;
            /// <summary>
            /// Minutes of accrued time needed for this stock, loaded by accrueTimeUI.
            /// </summary>
            public int stockTime;
            public UILabel stockTimeLabel;

            /// <summary>
            /// Exactly one of the two objects stays visible; this works on a copied struct too,
            /// because both fields are object references.
            /// </summary>
            public void setUsed(bool used)
            {
                stockActive.SetActive(!used);
                stockUsed.SetActive(used);
            }
        }
    
        /* ========================================
         * Fields
         *=====================================*/
        [SerializeField]private GUIDialogRoulette guiLinker;
        [SerializeField]private GUIRouletteAccrue guiAccrueInfo;

        [SerializeField]private GameObject prefabRouletteReward;
        /// <summary>
        /// Reward popup instance, passed by ref to GUIObject.activate on each result.
        /// </summary>
        private GameObject rouletteRewardObj = null;
        private DialogRouletteReward dialogRouletteReward = null;

        [SerializeField]private GameObject prefabRewardList;
        private GameObject rewardListObj = null;
        private DialogRouletteRewardList dialogRouletteRewardList = null;
        private RouletteController rouletteController = null;

        /// <summary>
        /// Item the current spin lands on; waitAndStop stops on it and waitSetRewardItem polls
        /// until it is non-null.
        /// </summary>
        private ItemInfo rewardItem;
        /// <summary>
        /// Coroutine handles are kept so closeDialogMenu, uiUpdate and the skip path can stop them
        /// and clear them to null.
        /// </summary>
        private Coroutine _waitAndStopCoroutine = null;
        private Coroutine _waitSetRewardTimeCoroutine = null;
        private Coroutine _updateTimeCoroutine = null;
        private Account account;
        private int _maxRouletteAccrueCount = 0;
        /// <summary>
        /// Weekly reward earned by the latest spin, or null; the reward popup's callback reads it
        /// to decide whether to show a notice.
        /// </summary>
        private ItemInfo _accrueRewardItem;
        /// <summary>
        /// Ready allows spinning and closing; Spinning and Waiting block closing and turn the
        /// button into a stop/skip control.
        /// </summary>
        private RouletteState _rouletteState = RouletteState.Ready;

        /* ========================================
         * Method
         *=====================================*/
        private List<ItemInfo> setTempData()
        {
            // Builds a 21-entry reward list in which every entry has the same item code; the first
            // seven carry counts 1, 10, 100, 1000, 10, 10, 10 and the rest leave itemCount unset.
            List<ItemInfo> temp = new List<ItemInfo>();

            ItemInfo rewardGem1 = new ItemInfo();
            rewardGem1.itemCode = 157286750;
            rewardGem1.itemCount = 1;
            temp.Add(rewardGem1);

            ItemInfo rewardGem2 = new ItemInfo();
            rewardGem2.itemCode = 157286750;
            rewardGem2.itemCount = 10;
            temp.Add(rewardGem2);

            ItemInfo rewardGem3 = new ItemInfo();
            rewardGem3.itemCode = 157286750;
            rewardGem3.itemCount = 100;
            temp.Add(rewardGem3);

            ItemInfo rewardGem4 = new ItemInfo();
            rewardGem4.itemCode = 157286750;
            rewardGem4.itemCount = 1000;
            temp.Add(rewardGem4);

            ItemInfo rewardGem5 = new ItemInfo();
            rewardGem5.itemCode = 157286750;
            rewardGem5.itemCount = 10;
            temp.Add(rewardGem5);

            ItemInfo rewardGem6 = new ItemInfo();
            rewardGem6.itemCode = 157286750;
            rewardGem6.itemCount = 10;
            temp.Add(rewardGem6);

            ItemInfo rewardGem7 = new ItemInfo();
            rewardGem7.itemCode = 157286750;
            rewardGem7.itemCount = 10;
            temp.Add(rewardGem7);

            ItemInfo rewardFreeItem = new ItemInfo();
            rewardFreeItem.itemCode = 157286750;
            temp.Add(rewardFreeItem);

            ItemInfo rewardGacha = new ItemInfo();
            rewardGacha.itemCode = 157286750;
            temp.Add(rewardGacha);

            ItemInfo rewardHero = new ItemInfo();
            rewardHero.itemCode = 157286750;
            temp.Add(rewardHero);

            ItemInfo rewardLimitGacha = new ItemInfo();
            rewardLimitGacha.itemCode = 157286750;
            temp.Add(rewardLimitGacha);

            ItemInfo rewardLimitHero4 = new ItemInfo();
            rewardLimitHero4.itemCode = 157286750;
            temp.Add(rewardLimitHero4);

            ItemInfo rewardLimitHero5 = new ItemInfo();
            rewardLimitHero5.itemCode = 157286750;
            temp.Add(rewardLimitHero5);

            ItemInfo rewardRouletteDice = new ItemInfo();
            rewardRouletteDice.itemCode = 157286750;
            temp.Add(rewardRouletteDice);

            ItemInfo rewardRouletteGacha = new ItemInfo();
            rewardRouletteGacha.itemCode = 157286750;
            temp.Add(rewardRouletteGacha);

            ItemInfo rewardRareGacha = new ItemInfo();
            rewardRareGacha.itemCode = 157286750;
            temp.Add(rewardRareGacha);

            ItemInfo rewardMysticGacha = new ItemInfo();
            rewardMysticGacha.itemCode = 157286750;
            temp.Add(rewardMysticGacha);

            ItemInfo rewardLegendGacha = new ItemInfo();
            rewardLegendGacha.itemCode = 157286750;
            temp.Add(rewardLegendGacha);

            ItemInfo rewardGoldStone = new ItemInfo();
            rewardGoldStone.itemCode = 157286750;
            temp.Add(rewardGoldStone);

            ItemInfo rewardExtra1 = new ItemInfo();
            rewardExtra1.itemCode = 157286750;
            temp.Add(rewardExtra1);

            ItemInfo rewardExtra2 = new ItemInfo();
            rewardExtra2.itemCode = 157286750;
            temp.Add(rewardExtra2);

            ItemInfo rewardExtra3 = new ItemInfo();
            rewardExtra3.itemCode = 157286750;
            temp.Add(rewardExtra3);

            // Also refreshes the account's roulette time and sets its count to 100; with a count
            // of 5 or more, isOverCurrentIndexTime returns false.
            account.updateRouletteTime();
            account.setRouletteCount(100);

            return temp;
        } /* End of [setTempData] */

        /// <summary>
        /// Localizes the fixed labels, caches the controller and the Account singleton, and
        /// registers showRouletteReward as the controller's showResult callback.
        /// </summary>
        private void Awake()
        {
            guiLinker.menuTitle.text = L10n.getText("txt_ui_roulette_menu");
            guiLinker.rewardList.text = L10n.getText("txt_ui_roulette_rewardslist");
            guiLinker.rouletteClosedLabel.text = L10n.getText("txt_msg_roulette_soldout");

            // A RouletteController must be on the same GameObject, or the callback assignment
            // below fails.
            rouletteController = gameObject.GetComponent<RouletteController>();

            account = Account.instance;

            rouletteController.showResult = showRouletteReward;
            
        } /* End of [Awake] */

    	/// <summary>
    	/// Picks one of three data paths: local data when offline, server requests when the account
    	/// has no cached reward list, or a redraw from the cached lists.
    	/// </summary>
    	public override void onActivateDialogMenu()
    	{
    		base.onActivateDialogMenu();

            if(GameManager.instance.isOnline == false)
            {
                setRewardList(setTempData());
            }
            else if (account.rouletteRewardList() == null)
            {
    			// Both lists are requested with this dialog passed along; nothing is drawn on this
    			// path until the data is handed back.
    			ContentManager.instance.reqGetRouletteRewardList(this);
                ContentManager.instance.reqGetRouletteAccrueRewardList(this);
            }
            else
            {
                // Order matters: accrueRewardUI fills each slot's rewardCount before uiUpdate,
                // because setRouletteUI reads those counts.
                rouletteController.setRewardList();
    			accrueTimeUI();
                accrueRewardUI();
                uiUpdate();
            }
    	} /* End of [onActivateDialogMenu] */

    	/// <summary>
    	/// Ignores close requests while a spin is running or waiting to stop; the close button is
    	/// also hidden in those states.
    	/// </summary>
    	public override void closeDialogMenu()
    	{
            if (_rouletteState == RouletteState.Spinning)
                return;

            if (_rouletteState == RouletteState.Waiting)
                return;

            // All three coroutines are stopped and cleared so none keeps touching the UI after the
            // base class closes the dialog.
            if(_waitSetRewardTimeCoroutine != null)
            {
                StopCoroutine(_waitSetRewardTimeCoroutine);
                _waitSetRewardTimeCoroutine = null;
            }

            if (_waitAndStopCoroutine != null)
            {
                StopCoroutine(_waitAndStopCoroutine);
                _waitAndStopCoroutine = null;
            }

            if(_updateTimeCoroutine != null)
            {
                StopCoroutine(_updateTimeCoroutine);
                _updateTimeCoroutine = null;
            }
            
            base.closeDialogMenu();
    	} /* End of [closeDialogMenu] */
		
		/// <summary>
		/// The parameterless controller call comes after the list is stored on the account; then
		/// the stock times are reloaded from the property table.
		/// </summary>
		public void setRewardList(List<ItemInfo> list)
		{
			account.setRouletteRewardList(list);
            rouletteController.setRewardList();
			accrueTimeUI();
		} /* End of [setRewardList] */
        
		/// <summary>
		/// The list must be non-empty, since its last entry's count is read as the weekly maximum;
		/// this call then fills the slots and starts the refresh loop.
		/// </summary>
		public void setAccrueRewardList(List<RouletteWeeklyRewardItem> list)
		{
			account.rouletteAccrueRewardList = list;
			_maxRouletteAccrueCount = list[list.Count - 1].count;

            accrueRewardUI();
			uiUpdate();
		} /* End of [setAccrueRewardList] */

        /// <summary>
        /// Refresh loop run by uiUpdate every 0.5 s until stopped; before looping, it requests
        /// fresh data if the last roulette update was not today.
        /// </summary>
        private IEnumerator updateTime()
        {
			WaitForSeconds playTime = new WaitForSeconds(0.5f);

            if (DateTimeUtil.isToDay(account.latestRouletteUpdateTime) == false)
            {
                resetRoulette();
            }

            while (true)
            {
                // Shows accrued time as elapsed seconds until the last stock's minutes are
                // reached, then a localized time-over text.
                guiLinker.remainCount.text = !isOverAccrueTime() ? GUITime.elapsedTimeToString(getRouletteAccrueTotalSecond()) : L10n.getText("txt_ui_roulette_accruetimeover");
                guiAccrueInfo.accrueTimeProgress.value = getRoulertteProgress();

                // Countdown to the weekly reset: endDayOfWeeklyReward minus server time, formatted
                // from ticks.
                DateTime currentTime = account.rouletteInfo.endDayOfWeeklyReward;

                guiAccrueInfo.accrueResetTime.text = GUITime.tickToTimeStringForShop((currentTime - TimeManager.serverTime).Ticks);

                // The button is redrawn only in Ready, so the stop/skip look during a spin is not
                // overwritten.
                if (_rouletteState == RouletteState.Ready)
                {
                    setRouletteUI();
                }

                yield return playTime;
            }
        } /* End of [updateTime] */

        /// <summary>
        /// Accrued time is the banked connectMinute plus server time elapsed since connectTime; for
        /// example, 30 banked minutes plus 10 elapsed gives 40 minutes in ticks.
        /// </summary>
        private long getRouletteAccrueTime()
        {
            TimeSpan connectTime = new TimeSpan(0, account.rouletteInfo.connectMinute, 0);
            
            TimeSpan currentTime = TimeManager.serverTime - account.rouletteInfo.connectTime;
            
            return currentTime.Add(connectTime).Ticks;
        } /* End of [getRouletteAccrueTime] */

        /// <summary>
        /// Same sum as getRouletteAccrueTime in whole seconds; 40 minutes gives 2400, and the int
        /// cast drops fractions.
        /// </summary>
        private int getRouletteAccrueTotalSecond()
        {
            TimeSpan connectTime = new TimeSpan(0, account.rouletteInfo.connectMinute, 0);
            
            TimeSpan currentTime = TimeManager.serverTime - account.rouletteInfo.connectTime;
            
            return (int)(currentTime.Add(connectTime).TotalSeconds);
        } /* End of [getRouletteAccrueTotalSecond] */
        
        /// <summary>
        /// True once accrued time reaches the last stock's minutes; for example, a last stock of 60
        /// with 40 minutes accrued gives false. The stocks array must be non-empty.
        /// </summary>
        private bool isOverAccrueTime()
        {
            int index = guiAccrueInfo.stocks.Length - 1;
            TimeSpan time = new TimeSpan(0, guiAccrueInfo.stocks[index].stockTime, 0);
            long currentTime = getRouletteAccrueTime();
            
            return time.Ticks <= currentTime ? true : false;
        } /* End of [isOverAccrueTime] */
		
		/// <summary>
		/// Free-spin check: the stock for the next spin is useCount clamped to the last index, and
		/// its time must be strictly passed while rouletteCount is under 5. For example, with
		/// stocks 0/10/30/60, useCount 2 and 40 minutes accrued, 30 &lt; 40 gives true.
		/// </summary>
		private bool isOverCurrentIndexTime()
		{
			int index = Mathf.Min(account.rouletteInfo.useCount, guiAccrueInfo.stocks.Length - 1);
			TimeSpan time = new TimeSpan(0, guiAccrueInfo.stocks[index].stockTime, 0);
            long currentTime = getRouletteAccrueTime();
            
            return time.Ticks < currentTime && account.rouletteCount < 5;
        } /* End of [isOverCurrentIndexTime] */

        /// <summary>
        /// Each weekly slot takes an equal share of the bar. Fully passed thresholds add 1/n each,
        /// and the first threshold not passed adds a partial share.
        /// </summary>
        private float getAccrueRewardProgress()
        {
			float progress = 0;
			
			int prevCount = 0;
			
			// Zero or negative weekly use leaves the bar empty.
			if(account.rouletteInfo.weeklyUseCount <= 0)
			{
				return progress;
			}
			
			int rewardIndex = 0;
			
			while(rewardIndex < guiAccrueInfo.accrueReward.Length)
			{
				DialogRoulette.GUIRouletteReward reward = guiAccrueInfo.accrueReward[rewardIndex];
				
				// With thresholds 5/10/20 and 7 uses: slot 0 adds 1/3 and sets prevCount to 5;
				// slot 1 adds (7-5)/(10-5) × 1/3 = 0.133, for a total of about 0.467.
				if(reward.rewardCount < account.rouletteInfo.weeklyUseCount)
				{
					progress += 1.0f / guiAccrueInfo.accrueReward.Length;
					prevCount = reward.rewardCount;
				}
				else
				{
					// Reaching a threshold exactly also lands here and adds the full share, since
					// leftCount equals useCount.
					int useCount = reward.rewardCount - prevCount;
					
					int leftCount = account.rouletteInfo.weeklyUseCount - prevCount;
					
					progress += ((float)leftCount / (float)useCount) * 1.0f / guiAccrueInfo.accrueReward.Length;
					
					break;
				}
				
				rewardIndex++;
			}

            return progress;
        } /* End of [getAccrueRewardProgress] */
        
        /// <summary>
        /// Draws the stock markers and returns the time bar value. Stock 0 is the bar's start, and
        /// each later reached stock adds 1/(n-1).
        /// </summary>
        private float getRoulertteProgress()
        {
            int stockIndex = 0;
            
			while(stockIndex < guiAccrueInfo.stocks.Length)
			{
				DialogRoulette.GUIRouletteStock stock = guiAccrueInfo.stocks[stockIndex];
				// Every marker is hidden first, because stocks past the first unreached one are
				// never touched by the second loop.
				stock.stockActive.SetActive(false);
				stock.stockUsed.SetActive(false);
				stockIndex++;
			}

            float progress = 0;
			
			long checkTime = 0;

            stockIndex = 0;
            
			while(stockIndex < guiAccrueInfo.stocks.Length)
			{
				// A struct copy is enough here, since only reference-type members are used.
				DialogRoulette.GUIRouletteStock stock = guiAccrueInfo.stocks[stockIndex];

                TimeSpan time = new TimeSpan(0, stock.stockTime, 0);

                bool status = time.Ticks < getRouletteAccrueTime();

                stock.stockTimeLabel.text = stock.stockTime.ToString();

                if (status)
                {
					if (stockIndex > 0)
					{
						progress += 1.0f / (guiAccrueInfo.stocks.Length - 1);
					}

					checkTime = time.Ticks;

					// A reached stock shows as used when the account's rouletteCount is greater
					// than its index, and as active otherwise.
					stock.setUsed(account.rouletteCount > stockIndex);
				}
				else
				{
                    // Partial segment from the last reached stock's time to this one. With stocks
                    // 0/10/30/60 and 40 minutes accrued: 2/3 + (40-30)/(60-30) × 1/3 ≈ 0.778.
                    long termTime = time.Ticks - checkTime;
                    long elapsedTime = getRouletteAccrueTime() - checkTime;

					progress += (float)((double)elapsedTime / (double)termTime) * (1.0f / (guiAccrueInfo.stocks.Length - 1));

                    break;
				}

				stockIndex++;
			}

            return progress;
        } /* End of [getRoulertteProgress] */

        /// <summary>
        /// Stops any running refresh loop before starting a new one, so only one runs; it also
        /// forces the Ready state.
        /// </summary>
        protected override void uiUpdate()
        {
            if (_updateTimeCoroutine != null)
            {
                StopCoroutine(_updateTimeCoroutine);
                _updateTimeCoroutine = null;
            }

            setRouletteState(RouletteState.Ready);
            _updateTimeCoroutine = StartCoroutine(updateTime());
        } /* End of [uiUpdate] */

        private void setRouletteState(RouletteState state)
        {
            _rouletteState = state;
            setRouletteUI();
        } /* End of [setRouletteState] */

		/// <summary>
		/// Reads a slash-separated list of minutes from the property table, one value per stock by
		/// index; for example, "0/10/30/60" gives 0, 10, 30 and 60.
		/// </summary>
		private void accrueTimeUI()
		{
			string[] stocks = PropertyTable.getValue("time.free.gacha.term").Split('/');
			
			for(int index = 0; index < guiAccrueInfo.stocks.Length; index++)
			{
                // Empty entries keep the stock's earlier time. The property must have at least as
                // many entries as there are stocks, and a non-numeric entry makes Convert.ToInt32
                // throw.
                if (string.IsNullOrEmpty(stocks[index]))
                    continue;

				int time = Convert.ToInt32(stocks[index]);
				// Written through the array element, because assigning to a struct copy would be
				// lost.
				guiAccrueInfo.stocks[index].stockTime = time;
                guiAccrueInfo.stocks[index].stockTimeLabel.text = time.ToString();
			}
		}
		
		/// <summary>
		/// Copies each weekly list entry into the slot at the same index; an entry with a null item
		/// leaves that slot, including its rewardCount, unchanged.
		/// </summary>
		private void accrueRewardUI()
		{
            List<RouletteWeeklyRewardItem> list = account.rouletteAccrueRewardList;
            
            int index = 0;
            
            while(index < list.Count)
            {
                ItemInfo rewardItem = list[index].item;
                
                if(rewardItem != null)
                {
                    DataCode.Value dataCode = (DataCode.Value)rewardItem.itemCode;
                    
                    guiAccrueInfo.accrueReward[index].rewardAmount.text = "x" + rewardItem.itemCount;
                    guiAccrueInfo.accrueReward[index].rewardIcon.atlas = ContentHelper.Item.getAtlas(dataCode);
                    guiAccrueInfo.accrueReward[index].rewardIcon.spriteName = ContentHelper.Item.getIconName(dataCode);
                
                    guiAccrueInfo.accrueReward[index].rewardCount = list[index].count;
                    guiAccrueInfo.accrueReward[index].rewardCountLabel.text = list[index].count.ToString();
                }
                
                index++;
            }
		}

        /// <summary>
        /// Ready shows play or wait depending on the free-spin check. In wait the button stays
        /// clickable, and gevRouletteBtn then offers a cash spin. Spinning and Waiting look the
        /// same.
        /// </summary>
        private void setRouletteUI()
        {
			if(_rouletteState == RouletteState.Ready)
			{
                if (isOverCurrentIndexTime())
                {
                    guiLinker.rouletteBtn.normalSprite = guiLinker.enableButtonSprite;
                    guiLinker.rouletteBtnLabel.text = L10n.getText("txt_ui_roulette_play");
                    guiLinker.closeBtn.gameObject.SetActive(true);
                    guiLinker.rouletteClosedLabel.gameObject.SetActive(false);
                    guiLinker.btnLight.SetActive(false);
                }
                else
                {
                    guiLinker.rouletteBtn.normalSprite = guiLinker.disableButtonSprite;
                    guiLinker.rouletteBtnLabel.text = L10n.getText("txt_ui_roulette_wait");
                    guiLinker.closeBtn.gameObject.SetActive(true);
                    guiLinker.rouletteClosedLabel.gameObject.SetActive(false);
                    guiLinker.btnLight.SetActive(false);
                }
			}
		    else if (_rouletteState == RouletteState.Waiting)
		    {
		    	guiLinker.rouletteBtn.normalSprite = guiLinker.workingButtonSprite;
                guiLinker.rouletteBtnLabel.text = L10n.getText("txt_ui_roulette_stop");
                guiLinker.closeBtn.gameObject.SetActive(false);
                guiLinker.rouletteClosedLabel.gameObject.SetActive(false);
                guiLinker.btnLight.SetActive(true);
		    }
		    else if (_rouletteState == RouletteState.Spinning)
		    {
                guiLinker.rouletteBtn.normalSprite = guiLinker.workingButtonSprite;
                guiLinker.rouletteBtnLabel.text = L10n.getText("txt_ui_roulette_stop");
                guiLinker.closeBtn.gameObject.SetActive(false);
                guiLinker.rouletteClosedLabel.gameObject.SetActive(false);
                guiLinker.btnLight.SetActive(true);
		    }

            // The last list entry is the weekly maximum. Shown use is clamped to the last slot's
            // threshold, so 25 uses against a threshold of 20 reads "20 / 20".
            int maxCount = account.rouletteAccrueRewardList.Count;

            int weeklyUseCount = Mathf.Min(guiAccrueInfo.accrueReward[maxCount - 1].rewardCount, account.rouletteInfo.weeklyUseCount);

			guiAccrueInfo.accrueTotalCount.text = string.Format("{0} / {1}", weeklyUseCount, account.rouletteAccrueRewardList[maxCount - 1].count);
			guiAccrueInfo.accrueCountProgress.value = getAccrueRewardProgress();

            // The first weeklyRewardCount slots show the obtained mark.
            for (int index = 0; index < maxCount; index++)
            {
                guiAccrueInfo.accrueReward[index].getSprite.SetActive(account.rouletteInfo.weeklyRewardCount > index);
            }
        } /* End of [setRouletteUI] */

        /// <summary>
        /// Controller callback for a finished spin. It returns the dialog to Ready, opens the
        /// reward popup, and passes a callback that shows the weekly reward notice when the spin
        /// earned one.
        /// </summary>
        private void showRouletteReward(ItemInfo info)
        {
			setRouletteState(RouletteState.Ready);
		
            dialogRouletteReward = GUIObject.activate<DialogRouletteReward>(ref rouletteRewardObj, prefabRouletteReward, transform);
            dialogRouletteReward.update(info, () => {
            	if(_accrueRewardItem != null)
            	{
					// The slot index weeklyRewardCount - 1 is the one setRouletteResult just
					// advanced.
					CommonPostRewardNoticeBox.instance.showOk(
						string.Format(L10n.getText("txt_ui_roulette_accruereward"), guiAccrueInfo.accrueReward[account.rouletteInfo.weeklyRewardCount - 1].rewardCount),
						L10n.getText("txt_msg_post_send_reward"),
						(DataCode.Value)_accrueRewardItem.itemCode,
						(action)=>
						{
						}
						);
				}
			});

            // Stopping before playing restarts the sound if it is already playing.
            MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Success_001");
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Success_001");
        } /* End of [showRouletteReward] */
        
        /// <summary>
        /// Asks the account to update the accrue time and requests both lists again with this
        /// dialog passed along.
        /// </summary>
        private void resetRoulette()
        {
			account.reqRouletteAccrueTimeUpdate();
			ContentManager.instance.reqGetRouletteRewardList(this);
    		ContentManager.instance.reqGetRouletteAccrueRewardList(this);
        } /* End of [resetRoulette] */

		/// <summary>
		/// Stores the spin's item and clamps the weekly use count to the last threshold. useCount
		/// becomes 5 - leftCount, so a leftCount of 3 makes the next free spin wait for stocks[2].
		/// </summary>
		public void setRouletteResult(RouletteReward result)
		{
            rewardItem = result.item;

			int index = guiAccrueInfo.accrueReward.Length - 1;

            account.rouletteInfo.weeklyUseCount = Mathf.Min(guiAccrueInfo.accrueReward[index].rewardCount, result.weeklyUseCount);

            account.rouletteInfo.useCount = 5 - result.leftCount;

            _accrueRewardItem = result.weeklyRewardItem;

            // A weekly reward advances the reward count and lights the effect on the slot just
            // earned.
            if (result.weeklyRewardItem != null)
            {
                account.rouletteInfo.weeklyRewardCount++;

                int accureRewardIndex = account.rouletteInfo.weeklyRewardCount - 1;

                guiAccrueInfo.accrueReward[accureRewardIndex].rewardEffect.SetActive(true);
            }

            // Starts the seven-second timer that stops the wheel unless the player skips first.
            _waitAndStopCoroutine = StartCoroutine(waitAndStop());
		}
        
        /// <summary>
        /// After seven seconds it stops the wheel on rewardItem only if the state is still
        /// Spinning. Waiting then holds until showRouletteReward sets Ready.
        /// </summary>
        private IEnumerator waitAndStop()
        {
            WaitForSeconds playTime = new WaitForSeconds(7);
            
            yield return playTime;
            
            if (_rouletteState == RouletteState.Spinning)
            {
                setRouletteState(RouletteState.Waiting);
                rouletteController.stopRoulette(rewardItem);
            }
        } /* End of [waitAndStop] */
        
        /// <summary>
        /// Skip path: it polls every 0.1 s until a result item exists, jumps the wheel to it and
        /// returns to Ready.
        /// </summary>
        private IEnumerator waitSetRewardItem()
        {
            WaitForSeconds playTime = new WaitForSeconds(0.1f);
            
            while (rewardItem == null)
            {
                yield return playTime;
            }
            
            rouletteController.skipRoulette(rewardItem);

            setRouletteState(RouletteState.Ready);
            
            // The seven-second timer is cancelled so it does not also try to stop the wheel.
            if (_waitAndStopCoroutine != null)
            {
                StopCoroutine(_waitAndStopCoroutine);
                _waitAndStopCoroutine = null;
            }
        } /* End of [waitSetRewardItem] */
        
        public void gevClose()
		{
			closeDialogMenu();
		}

        /// <summary>
        /// In Ready this starts a spin; in Spinning or Waiting it acts as skip. Online spins enter
        /// Spinning only in the request's callback.
        /// </summary>
        public void gevRouletteBtn()
        {
            if (_rouletteState == RouletteState.Ready)
            {
				if(MonoSingleton<GameManager>.instance.isOnline)
				{
                    if (isOverCurrentIndexTime())
                    {
                        ContentManager.instance.reqPlayRoulette(this, () =>
                        {
                            setRouletteState(RouletteState.Spinning);
                            rouletteController.playRoulette();
                        }
                        );
                    }
                    else
                    {
                        // No free spin is available, so a cash spin is offered at the property
                        // table cost and requested only after the purchase is confirmed.
                        uint cost = PropertyTable.getUint32("cost.cash.gacha.add.chance");

                        MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(PaymentMethod.Cash, cost,
                            L10n.getText("txt_ui_roulette_cashplaytitle"),
                            L10n.getText("txt_ui_roulette_cashplaybody"), (clickedType) => {
                                if (clickedType == PaymentMessageBoxAction.PurchaseOk)
                                {
                                    ContentManager.instance.reqPlayCashRoulette(this, () =>
                                    {
                                        setRouletteState(RouletteState.Spinning);
                                        rouletteController.playRoulette();
                                    }
                                    );
                                }
                            }
                        );
                    }
				}
                else
                {
                    // Offline spins start at once with a fixed local result item and the same
                    // seven-second stop timer.
                    setRouletteState(RouletteState.Spinning);
                    rouletteController.playRoulette();

                    rewardItem = new ItemInfo();
                    rewardItem.itemCode = 151519337;

                    _waitAndStopCoroutine = StartCoroutine(waitAndStop());
                }
                
                return;
            }
            
            if (_rouletteState == RouletteState.Spinning)
            {
                // First press during a spin moves to Waiting and starts polling for the result; a
                // press in Waiting starts the poll again.
                setRouletteState(RouletteState.Waiting);
                _waitSetRewardTimeCoroutine = StartCoroutine(waitSetRewardItem());
            }
            else if (_rouletteState == RouletteState.Waiting)
            {
                _waitSetRewardTimeCoroutine = StartCoroutine(waitSetRewardItem());
            }
        } /* End of [gevRouletteBtn] */

        /// <summary>
        /// Opens or reuses the reward list popup and fills it with the account's cached wheel
        /// rewards.
        /// </summary>
        public void gevRewardListBtn()
        {
            dialogRouletteRewardList = GUIObject.activate<DialogRouletteRewardList>(ref rewardListObj, prefabRewardList, transform);
            dialogRouletteRewardList.update(account.rouletteRewardList());
        } /* End of [gevRewardListBtn] */
        
        public void gevHelpPage()
        {
            openHelpPage(TutorialCategory.roulette, 0);
        } /* End of [gevHelpPage] */
		
		/// <summary>
		/// Shows info for weekly slot 0. The list must have an entry at that index with a non-null
		/// item; slots 1 and 2 below follow the same rule.
		/// </summary>
		public void gevAccrueRewardItem1()
		{
			if(account.rouletteAccrueRewardList == null)
			{
				return;
			}
			
			CommonPostRewardNoticeBox.instance.showOk(
				string.Format(L10n.getText("txt_ui_roulette_accruereward"), account.rouletteAccrueRewardList[0].count),
				L10n.getText("txt_ui_roulette_item_info"),
				(DataCode.Value)account.rouletteAccrueRewardList[0].item.itemCode,
				(action)=>
				{
				}
				);
		}
		
		public void gevAccrueRewardItem2()
		{
			if(account.rouletteAccrueRewardList == null)
			{
				return;
			}

			CommonPostRewardNoticeBox.instance.showOk(
                string.Format(L10n.getText("txt_ui_roulette_accruereward"), account.rouletteAccrueRewardList[1].count),
                L10n.getText("txt_ui_roulette_item_info"),
                (DataCode.Value)account.rouletteAccrueRewardList[1].item.itemCode,
                (action)=>
                {
                }
                );
		}
		
		public void gevAccrueRewardItem3()
		{
			if(account.rouletteAccrueRewardList == null)
			{
				return;
			}

        	CommonPostRewardNoticeBox.instance.showOk(
                string.Format(L10n.getText("txt_ui_roulette_accruereward"), account.rouletteAccrueRewardList[2].count),
                L10n.getText("txt_ui_roulette_item_info"),
                (DataCode.Value)account.rouletteAccrueRewardList[2].item.itemCode,
                (action)=>
                {
                }
                );
		}
    } /* End of [DialogRoulette] */
}
