/*
 * Keeps the character's weapons, gear and accessories per equip slot, together with the looping
 * particle effects attached for them. Each equip call looks up an EquipTemplate by code, clears
 * the target slot, then goes through itemEquipped. itemEquipped stores the item and template in
 * two arrays indexed by EquipPart.getPart and files each attached particle under the equip code in
 * _attachedParticles. Only weapons get a scene object: players load one through ResourceManager,
 * while other characters reuse a WeaponItem already under the hand node. itemUnequipped reverses
 * this, using the stored template to find and release the particles. Other methods resolve fire
 * and effect transforms, show or hide hand weapons, and lazily create a grab tool and a fishing
 * rod.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Value = Rs2.DataCode.Value;

namespace Rs2
{
	/// <summary>
	/// Tracks what the character wears and owns the effects attached for it.
	/// </summary>
	public class CharacterEquipment : MonoBehaviour
	{
		/// <summary>
		/// Set only by equipLeftHandWeapon; may be null when nothing is held, in which case lookups
		/// fall back to leftHandNode.
		/// </summary>
		public WeaponItem leftHandWeaponItem { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		public WeaponItem rightHandWeaponItem { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		/// <summary>
		/// Raised by equipWeapon only for templates flagged isMainWeapon, after any hand attachment
		/// has been done.
		/// </summary>
		public delegate void WeaponEquippedDelegate(EquipTemplate equipTemplate);
		public event WeaponEquippedDelegate eventWeaponEquipped;

		/// <summary>
		/// Raised by unequipWeapons before either hand is cleared, so listeners still see the old
		/// weapons.
		/// </summary>
		public delegate void WeaponUnequippedDelegate();
		public event WeaponUnequippedDelegate eventWeaponUnequipped;

		public Transform rootMesh;
		public Transform rightHandNode;
		public Transform leftHandNode;
		/// <summary>
		/// Body-part weapons assigned in the inspector; they are never equipped or unequipped here,
		/// only deactivated and used as fire or effect anchors.
		/// </summary>
		public WeaponItem shoveWeaponItem;
		public WeaponItem tailWeaponItem;
		public WeaponItem headWeaponItem;
		public WeaponItem rightFootWeaponItem;
		public WeaponItem leftFootWeaponItem;

		[SerializeField]
		private GrabTool grabToolPrefab;

		private Transform _transform;

		private BaseCharacter _character;

		private CharacterSkill _skill;

		/// <summary>
		/// Slot arrays indexed by EquipPart.getPart; _equippedItems holds scene objects (weapons
		/// only), while _equippedTemplate holds the template for every equipped slot.
		/// </summary>
		private EquipItem[] _equippedItems = new EquipItem[(int)EquipPart.Value.EquipSlotCount];

		private EquipTemplate[] _equippedTemplate = new EquipTemplate[(int)EquipPart.Value.EquipSlotCount];

		/// <summary>
		/// Particles attached per equip code. Both hands of a double weapon share one code, so
		/// their particles land in one list and unequipping either hand releases all of them.
		/// </summary>
		private Dictionary<Value, List<Particle>> _attachedParticles = new Dictionary<Value, List<Particle>>();

		/// <summary>
		/// Lazily created by getOrLoadGrabTool and reused afterwards.
		/// </summary>
		private GrabTool _grabTool;

        /// <summary>
        /// Lazily loaded by getOrLoadRod; once set, later calls return it unchanged.
        /// </summary>
        private GameObject _rod;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
		{
			// Most methods read _character, so equip calls made before Awake has run would find it
			// null.
			_transform = transform;
			_skill = GetComponent<CharacterSkill>();
			_character = GetComponent<BaseCharacter>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDisable()
		{
			// Releases particles only; slot arrays and weapon references are kept.
			removeAllEquipmentEffect();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void removeAllEquipmentEffect()
		{
			// Null entries are skipped because particles in the lists may already have been
			// destroyed.
			foreach (var kv in _attachedParticles)
            {
                foreach (var particle in kv.Value)
                {
                    if (null != particle)
                        particle.release();
                }
            }
			// Clearing the map means a later itemUnequipped finds no particles for its code and
			// just clears the slot.
			_attachedParticles.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void initialize()
		{
			// Equipment is read from the character each time, so initialize can be called again
			// after the list changes.
			equipAll();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool equipWeapon(Value equipCode)
		{
			// Unknown codes return false with no change to any slot.
			var equipTemplate = BaseDataTable<EquipTable, EquipTemplate, Value>.instance.getTemplate(equipCode);
			if (equipTemplate == null)
			{
				return false;
			}

			// Players need a template with an asset to attach anything; non-players always go
			// through, reusing what is under the hand nodes. When the branch is skipped, the
			// method still returns true and may still raise the event.
			if (!_character.isPlayer || equipTemplate.hasAsset)
			{
				// A double weapon clears both hands, then equips the left copy mirrored before the
				// right one.
				if (equipTemplate.isDoubleWeapon)
				{
					unequipWeapon(EquipPart.Value.RightHand);
					unequipWeapon(EquipPart.Value.LeftHand);
					equipLeftHandWeapon(equipTemplate, true);
					equipRightHandWeapon(equipTemplate);
				}
				else
				{
					// If the equip part is neither right- nor left-handed, no hand changes but the
					// event logic still runs.
					var equipPart = equipTemplate.equipPart;
					if (EquipPart.isRightHanded(equipPart))
					{
						unequipWeapon(EquipPart.Value.RightHand);
						equipRightHandWeapon(equipTemplate);
					}
					else if (EquipPart.isLeftHanded(equipPart))
					{
						unequipWeapon(EquipPart.Value.LeftHand);
						equipLeftHandWeapon(equipTemplate, false);
					}
				}
			}

			if (equipTemplate.isMainWeapon)
			{
				if (eventWeaponEquipped != null)
				{
					eventWeaponEquipped(equipTemplate);
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool equipGear(Value equipCode)
		{
			// Gear has no scene object, so itemEquipped receives a null item and only the template
			// and effects are recorded.
			var equipTemplate = BaseDataTable<EquipTable, EquipTemplate, Value>.instance.getTemplate(equipCode);
			if (equipTemplate == null)
			{
				return false;
			}

			var equipPart = equipTemplate.equipPart;
			unequipGear(equipPart);
			EquipItem equipItem = null;
			itemEquipped(equipTemplate, equipItem, equipTemplate.equipPart);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool equipAccessary(Value equipCode)
		{
			var equipTemplate = BaseDataTable<EquipTable, EquipTemplate, Value>.instance.getTemplate(equipCode);
			if (equipTemplate == null)
			{
				return false;
			}

			var equipPart = equipTemplate.equipPart;
			unequipAccessary(equipPart);
			EquipItem equipItem = null;
			itemEquipped(equipTemplate, equipItem, equipTemplate.equipPart);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unequipGear(EquipPart.Value equipPart)
		{
			itemUnequipped(equipPart);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unequipAccessary(EquipPart.Value equipPart)
		{
			itemUnequipped(equipPart);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unequipGears()
		{
			// Walks the enum from Helmet to Shoes inclusive, so it relies on all gear parts lying
			// contiguously between those two values.
			for (var equipPart = EquipPart.Value.Helmet; equipPart <= EquipPart.Value.Shoes; ++equipPart)
			{
				unequipGear(equipPart);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unequipAccessaries()
		{
			// Same contiguous-range rule as unequipGears, from Earring to RightRing.
			for (var equipPart = EquipPart.Value.Earring; equipPart <= EquipPart.Value.RightRing; ++equipPart)
			{
				unequipAccessary(equipPart);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unequipWeapons()
		{
			if (eventWeaponUnequipped != null)
			{
				eventWeaponUnequipped();
			}
			// unequipWeapon acts only for players, so on other characters this call only raises
			// the event.
			unequipWeapon(EquipPart.Value.LeftHand);
			unequipWeapon(EquipPart.Value.RightHand);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void equipAll()
		{
			// Entries are dispatched by equip type; an entry whose type is not weapon, gear or
			// accessory is skipped.
			var equipments = _character.getEquipments();
			var equipmentItemCount = equipments.Count;
			for (var i = 0; i < equipmentItemCount; ++i)
			{
				var equipmentItem = equipments[i];
				var equipTemplate = equipmentItem.itemTemplate;
				var equipType = equipTemplate.equipType;
				var datacode = equipTemplate.equipCode;

				if (EquipType.isWeapon(equipType))
				{
					// The template is looked up again by code inside equipWeapon; the return value
					// is ignored here.
					equipWeapon(datacode);
				}
				else if (EquipType.isGear(equipType))
				{
					equipGear(datacode);
				}
				else if (EquipType.isAccessary(equipType))
				{
					equipAccessary(datacode);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unequipAll()
		{
			unequipWeapons();
			unequipGears();
			unequipAccessaries();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void deactivateWeapons()
		{
			// Deactivates all seven weapon slots, each only if set.
			if (null != shoveWeaponItem)
			{
				shoveWeaponItem.activate(false);
			}

			if (null != tailWeaponItem)
			{
				tailWeaponItem.activate(false);
			}

			if (null != headWeaponItem)
			{
				headWeaponItem.activate(false);
			}

			if (null != rightFootWeaponItem)
			{
				rightFootWeaponItem.activate(false);
			}

			if (null != rightHandWeaponItem)
			{
				rightHandWeaponItem.activate(false);
			}

			if (null != leftHandWeaponItem)
			{
				leftHandWeaponItem.activate(false);
			}

			if (null != leftFootWeaponItem)
			{
				leftFootWeaponItem.activate(false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void showOrHideWeapons(bool on)
		{
			if (rightHandWeaponItem != null)
			{
                rightHandWeaponItem.show(on);
			}
			if (leftHandWeaponItem != null)
			{
				leftHandWeaponItem.show(on);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void showWeapon(EntityPart.Value entityPart, bool on)
		{
			switch (entityPart)
			{
				// Expands into one call per hand; any other part goes through getWeaponItem, which
				// returns null except for the two hands.
				case EntityPart.Value.BothHand:
				{
					showWeapon(EntityPart.Value.LeftHand, on);
					showWeapon(EntityPart.Value.RightHand, on);
				}
				break;

				default:
				{
					var weapon = getWeaponItem(entityPart);
					if (weapon != null)
					{
						weapon.show(on);
					}
				}
				break;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void hideWeaponIfThrowWeapon(EntityPart.Value entityPart)
		{
			// Only hand weapons can match; other parts give null and nothing happens.
			var weapon = getWeaponItem(entityPart);
			if (weapon != null)
			{
				if (weapon.isThrowWeapon)
				{
					weapon.show(false);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void swapWeapon(EntityPart.Value entityPart)
		{
			// The TransformController is looked up on every call; without one the call does
			// nothing.
			var transformController = GetComponent<TransformController>();
			if (transformController != null)
			{
				transformController.swapWeapon(entityPart);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GrabTool getOrLoadGrabTool()
		{
			// Returns the cached instance; when the prefab is unassigned, null is returned and the
			// next call tries again.
			if (_grabTool != null)
			{
				return _grabTool;
			}

			if (grabToolPrefab == null)
			{
				return null;
			}

			// The instance is parented under this character's transform.
			var go = Unity.instantiate(grabToolPrefab.gameObject, _transform);
			_grabTool = go.GetComponent<GrabTool>();

			return _grabTool;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameObject getOrLoadRod(JobType.Value jobtype)
        {
            if (_rod != null)
            {
                return _rod;
            }

            // The job type only matters on the first successful load, since the cached rod is
            // returned as-is afterwards.
            _rod = MonoSingleton<ResourceManager>.instance.loadFishingRod("E_Rod");
            if (null != _rod)
            {
                // The world position is set first, then parenting to a hand node and the zero
                // local pose snap it onto that node.
                _rod.transform.position = _character.transform.position;
                switch (jobtype)
                {
                    // Bards hold the rod in the left hand; every other job uses the right.
                    case JobType.Value.Bard:
                        _rod.transform.parent = leftHandNode;
                        break;
                    default:
                        _rod.transform.parent = rightHandNode;
                        break;
                }
                _rod.transform.localPosition = Vector.zero3;
                _rod.transform.localRotation = Rotation.identity;
            }
            return _rod;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transform getFireTransform(EntityPart.Value entityPart)
		{
			switch (entityPart)
			{
				case EntityPart.Value.RightHand:
				{
					// Hands use the weapon tip when a weapon is held, otherwise the bare hand
					// node; shove and tail have no fallback and give null.
					return null != rightHandWeaponItem ? rightHandWeaponItem.tip : rightHandNode;
				}
				case EntityPart.Value.LeftHand:
				{
					return null != leftHandWeaponItem ? leftHandWeaponItem.tip : leftHandNode;
				}

				case EntityPart.Value.Mouse:
				{
					return _character.mouse;
				}

				case EntityPart.Value.Shove:
				{
					return shoveWeaponItem != null ? shoveWeaponItem.tip : null;
				}

				case EntityPart.Value.Tail:
				{
					return tailWeaponItem != null ? tailWeaponItem.tip : null;
				}

				case EntityPart.Value.EffectPosition:
				{
					return _character.effectPosition;
				}

				case EntityPart.Value.ThisPivot:
				case EntityPart.Value.EntityPivot:
				{
					return _transform;
				}
				// Overhead50 fires from the character root, while getEffectTransform uses the head
				// for the same part; getEffectOffset adds the 0.5 lift.
				case EntityPart.Value.Overhead50:
					return _transform;
				case EntityPart.Value.Head:
					return _character.head;
				case EntityPart.Value.Spine1:
					return _character.spine1;
				case EntityPart.Value.LeftFoot:
					return leftFootWeaponItem.tip;
				case EntityPart.Value.RightFoot:
					return rightFootWeaponItem.tip;
			}

			// Parts not listed, and BothHand, give null.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transform getEffectTransform(EntityPart.Value entityPart)
		{
			switch (entityPart)
			{
				case EntityPart.Value.RightHand:
				{
					// Effects use the weapon's effectNode rather than its tip, with the same
					// hand-node fallback as getFireTransform.
					return rightHandWeaponItem != null ? rightHandWeaponItem.effectNode : rightHandNode;
				}
				case EntityPart.Value.LeftHand:
				{
					return leftHandWeaponItem != null ? leftHandWeaponItem.effectNode : leftHandNode;
				}

				case EntityPart.Value.Mouse:
				{
					return _character.mouse;
				}

				case EntityPart.Value.Tail:
				{
					return tailWeaponItem != null ? tailWeaponItem.effectNode : null;
				}

				case EntityPart.Value.EffectPosition:
				{
					return _character.effectPosition;
				}

				case EntityPart.Value.ThisPivot:
				case EntityPart.Value.EntityPivot:
				{
					return _transform;
				}
                case EntityPart.Value.Overhead50:
                    return _character.head;
                case EntityPart.Value.Head:
                    return _character.head;
                case EntityPart.Value.Spine1:
                    return _character.spine1;
                case EntityPart.Value.LeftFoot:
                    return leftFootWeaponItem.effectNode;
                case EntityPart.Value.RightFoot:
                    return rightFootWeaponItem.effectNode;
            }

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Vector3 getEffectOffset(EntityPart.Value entityPart)
		{
			// Only Overhead50 is lifted: it returns (0, 0.5, 0), and every other part returns
			// zero.
			if (entityPart == EntityPart.Value.Overhead50)
			{
				return new Vector3(0.0f, 0.5f, 0.0f);
			}
			else
			{
				return Vector.zero3;	
			}
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public WeaponItem getWeaponItem(EntityPart.Value entityPart)
		{
			switch (entityPart)
			{
				case EntityPart.Value.RightHand:
				{
					return rightHandWeaponItem;
				}
				case EntityPart.Value.LeftHand:
				{
					return leftHandWeaponItem;
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void syncEffectLayerCharacter()
		{
			foreach (var kv in _attachedParticles)
			{
				List<Particle> particles = kv.Value;
				int count = particles.Count;
				for (int i = 0; i < count; ++i)
				{
					Particle particle = particles[i];
					if (null != particle)
					{
						// Reapplies the character's current layer to each particle hierarchy so
						// effects render with the character after its layer changes.
						_character.cachedCharacterFx.chagneLayersInChildren(particle.cachedTransform, _character.gameObject.layer);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void unequipWeapon(EquipPart.Value equipPart)
		{
			// Non-players never lose a weapon here; their WeaponItem stays under the hand node and
			// is reinitialized on the next equip.
			if (_character.isPlayer)
			{
				var oldEquippedItem = getEquippedItem(equipPart);
				if (oldEquippedItem != null)
				{
					// Slot state and particles are released before the object is destroyed. The
					// left and right hand properties are not cleared here.
					itemUnequipped(equipPart);
					Destroy(oldEquippedItem.gameObject);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void equipRightHandWeapon(EquipTemplate equipTemplate)
		{
			// The local name shadows the property, so this. is needed to assign the property.
			var rightHandWeaponItem = equipWeapon(equipTemplate, rightHandNode);
			this.rightHandWeaponItem = rightHandWeaponItem;
			itemEquipped(equipTemplate, rightHandWeaponItem, EquipPart.Value.RightHand);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void equipLeftHandWeapon(EquipTemplate equipTemplate, bool isMirrored = false)
		{
			var leftHandWeaponItem = equipWeapon(equipTemplate, leftHandNode, isMirrored);
			this.leftHandWeaponItem = leftHandWeaponItem;
			itemEquipped(equipTemplate, leftHandWeaponItem, EquipPart.Value.LeftHand);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private WeaponItem equipWeapon(EquipTemplate equipTemplate, Transform node, bool isMirrored = false)
		{
			WeaponItem weaponItem = null;
			if (_character.isPlayer)
			{
				// The cast gives null when the loaded item is not a WeaponItem, and the scaling
				// and attach steps are then skipped.
				weaponItem = loadEquipItem(equipTemplate) as WeaponItem;
			}
			else
			{
				// Non-player weapons are not created; the first WeaponItem found under the node is
				// reused and reinitialized with the new template.
				weaponItem = node.GetComponentInChildren<WeaponItem>();
				if (weaponItem != null)
				{
					weaponItem.initialize(equipTemplate, _skill, _character.isPlayer);
				}
			}

			if (weaponItem != null)
			{
				// Scale is uniform on all three axes, taken from the character for this equip
				// part.
				var weaponScale = _character.getWeaponScale(equipTemplate.equipPart);
				weaponItem.cachedTransform.localScale = new Vector3(weaponScale, weaponScale, weaponScale);
				weaponItem.setLayer(_character);
				// Templates without an asset are attached to null instead of the hand node.
				weaponItem.attachTo(!equipTemplate.hasAsset ? null : node, isMirrored);
			}

			return weaponItem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private EquipItem loadEquipItem(EquipTemplate equipTemplate)
		{
			return MonoSingleton<ResourceManager>.instance.loadEquipItem(equipTemplate, _skill);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void itemEquipped(EquipTemplate equipTemplate, EquipItem equipItem, EquipPart.Value equipPart)
		{
			// A negative index means the part has no slot, and nothing is recorded or attached at
			// all.
			var idx = EquipPart.getPart(equipPart);
			if (idx >= 0)
			{
				if (equipItem != null)
				{
					// Only weapons arrive with an item; gear and accessories pass null and keep
					// just the template.
					equipItem.equipped();
					_equippedItems[idx] = equipItem;
				}
				// The template is recorded even when the item is null, so itemUnequipped can
				// still release the effects attached for gear and accessories.
				_equippedTemplate[idx] = equipTemplate;

				// Up to three loop effects plus a mythic one are attached, all filed under the
				// same equip code.
				attachEffect(equipTemplate.equipCode, equipTemplate.entry.loopeffect_1, equipItem);
				attachEffect(equipTemplate.equipCode, equipTemplate.entry.loopeffect_2, equipItem);
				attachEffect(equipTemplate.equipCode, equipTemplate.entry.loopeffect_3, equipItem);

				// The grade comes from the character's equipment entry with this code; if no entry
				// matches, no mythic effect is added.
				var equipmentItem = getEquipmentItem(equipTemplate.equipCode);
				if (equipmentItem != null)
				{
					if (equipmentItem.grade == ItemGrade.Value.Mythic)
					{
						attachEffect(equipTemplate.equipCode, equipTemplate.entry.mytheffect, equipItem);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void attachEffect(Value equipCode, string effectInfo, EquipItem equipItem)
		{
			// Only non-null particles are stored, so an effect that fails to attach leaves the map
			// untouched.
			Particle particle = _character.cachedCharacterFx.attachEffect(effectInfo, equipItem, false);
			if (null != particle)
			{
				List<Particle> particles = null;
				// The first particle for a code creates its list; later ones append to it.
				if (!_attachedParticles.TryGetValue(equipCode, out particles))
				{
					particles = new List<Particle>();
					particles.Add(particle);

					_attachedParticles.Add(equipCode, particles);
				}
				else
				{
					_attachedParticles[equipCode].Add(particle);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void itemUnequipped(EquipPart.Value equipPart)
		{
			var idx = EquipPart.getPart(equipPart);
			if(idx < 0)
				return;

			// The item and the template are cleared separately, because gear and accessory slots
			// have a template but no item.
			var equipItem = _equippedItems[idx];
			if (equipItem != null)
			{
				equipItem.unequipped();

				_equippedItems[idx] = null;
			}


			var equipTemplate = _equippedTemplate[idx];
			// An empty slot returns here, so unequipping twice is harmless.
			if (equipTemplate == null)
				return;

			_equippedTemplate[idx] = null;

			List<Particle> particles = null;
			if (_attachedParticles.TryGetValue(equipTemplate.equipCode, out particles))
			{
				if (particles != null)
				{
					var particleCount = particles.Count;
					for(int i = 0; i < particleCount; ++i)
					{
						Particle particle = particles[i];
						if (null != particle)
						{
							particle.release();
						}
					}
				}
				// The whole list for the code is dropped, including particles attached for the
				// other hand of a shared code.
				_attachedParticles.Remove(equipTemplate.equipCode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private EquipItem getEquippedItem(EquipPart.Value equipPart)
		{
			var idx = EquipPart.getPart(equipPart);
			// Parts without a slot index give null instead of indexing the array.
			return idx >= 0 ? _equippedItems[idx] : null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private EquipmentItem getEquipmentItem(Value datacode)
		{
			// Linear search by item code; the first matching equipment entry wins.
			var equipmentItems = _character.getEquipments();
			var equipmentItemCount = equipmentItems.Count;

			for(int i = 0; i < equipmentItemCount; ++i)
			{
				if(equipmentItems[i].itemCode == datacode)
				{
					return equipmentItems[i];
				}
			}

			return null;
		}
	}
}
