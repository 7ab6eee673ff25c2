/*
 * Lets the player turn a supporter's cards into element essence of that supporter's element.
 * setTargetAvatar loads the supporter and its NPC template, records the card count at that moment,
 * and redraws the essence list, the card panel and the conversion preview. The subtraction,
 * addition and progress-thumb handlers move the selected card count between zero and that recorded
 * count, then redraw the card panel and preview. gevExchange checks the selection and the essence
 * limit before sending the request. On success the response updates the inventory and card count,
 * setTargetAvatar runs again, and a message shows the gain.
 */
#region

using UnityEngine;

#endregion
namespace Rs2 {
public class ExchangeCardsToEssencePopup : MonoBehaviour {
	/// <summary> Essence 이름 </summary>
	[SerializeField]
	private UILabel[] essenceNames;

	/// <summary> Essence 개수 </summary>
	[SerializeField]
	private UILabel[] essenceAmounts;

	/// <summary> 앞서거니 카드를 보여줄 장소  </summary>
	[SerializeField]
	private Transform avatarCardStand;

	/// <summary>  앞서거니 카드 개수 표시 </summary>
	[SerializeField]
	private UIProgressBar progBarAvatarCard;

	[SerializeField]
	private UILabel progBarAmount;

	[SerializeField]
	private UILabel cardsName;

	[SerializeField]
	private UILabel materialCardAmount;

	[SerializeField]
	private UIProgressBar progBarTargetAmount;

	/// <summary> 정수 변환 정보 - 대상 기본 등급 </summary>
	[SerializeField]
	private UILabel baseGradeName;

	[SerializeField]
	private UISprite essenceIcon;

	[SerializeField]
	private UILabel essenceName;

	[SerializeField]
	private UILabel exchangeAmount;

	private AvatarBase _avatarBase;
	private GameObject _avatarCardObject;
	private AvatarCard _avatarCard;

	/// <summary>
	/// Card count recorded in setTargetAvatar; it is the upper limit for the selection and the base
	/// for the thumb position.
	/// </summary>
	private int _startTimeCardCounts;
	/// <summary>
	/// Number of cards chosen for conversion; every display and the exchange request read it.
	/// </summary>
	private int _targetCardCounts;

	private NpcTemplate _npcTemplate;

	private DialogEquipment _dialogEquipment;

	/// <summary>
	/// Connects the depth object's close to closeEvent, so closing the popup that way also runs
	/// gevClose.
	/// </summary>
	void Awake() {
		var guiDepthObject = gameObject.GetComponent<GUIDepthObject>();
		guiDepthObject.closeEvent = closeEvent;
	}

	public void setTargetAvatar(DataCode.Value supporterCode) {
		_avatarBase = Singleton<Account>.instance.getSupporter(supporterCode);

		_npcTemplate = NpcTable.instance.getTemplate(_avatarBase.dataCode);

		// getCardCount reads _npcTemplate, so it must come after the template is assigned.
		_startTimeCardCounts = getCardCount();
		_targetCardCounts = 0;

		updateContents();
	}

	public void setDialogEquipment(DialogEquipment dialogEquipment) {
		_dialogEquipment = dialogEquipment;
	}

	private void updateContents() {
		// The selection starts at all owned cards, replacing the zero set in setTargetAvatar.
		_targetCardCounts = getCardCount();

		updateEssenceList();
		updateSupporterCard(true);
		updateExtractionInfo();
	}

	private void updateEssenceList() {
		var account = Singleton<Account>.instance;

		// Index i is used as the essence element index, so both label arrays need at least seven
		// entries.
		for (var i = 0; i < 7; ++i) {
			var itemcode = ConsumableItemCode.getDataCode((int)ConsumableItemType.Value.ElementEssence, i);
			essenceNames[i].text = L10n.getDataCodeName(itemcode);
			essenceAmounts[i].text = L10n.toIntString(account.inventory.getConsumeItemAmount(itemcode));
		}
	}

