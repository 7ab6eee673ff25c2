/*
 * Drives the in-battle HUD's buttons and popups for the local player as part of HudController. The
 * init methods build the skill, transform, grab and potion buttons from the avatar's skills and
 * the property table. The update methods refresh each button's state from the shared _localPlayer
 * and return early when it is null. The pause and death handlers toggle menus, switch
 * InputManager's event handlers and pause or resume PlayManager, and they keep the death popup's
 * countdown in step with the pause. Other entry points load the reward and boss-encounter dialogs
 * through ResourceManager and reset or continue cooldowns on skill, supporter and pet buttons.
 */
namespace Rs2 {
    using UnityEngine;
    using Rs2.Protocol;
    using System;

    public partial class HudController : MonoSingleton<HudController>
    {
        /// <summary>
        /// Loads the reward popup prefab and adds an instance under tutorialGui.addRoot, handing
        /// callback on to the popup. If the prefab fails to load or has no DialogEventRewardPopup,
        /// the callback is not called from here.
        /// </summary>
        public void updateTutorialReward(StageClearResult result, Action callback)
        {
            GameObject popupPrefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(tutorialRewardPopup);
            if( null != popupPrefab) {
                GameObject popupObject = NGUITools.AddChild(tutorialGui.addRoot, popupPrefab);
                DialogEventRewardPopup popup =popupObject.GetComponent<DialogEventRewardPopup>();
                if( null != popup) {
                    popup.setReward(L10n.getText("txt_ui_tutorial_reward"), result, callback);
                }
            }
        }

        /// <summary>
        /// Marks GameManager as playing a boss encounter and hides the evade marker before the
        /// dialog starts. The DialogBossEncounter is kept in _bossEncounterDialog so that
        /// stopBossEncounter reaches the same instance later.
        /// </summary>
        public void startBossEncounter(SceneTemplate sceneTemplate, Vector3 cameraOffset)
        {
            MonoSingleton<GameManager>.instance.playingBossEncounter = true;
            MonoSingleton<HudController>.instance.hideEvadeMarker();

            GameObject dialog = MonoSingleton<ResourceManager>.instance.loadGui(bossEncounterPrefabName);
            _bossEncounterDialog = dialog.GetComponent<DialogBossEncounter>();
            _bossEncounterDialog.startBossEncounter(sceneTemplate, cameraOffset);
        }

        public void stopBossEncounter()
        {
            // The field is only set in startBossEncounter, so calling this before any encounter
            // does nothing.
            if (_bossEncounterDialog != null)
            {
                _bossEncounterDialog.stopBossEncounter();
            }
        }

        public void showRaidBossWarning(Npc npc)
        {
            HudRaidController.instance.showRaidBossWarning(npc);
        }

        /// <summary>
        /// Re-initialises every skill button from the current skill set through initSkillButtons,
        /// then clears both potion cooldowns.
        /// </summary>
        public void resetCooldownTime()
        {
            initSkillButtons();

            hpPotionButton.resetCooldownTime();
            cpPotionButton.resetCooldownTime();
        }
        
        public void resetCooldownTime(Npc supporter)
        {
            // An unknown supporter gives a null portrait, and the call is then ignored.
            SupporterPortrait supporterPortrait = getSupporterPortrait(supporter);

            if (supporterPortrait != null)
            {
                supporterPortrait.resetCooldownTime();
            }
        }

        public void resetCooldownTime(PetEntity pet)
        {
            // An unknown pet gives a null portrait, and the call is then ignored.
            PetPortrait petPortrait = getPetPortrait(pet);

            if (petPortrait != null)
            {
                petPortrait.resetCooldownTime();
            }
        }

        public void continueCooldownTime(int skillNumber, float leftCooldownTime)
        {
            // skillNumber is 1-based, matching the i + 1 numbers given in initSkillButtons, so
            // skill 1 uses skillButtons[0].
            SkillButton skillButton = skillButtons[skillNumber - 1];
            skillButton.pressed(leftCooldownTime, false);
        }

        public void tutorialUpdateSupporterState()
        {
            StartCoroutine(updateSupporterTurnState());
        }

