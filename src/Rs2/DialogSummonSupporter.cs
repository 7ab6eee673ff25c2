/*
 * Plays the result screen for one summoned supporter. update() fills in the name, grade, card
 * back, 3D model, skill names and card progress, adds the supporter to the account and arms the
 * animation handler. The handler first calls showFX, which shows the effect for the grade and then
 * rebinds the handler to showResult. showResult shows the result, and after 0.3 s waitAndTouchable
 * unlocks input and, depending on _popupMenuTarget, starts a 3 s timer that ends through
 * eventEnded or through gevClose and the expedition popup. setPremium and setShopcode must come
 * before update; setResultReward and setExpeditionRewardPopup must come after it, because update
 * resets the target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rs2.Protocol;

namespace Rs2
{
    public class DialogSummonSupporter : MonoBehaviour
    {
        #region Delegate
        public delegate void CallbackEventEnded();
        /// <summary>
        /// Receives the repeat summon's shop code, the payment method the player chose, its price
        /// and whether the summon was role-typed.
        /// </summary>
        public delegate void CallbackEventBuyCoupon(DataCode.Value datacode, PaymentMethod payment, uint cost, bool roletype);
        public delegate void CallbackEventCheckMileage(bool isPremium);
        #endregion Delegate

        #region SerializeField
        [SerializeField]
        private Transform cubeAnimTransform;
        [SerializeField]
        private UIButton button;
        [SerializeField]
        private GUISummonSupporter guiLinker;
        [SerializeField]
        private ShowWindowAvatar showWindowAvatar;
        [SerializeField]
        private GuiAnimationEventHandler animationEvent;
        [SerializeField]
        private Camera entityCamera;
        [SerializeField]
        private GameObject resultUI;
        [SerializeField]
        private GameObject summonEffect;
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel cardGradeLabel;
        [SerializeField]
        private GameObject fxNormal;
        [SerializeField]
        private GameObject fxPremium;
        [SerializeField]
        private GameObject fxSuperPremium;
        [SerializeField]
        private GameObject fxMythic;
        [SerializeField]
        private Transform avatarCardStand;      
        [SerializeField]
        private GameObject avatarInfo;
        [SerializeField]
        private GameObject bgTexture;
        [SerializeField]
        private GameObject consecutionSummon;
        [SerializeField]
        private UILabel cashLabel;
        [SerializeField]
        private UILabel subcashLabel;
        [SerializeField]
        private GameObject consecutionExit;

        [SerializeField]
        private UIWidget anchorBase;
        [SerializeField]
        private UICamera uiSummonCamera;
        #endregion SerializeField



        #region Variable

        private CallbackEventEnded eventEnded;
        private CallbackEventCheckMileage eventCheckMileage;
        private CallbackEventBuyCoupon eventBuyCoupon;

        /// <summary>
        /// Cache passed by ref to GUIObject.activate, so later calls can reuse the mini card object
        /// under avatarCardStand.
        /// </summary>
        private GameObject _avatarCardObject;
        private AvatarCard _avatarCard;

        /// <summary>
        /// Chooses how the dialog ends: Default hides itself, ResultMenu hands off to eventEnded,
        /// and ExpeditionReward hides itself and then runs _showExpeditionPopup.
        /// </summary>
        private PopupMenuTarget _popupMenuTarget;

        private bool _isPremium;
        private ItemGrade.Value _grade;
        
        /// <summary>
        /// Set by update and cleared 0.3 s after showResult; until then gevClose and
        /// gevConsecutionSummon return at once.
        /// </summary>
        private bool _isPlayingSummonEffect;

        private DataCode.Value _curShopCode;
        private bool _roleTypeGatcha;

        /// <summary>
        /// Repeat-summon prices computed in update from the shop table, after any discount: _cash
        /// comes from itemCost2, _subCash from itemCost.
        /// </summary>
        private uint _cash;
        private uint _subCash;

        private bool _consecutionSummon;

        /// <summary>
        /// Handles kept so gevClose can stop whichever timer is still pending before it tears down.
        /// </summary>
        private Coroutine _waitAndTouchableCoroutine;
        private Coroutine _waitAndShowClearRankCoroutine;
        private Coroutine _showExpeditionRewardCoroutine;

        private Action _showExpeditionPopup;
        #endregion Variable

        /// <summary>
        /// Created only when update runs for a shop summon; gevSkip skips it when present.
        /// </summary>
        SupporterGacha _supporterGacha = null;
        GameObject _supporterGachaObject = null;
 
        bool _isShopItem = false;

        #region Unity
        void Awake()
        {
            MonoSingleton<GameManager>.instance.forceUpdateCameraRatio();

            // Scales the cube animation to the screen's aspect relative to 1280x720; a 1280x720
            // screen gives 1.0, and 2340x1080 gives 1080/2340*1.778 ≈ 0.82, which pulls the cube
            // in and shrinks it.
            float ratioCorrection = (Screen.height / (float)Screen.width)
                * 1280f / 720f;

            cubeAnimTransform.localPosition *= ratioCorrection;
            cubeAnimTransform.localScale *= ratioCorrection;

            avatarInfo.SetActive(false);

            var depthObject = this.gameObject.GetComponent<GUIDepthObject>();
            // Closing through the depth object goes through gevClose, so it is ignored while the
            // effect plays.
            depthObject.closeEvent = onDepthObjectClose;

            // Makes the anchor match the screen aspect; a width of 1280 on a 1920x1080 screen
            // gives ceil(1280*0.5625) = 720.
            anchorBase.height = Mathf.CeilToInt(anchorBase.width * ((float)Screen.height / (float)Screen.width));

            // In forced-ratio mode the entity camera keeps what is already drawn and renders only
            // layer 18 on top of it.
            if (MonoSingleton<GameManager>.instance.needForceCameraRatio)
            {
                entityCamera.clearFlags = CameraClearFlags.Nothing;
                entityCamera.cullingMask = 1 << 18;
            }
        }
        #endregion Mono

        #region Public
        /// <summary>
        /// Must run before the summon animation plays; it resets _popupMenuTarget to Default, so
        /// callers set the result or expedition target afterwards.
        /// </summary>
        public void update(DataCode.Value itemCode, bool roleTypeGatcha = false, bool consecution = false, bool isSummonShopItem = false)
        {
            // A shop summon uses the long skippable clip plus the cube gacha animation; other
            // summons use only the short clip.
            if (isSummonShopItem)
            {
                animationEvent.setSkippableClipName("SummonSuporter");

                showSupporterGacha();
            }
            else
            {
                animationEvent.setSkippableClipName("SummonSuporter_Short");
            }

            avatarInfo.SetActive(false);
            bgTexture.SetActive(true);

            // Locks close and repeat-summon input until waitAndTouchable clears it.
            _isPlayingSummonEffect = true;
            animationEvent.enableSkipBtn();

            _popupMenuTarget = PopupMenuTarget.Default;

            _grade = NpcCode.getNpcGrade(itemCode);

            summonEffect.SetActive(true);

            _roleTypeGatcha = roleTypeGatcha;
            _consecutionSummon = consecution;

            // With None no name, model or account entry is set up, but the card back and
            // setSupporterInfo still run.
            if (itemCode != DataCode.Value.None)
            {
                nameLabel.text = string.Format("{0} {1}"
                    , L10n.getDataCodeSubDesc(itemCode)
                    , L10n.getDataCodeName(itemCode));

                cardGradeLabel.text = NpcCode.getCardGradeText(itemCode);

                showWindowAvatar.loadNpc(itemCode, false, AllowEventType.None, false, -3000.0f, 30, 1);

                if (MonoSingleton<GameManager>.instance.needForceCameraRatio)
                {
                    float screenWidth = Screen.width;
                    float screenHeight = Screen.height;
                    float ratio = screenWidth / screenHeight;

                    // Very wide screens get a smaller model: 2340x1080 (≈2.167) gives 0.83, and
                    // 1920x1080 (≈1.78) gives 0.89.
                    if (ratio >= 2.165f)
                        showWindowAvatar.loadedCharacter.transform.localScale = new Vector3(0.83f, 0.83f, 0.83f);
                    else
                        showWindowAvatar.loadedCharacter.transform.localScale = new Vector3(0.89f, 0.89f, 0.89f);
                }

                Singleton<Account>.instance.addSupporter(itemCode);
            }

            if (roleTypeGatcha)
            {
                NpcTemplate target = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(itemCode);

                guiLinker.cardBack.spriteName
                    = NpcCode.getCardNameRole(target.roleType);
            }
            else
            {
                guiLinker.cardBack.spriteName
                    = NpcCode.getCardNameGrade(_grade);
            }

            setSupporterInfo(itemCode);

            // Both the normal animation event and a skip lead to showFX first; showFX then
            // redirects the normal event to showResult.
            animationEvent.animationEvent = showFX;
            animationEvent.doWhenSkip = showFX;

            // For a repeat-summon session the price labels are filled in and the button's
            // listeners are removed, so tapping the result does not close it. If no shop template
            // exists, the prices, labels and listeners keep their earlier state.
            if (consecution)
            {
                DataCode.Value shopcode = ContentHelper.ConsecutionSummon.getConsecutionSummonCode(_curShopCode);

                ShopItemTemplate consecutionShopItem = (ShopItemTemplate)BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopcode);

                if (consecutionShopItem != null)
                {
                    getSummonCost(shopcode, out _cash, out _subCash);

                    cashLabel.text = _cash.ToString();
                    subcashLabel.text = _subCash.ToString();

                    button.onClick.Clear();
                }
            }
            else
            {
                // The Count check stops gevClose from being added again each time the dialog is
                // reused.
                if (button.onClick.Count == 0)
                {
                    button.onClick.Add(new EventDelegate(gevClose));
                }
            }

            // The repeat buttons stay hidden until waitAndTouchable shows them.
            consecutionSummon.SetActive(false);
            consecutionExit.SetActive(false);
        }

        public void setShopcode(DataCode.Value shopcode)
        {
            _curShopCode = shopcode;
        }

        public void setPremium(bool isPremium)
        {
            _isPremium = isPremium;
        }
        /// <summary>
        /// Fills in the skill names and the card progress for the supporter group that itemCode
        /// belongs to.
        /// </summary>
        void setSupporterInfo(DataCode.Value itemCode)
        {
            NpcTemplate itemTemplate = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(itemCode);
            SkillGroupTemplate activeSkill = null;
            SkillGroupTemplate passiveSkill = null;

            // Cleared first so a supporter without this skill shows blank text, not the previous
            // supporter's name.
            guiLinker.activeSkillName.text = string.Empty;

            if (itemTemplate != null && DataCode.isValid(itemTemplate.getSupportersActiveSkill()))
            {
                activeSkill = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(itemTemplate.getSupportersActiveSkill());
                if (activeSkill != null)
                {
                    guiLinker.activeSkillName.text = L10n.getDataCodeName(activeSkill.skillGroupCode);
                }
            }

            guiLinker.passiveSkillName.text = string.Empty;

            if (itemTemplate != null && DataCode.isValid(itemTemplate.getSupportersPassiveSkill()))
            {
                passiveSkill = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(itemTemplate.getSupportersPassiveSkill());
                if (passiveSkill != null)
                {
                    guiLinker.passiveSkillName.text = L10n.getDataCodeName(passiveSkill.skillGroupCode);
                }
            }

            // Example: a cardCount of 3 with supporter_up 10 shows "3 / 10" and a fill of 0.3.
            var supporter = Singleton<Account>.instance.findSupporterOfSameNpcGroup(itemCode);
            if (supporter != null)
            {
                openCard(supporter);

                guiLinker.supporterCardAmount.text = string.Format("{0} / {1}"
                    , supporter.cardCount.ToString()
                    , supporter.npcTemplate.entry.supporter_up);

                guiLinker.supporterCardRatio.fillAmount = supporter.cardCount
                    / (float)supporter.npcTemplate.entry.supporter_up;
            }
        }

        void openCard(AvatarBase avatarBase)
        {
            _avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject
                , "AvatarCardMini"
                , avatarCardStand);

            _avatarCard.setAvatarCard(avatarBase, false, PartyType.None, true);
        }

        /// <summary>
        /// Call after update, because update resets the target to Default.
        /// </summary>
        public void setResultReward(CallbackEventEnded func)
        {
            eventEnded = func;
            _popupMenuTarget = PopupMenuTarget.ResultMenu;
        }

        public void setExpeditionRewardPopup(Action showExpeditionPopup)
        {
            _showExpeditionPopup = showExpeditionPopup;
            _popupMenuTarget = PopupMenuTarget.ExpeditionReward;
        }

        public void setCheckMileageFunc(CallbackEventCheckMileage checkMileage)
        {
            eventCheckMileage = checkMileage;
        }

        public void setBuyCoupon(CallbackEventBuyCoupon buycoupon)
        {
            eventBuyCoupon = buycoupon;
        }

        /// <summary>
        /// Mythic uses fxMythic, Legend uses fxSuperPremium, Artifact uses fxPremium, and any other
        /// grade uses fxNormal. The handler's next event then goes to showResult, while doWhenSkip
        /// still points here.
        /// </summary>
        void showFX()
        {
            if (_grade == ItemGrade.Value.Mythic)
            {
                fxMythic.SetActive(true);
            }
            else if (_grade == ItemGrade.Value.Legend)
            {
                fxSuperPremium.SetActive(true);
            }
            else if (_grade == ItemGrade.Value.Artifact)
            {
                fxPremium.SetActive(true);
            }
            else
            {
                fxNormal.SetActive(true);
            }

            animationEvent.animationEvent = showResult;
        }

        void showResult()
        {
            entityCamera.enabled = true;
            resultUI.SetActive(true);

            _waitAndTouchableCoroutine = StartCoroutine(waitAndTouchable());

            // In the result-menu flow the dialog's own UI camera is off, so that flow ends through
            // the timer or eventEnded, not through touches this camera handles.
            if (_popupMenuTarget == PopupMenuTarget.ResultMenu)
            {
                uiSummonCamera.enabled = false;
            }
            else
            {
                uiSummonCamera.enabled = true;
            }

            avatarInfo.SetActive(true);

            // The grade effects are switched off as the result appears, so a reused dialog starts
            // with none active.
            fxMythic.SetActive(false);
            fxSuperPremium.SetActive(false);
            fxPremium.SetActive(false);
            fxNormal.SetActive(false);
        }

        IEnumerator waitAndTouchable()
        {
            // A short delay so a tap that skipped the animation does not close the result at once.
            yield return new WaitForSeconds(0.3f);

            button.enabled = true;

            _isPlayingSummonEffect = false;

            // Starts the 3 s auto-finish for the result and expedition targets; Default waits for
            // the player to close.
            if (_popupMenuTarget == PopupMenuTarget.ResultMenu)
            {
                _waitAndShowClearRankCoroutine = StartCoroutine(waitAndShowClearRank());
            }
            else if (_popupMenuTarget == PopupMenuTarget.ExpeditionReward)
            {
                _showExpeditionRewardCoroutine = StartCoroutine(showExpeditionReward());
            }

            if (_consecutionSummon)
            {
                consecutionSummon.SetActive(true);
                consecutionExit.SetActive(true);
            }

            // Reports whether this was a premium summon, so the caller can check mileage after
            // each reveal.
            if (eventCheckMileage != null)
            {
                eventCheckMileage.Invoke(_isPremium);
            }
        }

        /// <summary>
        /// Hides the summon visuals after 3 s and ends through eventEnded, which setResultReward
        /// set along with this target.
        /// </summary>
        IEnumerator waitAndShowClearRank()
        {
            yield return new WaitForSeconds(3.0f);

            resultUI.SetActive(false);
            summonEffect.SetActive(false);
            bgTexture.SetActive(false);            

            eventEnded.Invoke();
        }

        /// <summary>
        /// Ends through gevClose, which also opens the expedition popup; _isPlayingSummonEffect is
        /// already false by now, so the close goes ahead.
        /// </summary>
        IEnumerator showExpeditionReward()
        {
            yield return new WaitForSeconds(3.0f);

            if (_showExpeditionPopup != null)
            {
                gevClose();
            }
        }
        #endregion Public

        #region Private
        /// <summary>
        /// Starts from the template prices. Every entry in the account's supporter list with this
        /// shop code that is on discount at server time applies its discount again, so repeated
        /// entries stack.
        /// </summary>
        private void getSummonCost(DataCode.Value shopcode, out uint cash, out uint subcash)
        {
            ShopItemTemplate template =
                BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopcode);

            List<ShopItemInfo> list = Singleton<Account>.instance.supporterList;

            cash = template.itemCost2;
            subcash = template.itemCost;

            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].shopItemDataCode == shopcode)
                    {
                        if (list[i].isOnDiscount(TimeManager.serverTimeUTC))
                        {
                            cash = (uint)getDiscountedPrice(cash, list[i].discount);
                            subcash = (uint)getDiscountedPrice(subcash, list[i].discount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// discountRatio is a percentage; a cost of 300 at 20 gives floor(300*100*80/10000) = 240.
        /// </summary>
        private int getDiscountedPrice(uint originalCost, float discountRatio)
        {
            return Mathf.FloorToInt(originalCost * 100u * (100f - discountRatio) / 10000f);
        }

        /// <summary>
        /// Plays the cube animation in its premium or normal form, so setPremium must come before
        /// update.
        /// </summary>
        private void showSupporterGacha()
        {
            _supporterGacha = GUIObject.activate<SupporterGacha>(ref _supporterGachaObject, "SupporterGacha", cubeAnimTransform);
            _supporterGacha.play(_isPremium);
        }

        private void onDepthObjectClose()
        {
            gevClose();
        }

        #endregion Private

        /// <summary>
        /// Repeat-summon button: offers both currencies at the prices update stored, and hands the
        /// chosen one to eventBuyCoupon.
        /// </summary>
        public void gevConsecutionSummon()
        {
            if (_isPlayingSummonEffect)
            {
                return;
            }

            // The repeat shop code comes from the shop code setShopcode stored, so it matches the
            // code update used for the prices.
            DataCode.Value shopcode = ContentHelper.
                ConsecutionSummon.getConsecutionSummonCode(_curShopCode);

            ShopItemTemplate consecutionShopItem
                = (ShopItemTemplate)BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.
                instance.getTemplate(shopcode);

            if (consecutionShopItem == null)
            {
                return;
            }

            string name = L10n.getDataCodeName(shopcode);
            string description = L10n.getDataCodeDesc(shopcode);

            CommonPayBox box = MonoSingleton<CommonPayBox>.instance;
            box.multiplePurchaseItem(
                consecutionShopItem.targetItemCode
                , PaymentMethod.SubCash
                , _subCash
                , PaymentMethod.Cash
                , _cash
                , name
                , description
                , delegate (PaymentMessageBoxAction payment)
            {
                // Payment type 1 is sub cash and type 2 is cash; both hide the current result
                // before the purchase callback starts the next summon.
                if (payment == PaymentMessageBoxAction.UsePaymentType1)
                {
                    summonEffect.SetActive(false);
                    entityCamera.enabled = false;
                    resultUI.SetActive(false);
                    eventBuyCoupon(shopcode, PaymentMethod.SubCash, _subCash, _roleTypeGatcha);
                }
                else if (payment == PaymentMessageBoxAction.UsePaymentType2)
                {
                    summonEffect.SetActive(false);
                    entityCamera.enabled = false;
                    resultUI.SetActive(false);
                    eventBuyCoupon(shopcode, PaymentMethod.Cash, _cash, _roleTypeGatcha);
                }
            },
            delegate (MessageBoxAction message)
            {

            });

            // The mileage menu is shown together with the payment box.
            box.showMileageMenu(PropertyTable.premiumMileageReward, true);
        }

        /// <summary>
        /// The handler's skip calls doWhenSkip, which is showFX; the cube animation is skipped as
        /// well when present.
        /// </summary>
        public void gevSkip()
        {
            animationEvent.gevSkip();

            if (_supporterGacha != null)
            {
                _supporterGacha.skip();
            }
        }

        /// <summary>
        /// Ignored until 0.3 s after the result shows; after that it tears down according to
        /// _popupMenuTarget.
        /// </summary>
        public void gevClose()
        {
            if (_isPlayingSummonEffect)
            {
                return;
            }

            if (_popupMenuTarget == PopupMenuTarget.Default)
            {
                // Stops the pending touch timer so it cannot re-enable the button after the dialog
                // is hidden.
                if (_waitAndTouchableCoroutine != null)
                {
                    StopCoroutine(_waitAndTouchableCoroutine);
                    _waitAndTouchableCoroutine = null;
                }

                entityCamera.enabled = false;

                base.gameObject.SetActive(false);

                button.enabled = false;
            }
            else if (_popupMenuTarget == PopupMenuTarget.ResultMenu)
            {
                // Stops the 3 s timer so eventEnded is not called a second time. The dialog object
                // stays active and the caller takes over.
                if (_waitAndShowClearRankCoroutine != null)
                {
                    StopCoroutine(_waitAndShowClearRankCoroutine);
                    _waitAndShowClearRankCoroutine = null;
                }

                summonEffect.SetActive(false);
                bgTexture.SetActive(false);

                eventEnded.Invoke();
            }
            else if (_popupMenuTarget == PopupMenuTarget.ExpeditionReward)
            {
                if(_showExpeditionRewardCoroutine != null)
                {
                    StopCoroutine(_showExpeditionRewardCoroutine);
                    _showExpeditionRewardCoroutine = null;
                }

                entityCamera.enabled = false;

                base.gameObject.SetActive(false);

                button.enabled = false;

                // Runs after the dialog is hidden so the expedition popup appears on its own.
                _showExpeditionPopup.Invoke();
            }

            // Runs for every target, including ones the branches above do not handle.
            resultUI.SetActive(false);
        }
    }
}
