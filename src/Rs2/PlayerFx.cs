/*
 * Plays a player character's visual and sound effects, taking effect and sound names from the
 * player's template entry. Awake caches the character as a Player, and every later method reads
 * that cached reference. While a PlayManager exists and play is not finished, Start builds
 * combo-range effect specs and passes them to comboRangeEffects, which records each ring's name
 * and rotation flag so it can be replayed later. showComboRangeEffect and
 * showTransformComboRangeEffect swap between the normal and the transformed ring, each releasing
 * the other one. The transform effect methods also switch background music for the local player.
 */
using UnityEngine;

namespace Rs2 {
    public class PlayerFx : CharacterFx {
        private Player _player;
        private Particle _transformEffect;
        private Particle _comboRangeEffect;
        private Particle _transformComboRangeEffect;
        /// <summary>
        /// Captured from the first attached rings so the show methods can re-create a ring after it
        /// has been released.
        /// </summary>
        private string _comboRangeEffectName;
        private bool _comboRangeEffectFollowRotation;
        private string _transformComboRangeEffectName;
        private bool _transformComboRangeEffectFollowRotation;
        
        protected override void Awake() {
            base.Awake();

            // The cast yields null when the character is not a Player, and the methods below then
            // dereference it.
            _player = _character as Player;
        }

        protected override void Start() {
            base.Start();

            if(MonoSingleton<PlayManager>.hasInstance() == false) {
                return;
            }

            if(MonoSingleton<PlayManager>.instance.isFinished == false) {
                string comboRange = null;
                var player_t = _player.playerTemplate.entry;
                if(player_t.combo_range > 0 && string.IsNullOrEmpty(player_t.combo_range_effect) == false) {
                    // The spec joins the effect name, a fixed 6 and twice the combo range, so
                    // combo_range 1.5 gives "name/6/3".
                    comboRange = string.Format("{0}/{1}/{2}"
                        , player_t.combo_range_effect
                        , 6
                        , player_t.combo_range * 2f
                        );
                }

                string transformComboRange = null;
                if(player_t.transform_combo_range > 0 && string.IsNullOrEmpty(player_t.transform_combo_range_effect) == false) {
                    transformComboRange = string.Format("{0}/{1}/{2}"
                        , player_t.transform_combo_range_effect
                        , 6
                        , player_t.transform_combo_range * 2f
                        );
                }

                // A spec stays null when its range is zero or negative or its effect name is
                // empty.
                comboRangeEffects(comboRange, transformComboRange);
            }
        }

        public override void setLoopEffets() {
            var player_t = _player.playerTemplate.entry;

            attachLoopEffects(player_t.loopeffect_1
                            , player_t.loopeffect_2
                            , player_t.loopeffect_3
                            , false
                            );
        }

        public override void playSpawnEffect() {
            // The spawn effect is skipped only when a main camera exists and is disabled; with no
            // camera singleton it still plays.
            if(MonoSingleton<MainPlayCamera>.hasInstance()) {
                if(MonoSingleton<MainPlayCamera>.instance.mainCamera.enabled == false) {
                    return;
                }
            }

            playSound("Effects_player_spawn");

            var pool = ObjectPoolManager.getParticlePool("FX_monster_regen");
            if(pool != null) {
                // The pooled particle is placed at the character's current position and is not
                // attached, so it stays where the character spawned.
                var particle = pool.acquire<Particle>();
                var position = _transform.position;
                particle.setPosition(position);
                particle.setScale(1f);
                particle.play();
            }
        }

        public override void playEvadeEffect(int evadeStep, bool isBackStep) {
            if(QualityManager.canPlaySkillEffect() == false) {
                return;
            }

            string effectName;
            // Only step 1 picks the "_1" variants; any other step value, such as 0 or 3, picks
            // "_2".
            if(evadeStep == 1) {
                effectName = isBackStep ? "FX_backstep_1" : "FX_quickdash_1";
            } else {
                effectName = isBackStep ? "FX_backstep_2" : "FX_quickdash_2";
            }

            playEffectAt(effectName, _transform, 0f, 1f, true);
        }

        public override void playShoutSound(float shoutRate) {
            // shoutRate is the hit chance given to RandomUtil.isHit, so the shout sound plays only
            // on a successful roll.
            if(RandomUtil.isHit(shoutRate)) {
                playSound(_player.playerTemplate.entry.shout_sound);
            }
        }

