/*
 * Drives a popup in which the player picks how many of a supporter's owned cards to register as
 * compose material, and can pay to revert an evolved supporter. open looks up the supporter in the
 * account and stores the caller's pending stack, essence and gold totals, then updateSupporter
 * redraws each label and bar. The plus, minus and slider handlers change only the selected count
 * and then redraw. gevRegist passes the supporter and count to the regist callback; the revert
 * path asks for payment, sends a server request, rewrites the account's supporter, and raises
 * revertEvolved.
 */
using UnityEngine;
using System;

using Rs2;
using Rs2.Protocol;

namespace Rs2
{
    /// <summary>
    ///  서포터 강화/진화 선택 팝업 컨트롤러
    /// </summary>
    public class ComposeRegisterPopup : MonoBehaviour
    {
        #region Structures

        /// <summary>
        ///  인스펙터 창과 연동되는 오브젝트 핸들
        /// </summary>
        [Serializable] public struct GUIComposeRegisterPopup
        {
            //! 카드 진행도 슬라이더
            public UIProgressBar cardProgress;
            //! 보유 중인 카드 수량 텍스트
            public UILabel cardAmount;
            //! 선택 중인 카드 진행도 슬라이더
            public UIProgressBar selectCardProgress;
            //! 선택 중인 카드 수량 텍스트
            public UILabel selectCardAmount;
            //! 서포터 이름 텍스트
            public UILabel supporterName;
            //! 보유중인 스택 수량에 대한 진행도 슬라이더
            public UIProgressBar stackProgress;
            //! 스택 수량 텍스트
            public UILabel stackCount;
            //! 에센스 이름 텍스트
            public UILabel essenceName;
            //! 에센스 아이콘
            public UISprite essenceSprite;
            //! 보유 중인 에센스 수량
            public UILabel essenceAmount;
            //! 보유 중인 골드 수량
            public UILabel goldAmount;
            //! 아바타 카드 위치 앵커
            public Transform avatarCardStand;
        }

        #endregion

        #region Fields

        // === Component ===
        [SerializeField] GUIComposeRegisterPopup guiLinker;


        // === Variables ===
        //! 아바타 카드 오브젝트
        GameObject _avatarCardObject;
        //! 아바타 카드 컨트롤러
        AvatarCard _avatarCard;

        //! 강화 대상이 되는 현재 서포터 데이터
        Supporter _currentSupporter;
        //! 현재 선택중인 카드 수량
        int _selectCardAmount;

        //! 강화 대상 서포터에게 임시 보유중인 스택 수
        int _composeStack;
        //! 보유 중인 에센스 수
        int _essence;
        //! 보유 중인 골드 수
        int _gold;

        //! 카드 등록 확정 콜백
        public Action<Supporter, int> regist;
        //! 진화 해체 콜백
        public Action<Supporter> revertEvolved;

        #endregion

        #region Properties

        /// <summary>
        /// Cards left once the selection is taken out, e.g. 10 owned with 3 selected gives 7.
        /// </summary>
        int remainAmount => _currentSupporter.cardCount - _selectCardAmount;
        /// <summary>
        /// Stack the supporter would reach if the selection were registered: one stack per selected
        /// card, e.g. pending stack 4 plus 3 selected gives 7.
        /// </summary>
        int virtualStack => _composeStack + _selectCardAmount;

        #endregion


        // === Events ===
        #region UI Events

        public void open(DataCode.Value supporterCode, int compseStack, int essenceAmount, int gold, int selectAmount)
        {
            // Stored before the lookup, so it is kept even when the lookup fails and the popup
            // closes.
            _selectCardAmount = selectAmount;

            gameObject.SetActive(true);

            var supporter = Singleton<Account>.instance.getSupporter(supporterCode);
            // When the lookup fails the popup hides at once, and the earlier supporter and totals
            // stay untouched.
            if (supporter == null)
            {
                gevClose();
                return;
            }

            _currentSupporter = supporter;
            _composeStack = compseStack;
            _essence = essenceAmount;
            _gold = gold;

            // updateSupporter needs _currentSupporter, so it can only run after the assignment
            // above.
            updateSupporter();
        }
        
