/*
 * Shows the outcome of combining two pets: a base, a material and a result, each with an icon and
 * up to five passive-option rows. setResult turns the panel on, fills the three icons through
 * setPetIcon, and writes each row's text through getPassiveSkillDesc. It then marks result options
 * that the base lacks, and base or material options that did not reach the result. gevClose hides
 * the panel until the next setResult call.
 */
namespace Rs2 {
	using Rs2.Protocol;
	using UnityEngine;

	public class UIPetMixingResult : MonoBehaviour {
		[System.Serializable]
		public struct GUIMixResult {
			public UIPetMixingResult.GUIMixResultBase rBase;
			public UIPetMixingResult.GUIMixResultMaterial rMaterial;
			public UIPetMixingResult.GUIMixResultResult rResult;
		}

		[System.Serializable]
		public struct GUIMixResultBase {
			public InventoryItemIcon petIcon;
			public GameObject[] locks;
			public UILabel[] descs;
			public GameObject[] optionSelect;
			public GameObject[] unSelectedBG;
		}

		[System.Serializable]
		public struct GUIMixResultMaterial {
			public InventoryItemIcon petIcon;
			public GameObject[] optionSelect;
			public UILabel[] descs;
			public GameObject[] unSelectedBG;
		}

		[System.Serializable]
		public struct GUIMixResultResult {
			public InventoryItemIcon petIcon;
			public GameObject[] locks;
			public GameObject[] optionNew;
			public UILabel[] descs;
		}

		/// <summary>
		/// Every array inside these groups is indexed by slot 0 to 4 in setResult, so each needs at
		/// least five entries.
		/// </summary>
		[SerializeField]
		private UIPetMixingResult.GUIMixResult guiLink;

		/// <summary>
		/// Each pet's passiveSkill array and optionLocks must hold five entries for the loops
		/// below; optionLocks is read only for slots up to the base grade.
		/// </summary>
		public void setResult(PetData baseData, bool baseEquiped, PetData materialData, bool materialEquiped, PetData resultData, bool resultEquiped, bool[] optionLocks) {
			base.gameObject.SetActive(true);
			this.setPetIcon(this.guiLink.rBase.petIcon, baseData, baseEquiped);
			this.setPetIcon(this.guiLink.rMaterial.petIcon, materialData, materialEquiped);
			this.setPetIcon(this.guiLink.rResult.petIcon, resultData, resultEquiped);
			// Lock markers on the result are packed into its first rows. For example, locks on
			// base slots 1 and 3 give lockCount 2, so result rows 0 and 1 show locks.
			int lockCount = 0;
			for (int i = 0; i < optionLocks.Length; i++) {
				if (optionLocks[i]) {
					lockCount++;
				}
			}
			int slotCount = 5;
			for (int l = 0; l < slotCount; l++) {
				// Only slots 0 up to the base grade are shown. A base grade of 2 shows rows 0, 1
				// and 2 and blanks rows 3 and 4.
				if (l > baseData.grade) {
					this.guiLink.rBase.locks[l].SetActive(false);
					this.guiLink.rBase.optionSelect[l].SetActive(false);
					this.guiLink.rBase.descs[l].text = string.Empty;
					this.guiLink.rResult.locks[l].SetActive(false);
					this.guiLink.rResult.optionNew[l].SetActive(false);
					this.guiLink.rResult.descs[l].text = string.Empty;
					this.guiLink.rMaterial.optionSelect[l].SetActive(false);
					this.guiLink.rMaterial.descs[l].text = string.Empty;
				} else {
					bool isLocked = optionLocks[l];
					this.guiLink.rBase.locks[l].SetActive(isLocked);
					this.guiLink.rBase.optionSelect[l].SetActive(isLocked);
					this.guiLink.rBase.descs[l].text = this.getPassiveSkillDesc(baseData, l);
					this.guiLink.rResult.locks[l].SetActive(lockCount > l);
					this.guiLink.rResult.descs[l].text = this.getPassiveSkillDesc(resultData, l);
					// The material select marker stays off even on shown rows.
					this.guiLink.rMaterial.optionSelect[l].SetActive(false);
					this.guiLink.rMaterial.descs[l].text = this.getPassiveSkillDesc(materialData, l);
				}
			}
			DataCode.Value[] basePassiveSkill = baseData.passiveSkill;
			DataCode.Value[] resultPassiveSkill = resultData.passiveSkill;
			// A zero value is an empty slot. A result option counts as new when no base slot holds
			// the same value.
			for (int m = 0; m < 5; m++) {
				DataCode.Value resultValue = resultPassiveSkill[m];
				if ((int)resultValue == 0) {
					this.guiLink.rResult.optionNew[m].SetActive(false);
					continue;
				}
				bool isExisting = false;
				for (int o = 0; o < 5; o++) {
					if (resultValue == basePassiveSkill[o]) {
						isExisting = true;
						break;
					}
				}
				this.guiLink.rResult.optionNew[m].SetActive(!isExisting);
			}
			DataCode.Value[] materialPassiveSkill = materialData.passiveSkill;
			// A base or material row keeps its unselected background unless its value appears in
			// some result slot. A zero value never matches, so an empty base slot beside a filled
			// material slot still shows the background.
			for (int n = 0; n < 5; n++) {
				DataCode.Value baseValue = basePassiveSkill[n];
				DataCode.Value materialValue = materialPassiveSkill[n];
				if ((int)baseValue == 0 && (int)materialValue == 0) {
					this.guiLink.rBase.unSelectedBG[n].SetActive(true);
					this.guiLink.rMaterial.unSelectedBG[n].SetActive(true);
					continue;
				}
				bool baseSelected = false;
				bool materialSelected = false;
				for (int j = 0; j < 5; j++) {
					DataCode.Value resultValue = resultPassiveSkill[j];
					if (!baseSelected && (int)baseValue != 0 && baseValue == resultValue) {
						baseSelected = true;
					}
					if (!materialSelected && (int)materialValue != 0 && materialValue == resultValue) {
						materialSelected = true;
					}
					if (baseSelected && materialSelected) {
						break;
					}
				}
				this.guiLink.rBase.unSelectedBG[n].SetActive(!baseSelected);
				this.guiLink.rMaterial.unSelectedBG[n].SetActive(!materialSelected);
			}
		}

