/*
 * Summons up to two pets, a main one and a sub one, for the owning Player and keeps the resulting
 * entities. The call chain is formUp, then spawnPets, then spawnPet for each non-null PetData,
 * then addPetStand, then createPetStand. The pet is spawned through PlayManager if it exists,
 * otherwise through SquareManager. It is then attached to a pooled PetStand placed at the owner's
 * pet spawn point, and the owner and HUD are notified. dismiss despawns through whichever manager
 * is present, and reLinkPets re-initialises the stands for pets that still exist.
 */
using UnityEngine;




namespace Rs2
{
	/// <summary>
	/// 플레이어가 대동하는 펫들의 운용을 담당함.
	/// </summary>
	public class PetFormation
	{
		#region 인스턴스 변수

		/// <summary>
		/// Owner used for spawn points, rotation, pacifism state and spawn notifications.
		/// </summary>
		private Player _owner;

		/// <summary>
		/// Replaced through the ref parameter in addPetStand each time a main pet is spawned.
		/// </summary>
		public PetStand mainPetStand;

		public PetStand subPetStand;

		#endregion

		#region 생성자

		public PetFormation(Player owner)
		{
			_owner = owner;
		}

		#endregion

		#region 인스턴스 프로퍼티

		public PetEntity mainPetEntity
		{
			get;
			private set;
		}

		public PetEntity subPetEntity
		{
			get;
			private set;
		}

		#endregion

		#region 인스턴스 함수

		/// <summary>
		/// 주펫, 보조펫을 소환함.
		/// </summary>
		public void formUp(PetData mainPet, PetData subPet)
		{
			spawnPets(mainPet, subPet);
		}

		/// <summary>
		/// 펫을 해산시킴.
		/// </summary>
		public void dismiss()
		{
			// If PlayManager exists, it despawns both pets and clears the entities, so the
			// SquareManager block below finds them null and does nothing.
			if (MonoSingleton<PlayManager>.hasInstance())
			{
				if (null != mainPetEntity)
				{
					MonoSingleton<PlayManager>.instance.despawn(mainPetEntity);
					mainPetEntity = null;
				}

				if (null != subPetEntity)
				{
					MonoSingleton<PlayManager>.instance.despawn(subPetEntity);
					subPetEntity = null;
				}
			}

			if (MonoSingleton<SquareManager>.hasInstance())
			{
				if (null != mainPetEntity)
				{
					MonoSingleton<SquareManager>.instance.despawn(mainPetEntity);
					mainPetEntity = null;
				}

				if (null != subPetEntity)
				{
					MonoSingleton<SquareManager>.instance.despawn(subPetEntity);
					subPetEntity = null;
				}
			}
		}

		/// <summary>
		/// 펫 두 마리를 다시 링크시킨다.
		/// </summary>
		public void reLinkPets()
		{
			if (mainPetEntity != null)
			{
				// The stands are only set by a successful spawn, so a non-null entity implies its
				// stand was created in addPetStand.
				mainPetStand.initPetStand(_owner, mainPetEntity);
			}

			if (subPetEntity != null)
			{
				subPetStand.initPetStand(_owner, subPetEntity);
			}
		}

		public DataCode.Value getMainPetCode()
		{
			// Returns Invalid when no main pet is spawned, for example before formUp or after
			// dismiss.
			if (null == mainPetEntity)
			{
				return DataCode.Value.Invalid;
			}
			return mainPetEntity.petData.getDataCode();
		}

		public DataCode.Value getSubPetCode()
		{
			if (null == subPetEntity)
			{
				return DataCode.Value.Invalid;
			}
			return subPetEntity.petData.getDataCode();
		}

		/// <summary>
		/// 주펫, 보조펫을 소환함.
		/// </summary>
		private void spawnPets(PetData mainPet, PetData subPet)
		{
			if (mainPet != null)
			{
				// A null PetData leaves the existing entity and stand unchanged. A spawn with no
				// manager present stores null here.
				mainPetEntity = spawnPet(mainPet, ref mainPetStand);
			}

			if (subPet != null)
			{
				subPetEntity = spawnPet(subPet, ref subPetStand);
			}
		}

		/// <summary>
		/// 펫을 spawn시킴.
		/// </summary>
		private PetEntity spawnPet(PetData petData, ref PetStand petStand)
		{
			// The stand is later moved to this same point in createPetStand, so pet and stand
			// start together.
			Vector3 spawnPoint = _owner.getPetSpawnPoint(petData.slot, petData.petMovementTemplate);
			Quaternion rotation = _owner.cachedTransform.rotation;
			PetEntity petEntity = null;

			if (MonoSingleton<PlayManager>.hasInstance())
			{
				petEntity = MonoSingleton<PlayManager>.instance.spawnPet(petData, spawnPoint, rotation, _owner);
				addPetStand(petEntity, ref petStand);
			}
			else if (MonoSingleton<SquareManager>.hasInstance())
			{
				petEntity = MonoSingleton<SquareManager>.instance.spawnPet(petData, spawnPoint, rotation, _owner);
				addPetStand(petEntity, ref petStand);
			}

			// The HUD hears only about the local player's pets, and only when a spawn actually
			// happened.
			if (MonoSingleton<HudController>.hasInstance() && null != petEntity && _owner.isLocalPlayer())
			{
				MonoSingleton<HudController>.instance.petSpawned(petEntity);
			}

			return petEntity;
		}

		/// <summary>
		/// 펫 스탠드에 붙이기.
		/// </summary>
		private void addPetStand(PetEntity petEntity, ref PetStand petStand)
		{
			// Because petStand is passed by ref, this assignment updates the mainPetStand or
			// subPetStand field directly.
			petStand = createPetStand(petEntity);
			petEntity.attachTo(petStand);

			// Pacifism is only switched on here, passing true. A non-pacifist owner leaves the
			// pet's default state.
			if (_owner.isPacifist)
			{
				PacifismSwitchAgent.switchPacifism(petEntity, _owner.isPacifist);
			}

			_owner.petSpawned(petEntity);
		}

		/// <summary>
		/// 펫 스탠드를 만든다.
		/// </summary>
		private PetStand createPetStand(PetEntity petEntity)
		{
			ObjectPool objectPool = ObjectPoolManager.getEmptyObjectPool("PetStand");
			// Pooled objects may be reused, so the PetStand component is added only when it is
			// missing.
			Transform transform = objectPool.acquire<Transform>();
			PetStand petStand = transform.gameObject.GetComponent<PetStand>();
			if (null == petStand)
			{
				petStand = transform.gameObject.AddComponent<PetStand>();
			}

			sbyte slot = petEntity.petData.slot;
			PetMovementTemplate petMovementTemplate = petEntity.petMovementTemplate;
			petStand.cachedTransform.position = _owner.getPetSpawnPoint(slot, petMovementTemplate);
			// This initialises the stand for this owner and pet right after positioning it.
			petStand.initPetStand(_owner, petEntity);

			return petStand;
		}

		#endregion

	}
}