        #region Auto Skill Info
        // Transformation 여부, HUD 스킬 번호 확인 하여 Quickslot 스킬을 HUD Skill에 표시 해줌.
        public void setSkillNumber (bool isTransform)
        {
            SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
            AutoSkillSettingController autoSkillSettingController = MonoSingleton<AutoSkillSettingController>.instance;
            // Walks the HUD slots in order and asks AutoSkillSettingController for each slot's
            // preset from either the normal or the transform set.
            for(int i=0; i < skillNumber.Length;i++)
            {
                // A null preset ends the whole loop, so later slots keep their previous state. For
                // example, with presets only for slots 0 and 1, slot 2 returns and slot 3 is never
                // touched.
                AutoSkillinfo info = autoSkillSettingController.getAutoSkillInfo(isTransform,i);
                
                // 프리셋 값이 없는 경우 HUD 스킬 번호 세팅 끝냄.
                if(info == null)
                    return;
                
                // 자동 스킬 사용을 켜 놓은 경우.
                if(MonoSingleton<GameManager>.instance.useAutoSkill)
                {
                    // 스킬이 해금 되어있는지 확인하고 스킬 번호를 텍스트에 표시함.
                    if(info.isLock)
                    {
                        // When info.isLock is true, the slot shows its skill index as text and
                        // hides the lock icon.
                        skillNumber[i].SetActive(true);
                        skillNumberLock[i].SetActive(false);
                        skillNumberLabel[i].text = info.skillIndex.ToString();

                        if(sceneManager.isMultiPlay)
                        {
                            if(sceneManager.isMultiPlayDual)      // QA 2016-01-06 Dual 일시 Hud Skill 번호를 보여주지 않게 함. (예상치 못한 2차 스킬 사용)
                                continue;
                        }
                    }
                    // 스킬이 해금 되지 않은 경우 자물쇠 텍스트 true, 스킬 번호 false
                    else
                    {
                        // Otherwise the badge stays visible, but the number label is swapped for
                        // the lock icon.
                        skillNumber[i].SetActive(true);
                        skillNumberLabel[i].gameObject.SetActive(false);
                        skillNumberLock[i].SetActive(true);
                    }
                }

                // 자동 스킬을 안켜놓은 경우
                else
                {
                    // With auto skill off, that slot's whole number badge is hidden.
                    skillNumber[i].SetActive(false);
                    continue;
                }
            }
        }
        #endregion
        /* Pet 스킬 발동시, HUD 탭을 모두 원상 복귀 시킴 */
        #region Pet QuickSlot 

        public void hideAllPetSkillBalloons()
        {
            for (int i = 0, nTotalPortraits = pets.Length; i < nTotalPortraits; ++i)
            {
                PetPortrait portrait = pets[i];

                // Inactive portraits are skipped, and each active one has its skill balloon
                // hidden.
                if (!portrait.isActive())
                {
                    continue;
                }

                // Hud에 켜져있던 Pet Skill 번호뱃지 Off
                portrait.skillButton.hideSkillBalloon();

            }
        }
        #endregion
        private void initSkillButtons()
        {
            Avatar avatar = _localPlayer.avatar;
            // The transform skill set is used while the player is transformed, so button i shows
            // either activeSkills[i] or transformActiveSkills[i].
            Skill[] skills = (_localPlayer.isTransformActivated()) ? avatar.transformActiveSkills : avatar.activeSkills;
            int nSkills = skills.Length;
            for (int i = 0; i < nSkills; ++i)
            {
                Skill skill = skills[i];

                // Null or invalid skills leave their button untouched, and so do missing buttons.
                if (skill == null || !skill.isValid())
                {
                    continue;
                }

                SkillButton skillButton = skillButtons[i];

                if (skillButton == null)
                {
                    continue;
                }
                KeyValue skillIconInfo = skill.skillGroupTemplate.getSkillIconInfo();

                // Buttons are numbered from 1, which is the numbering continueCooldownTime
                // expects.
                skillButton.init(i + 1, skillIconInfo.key, skillIconInfo.value);
            }

            transformButton.init(20, avatar.playerTemplate.transformPortraitName, true);
            grabButton.init(10, null, false);

            // In multiplayer the grab button is hidden after it has been initialised.
            if (MonoSingleton<PlayManager>.instance.isMultiPlaying)
            {
                grabButton.gameObject.SetActive(false);
            }

            // Slot badges are refreshed last with the same transform flag, so they match the skill
            // set just shown.
            setSkillNumber(_localPlayer.isTransformActivated());
        }

