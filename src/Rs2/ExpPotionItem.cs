/*
 * Drives one experience-potion row in a potion dialog, where the player picks how many of this
 * potion to use on an avatar. The choice is limited by the owned amount, a shared potion cap
 * across the dialog, and the point where the avatar reaches max level. itemSetting must run first,
 * since it stores the inventory item the amount getters read. The three setters supply the
 * dialog's callbacks and the avatar, which plus and maximum need. Every selection change goes
 * through updateGUI, which raises eventGUIUpdate so listeners can refresh.
 */
using System.Collections;
using UnityEngine;

namespace Rs2 {

	public class ExpPotionItem : MonoBehaviour {

		public delegate void CallbackDelegate();

		[SerializeField]
		private GUIExpPotionItem guiLinker;
		[SerializeField]
		private ButtonExpPotionItem buttonLinker;

		private InventoryItem inventoryitem;

		private int _expValue = 0;
		private int _selectAmount = 0;
		private bool _isButtonPress = false;

		private Coroutine _buttonCoroutine = null;

		private AvatarBase _selectAvatar;

		public event CallbackDelegate eventGUIUpdate;

		public ulong ItemID {
			get {
				return inventoryitem.itemId;
			}
		}

		public int SelectAmount {
			get {
				return _selectAmount;
			}
		}

		public uint ExpValue {
			get {
				// The product is computed as int and then cast; for example, 500 exp per potion
				// times 3 selected gives 1500.
				return (uint)(_expValue * _selectAmount);
			}
		}

		int MaxAmount {
			get {
				return inventoryitem.amount;
			}
		}

		DialogExpPotion.dGetCurPotionCount _totalPotionCount;
		DialogExpPotion.dGetVirtualExp _virtualExp;

		void Awake() {
            buttonLinker.maximumButton.GetComponentInChildren<UILabel>().text = L10n.getText("txt_ui_max");
            buttonLinker.cancelButton.GetComponentInChildren<UILabel>().text = L10n.getText("txt_ui_cancel");
        }

		public void itemSetting(InventoryItem item) {

			var data = ((ConsumableItem)item).itemTemplate.entry;

			// effect_code_2 is read as the exp granted per potion; int.Parse throws if it is not
			// an integer.
			this._expValue = int.Parse( data.effect_code_2 );

			ConsumableItemTemplate entry = new ConsumableItemTemplate( data );

			this.guiLinker.name.text = L10n.getDataCodeName( entry.consumableItemCode );
			this.guiLinker.quantity.text = (item.amount).ToString();
			this.guiLinker.count.text = "0";
			this.guiLinker.grade.spriteName = "C_ItemGrade01";
			this.guiLinker.image.spriteName = data.icon_name;
			this.guiLinker.image.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas( data.atlas_name );
			this.guiLinker.description.text = string.Format("{0} + {1:N0}", L10n.getText("txt_ui_exp_gain"), _expValue);

			// Both buttons share one press handler, which starts or stops the hold-to-repeat
			// coroutine.
			this.buttonLinker.minusButton.AddComponent<UIEventListener>().onPress = buttonPress;
			this.buttonLinker.plusButton.AddComponent<UIEventListener>().onPress = buttonPress;

			this.buttonLinker.cancelButton.SetActive( false );

			this.inventoryitem = item;

		}
		public void setTotalPostionCount(DialogExpPotion.dGetCurPotionCount potionCount) {
			this._totalPotionCount = potionCount;
		}
		public void setdVirtualExp(DialogExpPotion.dGetVirtualExp virtualExp) {
			this._virtualExp = virtualExp;
		}
		public void setAvatar(AvatarBase avatar) {
			this._selectAvatar = avatar;
		}

		public void resetGUI() {
			this._selectAmount = 0;

			updateGUI();
		}

		private void updateGUI() {
			guiLinker.quantity.text = inventoryitem.amount.ToString();
			guiLinker.count.text = this._selectAmount.ToString();

            eventGUIUpdate();
            // Cancel is shown when the selection reaches the smaller of the shared cap and the
            // owned amount, or when something is selected and the avatar already hits max level.
            // For example, with a cap of 10, 4 owned and 4 selected, it is shown.
            buttonLinker.cancelButton.SetActive(_selectAmount >= Mathf.Min(PropertyTable.maxExpPotionAmount, MaxAmount) && MaxAmount > 0
				|| _selectAmount > 0 && isMaxExp());
		}


