/*
 * A HUD gauge button tied to one skill number. init loads the icon and resets the button.
 * updateState, called with the owning character, enables or disables the button and shows a CP
 * alert. addDragAttacker can attach a drag-attack controller whose dropped targets come back
 * through reserveAttack. While the lock sprite is shown, updateState does nothing. The controller
 * field is shared by these methods, and the subscription made in addDragAttacker is removed in
 * OnDestroy. Subclasses override reserveAttack to send the chosen target somewhere else.
 */
namespace Rs2
{
    using UnityEngine;

    public class SkillButton : GaugeButton
    {
        /// <summary>
        /// Set by initSprite and read by checkCastSkillState for the CP check.
        /// </summary>
        public int skillNumber { get; protected set; }

        public UISprite   lockSprite;
        public UILabel    levelLabel;
        public GameObject queueingEffect;

        public GameObject extraEffect;

        public UILabel alertLabel;

        /// <summary>
        /// Only notEnoughCp produces an alert text; other covers a null, dead or uncontrollable
        /// owner and a cooldown, all of which disable the button silently.
        /// </summary>
        private enum SkillState
        {
            ok,
            notEnoughCp,
            other
        }

        protected DragAttackController _dragAttackCtrl;
        /// <summary>
        /// Method name passed to HudController.Invoke after a drag target is reserved; an empty
        /// value skips that call.
        /// </summary>
        protected string               test_DragAttackName;

        /// <summary>
        /// A missing lockSprite counts as unlocked.
        /// </summary>
        private  bool isLocked => lockSprite != null && lockSprite.enabled;

        private void OnDestroy()
        {
            if (null != _dragAttackCtrl)
            {
                // Paired with the subscription in addDragAttacker, so the controller stops calling
                // back into a destroyed button.
                _dragAttackCtrl.eventReservedAction -= this.reserveAttack;
            }
        }

        public override void updateState( BaseCharacter owner, bool defaultUsable = true )
        {
            string alertMessage;
            bool isPossible, enabled;
            SkillState skillState;

            // A locked button keeps its current state: no enable change, no alert and no
            // drag-controller update.
            if( isLocked )
            {
                return;
            }

            alertMessage = string.Empty;
            // When defaultUsable is false, the cast check is skipped and the alert stays empty.
            isPossible   = defaultUsable;

            if( isPossible )
            {
                skillState = checkCastSkillState( owner );
                if( SkillState.ok != skillState )
                {
                    isPossible = false;

                    if( SkillState.notEnoughCp == skillState )
                    {
                        // Example: an owner who is alive, controllable and off cooldown but short
                        // on CP gets a disabled button plus this text.
                        alertMessage = L10n.getText("txt_state_cp");
                    }
                }
            }

            updateState( isPossible );
            // An empty message hides the alert label.
            setAlert( alertMessage );

            if( null != owner && null != _dragAttackCtrl )
            {
                // The drag controller follows the owner's life, not isPossible, so a living owner
                // without enough CP still keeps it active.
                enabled = !owner.isDead();

                _dragAttackCtrl.enabled = enabled;
                _dragAttackCtrl.gameObject.SetActive(enabled);
            }
        }

        protected virtual void reserveAttack(BaseEntity entity)
        {
            Player localPlayer;

            // A null or dead target, or no local player, ends the call without any effect.
            if( null == entity )
            {
                return;
            }
            else if( entity.isDead() )
            {
                return;
            }
            else if( (localPlayer = PlayManager.instance.localPlayer) == null )
            {
                return;
            }

            // Only hostile targets become the radar's fixed target; friendly ones go straight to
            // the Invoke step.
            if( localPlayer.isHostileTo( entity ) )
            {
                localPlayer.radar.setFixedTarget(entity);
            }

            if( string.IsNullOrEmpty(test_DragAttackName) == false )
            {
                // test code
                HudController.instance.Invoke(test_DragAttackName, 0f);
            }
        }

        public void init(int skillNumber, string atlasName, string spriteName)
        {
            UIAtlas atlas;

            // Both branches without an atlas still call initSprite, which resets the button and
            // records the skill number, and can still set the icon texture.
            if( string.IsNullOrEmpty( atlasName ) == true )
            {
                // atlas name 이 없다?
                initSprite( skillNumber, null, spriteName );
            }
            else if( (atlas = ResourceManager.instance.loadAtlas( atlasName )) != null )
            {
                initSprite( skillNumber, atlas, spriteName );
            }
            else
            {
                initSprite( skillNumber, null, spriteName );
            }
        }