	private void updateSupporterCard(bool notifyProgressBar) {
		openCard();

		var cardCounts = getCardCount();
		var leftCardCounts = cardCounts - _targetCardCounts;

		// Shows the share of cards left after conversion, for example 10 cards with 4 selected
		// gives 0.6 and "6 / 10"; a count of zero gives 0 instead of dividing by zero.
		progBarAvatarCard.value = 0 < cardCounts ? (float)leftCardCounts / cardCounts : 0f;

		progBarAmount.text = string.Format("{0:N0} / {1:N0}", L10n.toIntString(leftCardCounts), L10n.toIntString(cardCounts));

		cardsName.text = _avatarBase.name;

		materialCardAmount.text = L10n.toIntString(_targetCardCounts);

		var distribution = 0 < cardCounts ? (float)_targetCardCounts / cardCounts : 0f;

		// The button handlers pass false so that setting the bar from code does not raise its
		// change notification.
		progBarTargetAmount.Set(distribution, notifyProgressBar);
	}

	private void updateExtractionInfo() {
		// The rate comes from the lowest grade of the supporter's group, not from the supporter's
		// own grade.
		var gradeDataCode = NpcCode.getDataCode(_npcTemplate.npcGroupCode, ContentHelper.Supporter.getMinGrade(_npcTemplate.npcGroupCode));

		var npcTemplate = NpcTable.instance.getTemplate(gradeDataCode);
		var elementType = _npcTemplate.elementType;

		var DataCode = ConsumableItemCode.getDataCode((int)ConsumableItemType.Value.ElementEssence, (int)elementType);

		baseGradeName.text = string.Format(L10n.getText("txt_supporter_default_grade"), NpcCode.getGradeText(gradeDataCode));
		essenceIcon.spriteName = ContentHelper.Essence.getEssenceIconName(elementType);
		essenceName.text = L10n.getDataCodeName(DataCode);
		
		var exchangeAmountCounts = ContentHelper.Essence.getEssenceExchangeAmount(NpcCode.getNpcGrade(npcTemplate.npcCode));

		// Total essence shown is rate times selected cards, for example a rate of 5 and 3 cards
		// shows 15.
		exchangeAmount.text = L10n.toIntString(exchangeAmountCounts * _targetCardCounts);
	}

	private void openCard() {
		_avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", avatarCardStand);
		_avatarCard.setAvatarCard(_avatarBase, false, PartyType.None, true);
	}

	private int getCardCount() {
		var supporter = Singleton<Account>.instance.getSupporter(_npcTemplate.npcCode);
		// A supporter that is no longer found counts as zero cards.
		return supporter == null ? 0 : supporter.cardCount;
	}

	private void showResultMessage(ElementType elementType, int addCount) {
		var itemcode = ConsumableItemCode.getDataCode((int)ConsumableItemType.Value.ElementEssence, (int)elementType);
		essenceIcon.spriteName = ContentHelper.Essence.getEssenceIconName(elementType);

		var account = Singleton<Account>.instance;

		MonoSingleton<CommonMessageBox>.instance.showOk(
			string.Format(
				L10n.getText("txt_msg_increase_essence_amount"), L10n.getDataCodeName(itemcode), L10n.toIntString(addCount), L10n.toIntString(account.inventory.getConsumeItemAmount(itemcode))),
			null);
	}

	private void updateResult(Rs2.Protocol.SupporterExtractElementEssenceResult result) {
		var account = Singleton<Account>.instance;

		var npcCode = _npcTemplate.npcCode;
		var supporter = account.getSupporter(npcCode);

		var itemDataCode = result.item.itemDataCode;

		var consumableItemTemplate = ConsumableItemTable.instance.getTemplate(itemDataCode);

		var newItem = account.inventory.getItem(itemDataCode);

		// If no stack of this essence is held yet, a new item is made from the response; otherwise
		// the existing stack grows and its amount check runs.
		if (newItem == null) {
			newItem = new ConsumableItem(result.item.itemId, consumableItemTemplate, result.addCount);

			account.inventory.addItem(newItem, true);
		} else {
			newItem.increaseAmount(result.addCount);
			newItem.checkAmountOver();
		}

		// The server's remaining card count is stored first so that the setTargetAvatar call below
		// reads the new value.
		supporter.setCardCount(result.leftCard);

		// Running setTargetAvatar again resets the recorded count and the selection from the
		// updated card count.
		setTargetAvatar(_npcTemplate.npcCode);

		showResultMessage(_npcTemplate.elementType, result.addCount);
	}

