/*
 * Runs a pet skill-mixing panel with a base pet, whose passive-skill options the player can lock,
 * and a material pet, whose passive skills are only displayed. setBasePet and setMaterialPet fill
 * the icons and texts, and fall back to the matching reset method when given null. Lock state
 * lives in _optionLocks, which Awake creates once from the base option slots; toggleLockOption
 * changes it within grade-based limits and then refreshes option visuals, price and the
 * remaining-lock label. Button handlers either forward to toggleLockOption or raise OnMix and the
 * remove events. Awake must run before any other method, because it creates the lock array.
 */
using UnityEngine;
using System;
using Rs2;

namespace Rs2
{
public class UIPetMixing : UIPetBase
{
	/// <summary>
	/// Widget references assigned in the inspector; every refresh method reads its labels and
	/// objects from here.
	/// </summary>
	[SerializeField]
	GUIMixing guiLink;
	/// <summary>
	/// gevMix raises this only when a handler is attached.
	/// </summary>
	public onMix OnMix;

	//==================================================
	// interface
	public bool[] optionLocks { get { return this._optionLocks; } }

	//==================================================
	// variable
	bool[] _optionLocks;

	//==================================================
	// unity events
	void Awake()
	{
			/* Base Pet,     */ { guiLink.uiBase    .petIcon.OnCardPressed = new PetCardGridItem.onCardPressed(this.showBasePetTooltip    ); }
			/* Base Pet,     */ { guiLink.uiBase    .petIcon.OnSelected    = new PetCardGridItem.onSelected   (this.selectToBase           ); }
			/* Material Pet, */ { guiLink.uiMaterial.petIcon.OnSelected    = new PetCardGridItem.onSelected   (this.selectToMaterial       ); }
			/* Material Pet, */ { guiLink.uiMaterial.petIcon.OnCardPressed = new PetCardGridItem.onCardPressed(this.showMaterialPetTooltip); }

			// The lock array has one entry per base option slot, so toggleLockOption rejects any
			// index at or past this length.
			_optionLocks = new bool[guiLink.uiBase.options.Length];
			// clearUnlock also rewrites the remaining-lock label; with no base pet yet it shows
			// "-".
			clearUnlock();
		}

	//==================================================
	// interfaces
	public void resetBasePet()
	{
		_basePet = null;

		// Every option is left dimmed, empty and unclickable until a base pet is set again.
		this.resetPetOptions(guiLink.uiBase.options);

		this.clearUnlock();
		guiLink.uiBase.petIcon.reset();
		guiLink.uiBase.releaseButton.SetActive(false);
		guiLink.price.text = "0";

		this.updateRestLockedCount();
	}
	public void setBasePet(PetData petData, bool isEquiped)
	{
		if (petData != null)
		{
			// Locks survive only when the same pet id is set again; a first pet or a different pet
			// starts with nothing locked.
			if (null == _basePet || _basePet.petId != petData.petId) { this.clearUnlock(); }

			_basePet = petData;
			guiLink.uiBase.releaseButton.SetActive(null != _basePet);
			guiLink.uiBase.petIcon.setPetData(_basePet, isEquiped);

			this.updateRestLockedCount();
			// The price depends on the current lock count and base grade, so it is refreshed after
			// the lock state is settled.
			this.updateMixingPrice();
			this.updatePetOptions(guiLink.uiBase.options);
		}
		else this.resetBasePet();
	}

	public void resetMaterialPet()
	{
		_materialPet = null;

		UILabel[] descs = guiLink.uiMaterial.descs;
		// Every material description label is blanked, whatever the pet had.
		for (int i = 0, count = descs.Length; i < count; ++i)
			descs[i].text = string.Empty;

		guiLink.uiMaterial.releaseButton.SetActive(false);
		guiLink.uiMaterial.petIcon.reset();
	}
	public void setMaterialPet(PetData petData, bool isEquiped)
	{
		if (petData != null)
		{
			_materialPet = petData;

			UILabel[] descs = guiLink.uiMaterial.descs;

			DataCode.Value[] passiveSkill = _materialPet.passiveSkill;
			int count = descs.Length;

			for(int i = 0; i < count ; ++i)
			{
				// Slots past the pet's skill list, or holding an invalid code, are left blank.
				if (i < passiveSkill.Length && DataCode.isValid(passiveSkill[i]) == true)
				{
					EquipOptionTemplate template = BaseDataTable<EquipOptionTable, EquipOptionTemplate, DataCode.Value>.instance.getTemplate(passiveSkill[i]);
					DataCode.Value	    buffCode = template.getBuffCode();
					// The option grade colour is applied both inside the parsed description and
					// around the whole text.
					descs[i].text = Colors.makeColorNGUIText(L10n.parseDescText(buffCode, 0, Colors.getOptionGradeColor(template.equipOptionGrade)), Colors.getOptionGradeColor(template.equipOptionGrade));
				}
				else descs[i].text = string.Empty;
			}

			guiLink.uiMaterial.releaseButton.SetActive(true);
			guiLink.uiMaterial.petIcon.setPetData(_materialPet, isEquiped);
		}
		else this.resetMaterialPet();
	}

