/*
 * Swaps a character between its own animator, mesh, hand nodes, weapons and dynamic bones and the
 * matching parts of a transformation prefab, and swaps them back. Awake caches the owner and its
 * dynamic bones. Outside the lobby, initialize preloads the prefab on the main thread. activate
 * records the original parts once, loads the prefab and applies it through setTransformComponents,
 * which deactivate calls with the two sets reversed. The skill-driven activate also starts a
 * coroutine that waits out the skill's cooldown_time or the owner's death, waits until the owner
 * is not casting, grabbing or taken, and then deactivates.
 */
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class TransformController : MonoBehaviour
	{
		/// <summary>
		/// Snapshot of the character's own parts, taken on the first activation and reused for
		/// every later restore.
		/// </summary>
		private TransformComponents _originalComponents;
		/// <summary>
		/// Instantiated transformation child, loaded once and reused by later activations.
		/// </summary>
		private Transformation _transformation;
		private DynamicBone[] _dynamicBones;
		private BaseCharacter _owner;
		/// <summary>
		/// Handle to the timer coroutine; cleared when the coroutine finishes or when deactivate
		/// stops it.
		/// </summary>
		private Coroutine _coroutine;
		/// <summary>
		/// Decides whether the prefab's lobbyAnimatorName or animatorName is used to load its
		/// animator controller.
		/// </summary>
		private bool _isForLobby;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isActivated;

		public bool isActivated {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _isActivated; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set { _isActivated = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isDeactivating;

		/// <summary>
		/// Set by the timer once the duration has passed or the owner died, while it waits for a
		/// state that allows the switch back; activate and deactivate reset it.
		/// </summary>
		public bool isDeactivating {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _isDeactivating; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set { _isDeactivating = value; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
		{
			_owner = GetComponent<BaseCharacter>();
			_dynamicBones = GetComponents<DynamicBone>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void initialize(bool isForLobby)
		{
			_isForLobby = isForLobby;
			// Outside the lobby the prefab is loaded up front. In the lobby the first activate
			// loads it, after _isForLobby is set, so the lobby animator name is chosen.
			if (!_isForLobby)
				MainThreadManager.Run(() =>
				{
					loadTransformationPrefab();
				});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void activate(SkillTemplate skillTemplate)
		{
			activate();
			_owner.transformActivated();
			// cooldown_time serves as the transformation's duration in game time; with 10, the
			// switch back begins once TimeManager.gameTime passes the activation time plus 10.
			_coroutine = StartCoroutine(doWaitTransformation(skillTemplate.entry.cooldown_time));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void activate()
		{
			// The backup must run before any swap, because afterwards the animator and equipment
			// hold the transformation's parts.
			backupOriginalComponents();
			loadTransformationPrefab();
			// A repeated activation first restores the originals, stops any running timer and
			// notifies the owner, so the swap below always starts from the original state.
			if (isActivated)
				deactivate();
			isActivated = true;
			isDeactivating = false;
			setTransformComponents(_transformation.components, _originalComponents);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void deactivate(bool isForLobby = false)
		{
			// deactivate returns early if the prefab was never loaded or the transformation is not
			// active, so repeated calls do nothing.
			if (_transformation == null)
			{
				return;
			}
			if (!isActivated)
			{
				return;
			}
			isActivated = false;
			isDeactivating = false;
			// With isForLobby, both stopping the coroutine and the owner's transformDeactivated
			// notification are skipped.
			if (!isForLobby && _coroutine != null)
			{
				StopCoroutine(_coroutine);
				_coroutine = null;
			}
			setTransformComponents(_originalComponents, _transformation.components);
			if (!isForLobby)
			{
				_owner.transformDeactivated();
			}
			// After the original controller is back, a dead owner has its death animation started
			// again.
			if (_owner.isDead())
			{
				_owner.cachedCharacterAnimation.die();
			}
		}

		/// <summary>
		/// Each transformation hand has two weapons. The equipped one is replaced by its partner,
		/// or by null if it matches neither. Returns false only when the transformation is not
		/// active; any other entityPart changes nothing and still returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool swapWeapon(EntityPart.Value entityPart)
		{
			if (!isActivated)
			{
				return false;
			}
			CharacterEquipment characterEquipment = _owner.cachedCharacterEquipment;
			TransformComponents transformComponents = _transformation.components;
			WeaponItem weaponItem2 = null;
			WeaponItem weaponItem = null;
			if (entityPart == EntityPart.Value.LeftHand)
			{
				weaponItem2 = characterEquipment.leftHandWeaponItem;
				if (weaponItem2 == transformComponents.leftHandWeaponItem2)
				{
					weaponItem = transformComponents.leftHandWeaponItem;
				}
				else if (weaponItem2 == transformComponents.leftHandWeaponItem)
				{
					weaponItem = transformComponents.leftHandWeaponItem2;
				}
				characterEquipment.leftHandWeaponItem = weaponItem;
			}
			else if (entityPart == EntityPart.Value.RightHand)
			{
				weaponItem2 = characterEquipment.rightHandWeaponItem;
				if (weaponItem2 == transformComponents.rightHandWeaponItem2)
				{
					weaponItem = transformComponents.rightHandWeaponItem;
				}
				else if (weaponItem2 == transformComponents.rightHandWeaponItem)
				{
					weaponItem = transformComponents.rightHandWeaponItem2;
				}
				characterEquipment.rightHandWeaponItem = weaponItem;
			}
			// weaponItem2 holds the weapon that was equipped and is hidden; weaponItem holds the
			// new one and is shown.
			if (weaponItem2 != null)
			{
				weaponItem2.show(false);
			}
			if (weaponItem != null)
			{
				weaponItem.show(true);
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void loadTransformationPrefab()
		{
			// Both initialize and activate can reach this method, so the prefab is instantiated
			// only once.
			if (_transformation != null)
			{
				return;
			}
			if (_owner == null)
			{
				return;
			}
			// The owner is treated as a Player here, since playerTemplate selects the prefab.
			Player player = _owner as Player;
			PlayerTemplate playerTemplate = player.playerTemplate;
			GameObject original = MonoSingleton<ResourceManager>.instance.loadTransformationPrefab(playerTemplate);
			GameObject gameObject = NGUITools.AddChild(base.gameObject, original);
			_transformation = gameObject.GetComponent<Transformation>();
			player.cachedCharacterFx.initRenderer(_transformation.transform);
			// The instantiated prefab starts inactive; its parts reach the character only through
			// setTransformComponents.
			_transformation.gameObject.SetActive(value: false);
			string pathName = (!_isForLobby) ? _transformation.components.animatorName : _transformation.components.lobbyAnimatorName;
			_transformation.components.animatorController = MonoSingleton<ResourceManager>.instance.loadAnimatorController(pathName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void backupOriginalComponents()
		{
			// Only the first call records the originals, so later activations cannot overwrite
			// them with transformation parts.
			if (_originalComponents == null)
			{
				_originalComponents = new TransformComponents();
				Animator animator = _owner.cachedCharacterAnimation.animator;
				_originalComponents.animatorController = animator.runtimeAnimatorController;
				_originalComponents.avatar = animator.avatar;
				_owner.cachedCharacterAnimation.resetLayerWeight();
				_originalComponents.headNode = _owner.head;
				_originalComponents.effectPosition = _owner.effectPosition;
				CharacterEquipment cachedCharacterEquipment = _owner.cachedCharacterEquipment;
				_originalComponents.rightHandNode = cachedCharacterEquipment.rightHandNode;
				_originalComponents.leftHandNode = cachedCharacterEquipment.leftHandNode;
				_originalComponents.rootMesh = cachedCharacterEquipment.rootMesh;
				_originalComponents.rightHandWeaponItem = cachedCharacterEquipment.rightHandWeaponItem;
				_originalComponents.leftHandWeaponItem = cachedCharacterEquipment.leftHandWeaponItem;
				_originalComponents.dynamicBones = _dynamicBones;
			}
		}

		/// <summary>
		/// Applies one set (controller, avatar, root mesh, hand nodes, weapons, effect position,
		/// head) and hides the other set's root mesh and dynamic bones. It is called with
		/// (transformation, original) to transform and with (original, transformation) to revert.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void setTransformComponents(TransformComponents activeComponents, TransformComponents deactiveComponents)
		{
			Animator animator = _owner.cachedCharacterAnimation.animator;
			animator.runtimeAnimatorController = activeComponents.animatorController;
			animator.avatar = activeComponents.avatar;
			_owner.cachedCharacterAnimation.restoreParameters();
			_owner.cachedCharacterAnimation.resetLayerWeight();
			CharacterEquipment cachedCharacterEquipment = _owner.cachedCharacterEquipment;
			cachedCharacterEquipment.rootMesh = activeComponents.rootMesh;
			cachedCharacterEquipment.rightHandNode = activeComponents.rightHandNode;
			cachedCharacterEquipment.leftHandNode = activeComponents.leftHandNode;
			cachedCharacterEquipment.rightHandWeaponItem = activeComponents.rightHandWeaponItem;
			cachedCharacterEquipment.leftHandWeaponItem = activeComponents.leftHandWeaponItem;
			_owner.effectPosition = activeComponents.effectPosition;
			// The head changes only when the active set has a head node; otherwise the current
			// head stays.
			if (activeComponents.headNode != null)
			{
				_owner.head = activeComponents.headNode;
			}
			// With either set active, weapons are initialized with the equip templates of the
			// character's own weapons. A transformation right-hand weapon therefore takes the
			// template of the original right-hand weapon, or null when there was none.
			WeaponItem originalRightHandWeaponItem = _originalComponents.rightHandWeaponItem;
			if (cachedCharacterEquipment.rightHandWeaponItem != null)
			{
				EquipTemplate equipTemplate2;
				if (originalRightHandWeaponItem != null)
				{
					equipTemplate2 = originalRightHandWeaponItem.equipTemplate;
				}
				else
				{
					equipTemplate2 = null;
				}
				cachedCharacterEquipment.rightHandWeaponItem.initialize(equipTemplate2, _owner.cachedCharacterSkill, true);
				cachedCharacterEquipment.rightHandWeaponItem.setLayer(_owner);
			}
			WeaponItem originalLeftHandWeaponItem = _originalComponents.leftHandWeaponItem;
			if (cachedCharacterEquipment.leftHandWeaponItem != null)
			{
				EquipTemplate equipTemplate3;
				if (originalLeftHandWeaponItem != null)
				{
					equipTemplate3 = originalLeftHandWeaponItem.equipTemplate;
				}
				else
				{
					equipTemplate3 = null;
				}
				cachedCharacterEquipment.leftHandWeaponItem.initialize(equipTemplate3, _owner.cachedCharacterSkill, true);
				cachedCharacterEquipment.leftHandWeaponItem.setLayer(_owner);
			}
			activeComponents.rootMesh.gameObject.SetActive(value: true);
			deactiveComponents.rootMesh.gameObject.SetActive(value: false);
			// Bones of the hidden set are switched off, and those of the shown set are enabled and
			// restarted.
			activateDynamicBones(deactiveComponents.dynamicBones, on: false);
			activateDynamicBones(activeComponents.dynamicBones, on: true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void activateDynamicBones(DynamicBone[] dynamicBones, bool on)
		{
			// Null entries are skipped, and Restart runs only when a bone is enabled.
			for (int i = 0; i < dynamicBones.Length; i++)
			{
				DynamicBone dynamicBone = dynamicBones[i];
				if (dynamicBone != null)
				{
					dynamicBone.enabled = on;
					if (on)
					{
						dynamicBone.Restart();
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator doWaitTransformation(float duration)
		{
			float endTime = TimeManager.gameTime + duration;
			// The first check happens a frame later. The loop ends on the owner's death or once
			// gameTime reaches endTime.
			yield return null;
			while (!_owner.isDead() && TimeManager.gameTime < endTime)
			{
				yield return null;
			}
			isDeactivating = true;
			CharacterState state = _owner.currentState;
			// The owner's current state is read again each frame until casting, grabbing and being
			// taken have all ended.
			while (state.isCastingSkill() || state.isGrabbing() || state.isTaken())
			{
				yield return null;
				state = _owner.currentState;
			}
			deactivate();
			// The handle is cleared after deactivate, so a later deactivate finds nothing to stop.
			_coroutine = null;
		}
	}
}
