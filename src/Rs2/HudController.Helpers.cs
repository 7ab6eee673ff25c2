/*
 * Private helpers for the HUD singleton. They place the evade marker over the 3D view and switch
 * the low-health emergency state. They run the paid revive flow, from the payment box through the
 * server request to the local currency charge and the revive itself. They also fill in the stage
 * name, load and play the transform cut scene, pick portrait slots for each game mode, and colour
 * the clear rank. Two fields carry state across calls: _isReviveRequesting links requestRevive to
 * the request callback in reqStageRevive, and _cutSceneObject is loaded once and reused by both
 * cut scene methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{
    public partial class HudController : MonoSingleton<HudController>
    {
        /// <summary>
        /// Projects the stored world point through the main play camera to screen coordinates, then
        /// back through the GUI camera, so the marker sits over that spot in the world view.
        /// Nothing happens while the marker is hidden.
        /// </summary>
        private void updateEvadeMarkerPosition()
        {
            if(!evadeMarker.gameObject.activeSelf)
            {
                return;
            }

            Vector3 position = MonoSingleton<MainPlayCamera>.instance.mainCamera.WorldToScreenPoint(_evadeMarkerPosition);
            // The z value is depth from the main camera and means nothing to the GUI camera, so it
            // is cleared before the reverse conversion.
            position.z = 0;

            evadeMarker.position = _guiCamera.ScreenToWorldPoint(position);
        }

        /// <summary>
        /// Acts only when the state actually changes. When the state turns on, the heartbeat sound
        /// plays, and the transform button is told only if the local player has transform stock
        /// left. When the state turns off, the button is always told.
        /// </summary>
        private void setEmergency(bool isEmergency)
        {
            if(isEmergency == _isEmergency)
            {
                return;
            }

            _isEmergency = isEmergency;

            if (_isEmergency)
            {
                _localPlayer.cachedCharacterFx.playSound("Effects_heart_beat_slow", null);

                if(_localPlayer.transformStockCount <= 0)
                {
                    return;
                }
            }

            transformButton.setEmergency(_isEmergency);
        }

        private void revivePlayer(bool isItemUsed = true)
        {
            // The HUD leaves its dead state before PlayManager revives the local player.
            updateDeadState(false);
            MonoSingleton<PlayManager>.instance.reviveLocalPlayer(isItemUsed);
        }

        private void setStageName()
        {
            
        }
        /// <summary>
        /// Hides the label when there is no current scene template. Tower stages add the floor and
        /// a localized suffix after the scene name: a scene name "N" on floor 3 gives "N 3"
        /// followed by the suffix, with no space before it.
        /// </summary>
        private void setPauseStageInfo()
        {
            SceneTemplate sceneTemplate = MonoSingleton<SceneManager>.instance.currentSceneTemplate;
            if (sceneTemplate == null)
            {
                this.stageNameInfo.gameObject.SetActive(false);
                return;
            }

            StageType.Value stageType = sceneTemplate.stageType;
            if (stageType != StageType.Value.Tower)
            {
                this.stageNameInfo.text = L10n.getDataCodeName(sceneTemplate.sceneCode);
            }
            else
            {
                DataCode.Value currentTowerCode = MonoSingleton<GameManager>.instance.currentTowerCode;
                // The tower template is looked up from the tower code GameManager holds for the
                // current climb.
                TowerTemplate template = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getTemplate(currentTowerCode);
                string arg = L10n.getDataCodeName(sceneTemplate.sceneCode);
                int floor = template.floor;
                this.stageNameInfo.text = string.Format("{0} {1}{2}", arg, floor, L10n.getText("txt_ui_floor"));
            }
            this.stageNameInfo.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the gold label's parent panel on stage types that cannot gain gold. A label with
        /// no parent is left as it is.
        /// </summary>
        private void initGold()
        {
            if (goldLabel.transform.parent == null)
                return;
            
            if (StageType.canGainGold(currentStageType) == false)
            {
                goldLabel.transform.parent.gameObject.SetActive(false);
                return;
            }
        }
        /// <summary>
        /// Loads the cut scene only if none is loaded yet, using the given player's template entry.
        /// Later calls reuse that object even for another player. The object is placed under the
        /// GUI camera at its origin with unit scale, then left inactive until played.
        /// </summary>
        private void loadCutScene(Player player)
        {
            if (this._cutSceneObject == null)
            {
                string scene = player.avatar.playerTemplate.entry.transform_cutscene;
                this._cutSceneObject = MonoSingleton<ResourceManager>.instance.loadGui(scene);
                this._cutSceneObject.transform.parent = this._guiCamera.transform;
                this._cutSceneObject.transform.localPosition = Vector.zero3;
                this._cutSceneObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            this._cutSceneObject.SetActive(false);
        }

        /// <summary>
        /// Loads on demand, then rewinds and plays the clip. The clip name is the same
        /// transform_cutscene string used to load the resource, so the animation must contain a
        /// clip under that name.
        /// </summary>
        private void playCutScene(Player player)
        {
            if (this._cutSceneObject == null)
            {
                this.loadCutScene(player);
            }
            this._cutSceneObject.SetActive(true);
            string name = player.avatar.playerTemplate.entry.transform_cutscene;
            UnityEngine.Animation component = this._cutSceneObject.GetComponent<Animation>();
            component[name].time = 0f;
            component.Play(name);
        }

        /// <summary>
        /// The player revives only on success, and the price is then taken from the local
        /// currency. A failure goes through the usual error handling.
        /// </summary>
        private void reqStageRevive(bool useCash, byte reviveCount, uint cost)
        {
            var account = Singleton<Account>.instance;
            Action<RequestResultCode, PublicResult, System.Action> resultHandler = (requestResultCode, result, retryCallback) =>
            {
                // Cleared first so that a later revive can be requested after either success or
                // failure.
                _isReviveRequesting = false;
                if (!SessionManager.isOK(requestResultCode)) {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, () =>
                    {
                        // For error code 408, the fallback passed to the error action reopens the
                        // death popup and resumes the countdown that requestRevive paused.
                        if (requestResultCode.errorCode == 408) {
                            deathPopup.show(true);
                            deathPopup.resumeCountdown();
                        }
                    });
                    return;
                }
                // The price is charged locally only after the server reports success: cash when
                // useCash is set, sub cash otherwise.
                if (useCash) {
                    account.decreaseCash(cost);
                } else {
                    account.decreaseSubCash(cost);
                }
                revivePlayer(true);
            };
            // The request carries the account id, the chosen currency and the revive count. The
            // handler above runs when the result arrives.
            MonoSingleton<SessionManager>.instance.stageRevive(account.id, useCash, reviveCount, resultHandler);
        }

        /// <summary>
        /// Returns at once while a request is in progress. Otherwise it pauses the death countdown,
        /// reads both prices and opens a box offering sub cash or cash. A choice is sent to
        /// reqStageRevive. Dismissing the box opens a give-up prompt instead.
        /// </summary>
        private void requestRevive(bool shouldQueryIfNoItem = true)
        {
            if (_isReviveRequesting)
            {
                return;
            }

            _isReviveRequesting = true;

            deathPopup.pauseCountdown();

            // The revive count is fixed at 1. It forms the property key suffix, giving
            // "cost.revive.subcash_1" and "cost.revive.cash_1", and is also sent as the revive
            // count.
            int revival = 1;

            uint revivalsubCost = PropertyTable.getUint32("cost.revive.subcash_" + revival);
            uint revivalCost = PropertyTable.getUint32("cost.revive.cash_" + revival);
            MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly(PaymentMethod.SubCash, revivalsubCost, PaymentMethod.Cash, revivalCost, L10n.getText("txt_ui_purchase_revive"), L10n.getText("txt_msg_revive_use_cash"), delegate (PaymentMessageBoxAction action)
            {
                // Payment type 1 is the first method passed (sub cash) and type 2 the second
                // (cash), so each case passes the price that matches its currency.
                switch (action)
                {
                    case PaymentMessageBoxAction.UsePaymentType2:
                        reqStageRevive(true, (byte)revival, revivalCost);
                        break;
                    case PaymentMessageBoxAction.UsePaymentType1:
                        reqStageRevive(false, (byte)revival, revivalsubCost);
                        break;
                }
            }, delegate (MessageBoxAction action)
            {
                // On the give-up prompt, Yes ends the stage through PlayManager and No brings the
                // death popup back.
                Action<MessageBoxAction> action2 = delegate (MessageBoxAction innerAction)
                {
                    switch (innerAction)
                    {
                        case MessageBoxAction.Yes:
                            MonoSingleton<PlayManager>.instance.giveUp();
                            break;
                        case MessageBoxAction.No:
                            deathPopup.show(false);
                            break;
                    }
                };

                PopupGiveUpMessageBox.show(L10n.getText("txt_msg_deny_revive"), action2, L10n.getText("txt_ui_revive_cancel"));

            }, string.Empty);
        }

        /// <summary>
        /// Does nothing when no ContinuousBattleManager exists. Outside a continuous battle the
        /// widget is hidden. Otherwise it shows the active avatar's count against the maximum from
        /// the property table, and flags hidden stages when the avatar's new hidden list is not
        /// empty.
        /// </summary>
        private void updateContinuousBattleCount()
        {
            if (!MonoSingleton<ContinuousBattleManager>.hasInstance())
                return;
            if (MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle() == false)
            {
                continuousBattleUI.setActive(false);
                return;
            }
            continuousBattleUI.setActive(true);
            var avatar = Singleton<Account>.instance.activeAvatar;
            continuousBattleUI.setCount(avatar.continuousBattleCount, (int)PropertyTable.getUint32("count.max.ContinuousBattle.Count"));
            continuousBattleUI.setHiddenStageFlag(avatar.newHiddenList.Count > 0);
        }

        private void createResultMenus()
        {
            // The clear result menu is created once under the GUI camera and starts hidden.
            if (_clearResultMenu == null)
            {
                _clearResultMenu = GUIObject.activate<ClearResultMenu>(ref _clearResultMenuObject, "ClearResultMenu", _guiCamera.transform);
                _clearResultMenuObject.SetActive(false);
            }
        }

        
        private void quitClicked()
        {
            // Time resumes before the pay box check, so it stays running even when the method
            // returns early because the box is open.
            if (TimeManager.isPaused)
            {
                TimeManager.resume();
            }
            if (MonoSingleton<CommonPayBox>.hasInstance() && MonoSingleton<CommonPayBox>.instance.isOpen)
            {
                return;
            }
            deathPopup.show(false);
            updatePauseState(false);
            hideEvadeMarker();
            // A job preview leaves through the job change route instead of giving up the stage.
            if (MonoSingleton<SceneManager>.instance.isJobPreview)
            {
                gevQuitToJobChange();
                return;
            }

            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                // Screen dimming is restored only when leaving an active continuous battle. The
                // continuous battle option is reset whenever the manager exists.
                if (MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle())
                {
                    Mobile.setScreenDimmingBySettings();
                }
                MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
            }
            MonoSingleton<PlayManager>.instance.giveUp();
        }
        /// <summary>
        /// In duals the portrait comes from the PvP HUD by team. The local player gets this HUD's
        /// portrait, and other players in multiplayer raids get one from the raid HUD. Any other
        /// player falls back to this HUD's own portrait.
        /// </summary>
        private PlayerPortrait getPlayerPortrait(Player player)
        {
            if (MonoSingleton<SceneManager>.instance.isDuals)
            {
                return HudPvPController.instance.getPlayerPortrait(getTeamType(player));
            }
            if (player.isLocalPlayer())
            {
                return this.playerPortrait;
            }
            if (MonoSingleton<SceneManager>.instance.isMultiPlayRaid)
            {
                return HudRaidController.instance.getPlayerPortrait(player);
            }
            return this.playerPortrait;
        }

        /// <summary>
        /// Returns the portrait already mapped to this supporter, or null if none is mapped.
        /// </summary>
        private SupporterPortrait getSupporterPortrait(BaseEntity supporter)
        {
            SupporterPortrait result = null;
            if (this._supporterPortraitMap.TryGetValue(supporter, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Returns the portrait already mapped to this pet, or null if none is mapped.
        /// </summary>
        private PetPortrait getPetPortrait(PetEntity pet)
        {
            PetPortrait result;
            
            if (this._petPortraitMap.TryGetValue(pet, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Picks the slot array for the game mode. In duals, a summoner on the blue team uses this
        /// HUD's supporters; any other team, including none, uses the remote ones. A non-negative
        /// slotIndex returns that slot directly. Otherwise the scan returns the first slot that is
        /// either inactive or already shows the same NPC, or null when every slot is taken.
        /// </summary>
        private SupporterPortrait getEmptySupporterPortrait(BaseEntity supporter, int slotIndex)
        {
            SupporterPortrait[] array = null;
            if (MonoSingleton<SceneManager>.instance.isDuals)
            {
                // 소환사가 아군이면 소환사의 동료
                array = ((getTeamType(supporter.summoner as Player) == TeamType.blue) ? this.supporters : HudPvPController.instance.remoteSupporters);
            }
            else if (MonoSingleton<SceneManager>.instance.isTotalWar)
            {
                array = ((supporter.baseLayer == 9) ? HudTotalWarController.instance.allies : HudTotalWarController.instance.enemies);
            }
            else if (MonoSingleton<SceneManager>.instance.isGuildTotalWar)
            {
                array = HudGuildTotalWarController.instance.supporters;
            }
            else
            {
                array = ((!_isPartyAvailable) ? supporters : party);
            }

            if (slotIndex >= 0)
            {
                return array[slotIndex];
            }

            for (int i = 0; i < array.Length; i++)
            {
                SupporterPortrait supporterPortrait = array[i];
                if (!supporterPortrait.isActive())
                {
                    return supporterPortrait;
                }

                // An active slot is reused only when the supporter and that slot's NPC both have
                // templates and are the same object.
                Npc npc = supporter as Npc;
                if (null == npc || npc.npcTemplate == null)
                    continue;
                if (supporterPortrait.npc.npcTemplate == null)
                    continue;
                if (npc == supporterPortrait.npc)
                    return supporterPortrait;
            }
            return null;
        }

        /// <summary>
        /// Returns the first inactive pet slot, or null when all are in use.
        /// </summary>
        private PetPortrait getEmptyPetPortrait(PetEntity pet)
        {
            for (int i = 0; i < pets.Length; i++)
            {
                PetPortrait petPortrait = pets[i];
                if (!petPortrait.isActive())
                {
                    return petPortrait;
                }
            }
            return null;
        }

        private bool shouldUpdateTarget()
        {
            // Target updates are turned off in duals only.
            return !MonoSingleton<SceneManager>.instance.isDuals;
        }

        /// <summary>
        /// The play time is ranked by the current scene template. White is the fallback when there
        /// is no template.
        /// </summary>
        private Color getClearRankColor(int playTime)
        {
            SceneTemplate currentSceneTemplate = MonoSingleton<SceneManager>.instance.currentSceneTemplate;
            if (currentSceneTemplate != null)
            {
                ClearRank clearRank = currentSceneTemplate.getClearRank(playTime);
                // Rank C takes the C colour and ranks up to B share the A/B colour, so this
                // relies on how the ClearRank enum is ordered.
                if (clearRank <= ClearRank.C)
                {
                    return Colors.clearRankC;
                }
                if (clearRank <= ClearRank.B)
                {
                    return Colors.clearRankAB;
                }
                return Colors.clearRankS;
            }
            else
            {
                return Color.white;
            }
        }

        /// <summary>
        /// Matches players by Unity instance ID against the blue team list and returns that
        /// member's team type. Players not found get TeamType.none.
        /// </summary>
        private TeamType getTeamType(Player player)
        {
            List<GamePlayer> blueTeamMembers = MonoSingleton<PlayManager>.instance.blueTeamMembers;
            for (int i = 0; i < blueTeamMembers.Count; i++)
            {
                GamePlayer gamePlayer = blueTeamMembers[i];
                if (gamePlayer.player.GetInstanceID() == player.GetInstanceID())
                {
                    return gamePlayer.teamType;
                }
            }
            return TeamType.none;
        }

        // 로딩 wheel 표시 여부 설정.
        private static void showGuiWaiting(bool on)
        {
            // _guiWaiting is static, so it is shared by all callers. The first show creates the
            // wheel through WaitingController, and later shows reuse it. Hiding does nothing until
            // a wheel exists.
            if (on)
            {
                if (_guiWaiting == null)
                    _guiWaiting = MonoSingleton<WaitingController>.instance.show(GuiWaiting.TextType.waiting, false);
                else
                    _guiWaiting.show(false);
            }
            else if (_guiWaiting != null)
            {
                _guiWaiting.hide();
            }
        }
    }
}