        private void initPotionButtons()
        {
            hpPotionButton.initialize(_localPlayer, PropertyTable.hpPotionCode);
            cpPotionButton.initialize(_localPlayer, PropertyTable.cpPotionCode);
            // Refreshes the potion states right after initialising, so both buttons reflect the
            // player straight away.
            updatePotionStates();
        }

        private void updateTransformButtonState() // hudController
        {
            bool isTransformAvailable;

            // With no local player nothing is updated, and the button keeps its previous state.
            if (_localPlayer == null)
            {
                return;
            }
            else if (_localPlayer.transformStockCount <= 0)
            {
                // With no transform stock, the button is unavailable whatever the skill lock says.
                // With stock, availability follows isSkillDisabled.
                isTransformAvailable = false;
            }
            else
            {
                isTransformAvailable = !_localPlayer.cachedCharacterSkill.isSkillDisabled;
            }

            transformButton.updateState(_localPlayer, isTransformAvailable);
        }

        private void updateSkillButtonStates()
        {
            if (_localPlayer == null)
            {
                return;
            }

            // One flag from cachedCharacterSkill applies to every skill button.
            bool isSkillAvailable = !_localPlayer.cachedCharacterSkill.isSkillDisabled;

            for (int i = 0, nTotalSkillButtons = skillButtons.Length; i < nTotalSkillButtons; ++i)
            {
                SkillButton button = skillButtons[i];

                button.updateState(_localPlayer, isSkillAvailable);
            }
        }

        private void updateGrabButtonState()
        {
            bool isActiveGrabInCurrentState; // 현재 상태에서 잡기 가능한가

            if (_localPlayer == null)
            {
                return;
            }
            else if (isGrabButtonPressing)
            {
                // While the grab button is held its state is not recomputed, so it does not change
                // during a press.
                return;
            }

            isActiveGrabInCurrentState = _localPlayer.currentState.canGrab();
            if (isActiveGrabInCurrentState)
            {
                // Grabbing needs both a state that allows it and a target from the radar. The
                // radar is only queried when the state check passes.
                isActiveGrabInCurrentState = (_localPlayer.radar.queryGrabbableTarget() != null);
            }

            grabButton.updateState(_localPlayer, isActiveGrabInCurrentState);
        }

        private void updatePotionStates()
        {
            if (_localPlayer != null)
            {
                hpPotionButton.updateState();
                cpPotionButton.updateState();
            }
        }

        private void updateSupporterState(SupporterPortrait[] portraits)
        {
            // A null array is ignored, and null entries are skipped.
            if (portraits == null)
            {
                return;
            }
            for (int i = 0, nTotalPortraits = portraits.Length; i < nTotalPortraits; ++i)
            {
                SupporterPortrait portrait = portraits[i];
                if (portrait == null)
                {
                    continue;
                }

                portrait.updateState();
            }
        }

        /* 펫 소환/비소환 버튼 누름에 대한 처리를 하는 부분
          펫 소환/비소환 시 Hud 코드도 수정이 필요한 경우 이쪽을 활용할 것 */
        #region Pet Quickslot
        private void updatePetState(PetPortrait[] portraits)
        {
            // A null array is ignored, and null entries are skipped.
            if (portraits == null)
            {
                return;
            }
            for (int i = 0, nTotalPortraits = portraits.Length; i < nTotalPortraits; ++i)
            {
                PetPortrait portrait = portraits[i];
                if (portrait == null)
                {
                    continue;
                }

                portrait.updateState();
            }
        }
        #endregion

