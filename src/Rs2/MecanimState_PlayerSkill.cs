/*
 * On entering an animator state, finds the Player on the animator's object and, for mercenary
 * players only, acts on the current skill number. Skill 4 stores the fury-transform buff template
 * on the player. Skill 5 plays a casting effect only if the player is transformed and that stored
 * buff is still being applied, so it relies on the state skill 4 leaves behind.
 */
using Rs2;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class MecanimState_PlayerSkill : StateMachineBehaviour
    {
        [Header("Mercernary Transform Skill Effects")]
        [SerializeField] string mercernaryTransformSkill5WithScytheCastingEffectName = null;

        /// <summary>
        /// Cached on first state entry, so GetComponent runs once per behaviour instance.
        /// </summary>
        Player _owner;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MecanimState_PlayerSkill()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_owner == null)
            {
                _owner = animator.GetComponent<Player>();
            }

            // Players of any other job skip all skill handling.
            if (_owner.avatar.jobType != JobType.Value.Mercenary)
            {
                return;
            }

            handleMercernary();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void handleMercernary()
        {
            int skillNumber = _owner.cachedCharacterSkill.currentSkillNumber;

            // Skill numbers other than 4 and 5 do nothing.
            if (skillNumber == 4)
            {
                handleMercernarySkill4();
            }
            else if (skillNumber == 5)
            {
                handleMercernarySkill5();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void handleMercernarySkill4()
        {
            // Stored so a later skill 5 can check that this buff is still active.
            _owner.activatedBuffAfterTransform = BuffTable.instance.getTemplate(DataCode.Value.MERCENARY_FURY_TRANSFORM);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void handleMercernarySkill5()
        {
            if (!_owner.isTransformed)
            {
                return;
            }

            if (_owner.activatedBuffAfterTransform == null)
            {
                return;
            }

            if (!_owner.cachedCharacterSkill.buffController.isApplyingBuff(_owner.activatedBuffAfterTransform))
            {
                return;
            }

            // The effect name comes from the inspector field, and the skill template comes from
            // the current skill.
            _owner.cachedCharacterFx.playCastingEffect(_owner.cachedCharacterSkill.currentSkillTemplate, mercernaryTransformSkill5WithScytheCastingEffectName);
        }
    }
}
