/*
 * Shows one pet in a slot and lets the player drag it to equip or unequip it. updatePetContents
 * fills the slot view and name label. gevSelect opens the slot purchase popup for a locked slot,
 * or else hands the pet to selectPet. When a drag starts, the clone copies the source's pet data
 * and callbacks, and is marked as an equipped pet if the source carries a ButtonIndexer. On
 * release, a drop onto an open pet slot with a ButtonIndexer equips the pet to main (index 0) or
 * sub (index 1), and a drop elsewhere unequips an equipped pet; on success the Account's main and
 * sub pets are updated before the callbacks run.
 */
using UnityEngine;

namespace Rs2
{
	public class PetDragDropItem : UIDragDropItem {

		[SerializeField]
		public GuiPetSlot petSlot;

		[SerializeField]
		private GameObject selectEffect;

		[SerializeField]
		private UILabel petName;

		[SerializeField]
		private GameObject petSlotInfo;

		public PetData _petData;

		public bool _isSlot;

		public System.Action<PetData> selectPet;
		public System.Action<PetData> registPet;

		/// <summary>
		/// Set only in OnClone, when the source object carries a ButtonIndexer. It makes a drop off
		/// any indexer unequip the pet, and it lets isEquipSamePet skip the same-group check.
		/// </summary>
		private bool _isEquipPet;

		//\ub4dc\ub798\uadf8\uc2dc \ucee4\uc2a4\ud140\uc2a4\ucf00\uc77c\uc744 \uc0ac\uc6a9\uc5ec\ubd80
		public bool isCustomPressedScale { get; private set; }
		//\uc2e4\uc81c \uc801\uc6a9\ub41c \uc2a4\ucf00\uc77c \uc0ac\uc774\uc988
		public float appliedPressedScale { get; private set; }


		protected override void Awake ()
		{
			base.Awake ();
		}


		#region implements

		/// <summary>
		/// Once set, OnDragDropMove forces the dragged object's scale to this value on every move;
		/// nothing here turns it off again.
		/// </summary>
		public void setCustomPressedScale(float scale)
		{
			this.appliedPressedScale = scale;
			this.isCustomPressedScale = true;
		}

		public void updatePetContents (PetData petdata, bool showCautionAP = false, bool showAP = false)
		{
			_petData = petdata;

			petSlot.setPetInfo(petdata, showCautionAP, showAP);

			if(petdata != null)
			{
				if(petName != null)
				{
					petName.text = ContentHelper.Pet.getPetName(petdata);
				}
			}

			showSelectEffect(false);
		}
		
		public void showSelectEffect (bool show)
		{
			if(selectEffect != null)
			{
				selectEffect.SetActive(show);
			}
		}

		void equipPet (int index)
		{
			// The server slot number is index + 1, so index 0 sends 1 for main and index 1 sends 2
			// for sub; unequipPet sends -1 instead.
			MonoSingleton<SessionManager>.instance.equipPet(Singleton<Account>.instance.id, _petData.petId, (index + 1), (requestResultCode, value, retryCallback) =>
            {
				if(SessionManager.isOK(requestResultCode))
				{
					if(index == 0)
					{
						// Moving a pet from sub to main clears sub first, so the same pet never
						// sits in both slots.
						if(this._petData == Singleton<Account>.instance.subPet)
						{
							Singleton<Account>.instance.subPet = null;
						}

						Singleton<Account>.instance.setMainPet(this._petData);
					}
					else if(index == 1)
					{
						if(this._petData == Singleton<Account>.instance.mainPet)
						{
							Singleton<Account>.instance.mainPet = null;
						}

						Singleton<Account>.instance.setSubPet(this._petData);
					}

					if(registPet != null)
					{
						registPet.Invoke(this._petData);
					}

					if(selectPet != null)
					{
						selectPet.Invoke(this._petData);
					}
				}
				else
				{
					// On failure the Account is left unchanged, and the retry callback goes to the
					// error handler.
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				}
			});
		}