        private void updatePauseState(bool isPaused)
        {
            // The steps run in this order: show or hide the menu, switch the input handlers, then
            // pause or continue PlayManager.
            pauseMenu.SetActive(isPaused);

            // InputManager may not exist, so hasInstance is checked before its handlers are
            // toggled.
            if (MonoSingleton<InputManager>.hasInstance())
            {
                InputManager inputManager;
                inputManager = MonoSingleton<InputManager>.instance;
                inputManager.setEventHandlers(!isPaused, false);
            }

            if (isPaused)
            {
                MonoSingleton<PlayManager>.instance.pausePlay();
            }
            else
            {
                MonoSingleton<PlayManager>.instance.continuePlay();
            }

            /*지령 미션은 종료를 누를경우 받아오던 보상을 못받도록한다.*/
            if (ContentHelper.Avatar.hasTutorialStageLimits(StageType.Value.Mission, TutorialCategory.prefixComposite))
            {
                // Under the composite mission tutorial limit, the quit button is disabled and a
                // notice is shown. This block runs on both pause and resume and never re-enables
                // the button.
                quitButton.isEnabled = false;
                quitLimitMent.SetActive(true);
            }

            _isGamePaused = isPaused;

            if (isPaused)
            {
                // Unused assets are unloaded only when pausing.
                MonoSingleton<ResourceManager>.instance.unloadUnusedAssets(null);
            }

            // The death popup's countdown is only paused or resumed while the popup is showing.
            if (!deathPopup.isActive)
            {
                return;
            }

            if (isPaused)
            {
                deathPopup.pauseCountdown();
            }
            else
            {
                deathPopup.resumeCountdown();
            }
        }

        private void updateDeadState(bool isDead)
        {
            deathPopup.show(isDead);

            // On death the death BGM plays. On revival, a boss battle gets the raid track and any
            // other fight returns to the scene's BGM.
            if (isDead)
            {
                AudioManager.playBgm("BGMs_Died_001");
            }
            else if (MonoSingleton<PlayManager>.instance.isBossBattle)
            {
                AudioManager.playBgm("BGMs_Raid_001");
            }
            else
            {
                MonoSingleton<SceneManager>.instance.playSceneBgm();
            }

            // Input handlers are off while dead and back on when revived, the same way pause
            // handles them.
            if (MonoSingleton<InputManager>.hasInstance())
            {
                InputManager inputManager = MonoSingleton<InputManager>.instance;
                inputManager.setEventHandlers(!isDead, false);
            }

            // The layout below only applies when the death popup is being shown.
            if (!isDead)
            {
                return;
            }

            bool isTowerMode = StageType.Value.Tower == MonoSingleton<PlayManager>.instance.currentGameMode.getType();
            Transform quitButtonTransform = deathPopupQuitButton.gameObject.transform;
            Vector3 quitButtonPosition = quitButtonTransform.localPosition;

            // In tower mode a dead player gets a disabled revive button and the tower no-revive
            // message. A living player, whose play ended by the time limit, has the revive button
            // hidden and the quit button moved to x = 0.
            if (isTowerMode)
            {
                if (_localPlayer.isDead())
                {
                    deathLabel.text = L10n.getText("txt_msg_player_died");
                    reviveTowerMent.text = string.Format(L10n.getText("txt_msg_tower_unable_revive"), L10n.getText("txt_ui_Revive"));
                    quitButtonPosition.x = 141.8f;
                    useReviveButton.isEnabled = false;
                    useReviveButton.gameObject.SetActive(true);
                }
                else
                {
                    deathLabel.text = L10n.getText("txt_msg_play_finished_by_limit_time");
                    reviveTowerMent.text = string.Empty;
                    quitButtonPosition.x = 0f;
                    useReviveButton.gameObject.SetActive(false);
                }

                quitButtonTransform.localPosition = quitButtonPosition;
                reviveTowerMent.gameObject.SetActive(true);
                return;
            }

            // Outside tower mode, revive is enabled and the revive cost is read from the property
            // table and shown as text.
            quitButtonPosition.x = 141.8f;
            quitButtonTransform.localPosition = quitButtonPosition;
            deathLabel.text = L10n.getText("txt_msg_player_died");
            useReviveButton.isEnabled = true;
            reviveTowerMent.gameObject.SetActive(true);
            reviveTowerMent.text = L10n.getText("txt_msg_quit_play");
            uint reviveCost = PropertyTable.getUint32("cost.revive.cash_1");
            revivePotionCount.text = reviveCost.ToString();
        }
    }
}