        public override void playWoundSound(bool isCritical) {
            // The same wound sound plays whether or not isCritical is set.
            playSound(_player.playerTemplate.entry.wound_sound);
        }

        public override void playDieSound() {
            playSound(_player.playerTemplate.entry.die_sound);
        }

        public override void playTransformEffect() {
            var transformEffectName = _player.playerTemplate.entry.transform_effect;
            if(string.IsNullOrEmpty(transformEffectName) == false) {
                // The effect is stored so stopTransformEffect can release it.
                _transformEffect = playAttachableEffect(transformEffectName, false);
            }

            if(_player.isLocalPlayer()) {
                AudioManager.playBgm("BGMs_Transform_001");
            }
        }

        public override void stopTransformEffect() {
            if(_transformEffect != null) {
                _transformEffect.release();
                _transformEffect = null;
            }

            if(_player.isLocalPlayer()) {
                // Restoring music uses the raid track in a boss battle and otherwise the scene's
                // own track.
                if(MonoSingleton<PlayManager>.hasInstance() && MonoSingleton<PlayManager>.instance.isBossBattle) {
                    AudioManager.playBgm("BGMs_Raid_001");
                } else {
                    MonoSingleton<SceneManager>.instance.playSceneBgm();
                }
            }
        }

        protected override void playFootstepSound() {
            playSound(_player.playerTemplate.entry.footstep_sound);
        }

        public void enableComboRangeEffect(bool on) {
            var effect = _player.isTransformed ? _transformComboRangeEffect : _comboRangeEffect;
            if(effect != null) {
                // Turning the ring off moves it to layer 30, and turning it on restores the
                // character's layer; the ring itself stays alive.
                var layer = on ? _character.gameObject.layer : 30;
                chagneLayersInChildren(effect.cachedTransform, layer);
            }
        }

        public void showComboRangeEffect() {
            if(_comboRangeEffectName != null) {
                // The replayed copy is a new effect, and the field now holds it.
                if(_comboRangeEffect != null) {
                    _comboRangeEffect.release();
                }
                _comboRangeEffect = playAttachableEffect(_comboRangeEffectName, _comboRangeEffectFollowRotation);
            }
            // The transformed ring is released so only one ring is shown at a time.
            if(_transformComboRangeEffect != null) {
                _transformComboRangeEffect.release();
                _transformComboRangeEffect = null;
            }
        }

        public void showTransformComboRangeEffect() {
            if(_transformComboRangeEffectName != null) {
                if(_transformComboRangeEffect != null) {
                    _transformComboRangeEffect.release();
                }
                _transformComboRangeEffect = playAttachableEffect(_transformComboRangeEffectName, _transformComboRangeEffectFollowRotation);
            }
            if(_comboRangeEffect != null) {
                _comboRangeEffect.release();
                _comboRangeEffect = null;
            }
        }

        /// <summary>
        /// Only the local player gets rings. The normal ring stays attached. The transformed ring
        /// is attached just long enough to record its name and rotation flag, then released, so it
        /// only appears once showTransformComboRangeEffect re-creates it. The stored names come
        /// from the attached effect's name, not from the spec string.
        /// </summary>
        void comboRangeEffects(string comboRange, string transformComboRange) {
            if(_character.isLocalPlayer() == false) {
                return;
            }

            var effect = attachEffect(comboRange, null, false);
            if(effect != null) {
                _comboRangeEffect = effect;
                _comboRangeEffectName = effect.name;
                _comboRangeEffectFollowRotation = effect.shouldFollowRotation;
                chagneLayersInChildren(_comboRangeEffect.cachedTransform, _character.gameObject.layer);
            }

            effect = attachEffect(transformComboRange, null, false);
            if(effect != null) {
                _transformComboRangeEffect = effect;
                _transformComboRangeEffectName = effect.name;
                _transformComboRangeEffectFollowRotation = effect.shouldFollowRotation;
                chagneLayersInChildren(_transformComboRangeEffect.cachedTransform, _character.gameObject.layer);
                _transformComboRangeEffect.release();
                _transformComboRangeEffect = null;
            }
        }
    }
}
