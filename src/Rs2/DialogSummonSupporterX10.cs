/*
 * Runs a ten-card supporter summon result dialog, from the opening effect through flipping each
 * card to offering a paid repeat summon. update starts the gacha effect and a coroutine that waits
 * for Awake, fills the cards and plays the move-in animation. The animation event handler is
 * rebound from positioningEnd to showResult, so the same animation events later flip the cards one
 * by one. Two seconds after the last flip, the dialog accepts touches, reports mileage and, for
 * consecutive summons, shows the buy-again and exit controls. The flags _isPlayingSummonEffect and
 * allCardsOpened decide which player inputs take effect at each stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2 {
	public class DialogSummonSupporterX10 : MonoBehaviour {
        /// <summary>
        /// Called only after the pay box confirms a purchase, with the shop code, cash payment and
        /// the discounted cost shown on cashLabel.
        /// </summary>
        public delegate void CallbackEventBuyCoupon(DataCode.Value datacode, PaymentMethod payment, uint cost);
        public delegate void CallbackEventCheckMileage(bool isPremium);

        // GUI
        [SerializeField]
        private Transform cubeAnimTransform;
        [SerializeField]
        private UIButton button;
		[SerializeField]
		private GUISummonSupporterX10 guiLinker;
		[SerializeField]
		private GuiAnimationEventHandler animationEvent;
		[SerializeField]
		private Animation animation;
		[SerializeField]
		private GameObject touchMessage;
		[SerializeField]
		private GameObject prefabCard;
        [SerializeField]
        private GameObject consecutionSummon;
        [SerializeField]
        private UILabel cashLabel;
        [SerializeField]
        private GameObject consecutionExit;

        private CallbackEventCheckMileage eventCheckMileage;
        private CallbackEventBuyCoupon eventBuyCoupon;
        private SummonCard[] summonCards;
		/// <summary>
		/// Position of the next card to flip in showResult; update resets it to 0.
		/// </summary>
		private int index;
		/// <summary>
		/// Set only by waitAndTouchable; gevOpencard ignores taps once it is true, and
		/// gevConsecutionSummon requires it.
		/// </summary>
		private bool allCardsOpened;

		/// <summary>
		/// True from update until waitAndTouchable finishes; while it is true, closeCards returns
		/// at once, so the close and escape callbacks do nothing mid-effect.
		/// </summary>
		private bool _isPlayingSummonEffect;
        private Coroutine _waitAndTouchableCoroutine;
		
		/// <summary>
		/// waitAndCreateCard polls this so cards are not built before Awake has scaled the cube and
		/// bound the close event.
		/// </summary>
		private bool _isAwaken;
		private Coroutine _waitAndCreateCardCoroutine;
        /// <summary>
        /// Recomputed only for consecutive summons; otherwise it keeps the last computed value.
        /// </summary>
        private uint _cash;

        private bool _consecutionSommon;

        private SupporterGacha _supporterGacha;
        private GameObject _supporterGachaObject;

        void Awake( ) {

			//Device 비율에 따른 정사각형 표출 대응
			Transform transform = cubeAnimTransform;
			// Scales the cube by the screen's height/width ratio relative to 1280x720 landscape. On
			// a 1920x1080 screen the ratio is 1.0 and nothing changes. On a 2400x1080 screen it is
			// 0.8, so position and scale shrink by 20%.
			float devidedValue = ((float)Screen.height / (float)Screen.width) * (1280f / 720f);
			transform.localPosition *= devidedValue;
			transform.localScale *= devidedValue;

            //Skip 버튼에 AnimationName 을 세팅
            animationEvent.setSkippableClipName("SummonSuporter_MoveIn");

            //EscapeKey CallbackEvent Bind
            GUIDepthObject guiDepthObject = gameObject.GetComponent<GUIDepthObject>();
			// The escape key closes through gevClose, which is subject to the same
			// effect-in-progress guard as closeCards.
			guiDepthObject.closeEvent = gevClose;

			//Awake실행여부 체크
			_isAwaken = true;
		}

		public void update(List<ItemInfo> cards, bool consecution = false) {
            showSupporterGacha();

            _isPlayingSummonEffect = true;
			animationEvent.enableSkipBtn();
			index = 0;

            if (consecution)
            {
                getSummonCost(DataCode.Value.SHOP_SUPPORTER_GACHACONSECUTIONION_SUMMONx10, out _cash);
                cashLabel.text = _cash.ToString();
            }

            // Stopping an unfinished earlier run keeps a repeated update from creating the cards
            // twice or replaying the move-in.
            if(_waitAndCreateCardCoroutine != null)
            {
                StopCoroutine(_waitAndCreateCardCoroutine);
                _waitAndCreateCardCoroutine = null;
            }

            _waitAndCreateCardCoroutine = StartCoroutine(waitAndCreateCard(cards));

            allCardsOpened = false;
			button.enabled = false;
            _consecutionSommon = consecution;

            consecutionSummon.SetActive(false);
            consecutionExit.SetActive(false);
		}

        public void setCheckMileageFunc(CallbackEventCheckMileage checkMileage)
        {
            this.eventCheckMileage = checkMileage;
        }

        public void setBuyCoupon(CallbackEventBuyCoupon buycoupon)
        {
            this.eventBuyCoupon = buycoupon;
        }

        IEnumerator waitAndCreateCard(List<ItemInfo> cards)
        {
            //wait
            while(!_isAwaken)
            {
                yield return null;
            }

            //create
            createCard(cards);

            // Bound before Play so the move-in's animation event lands in positioningEnd.
            animationEvent.animationEvent = positioningEnd;
            animation.Play("SummonSuporter_MoveIn");

            // Cards start face down; showResult later flips them in order.
            for (int i = 0; i < 10; ++i)
            {
                summonCards[i].closeCard();
            }
        }

        /// <summary>
        /// Card objects are instantiated on the first call only and reused afterwards; cards is
        /// read by position, so it needs at least one entry per card position, and the last
        /// position is marked with setLastCard.
        /// </summary>
        void createCard (List<ItemInfo> cards)
        {
            int cardSize = guiLinker.cardsPos.Length;
            if(summonCards == null)
            {
                summonCards = new SummonCard[cardSize];
                for(int i=0; i < cardSize; ++i)
                {
                    Transform transform = guiLinker.cardsPos[i];
                    GameObject gameobject = Unity.instantiate(prefabCard, transform);
                    summonCards[i] = gameobject.GetComponent<SummonCard>();
                }
            }

            for(int i=0; i< cardSize; ++i)
            {
                summonCards[i].update((DataCode.Value) cards[i].itemCode);

                if(i == cardSize - 1)
                {
                    summonCards[i].setLastCard();
                }
            }
        }

		/// <summary>
		/// After this rebinding, every further animation event advances the flip sequence through
		/// showResult.
		/// </summary>
		void positioningEnd () {
			animationEvent.animationEvent = showResult;
			touchMessage.SetActive(true);
			button.enabled = true;
		}

		/// <summary>
		/// Each event flips one card; with 10 positions, the 11th call finds index 10 and starts
		/// the wait that unlocks input.
		/// </summary>
		void showResult () {
			if(index >= guiLinker.cardsPos.Length) {
				_waitAndTouchableCoroutine = StartCoroutine(waitAndTouchable());
				return;
			}
			
			summonCards[index].flip();
			index++;
		}



		/// <summary>
		/// Disabling the button keeps repeated taps from restarting the result animation.
		/// </summary>
		void openCards () {
			touchMessage.SetActive(false);
			animation.Play("SummonSuporter_ShowResult");
			button.enabled = false;
		}

		void closeCards () {
            if (_isPlayingSummonEffect)
            {
                return;
            }

            if (_waitAndTouchableCoroutine != null)
            {
                StopCoroutine(_waitAndTouchableCoroutine);
                _waitAndTouchableCoroutine = null;
            }

            if (_waitAndCreateCardCoroutine != null)
            {
                StopCoroutine(_waitAndCreateCardCoroutine);
				_waitAndCreateCardCoroutine = null;
            }

            // Cards are reset face down so the next summon reuses them cleanly.
            for (int i = 0; i < 10; ++i)
            {
                summonCards[i].closeCard();
            }

			button.enabled = false;
			gameObject.SetActive(false);

			allCardsOpened = false;
		}

		IEnumerator waitAndTouchable () {
			yield return new WaitForSeconds(2f);
            allCardsOpened = true;
			button.enabled = true;
            _isPlayingSummonEffect = false;

            if(_consecutionSommon)
            {
                consecutionSummon.SetActive(true);
                consecutionExit.SetActive(true);
            }

            // Always reports true here.
            if(eventCheckMileage != null)
            {
                eventCheckMileage(true);
            }

            _waitAndTouchableCoroutine = null;
		}

        /// <summary>
        /// The first supporter shop entry with this code that is on discount at server time sets
        /// the price; a null list or no discounted match falls back to the template cost.
        /// </summary>
        void getSummonCost(DataCode.Value shopcode, out uint cash)
        {
            ShopItemTemplate shopItemTemplate = ShopItemTable.instance.getTemplate(shopcode);
            List<ShopItemInfo> shopItemInfoList = Account.instance.supporterList;
            if (shopItemInfoList == null) //null일 때 임시하드코딩
            {
                cash = shopItemTemplate.itemCost;
                return;
            }


            for(int i=0; i < shopItemInfoList.Count; ++i)
            {
                if(shopItemInfoList[i].shopItemDataCode != shopcode)
                {
                    continue;
                }
                else if(!shopItemInfoList[i].isOnDiscount(TimeManager.serverTimeUTC))
                {
                    continue;
                }
                else
                {
                    cash = (uint)getDiscountedPrice(shopItemTemplate.itemCost, shopItemInfoList[i].discount);
                    return;
                }
            }
            

            cash = shopItemTemplate.itemCost;

            return;
            
        }

        /// <summary>
        /// discountRatio is a percentage: cost 300 with discount 15 gives 300 * 100 * 85 =
        /// 2,550,000, and divided by 10000 that is 255, rounded down.
        /// </summary>
        int getDiscountedPrice(uint originalCost, float discountRatio)
        {
            float a = originalCost;
            float b = 100.0f - discountRatio;
            float ab = a * 100.0f * b;

            return Mathf.FloorToInt(ab / 10000.0f);
        }

        void showSupporterGacha()
        {
            // Passing the object by ref lets repeated calls reuse the same effect instance under
            // the cube.
            _supporterGacha = GUIObject.activate<SupporterGacha>(ref _supporterGachaObject, "SupporterGacha", cubeAnimTransform);
            _supporterGacha.play(true);
        }



        //bind
        public void gevOpencard()
        {
            if(allCardsOpened)
            {
                return;
            }

            this.openCards();
        }

        /// <summary>
        /// Buying again is allowed only once every card is open and the effect has finished.
        /// </summary>
        public void gevConsecutionSummon()
        {
            if(!allCardsOpened)
            {
                return;
            }

            if(_isPlayingSummonEffect)
            {
                return;
            }

            ShopItemTemplate shopItem = ShopItemTable.instance.getTemplate(DataCode.Value.SHOP_SUPPORTER_GACHACONSECUTIONION_SUMMONx10);
            if (shopItem == null)
            {
                return;
            }
            string eventShopItemName = L10n.getDataCodeName(DataCode.Value.SHOP_SUPPORTER_GACHACONSECUTIONION_SUMMONx10);
            string eventShopItemDescription = L10n.getDataCodeDesc(DataCode.Value.SHOP_SUPPORTER_GACHACONSECUTIONION_SUMMONx10);

            CommonPayBox payBox = CommonPayBox.instance;
            // The callback forwards the purchase to eventBuyCoupon only on PurchaseOk, and calls
            // it without a null check, so setBuyCoupon must be called before this.
            payBox.purchaseItem(shopItem.targetItemCode, PaymentMethod.Cash, _cash, eventShopItemName, eventShopItemDescription,
                                        payment => {
                                            if (payment == PaymentMessageBoxAction.PurchaseOk)
                                            {
                                                eventBuyCoupon(DataCode.Value.SHOP_SUPPORTER_GACHACONSECUTIONION_SUMMONx10, PaymentMethod.Cash, _cash);
                                            }
                                        },
                                        null);
            // Shows the premium mileage reward menu together with the payment prompt.
            payBox.showMileageMenu(PropertyTable.premiumMileageReward, true);
        }

        public void gevClose()
        {
            closeCards();
        }

        /// <summary>
        /// Skips both the dialog animation and the gacha effect; _supporterGacha is set by the
        /// showSupporterGacha call in update.
        /// </summary>
        public void gevSkip()
        {
            animationEvent.gevSkip();
            _supporterGacha.skip();
        }
	}
}