        void updateSupporter()
        {
            // The avatar card is created on the first draw and reused afterwards; _avatarCard is
            // assigned only together with the object.
            if (_avatarCardObject == null)
                _avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", guiLinker.avatarCardStand);
            _avatarCard.updateSupporterContents(_currentSupporter.npcTemplate, _currentSupporter, false);
            _avatarCard.enableLevelLabel(false);

            float cardRate = 0f;
            // Avoids dividing by zero when no cards are owned; otherwise this is the remaining
            // share, e.g. 7 of 10 gives 0.7.
            if (_currentSupporter.cardCount > 0 && remainAmount > 0)
                cardRate = (float)remainAmount / _currentSupporter.cardCount;
            guiLinker.cardProgress.value = cardRate;

            guiLinker.cardAmount.text = $"{remainAmount}/{_currentSupporter.cardCount}";
            guiLinker.supporterName.text = L10n.getDataCodeName(_currentSupporter.dataCode);
            guiLinker.selectCardAmount.text = _selectCardAmount.ToString();

            float selectRate = 0f;
            if (_selectCardAmount > 0)
                selectRate = (float)_selectCardAmount / _currentSupporter.cardCount;
            guiLinker.selectCardProgress.value = selectRate;

            ItemGrade.Value originGrade = _currentSupporter.npcTemplate.npcOriginGrade;

            // The stack cap depends on the supporter's origin grade, and the label reads e.g.
            // "7/10".
            int maxStack = ContentHelper.Compose.getGradeMaxStack(originGrade);
            guiLinker.stackCount.text = $"{virtualStack}/{maxStack}";

            float targetStackRate = 0f;
            if (virtualStack > 0)
                targetStackRate = (float)virtualStack / maxStack;
            guiLinker.stackProgress.value = targetStackRate;

            // Builds the essence item code from the ElementEssence type and the supporter's
            // element, so the name, icon and inventory count all match that element.
            var essenceCode = ConsumableItemCode.getDataCode((int)ConsumableItemType.Value.ElementEssence,
                (int)_currentSupporter.npcTemplate.elementType);
            guiLinker.essenceName.text = L10n.getDataCodeName(essenceCode);
            guiLinker.essenceSprite.spriteName = ContentHelper.Essence.getEssenceIconName(_currentSupporter.npcTemplate.elementType);

            var evolveTemplate = BaseDataTable<SupporterComposeTable, SupporterComposeTemplate, ItemGrade.Value>.instance.getTemplate(_currentSupporter.npcTemplate.npcOriginGrade);

            // Essence needed is the caller's pending essence plus the per-card cost times the
            // selection, e.g. 20 + 3 × 5 = 35; it is shown against the inventory amount.
            int needEssence = _essence + _selectCardAmount * evolveTemplate.needEssence;
            int hasEssenceCount = Singleton<Account>.instance.inventory.getConsumeItemAmount(essenceCode);

            guiLinker.essenceAmount.text = $"{L10n.toIntString(needEssence)}/{L10n.toIntString(hasEssenceCount)}";

            // 골드는 언제나 표기용
            int needGold = evolveTemplate.needGold * _selectCardAmount + _gold;

            // Gold is only displayed and is not compared with the player's holdings.
            guiLinker.goldAmount.text = L10n.toIntString(needGold);
        }

        /// <summary>
        ///  선택 카드 진행도 업데이트
        /// </summary>
        void updateSelectProgressbar()
        {
            // Uses the same formula as the selection bar in updateSupporter, with zero for an
            // empty selection.
            guiLinker.selectCardProgress.value = 
                _selectCardAmount <= 0 ? 0f : (float)_selectCardAmount / _currentSupporter.cardCount;
        }

        /// <summary>
        ///  애니메이션 종료 후 팝업 비활성 처리
        /// </summary>
        public void gevClose()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        ///  카드 등록 버튼 선택 시 (+)
        /// </summary>
        public void gevPlus()
        {
            var originGrade = _currentSupporter.npcTemplate.npcOriginGrade;
            // Stops adding once the projected stack reaches the grade cap, so the count rises one
            // step at a time up to that cap.
            if (virtualStack >= ContentHelper.Compose.getGradeMaxStack(originGrade))
                return;

            _selectCardAmount++;
            // The count is also capped at the number of cards owned.
            _selectCardAmount = Mathf.Min(_selectCardAmount, _currentSupporter.cardCount);
            updateSelectProgressbar();
            updateSupporter();
        }

        /// <summary>
        ///  강화 재료 카드 등록 버튼 선택 시 (-)
        /// </summary>
        public void gevMinus()
        {
            // 선택 강화 카드 0 이하에서는 동작 무효
            if (_selectCardAmount <= 0)
                return;

            _selectCardAmount--;
            _selectCardAmount = Mathf.Max(0, _selectCardAmount);
            updateSelectProgressbar();
            updateSupporter();
        }