	public void setSelectable(PetData petData)
	{
		Account account = Singleton<Account>.instance;
		bool isPrevented = false;

		// The base list always receives the selection, including null.
		guiLink.uiBase.petIcon.setSelectable(petData);

		if (petData != null)
		{
			// pets equipped as main or sub pet can't be used as material
			isPrevented =
					( account.mainPet != null && account.mainPet.petId == petData.petId )
				 || ( account.subPet  != null && account.subPet .petId == petData.petId );

			// A pet that is currently equipped as main or sub pet shows no selection in the
			// material list.
			if (isPrevented == false)
				guiLink.uiMaterial.petIcon.setSelectable(petData);
			else
				guiLink.uiMaterial.petIcon.setSelectable(null);
		}
		else
		{
			// set none for selections of both base and material-pet-lists
			guiLink.uiMaterial.petIcon.setSelectable(null);
		}

		// The overlay is optional; for a null pet isPrevented stays false, so the overlay is
		// hidden.
		if (null != guiLink.uiMaterial.preventSelect)
			guiLink.uiMaterial.preventSelect.SetActive(isPrevented);
	}

	public int getLockedOptionCount()
	{
		int ret = 0;
		for(int i = 0, count = _optionLocks.Length ; i < count ; ++i)
			if(this._optionLocks[i] == true) { ++ret; }

		return ret;
	}

	//==================================================
	// helper
	/// <summary>move unlocked options to backside of options</summary>
	public void relocateOptionLocks()
	{
		// Keeps the number of locks but moves them to the first slots: locks at
		// [false,true,false,true] give a count of 2, are cleared, then slots 0 and 1 are toggled,
		// giving [true,true,false,false]. If toggleLockOption refuses, for example with no base
		// pet, the locks stay cleared.
		int lockCount = getLockedOptionCount();

		clearUnlock();

		for ( int i = 0 ; i < lockCount ; ++i )
			toggleLockOption(i);
	}

	void clearUnlock()
	{
		for(int i = 0, count = _optionLocks.Length ; i < count ; ++i) { this._optionLocks[i] = false; }
		this.updateRestLockedCount();
	}

	void updateRestLockedCount()
	{
		int result		= 0;
		int lockedCount = 0;

		// With no base pet, no locks are counted and the grade is treated as 0, so the result
		// stays 0.
		int maxcount = (null != _basePet) ? _optionLocks.Length : 0;

		for (int i = 0; i < maxcount; ++i)
			if (_optionLocks[i] == true) ++lockedCount;

		// Only these three grades allow locks. For example, Legend with 1 lock gives 2 - 1 = 1,
		// and Mythic with 1 lock gives 0. Any other grade leaves the result at 0.
		switch ( (ItemGrade.Value)((null != _basePet) ? _basePet.grade : 0) )
		{
			case ItemGrade.Value.Mythic		: result = 1 - lockedCount; break;
			case ItemGrade.Value.Legend	: result = 2 - lockedCount; break;
			case ItemGrade.Value.Masterpiece: result = 3 - lockedCount; break;
		}

		// A result of zero or less is displayed as "-".
		guiLink.restLockCount.text = string.Format("{0} : {1}", L10n.getText("txt_ui_lockable_count"), (result <= 0) ? "-" : result.ToString() );
	}

	void resetPetOptions(GUIMixOptions[] uiOptions)
	{
		for (int i = 0, count = uiOptions.Length; i < count; ++i)
		{
			GUIMixOptions option = uiOptions[i];

			if (null != option.desc  ) option.desc.text = string.Empty;
			if (null != option.locks ) option.locks  .SetActive(false);
			if (null != option.unlocks) option.unlocks.SetActive(false);
			if (null != option.dims  ) option.dims   .SetActive(true );
			if (null != option.button) option.button .enabled = false;
		}
	}

