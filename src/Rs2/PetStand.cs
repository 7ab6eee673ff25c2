/*
 * Keeps a pooled pet object at its owner's pet spawn point while the owner lives. Awake caches the
 * transform, and initPetStand stores the owner, slot and movement template, then starts a
 * coroutine that repositions the pet once per frame. The pet moves only in certain owner animation
 * states. despawn returns the object to the pool looked up by its name.
 */
using System.Collections;
using UnityEngine;

namespace Rs2{
    public class PetStand : MonoBehaviour {
        Transform   _transform;
        Player      _owner;
        sbyte       _slot;  // pet slot of the owner
        PetMovementTemplate _petMovementTemplate;
        CharacterAnimation  _ownerAnimation;

        #region -=-=-= Accessor -=-=-
        public Transform cachedTransform {
            get { return _transform; }
        }
        #endregion

        void Awake()
        {   
            _transform = transform;
        }

        public void initPetStand(Player owner, PetEntity petEntity)
        {
            _owner = owner;
            _ownerAnimation = _owner.cachedCharacterAnimation;
            _slot = petEntity.petData.slot;
            _petMovementTemplate = petEntity.petMovementTemplate;
            StartCoroutine(followOwner());
        }

        public void despawn()
        {
            ObjectPool pool = ObjectPoolManager.getEmptyObjectPool(name);

            pool.release(gameObject);
        }

        IEnumerator followOwner()
        {
            while (true)
            {
                yield return null;

                // The loop stops for good once the owner is null or dead, so the pet then stays
                // where it last was.
                if (_owner == null || _owner.isDead())
                    break;

                setPetPosition();
            }
        }

        void setPetPosition()
        {
            // In any other owner animation state the pet keeps its current position for that
            // frame.
            if (_ownerAnimation.isIdling(false) || _ownerAnimation.isRunning() || _ownerAnimation.isComboAttacking() || _ownerAnimation.isCastingActiveSkill())
                _transform.position = Position.navigatablePosition(_owner.getPetSpawnPoint(_slot, _petMovementTemplate), 5f, -1);
            
        }
    }
}