        /// <summary>
        ///  카드 슬라이드 동작 시
        /// </summary>
        public void gevScrollMove()
        {
            // 선택 카드 진행 상황을 백분율로 가져온다.
            var cardRate = guiLinker.selectCardProgress.value;
            // Turns the slider position back into a count, e.g. 0.34 × 10 cards = 3.4, which
            // rounds to 3.
            _selectCardAmount = Mathf.RoundToInt(cardRate * _currentSupporter.cardCount);

            var originGrade = _currentSupporter.npcTemplate.npcOriginGrade;
            // If the slider count would reach or pass the cap, the selection is cut to cap minus
            // pending stack, e.g. cap 10 and stack 4 give 6 cards.
            if (virtualStack < ContentHelper.Compose.getGradeMaxStack(originGrade))
            {
                updateSupporter();
                return;
            }

            // 모두 사용할 수 없음
            _selectCardAmount = ContentHelper.Compose.getGradeMaxStack(originGrade) - _composeStack;
            updateSupporter();
        }

        public void gevRegist()
        {
            // With no listener the button does nothing and the popup stays open.
            if (regist == null)
                return;

            // The listener gets the selected count; the popup hides only after it returns.
            regist(_currentSupporter, _selectCardAmount);
            gevClose();
        }

        public void gevRevertEvolvedCards()
        {
            int revertCount = _currentSupporter.getExpectCountEvolvedCardsRevert();
            // When the expected revert count is zero or less, a warning is shown and no payment
            // prompt opens.
            if (0 >= revertCount)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_warning_supporter_not_evolved"));
                return;
            }
            // The price comes from the grade in the supporter's NPC code and is offered as a gold
            // payment.
            var requestMarblePoint = (uint)ContentHelper.Supporter.getRevertCostSupporterEvolve(NpcCode.getNpcGrade(_currentSupporter.npcTemplate.npcCode));
            MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(
                PaymentMethod.Gold,
                requestMarblePoint,
                L10n.getText("txt_supporter_evolve_revert_cards"),
                string.Format(                
                    L10n.getText("txt_supporter_evolve_revert_cards_desc"),
                    L10n.getDataCodeName(_currentSupporter.dataCode),
                    NpcCode.getGradeText(NpcCode.getNpcGroupIndex(_currentSupporter.dataCode)),
                    NpcCode.getGradeText(NpcCode.getNpcGroupIndex(_currentSupporter.getBaseNpcCode())),
                    revertCount
                   ),
                    (PaymentMessageBoxAction actionType) => 
                {
                    // A request is sent only when the purchase is confirmed; any other result does
                    // nothing.
                    if(actionType == PaymentMessageBoxAction.PurchaseOk)
                    {
                        reqInitializeSupporterGrade();
                    }
                }
               );
        }

        void reqInitializeSupporterGrade()
        {
            // Sends the account id and the supporter's data code; the reply goes to
            // ackInitializeSupporterGrade.
            MonoSingleton<SessionManager>.instance.initializeSupporterGrade(Singleton<Account>.instance.id, (uint)_currentSupporter.dataCode, ackInitializeSupporterGrade);
        }

        void ackInitializeSupporterGrade(RequestResultCode result, SupporterGradeInitializationdResult value, System.Action retryCallback)
        {
            // On failure, SessionManager handles the error and receives the retry callback.
            if (SessionManager.isOK(result))
                revertToDefaultNpc(value);
            else
                MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback);
        }

        void revertToDefaultNpc(SupporterGradeInitializationdResult result)
        {
            // Both codes are read before the account is changed, so the old evolved code can still
            // be passed on.
            var afterSupporterCode = (DataCode.Value)_currentSupporter.getBaseNpcCode();
            var prvSupporterCode = _currentSupporter.dataCode;

            // The base-grade supporter keeps the current one's data, adds the cards the server
            // returned to its card count, and keeps the active skill level, or 1 when there is no
            // active skill.
            var afterSupporter = new Rs2.Protocol.SupporterInfo
                (
                    _currentSupporter,
                    (uint)afterSupporterCode,
                    (ushort)(_currentSupporter.cardCount + result.card),
                    (ushort)(_currentSupporter.activeSkill == null ? 1 : _currentSupporter.activeSkill.level)
                );

            // 게임 데이터상 진화 서포터 제거
            Singleton<Account>.instance.evolveSupporter(afterSupporterCode, prvSupporterCode);
            // 변경된 내용 덮어씌움
            Singleton<Account>.instance.updateSupporter(afterSupporter);

            // Reports the gold cost returned by the server.
            MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Gold, (uint)result.cost);

            // Redraws from _currentSupporter, which this method does not reassign.
            updateSupporter();

            // Listeners get the same _currentSupporter reference that was used for the redraw.
            revertEvolved?.Invoke(_currentSupporter);
        }
        #endregion
    }
}