		void unequipPet()
		{
			MonoSingleton<SessionManager>.instance.equipPet(Singleton<Account>.instance.id, _petData.petId, -1, (requestResultCode, value, retryCallback) =>
            {
				if(SessionManager.isOK(requestResultCode))
				{
					if(this._petData == Singleton<Account>.instance.mainPet)
					{
						Singleton<Account>.instance.mainPet = null;
					}
					else if(this._petData == Singleton<Account>.instance.subPet)
					{
						Singleton<Account>.instance.subPet = null;
					}

					if(registPet != null)
					{
						registPet.Invoke(this._petData);
					}
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				}
			});
		}

		/// <summary>
		/// Returns true to block the equip in two cases. The other slot may hold a pet with the
		/// same petGroupCode: a message box is shown unless the dragged item is already equipped.
		/// Or the target slot may already hold this petId. Example: a drop on index 0 checks
		/// subPet's group, then mainPet's id.
		/// </summary>
		bool isEquipSamePet(int index)
		{
			PetData equipPetdata = null;

			if(index == 0)
			{
				equipPetdata = Singleton<Account>.instance.subPet;
			}
			else
			{
				equipPetdata = Singleton<Account>.instance.mainPet;
			}

			if(equipPetdata != null)
			{
				if(equipPetdata.petGroupCode == _petData.petGroupCode && !_isEquipPet)
				{
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_pet_notequipsamepet"), null);
					return true;
				}
			}

			if(index == 0)
			{
				equipPetdata = Singleton<Account>.instance.mainPet;
			}
			else
			{
				equipPetdata = Singleton<Account>.instance.subPet;
			}

			if(equipPetdata != null)
			{
				if(_petData.petId == equipPetdata.petId)
				{
					return true;
				}
			}
			
			return false;
		}

		#endregion
		
		public void gevSelect ()
		{
			if(_isSlot)
			{
				if(!petSlot.isOpenSlot())
				{
					// Offers the slot one past the number the account already owns.
					MonoSingleton<ContentManager>.instance.petSlotBuyPopup(Singleton<Account>.instance.petSlot + 1, registPet);

					return;
				}
			}

			if(selectPet != null)
			{
				selectPet(_petData);
			}
		}

		protected override void OnDragStart ()
		{
			// Empty entries and multi-touch gestures do not start a drag.
			if (_petData == null || UnityEngine.Input.touchCount > 1)
				return;

			base.OnDragStart ();
		}

		protected override void OnDragDropStart ()
		{
			base.OnDragDropStart ();
		}

		protected override void OnDragDropMove (Vector2 delta)
		{
			base.OnDragDropMove (delta);

			if(this.isCustomPressedScale)
			{
				this.transform.localScale = Vector.one3 * this.appliedPressedScale;
			}
		}

		protected override void OnClone (GameObject original)
		{
			base.OnClone (original);

			PetDragDropItem other = original.gameObject.GetComponent<PetDragDropItem>();

			_petData = other._petData;

			registPet = other.registPet;
			selectPet = other.selectPet;

			var btnIndexer = original.GetComponent<ButtonIndexer>();
			if(btnIndexer != null)
			{
				_isEquipPet = true;
			}

			if(petName != null)
			{
				petName.enabled = false;
			}

			if(petSlotInfo != null)
			{
				petSlotInfo.SetActive(false);
			}
		}

		protected override void OnDragDropRelease (GameObject surface)
		{
			base.OnDragDropRelease (surface);

			// surface can be null when the item is released over nothing.
			var indexer = surface != null ? surface.GetComponent<ButtonIndexer>() : null;

			if(indexer == null)
			{
				if(_isEquipPet)
				{
					unequipPet();
				}
				return;
			}

			var petItem = surface.GetComponent<PetDragDropItem>();

			if(petItem != null)
			{
				// A drop onto a locked slot is ignored.
				if(!petItem.petSlot.isOpenSlot())
				{
					return;
				}

				if(isEquipSamePet(indexer.index))
				{
					return;
				}

				equipPet(indexer.index);
			}
		}
	}
}
