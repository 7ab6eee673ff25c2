/*
 * Picks and runs the grab state for a character. create chooses a job-specific subclass for
 * players, and the swordsman variant for any other owner. onEnter clears radar targets, stops
 * movement and cancels the current skill before starting the grab, and onExit ends the grab on
 * both the owner and its skill component.
 */
namespace Rs2 {
    public class CharacterGrabState : CharacterState {
        public CharacterGrabState() { }

        public static CharacterGrabState create(BaseCharacter owner) {
            // Non-player owners, and player jobs with no case below, fall through to the swordsman
            // variant.
            if (EntityType.isPlayer(owner.entityType)) {
                var jobType = (owner as Player).avatar.jobType;
                switch (jobType) {
                    case JobType.Value.Magician:
                        return new MagicianGrabState();

                    case JobType.Value.Mercenary:
                        return new MercenaryGrabState();

                    case JobType.Value.Priest:
                        return new PriestGrabState();

                    case JobType.Value.Archer:
                        return new ArcherGrabState();

                    case JobType.Value.Fighter:
                        return new FighterGrabState();

                    case JobType.Value.Bard:
                        return new BardGrabState();

                    case JobType.Value.Secretary:
                        return new SecretaryGrabState();
                }
            }

            return new SwordsmanGrabState();
        }

        public override CharacterState.Code getCode() {
            return CharacterState.Code.grab;
        }

        public override void onEnter() {
            var player = owner as Player;
            if (player != null) {
                player.radar.resetTarget();
                player.radar.resetGrabbleEntities();
            }
            owner.cachedCharacterMovement.stop();
            owner.cachedCharacterSkill.cancelSkill();
            // The running skill is cancelled first; the subclass decides through
            // shouldHideWeaponWhenGrab whether the weapon is hidden.
            owner.cachedCharacterSkill.grabStarted(this.shouldHideWeaponWhenGrab());

            // Read after cancelSkill and grabStarted, so it is whichever template those calls
            // leave current.
            var skillTemplate = owner.cachedCharacterSkill.currentSkillTemplate;
            owner.cachedCharacterFx.playCastingEffect(skillTemplate, string.Empty);
        }

        public override void onExit() {
            owner.stopGrab();
            owner.cachedCharacterSkill.grabStopped();
        }

        /// <summary>
        /// Defaults to hiding the weapon; job subclasses can override it to keep the weapon shown.
        /// </summary>
        protected virtual bool shouldHideWeaponWhenGrab() {
            return true;
        }
    }
}
