/*
 * State for a transforming character. Entry interrupts the current animation, and exit reports the
 * skill as finished. create returns PlayerTransformState for player entity types and this base
 * class otherwise.
 */
using UnityEngine;

namespace Rs2
{
    public class CharacterTransformState : CharacterState
    {
        #region public methods
        public CharacterTransformState() {}

        public static CharacterTransformState create(BaseCharacter owner)
        {
            if(EntityType.isPlayer(owner.entityType))
            {
                return new PlayerTransformState();
            }

            return new CharacterTransformState();
        }

        #region CharacterState
        public override CharacterState.Code getCode()
        {
            return CharacterState.Code.transform;
        }

        public override void onEnter()
        {
            owner.cachedCharacterAnimation.interrupt(false);
        }

        /// <summary>
        /// The skill is only marked finished when the transform state is left.
        /// </summary>
        public override void onExit()
        {
            owner.cachedCharacterSkill.skillFinished();
        }
        #endregion methods
        #endregion public methods
    }
}