		// 버튼 누르고 있을 때 처리
		IEnumerator updateButtonPress(GameObject go) {
            UIButton button = go.GetComponent<UIButton>();

			// A half-second delay separates a tap from a hold; after it, the click fires once per
			// frame until release.
			yield return new WaitForSeconds( 0.5f );

			while( _isButtonPress) {
				EventDelegate.Execute( button.onClick );

				yield return null;
			}

			yield return null;
		}

		// 포션 개수 체크
		private bool checkPotionCount() {
			// The callback returns the dialog-wide selected count, so adding is blocked once it
			// reaches the cap.
			if( _totalPotionCount() < PropertyTable.maxExpPotionAmount ) {
				return true;
			}

			MonoSingleton<CommonMessageBox>.instance.showOk(
				L10n.getText("txt_msg_exppotion_max"), null );
			return false;
		}
		/// <summary>
		/// 현재 선택된 경험치 포션으로 만랩일 확인 하는 함수
		/// </summary>
		/// <returns>true일 경우 만랩, flase일 경우 아직 경험치 남음</returns>
		private bool isMaxExp() {

			// gevMaximumButton subtracts this row's ExpValue from the same sum, so it is treated
			// as already including this row's selection.
			ulong currentExp = _selectAvatar.currentExperience + _virtualExp();
			return isMaxExp( currentExp );
		}
		/// <summary>
		/// 만렙 확인 함수
		/// </summary>
		/// <param name="exp">비교할 경험치</param>
		private bool isMaxExp(ulong exp) {
			ExpTemplate entry = ExpTable.instance.getTemplateByExp( exp );

			// The level is taken from the exp-table entry that matches the total exp.
			if(entry.level == PropertyTable.maxAvatarLevel) {
				return true;
			}
			return false;
		}

		// 마이너스 버튼
		public void gevMinusButton() {
			// Clamped so the selection never drops below zero.
			_selectAmount = Mathf.Max(0, _selectAmount - 1);

			updateGUI();
		}
		// 플러스 버튼
		public void gevPlusButton() {

			if (!checkPotionCount(  )) {
				return;
			}
			if (isMaxExp()) {
				MonoSingleton<CommonMessageBox>.instance.showOk(
					L10n.getText("txt_msg_exppotion_maxlevel"), null );
				return;
			}

			// Capped by the owned amount; the shared cap was only checked before this increment.
			_selectAmount = Mathf.Min(MaxAmount, _selectAmount + 1);

			updateGUI();

		}
		// 최대 버튼
		public void gevMaximumButton() {
			if( !checkPotionCount() ) {
				return;
			}
			// maxlevel check
			if( isMaxExp() ) {
				MonoSingleton<CommonMessageBox>.instance.showOk(
					L10n.getText("txt_msg_exppotion_maxlevel"), null );
				return;
			}

			// Experience without this row's current selection, so the row can be recomputed from
			// scratch.
			ulong baseExp = _selectAvatar.currentExperience + _virtualExp() - ExpValue;

			// The room left is the cap minus the other rows' counts. For example, with a cap of
			// 10, a total of 7 and 3 from this row, the result is 10 + 3 - 7 = 6, then limited by
			// the owned amount.
			_selectAmount = Mathf.Min( PropertyTable.maxExpPotionAmount + _selectAmount - _totalPotionCount(), MaxAmount);

			ulong totalExp = baseExp + (uint)(_expValue * _selectAmount);

			if (isMaxExp(totalExp)) {
				// Finds the smallest count that reaches max level. For example, at 500 per potion
				// with 1200 missing, i = 3.
				for(int i = 0; i <= _selectAmount; i++) {
					ulong currentExp = baseExp + (uint)(_expValue * i);

					if (isMaxExp(currentExp)) {
						_selectAmount = i;
						break;
					}
				}
			}

			updateGUI();
		}

		// 취소 버튼
		public void gevCancelButton() {
			_selectAmount = 0;
			updateGUI();
		}

		// 버튼 이벤트
		public void buttonPress(GameObject go, bool press) {
			// The repeat loop in updateButtonPress polls this flag, so release ends it even before
			// StopCoroutine runs.
			_isButtonPress = press;

			if (_isButtonPress) {
				_buttonCoroutine = StartCoroutine(updateButtonPress(go));
			} else if (_buttonCoroutine != null) {
				StopCoroutine(_buttonCoroutine);
				_buttonCoroutine = null;
			}
		}

	}

}