		/// <summary>
		/// Builds a fresh PetData from a copy of a few fields, with the group code derived from the
		/// data code. Passive skills are not copied, so the icon reflects only these fields.
		/// </summary>
		private void setPetIcon(InventoryItemIcon itemIcon, PetData petData, bool isEquiped) {
			DataCode.Value dataCode = petData.getDataCode();
			PetInfo petInfo = new PetInfo();
			petInfo.petDataCode = dataCode;
			petInfo.petGroupCode = (DataCode.Value)PetCode.getPetGroupCode(dataCode);
			petInfo.petId = petData.petId;
			petInfo.grade = petData.grade;
			petInfo.lockState = petData.lockState;
			petInfo.skillLevel = petData.skillLevel;
			petInfo.activeSkill = petData.activeSkill;
			itemIcon.setPetInfo(new PetData(petInfo), false, false);
		}

		/// <summary>
		/// Returns empty text when the index is past the array, the option code is invalid, or its
		/// template has no valid buff code. Otherwise the buff text is shaded with the option
		/// grade's color.
		/// </summary>
		private string getPassiveSkillDesc(PetData petData, int pSkillIndex) {
			DataCode.Value[] passiveSkill = petData.passiveSkill;
			if (passiveSkill.Length <= pSkillIndex) {
				return string.Empty;
			}
			if (!DataCode.isValid(passiveSkill[pSkillIndex])) {
				return string.Empty;
			}
			EquipOptionTemplate template = BaseDataTable<EquipOptionTable, EquipOptionTemplate, DataCode.Value>.instance.getTemplate(passiveSkill[pSkillIndex]);
			DataCode.Value buffCode = template.getBuffCode();
			if (!DataCode.isValid(buffCode)) {
				return string.Empty;
			}
			return Colors.makeColorNGUIText(L10n.parseDescText(buffCode, 0, Colors.getOptionGradeColor(template.equipOptionGrade)), Colors.getOptionGradeColor(template.equipOptionGrade));
		}

		public void gevClose() {
			base.gameObject.SetActive(false);
		}
	}
}