        public void init(int skillNumber, string spriteName, bool isButtonSprite = false)
        {
            // Reuses the icon sprite's current atlas, so iconSprite is read directly here and must
            // be present.
            initSprite( skillNumber, iconSprite.atlas, spriteName, isButtonSprite );
        }

        public void showQueueingEffect(bool on)
        {
            if (queueingEffect != null)
            {
                queueingEffect.SetActive(on);
            }
        }

        public void addDragAttacker( GameObject dragAttackPrefab, string dragSkillAttackName )
        {
            Transform transform;
            GameObject prefabInstance;
            Player localPlayer;

            transform            = base.transform;
            // The prefab is instantiated as a child of this button.
            prefabInstance       = Unity.instantiate( dragAttackPrefab, transform );

            _dragAttackCtrl      = prefabInstance.GetComponentInChildren<DragAttackController>();
            _dragAttackCtrl.eventReservedAction += this.reserveAttack;

            localPlayer          = PlayManager.instance.localPlayer;
            // The team type is found by matching the local player's instance ID against the team
            // lists.
            _dragAttackCtrl.setInitValues( localPlayer, getLocalPlayerTeamType( localPlayer.GetInstanceID() ), DragAttackerType.PlayerSkill );

            test_DragAttackName  = dragSkillAttackName;
        }

        private void initSprite(int skillNumber, UIAtlas atlas, string spriteName, bool isButtonSprite = false)
        {
            // reset runs first, so even with an empty sprite name the button is cleared and the
            // skill number is stored before returning.
            reset();

            this.skillNumber = skillNumber;

            if( string.IsNullOrEmpty( spriteName ) )
            {
                return;
            }

            if( null != iconSprite && null != atlas )
            {
                setIconSprite( atlas, spriteName, isButtonSprite );
            }

            if( null != iconTexture )
            {
                // The texture is loaded as a card icon by the sprite name, independent of whether
                // an atlas was given.
                setIconTexture( spriteName );
            }

            if (lockSprite != null)
            {
                lockSprite.enabled = false;
            }

            if( null != levelLabel )
            {
                levelLabel.enabled = false;
            }

            // Turning the effect off and then on restarts it each time the button is initialised.
            playExtraEffect();
        }

        private void setIconSprite(UIAtlas atlas, string spriteName, bool isButtonSprite)
        {
            iconSprite.atlas      = atlas;
            iconSprite.spriteName = spriteName;
            iconSprite.enabled    = true;

            if (isButtonSprite)
            {
                _button.normalSprite = spriteName;
            }
        }

        private void setIconTexture(string iconName)
        {
            iconTexture.mainTexture = ResourceManager.instance.loadCardIconTexture(iconName);
        }

        private void setAlert(string text)
        {
            if (alertLabel == null)
            {
                return;
            }

            alertLabel.text = text;
            // The label is active only while its text is non-empty.
            alertLabel.gameObject.SetActive(string.IsNullOrEmpty(text) == false);
        }

        private void playExtraEffect()
        {
            if (extraEffect != null)
            {
                extraEffect.SetActive(false);
                extraEffect.SetActive(true);
            }
        }

        /// <summary>
        /// The order matters: CP is reported only after every other check passes, so a skill that
        /// is cooling down and low on CP returns other, with no alert.
        /// </summary>
        private SkillState checkCastSkillState(BaseCharacter owner)
        {
            if (null == owner)
            {
                return SkillState.other;
            }
            else if( owner.isDead() )
            {
                return SkillState.other;
            }
            else if( owner.currentState.isUncontrollable() )
            {
                // 불가능할 때
                return SkillState.other;
            }
            else if (isCoolingDown)
            {
                return SkillState.other;
            }
            else if (owner.cachedCharacterSkill.hasEnoughCpToCastActiveSkill(skillNumber) == false)
            {
                return SkillState.notEnoughCp;
            }
            else
            {
                return SkillState.ok;
            }
        }

        private TeamType getLocalPlayerTeamType(int targetInstanceID)
        {
            var playManager = PlayManager.instance;
            var redList = playManager.redTeamMembers;
            var blueList = playManager.blueTeamMembers;

            // Blue is searched before red; a player in neither list yields none.
            for(int i = 0; i < blueList.Count; ++i)
            {
                if (blueList[i].player.GetInstanceID() == targetInstanceID)
                    return TeamType.blue;
            }

            for (int i = 0; i < redList.Count; ++i)
            {
                if (redList[i].player.GetInstanceID() == targetInstanceID)
                    return TeamType.red;
            }

            return TeamType.none;
        }
    }
}