	void updatePetOptions(GUIMixOptions[] uiOptions)
	{
		// Dereferences _basePet; callers invoke it only after a base pet is assigned.
		DataCode.Value[] passiveSkill = _basePet.passiveSkill;

		bool isLocked;
		bool isUnlocked;

		int optionCount = uiOptions.Length;
		for (int i = 0; i < optionCount; ++i)
		{
			GUIMixOptions option = uiOptions[i];

			// get locked state
			if (i < _optionLocks.Length) isLocked = this._optionLocks[i];
			else                         isLocked = false;

			// A slot counts as usable only if it has a description label and a valid skill; slots
			// without a label stay dimmed and unclickable.
			isUnlocked = false;

			// apply description texts, get unlocked state
			if (null != option.desc)
			{
				if (passiveSkill.Length > i && DataCode.isValid(passiveSkill[i]) == true)
				{
					EquipOptionTemplate template = BaseDataTable<EquipOptionTable, EquipOptionTemplate, DataCode.Value>.instance.getTemplate(passiveSkill[i]);
					DataCode.Value      buffCode = template.getBuffCode();
					option.desc.text = Colors.makeColorNGUIText(L10n.parseDescText(buffCode, 0, Colors.getOptionGradeColor(template.equipOptionGrade)), Colors.getOptionGradeColor(template.equipOptionGrade));
					isUnlocked = true;
				}
				else option.desc.text = string.Empty;
			}

			// apply locks, unlocks
			if (null != option.locks) option.locks.SetActive(isLocked == true && isUnlocked == true);
			if (null != option.unlocks) option.unlocks.SetActive(isUnlocked == true && isLocked == false);

			// apply dimed state
			if (null != option.dims) option.dims.SetActive(isUnlocked == false);
			if (null != option.button ) option.button .enabled = isUnlocked;
		}
	}
	void toggleLockOption(int optionIndex)
	{
		if (null == _basePet) return;

		// A base pet of grade 1 cannot lock any option, so a warning is shown instead.
		if (1 == _basePet.grade)
		{
			MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_normal_pet_skill_mixing_warning"), null);
			return;
		}
		// Out-of-range indices are ignored without any message.
		if (0 > optionIndex) return;
		if (_optionLocks.Length <= optionIndex) return;

		int lockedCount = getLockedOptionCount();

		// a locked option can always be released
		if (_optionLocks[optionIndex] == false)
		{
			// Grade 2 allows at most one lock, so a second lock is refused with a warning.
			if (2 == _basePet.grade && lockedCount >= 1) { MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_masterpiece_pet_skill_mixing_warning"), 1), null); return; }

			// All other grades are capped at two locks; for example, a third lock is refused while
			// releasing one of the two still works.
			if (lockedCount >= 2) { MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_pet_skill_mixing_lock_max_warning"), 2), null); return; }
		}

		// After the flip, visuals, price and the remaining-lock label are refreshed in turn, since
		// all three read _optionLocks.
		_optionLocks[optionIndex] = !_optionLocks[optionIndex];
		updatePetOptions(guiLink.uiBase.options);
		updateMixingPrice();
		updateRestLockedCount();
	}

	void updateMixingPrice()
	{
		// Looks up the cost by lock count and base grade; it dereferences _basePet, so a base pet
		// must be set.
		guiLink.price.text = BaseDataTable<PetSkillCombineTable, PetSkillCombineTemplate, string>.instance.getCombineCost((uint)getLockedOptionCount(), this._basePet.grade).toIntString();
	}

	//==================================================
	// events
	public void gevRemoveBasePet		()	{ if (null != OnRemoveBasePet	) OnRemoveBasePet	(); }
	public void gevRemoveMaterialPet	()	{ if (null != OnRemoveMaterialPet) OnRemoveMaterialPet(); }
	/// <summary>
	/// Button handlers map the 1-based option numbers to 0-based lock indices.
	/// </summary>
	public void gevSelectOption_1		()	{ toggleLockOption(0); }
	public void gevSelectOption_2		()	{ toggleLockOption(1); }
	public void gevSelectOption_3		()	{ toggleLockOption(2); }
	public void gevSelectOption_4		()	{ toggleLockOption(3); }
	public void gevSelectOption_5		()	{ toggleLockOption(4); }
	public void gevMix					()	{ if (null != OnMix				) OnMix				(); }

	//==================================================
	// delegate types
	public delegate void onMix();

	//==================================================
	// data types
	[Serializable] public struct GUIMixBase
	{
		public PetCardGridItem	petIcon		;
		public GameObject		releaseButton;
		/// <summary>
		/// The length of this array fixes the size of _optionLocks when Awake runs.
		/// </summary>
		public GUIMixOptions[]	options		;
	}
	[Serializable] public struct GUIMixMaterial
	{
		public PetCardGridItem	petIcon		;
		public GameObject		releaseButton;
		/// <summary>
		/// May be left unassigned; setSelectable checks it for null.
		/// </summary>
		public GameObject		preventSelect;
		public UILabel[]		descs		;
	}
	[Serializable] public struct GUIMixOptions
	{
		/// <summary>
		/// Each of these fields is optional, and both resetPetOptions and updatePetOptions skip any
		/// that are null.
		/// </summary>
		public GameObject locks   ;
		public GameObject unlocks ;
		public GameObject dims    ;
		public UILabel    desc    ;
		public UIButton   button  ;
	}
	[Serializable] public struct GUIMixing
	{
		public UILabel		restLockCount;
		public GUIMixBase	uiBase       ;
		public GUIMixMaterial	uiMaterial	;
		public UISprite		paymentType	 ;
		public UILabel		price;
	}
}
}
