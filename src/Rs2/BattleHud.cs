/*
 * Battle-screen HUD parts: a pet portrait around a skill button, a portrait for the selected
 * target's hp bar and buffs, and a job-change panel. TargetPortrait does not own a MonoBehaviour,
 * so the caller passes one in to start and stop its hp coroutine. It keeps the coroutine handle so
 * that picking a new target stops the old updater before a new one starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Rs2;

namespace Rs2 {
    [Serializable]
    public class PetPortrait {
        public PetSkillButton skillButton;
        public UISprite baseSprite;

        /// <summary>
        /// Stays null until initialize runs; isActive reports false while it is null.
        /// </summary>
        public PetEntity petEntity { get; private set; }

        // ACCESSORS

        public GameObject gameObject {
            get { return skillButton.gameObject; }
        }

        // INTERFACE

        public void initialize(PetEntity pet) {
            petEntity = pet;

            this.skillButton.init(pet);
            this.baseSprite.spriteName = ContentHelper.Item.getGradeSpriteName(pet.petData.getDataCode());

            this.setActive(true);
            updateState();
        }

        public void resetCooldownTime() {
            this.skillButton.reset();
        }

        bool _isActive;
        public void setActive(bool on) {
            gameObject.SetActive(on);
            _isActive = on;
        }

        public bool isActive() {
            return _isActive && petEntity != null;
        }

        public void updateState() {
            this.skillButton.updateState(petEntity, true);
        }

        // SKILL METHODS

        public void skillCasted(SkillTemplate skillTemplate, int fixedCooldownTime) {
            // A positive fixed cooldown is used as given and skips the skill balloon. Zero or a
            // negative value falls back to the pet's stat-based cooldown, and the balloon is
            // shown.
            bool hasCooldown = (fixedCooldownTime > 0);

            float cooldownTime;
            if (fixedCooldownTime > 0)
                cooldownTime = fixedCooldownTime;
            else
                cooldownTime = petEntity.avatarStats.getCooldownTime(skillTemplate);

            this.skillButton.pressed(cooldownTime, hasCooldown);

            if (hasCooldown)
                return;

            skillButton.displaySkillBalloon(skillTemplate.skillGroupCode);
        }
    }

    [Serializable]
    public class TargetPortrait {
        public ProgressBar hpBar;
        public BuffIconGrid buffGrid;

        Coroutine _targetHpUpdater = null;

        public BaseEntity currentTarget { get; private set; }

        public void setTarget(BaseEntity target, MonoBehaviour mb) {
            buffGrid.reset();

            // Stopping the previous updater keeps two coroutines from writing to the same hp bar.
            if (_targetHpUpdater != null) {
                mb.StopCoroutine(_targetHpUpdater);
                _targetHpUpdater = null;
            }

            // If we press on other's hp bar then show him, if not then dont show.
            var shouldShowHpBar = target != null && target.isCharacter;
            hpBar.setActive(shouldShowHpBar);

            currentTarget = target;

            if (!shouldShowHpBar)
                return;

            // Only character targets reach this point, so currentTarget is not null here.
            buffGrid.initialize(currentTarget.cachedSkill.buffController);

            if (shouldUpdateHp()) {
                // show target and hp
                _targetHpUpdater = mb.StartCoroutine(doUpdateTargetHp());
            }
        }

        /// <summary>
        /// This is a virtual hook. A subclass can return false to show the bar without live hp
        /// updates.
        /// </summary>
        protected virtual bool shouldUpdateHp() {
            return true;
        }

        IEnumerator doUpdateTargetHp() {
            // The as-cast gives null for targets that are not a BaseCharacter. In that case the
            // loop is skipped and the bar is hidden at once.
            var mobTarget = currentTarget as BaseCharacter;

            while (mobTarget != null) {
                if (mobTarget.isCorpse())
                    break;
                var targetStats = mobTarget.avatarStats;
                this.hpBar.setValue((int)targetStats.currentHp, (int)targetStats.maxHp);

                // Waits one frame, so the bar refreshes every frame until the target becomes a
                // corpse.
                yield return null;
            }

            hpBar.setActive(false);
            // Clearing the handle stops setTarget from trying to stop a coroutine that has already
            // finished.
            _targetHpUpdater = null;
        }
    }

    [Serializable]
    public class JobChangeGui {
        // VARIABLES

        public GameObject root;
        public GameObject[] hideGameObjects;

        // INTERFACE

        public void setActive(bool on) {
            root.SetActive(on);
            // Turning the panel off only hides root. Objects hidden when it was turned on are not
            // re-enabled.
            if (!on)
                return;
            foreach (GameObject go in this.hideGameObjects)
                go.SetActive(false);
        }
    }
}