	private void ackExchangeCardsToEssence(RequestResultCode result, Rs2.Protocol.SupporterExtractElementEssenceResult value, System.Action retryCallback) {
		// On failure the session manager handles the error with the retry callback, and no local
		// state changes.
		if (!SessionManager.isOK(result)) {
			MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback, null);

			return;
		}

		updateResult(value);
	}

	private void reqExchangeCardsToEssence() {
		var account = Singleton<Account>.instance;

		var supporter = account.getSupporter(_avatarBase.dataCode);

		MonoSingleton<SessionManager>.instance.extractElementEssence(account.id, (uint)supporter.dataCode, _targetCardCounts, ackExchangeCardsToEssence);
	}

	// 카드를 줄인다.
	public void gevSubtraction() {
		var savedCounts = _targetCardCounts;

		_targetCardCounts--;

		// Keeps the selection at zero or above; if it was already zero, nothing changed and the
		// redraw is skipped.
		if (0 > _targetCardCounts) {
			_targetCardCounts = 0;
		}

		if (savedCounts == _targetCardCounts) {
			return;
		}

		updateSupporterCard(false);
		updateExtractionInfo();
	}

	// 카드를 늘린다.
	public void gevAddition() {
		var savedCounts = _targetCardCounts;

		_targetCardCounts++;

		// Keeps the selection at or below the recorded count.
		if (_startTimeCardCounts < _targetCardCounts) {
			_targetCardCounts = _startTimeCardCounts;
		}

		if (savedCounts.Equals(_targetCardCounts)) {
			return;
		}

		updateSupporterCard(false);
		updateExtractionInfo();
	}
	
	public void gevProgressThumbValue() {
		float progDistribution;

		var onChangeValue = _targetCardCounts;
		// Turns the thumb position into a card count, rounding up; for example 10 cards at 0.31
		// gives 4.
		_targetCardCounts = (int)(Mathf.CeilToInt(_startTimeCardCounts * progBarTargetAmount.value));

		if (0 < _startTimeCardCounts) {
			progDistribution = (float)_targetCardCounts / _startTimeCardCounts;
		} else {
			progDistribution = 0f;
		}
		// Snaps the thumb to the exact share for that count, so in the same example it moves to
		// 0.4.
		progBarTargetAmount.value = progDistribution;

		if (onChangeValue != _targetCardCounts) {
			updateSupporterCard(false);
			updateExtractionInfo();
		}
	}

	public void gevExchange() {
		// An exchange of zero cards is refused with a message.
		if (0 >= _targetCardCounts) {
			MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_no_more_cards_to_exchange"), null);
			return;
		}

		var gradeDataCode = NpcCode.getDataCode(_npcTemplate.npcGroupCode, ContentHelper.Supporter.getMinGrade(_npcTemplate.npcGroupCode));

		var npcTemplate = NpcTable.instance.getTemplate(gradeDataCode);

		var exchangeAmountCounts = ContentHelper.Essence.getEssenceExchangeAmount(NpcCode.getNpcGrade(npcTemplate.npcCode));
		var elementType = _npcTemplate.elementType;
		var dataCode = ConsumableItemCode.getDataCode((int)ConsumableItemType.Value.ElementEssence, (int)elementType);
		var itemAmount = Singleton<Account>.instance.inventory.getConsumeItemAmount(dataCode);
		// Compares the essence held plus the projected gain with the limit, for example 90 held
		// plus 5 × 3 = 105; a total that equals the limit is also refused.
		if (PropertyTable.maxConsumableAmount <= (uint)(itemAmount + (exchangeAmountCounts * _targetCardCounts))) {
			MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_full_amount_consumable"), L10n.getDataCodeName(dataCode)), null);
			return;
		}

		reqExchangeCardsToEssence();
	}

	public void gevClose() {
		var account = Singleton<Account>.instance;
		var supporter = account.getSupporter(_npcTemplate.npcCode);

		// Needs setDialogEquipment to have been called so that the equipment dialog can reload the
		// supporter before the popup hides.
		_dialogEquipment.reloadAvatar(supporter.dataCode);
		gameObject.SetActive(false);
	}

	private void closeEvent() {
		gevClose();
	}
}
}
