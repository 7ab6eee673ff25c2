/*
 * A skill button with an emergency highlight. setEmergency plays a scale tween and toggles extra
 * sprites, and pressed resets the tween target's scale after the base press handling.
 */
namespace Rs2
{
    using UnityEngine;

    public class TransformButton : SkillButton
    {
        [SerializeField]
        private TweenScale emergentTween;

        [SerializeField]
        private GameObject emergentSrites;

        public void setEmergency( bool isEmergency )
        {
            if ( isEmergency == true )
            {
                emergentTween.PlayForward();
            }
            else
            {
                // Disabling the tween stops it where it is without rewinding it, which leaves the
                // scale reset to pressed.
                emergentTween.enabled = false;
            }

            emergentSrites.SetActive( isEmergency );
        }
        
        public override void pressed(float cooldownTime, bool isIdleCooldown)
        {
            base.pressed(cooldownTime, isIdleCooldown);

            // Runs after the base press handling so the tween target does not stay at a tweened
            // scale.
            emergentTween.transform.localScale = Vector.one3;
        }
    }
}
