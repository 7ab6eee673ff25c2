using System.Collections.Generic;
using UnityEngine;

namespace Rs2 {
	/// <summary>
	/// Keeps owned pets unique by pet id and tracks which ids were newly gained until they are
	/// seen.
	/// </summary>
	public class PetInventory {
		/// <summary>
		/// 펫 데이터 목록
		/// </summary>
		private List<PetData> _pets = new List<PetData>();
		/// <summary>
		/// 최근에 추가된 펫 아이디 목록
		/// </summary>
		private List<ulong> _newPetKeys = new List<ulong>();

		/// <summary>
		/// 새 펫 여부
		/// </summary>
		public bool hasNewPet {
			// True until removeNewPetKeys clears the list, even after the pets themselves were
			// removed.
			get { return _newPetKeys.Count > 0; }
		}

		/// <summary>
		/// 펫 개수 반환
		/// </summary>
		public int petCount {
			get { return _pets.Count; }
		}

		/// <summary>
		/// 펫 인벤토리 초기화
		/// </summary>
		public void initPetInventory() {
			// Only the pet list is emptied; new-pet ids survive and can re-flag pets added later
			// with the same id.
			_pets.Clear();
		}

		/// <summary>
		/// 펫 획득 했을 때 펫 아이디 추가
		/// </summary>
		/// <param name="petId"></param>
		public void addNewId(ulong petId) {
			//펫 아이디가 없는 경우 종료
			if (petId <= 0)
				return;

			//같은 펫 아이디가 있는지 체크
			int count = _newPetKeys.Count;
			// Ignores duplicates so each new id is stored once.
			for (int i = 0; i < count; i++) {
				if (_newPetKeys[i] != petId) continue;
				return;
			}
			_newPetKeys.Add(petId);
		}

		/// <summary>
		/// 최근에 추가된 펫(AddNew 과금펫)인지 체크
		/// 아이디가 0일때 AddNew 펫이 없다는 의미라서 체크해서 진행
		/// </summary>
		/// <param name="petId">펫 아이디</param>
		public void removeNewId(ulong petId) {
			//펫이 없을 때
			if (petId <= 0)
				return;

			//같은 펫 아이디가 있는지 체크
			_newPetKeys.Remove(petId);
		}

		/// <summary>
		/// AddNew 펫인지 체크 해서 새 펫으로 셋팅
		/// </summary>
		public void updateNewPets() {
			int length = _newPetKeys.Count;
			int petCount = _pets.Count;

			//새 펫이 없을 경우 종료
			if (length <= 0)
				return;

			// Re-applies isNew to pets whose id is still listed, for example after the inventory
			// was rebuilt.
			for (int i = 0; i < length; i++) {
				for (int j = 0; j < petCount; j++) {
					if (_pets[j].petId != _newPetKeys[i]) continue;
					// Stops at the first match, which is enough because addPet never stores two
					// pets with one id.
					_pets[j].isNew = true;
					break;
				}
			}
		}

		/// <summary>
		/// 최근에 추가된 펫(AddNew 펫)인지 체크
		/// </summary>
		/// <param name="petId">펫 아이디</param>
		/// <returns>AddNew 펫이면 true 아니면 false</returns>
		public bool isNewPetKey(ulong petId) {
			int length = _newPetKeys.Count;

			//펫이 없을 경우 바로 종료
			if (length <= 0)
				return false;

			//펫의 아이디가 AddNew 펫리스트에 존재하는지 체크 
			for (int i = 0; i < length; i++) {
				//아이디가 같을 경우 true
				if (_newPetKeys[i] == petId)
					return true;
			}

			return false;
		}

		/// <summary>
		/// 펫 보유 여부 체크
		/// </summary>
		/// <param name="petId">펫 아이디</param>
		/// <returns></returns>
		public bool hasPet(ulong petId) {
			//펫 있는지 체크
			int count = _pets.Count;
			for (int i = 0; i < count; i++) {
				if (_pets[i].petId != petId) continue;
				return true;
			}

			return false;
		}

		/// <summary>
		/// 최근에 추가된 펫 리스트 초기화
		/// </summary>
		public void removeNewPetKeys() {
			int petCount = _pets.Count;
			for (int i = 0; i < petCount; i++) {
				// Flags and the id list are cleared together so isNew and hasNewPet stay in
				// agreement.
				_pets[i].isNew = false;
			}
			//AddNew 펫 리스트 초기화
			_newPetKeys.Clear();
		}

		/// <summary>
		/// 펫 인벤토리에 펫 데이터 추가
		/// </summary>
		/// <param name="petData">펫 리스트에 추가할 데이터</param>
		public void addPet(PetData petData, bool isNew = false) {
			//펫 데이터 체크
			if (petData == null)
				return;
			//펫 데이터 아이디 체크
			if (petData.petId == 0)
				return;
			//새로 획득한 펫인지 체크
			petData.isNew = isNew;
			//펫 찾기
			int find = _pets.FindIndex(entry => {
				if (entry.petId == petData.petId)
					return true;
				return false;
			});
			//이미 있는 펫이면 종료
			if (find >= 0)
				return;

			// isNew is set on the data before the duplicate check, so a rejected duplicate still
			// has its flag overwritten.
			_pets.Add(petData);

			if (isNew)
				addNewId(petData.petId);
		}

		/// <summary>
		/// 펫 인벤토리에 펫 데이터 삭제
		/// </summary>
		/// <param name="petId">펫 아이디</param>
		public void removePet(ulong petId) {
			//펫 찾기
			var foundIndex = _pets.FindIndex(entry => {
				if (entry.petId == petId)
					return true;
				return false;
			});
			//펫이 있는지 체크
			if (foundIndex >= 0) {
				_pets.RemoveAt(foundIndex);
			}
		}
		
		/// <summary>
		/// 펫의 진화 데이터를 갱신함
		/// </summary>
		/// <param name="petId">갱신할 펫의 아이디</param>
		/// <param name="newPassiveSkill">새 패시브 스킬</param>
		public void updateEvolvedPetData(ulong petId, DataCode.Value newPassiveSkill) {
			// Returns null for an unknown or zero id, and the next line then throws.
			PetData petData = getPetByPetId(petId);
			petData.updateEvolvedPetData(newPassiveSkill);
			petData.updateEvolvedActivePoint();
		}

		/// <summary>
		/// 펫 아이디로 펫 데이터를 반환
		/// </summary>
		/// <param name="petId">찾을 펫의 아이디</param>
		/// <returns></returns>
		public PetData getPetByPetId(ulong petId) {
			//펫 아이디 체크
			if (petId == 0)
				return null;

			var find = _pets.FindIndex(index => {
				if (index.petId == petId)
					return true;
				return false;
			});

			if (find < 0) return null;

			return _pets[find];
		}

		public PetData getPetByIndex(int index) {

			// Only the empty case is guarded; any other out-of-range index throws.
			if (_pets.Count == 0) return null;

			return _pets[index];
		}

		/// <summary>
		/// 펫 배열를 반환
		/// </summary>
		/// <returns></returns>
		public PetData[] getPets() {
			// A new array each call, but it holds the same PetData objects, so changes to them
			// show in the inventory.
			return _pets.ToArray();
		}

		/// <summary>
		/// 펫 보유전 슬롯수 반환
		/// </summary>
		/// <returns></returns>
		public int getMaxInvenSlotCount() {
			// Base slots plus a fixed amount per expansion, e.g. base 30, 2 expansions of 5 gives
			// 40.
			return (int)PropertyTable.inventoryPetMaxCount + Account.instance.petExpandCount * (int)PropertyTable.petExpandAmount;
		}

		public bool isFull() {
			if (_pets.Count >= getMaxInvenSlotCount()) {
				return true;
			}

			return false;
		}
	}
}
