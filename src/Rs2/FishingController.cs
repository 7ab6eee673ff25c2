/*
 * Runs a fishing session for the local player and replays other players' casts and catches.
 * openFishing either buys bait or asks the player to confirm, then asks the server for a list of
 * casts. setFishingInfo stores that list and starts a state machine in which each state runs as
 * one coroutine, launched by changeState. Each cast goes through Waiting, an optional Chance,
 * Bite, FishUp and FishingEnd, timed against TimeManager.serverTime, and asks the server for its
 * result during Bite. fishingInfos and currentCount are shared by every state, and isFishing gates
 * both changeState and the polling loops so that closeFishing can halt the cycle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2
{
    public class FishingController : MonoSingleton<FishingController>
    {
        /// <summary>
        /// Fishing menu returned by DialogMenuManager. createDialogFishing opens it only while
        /// isFishing is false, so the same dialog is reused across an automatic bait renewal.
        /// </summary>
        DialogFishing _dialogFishing;

        /// <summary>
        /// Handle of the coroutine for the current state; changeState stops it before starting
        /// another.
        /// </summary>
        Coroutine _fishingCoroutine;

        /// <summary>
        /// Server time at which the current cast is pulled out, set by fishingWaiting to ten
        /// seconds after the cast starts.
        /// </summary>
        DateTime _nextFishUpTime;

        /// <summary>
        /// Server time at which the chance window opens, set by fishingWaiting to two, three or
        /// four whole seconds after the cast starts.
        /// </summary>
        DateTime _nextChanceTime;
        /// <summary>
        /// The chance window stays open for three seconds. With the chance at 4 s after the cast,
        /// it closes at 7 s.
        /// </summary>
        DateTime chanceEndTime { get { return _nextChanceTime + new TimeSpan(0, 0, 3); } }
        /// <summary>
        /// Three seconds before fish-up, which is 7 s after the cast. This equals the latest
        /// possible chance-window end (4 s + 3 s).
        /// </summary>
        DateTime biteTime { get { return _nextFishUpTime - new TimeSpan(0, 0, 3); } }

        /// <summary>
        /// One entry per cast granted by the server, rebuilt by setFishingInfo. The properties
        /// below read the entry at currentCount, so currentCount must be below Count whenever they
        /// are used.
        /// </summary>
        List<fishingInfo> fishingInfos;
        bool isChanceCycle { get { return fishingInfos[currentCount].chance; } }
        int curResult { get { return fishingInfos[currentCount].resultCode; } }
        /// <summary>
        /// Fish code that stands for an empty catch. Result codes are compared with it before any
        /// template lookup.
        /// </summary>
        int fishEmptyCode { get { return (int)ContentHelper.Fish.getFishCode(PaymentMethod.Invalid); } }

        /// <summary>
        /// Set once setFishingInfo receives a non-empty list and cleared by closeFishing. While it
        /// is false, changeState starts nothing and every polling loop quits.
        /// </summary>
        public bool isFishing;

        /// <summary>
        /// Index into fishingInfos, reset to zero before each new list and advanced by fishingEnd.
        /// </summary>
        public int currentCount;

        /// <summary>
        /// State whose coroutine was last started; changeState ignores a request for this same
        /// state.
        /// </summary>
        public FishingState _currentState;

        /// <summary>
        /// Seconds that bite returns, which callers wait after the bite effects before pulling the
        /// fish up.
        /// </summary>
        float _biteEffectTime;

        /// <summary>
        /// Grade used for effects when no fish template is found, including an empty catch.
        /// </summary>
        uint _lowestFishGrade;

        /// <summary>
        /// Camera distance saved when the fishing zoom starts and restored when fishing closes.
        /// </summary>
        float _defaultCameraDistance;

        /// <summary>
        /// Starts a session. The index is reset before any request so the new list begins at its
        /// first cast. Input stays off until the session ends or the player backs out of a prompt.
        /// </summary>
        public void openFishing()
        {
            currentCount = 0;

            reqStartFishing();
            fishingInputContorol(false);
            Mobile.setScreenDimming(false);
        }

        public void closeFishing()
        {
            // Cleared first, so changeState in stopFishing stops the running coroutine but then
            // returns without starting another one; _currentState keeps its last value.
            isFishing = false;

            stopFishing();

            fishingInputContorol(true);

            fishingCameraContorol(false);

            // The dialog exists here only if the server has already accepted a start or a bait
            // purchase.
            _dialogFishing.closeFishing();

            Singleton<Account>.instance.reqFishBowl(null);

            // The local player's animation and effects are reset only when SquareManager exists.
            // If the local player is missing, the method returns early and the screen-dimming
            // reset below is skipped.
            if (MonoSingleton<SquareManager>.hasInstance())
            {
                Player player = MonoSingleton<SquareManager>.instance.localPlayer;

                if (player == null)
                    return;

                player.trigger(CharacterTriggerId.stop);

                player.cachedCharacterAnimation.interrupt(false);

                player.cachedFishingFXCtrl.release();
            }

            Mobile.setScreenDimmingBySettings();
        }

        public void reqStartFishing()
        {
            reqFishing();
        }

        /// <summary>
        /// Mirrors another player's cast. It turns them to the given yaw, puts them into the
        /// fishing state if they are not already in it, and shows the waiting effect in front of
        /// them. A missing effect controller or effect ends the method quietly.
        /// </summary>
        public void throwRodOtherPlayer(Player player, float rotation)
        {
            if (player == null)
                return;

            player.setLocalRotation(Quaternion.Euler(new Vector3(0, rotation, 0)));

            if (!player.currentState.isFishing())
                player.trigger(CharacterTriggerId.fishing);

            player.cachedCharacterAnimation.fishingIdle();

            var fishingFXCtrl = player.cachedFishingFXCtrl;

            if (fishingFXCtrl == null)
                return;

            FishingFx fishingFx = null;
            fishingFx = fishingFXCtrl.fishingFx;

            if (fishingFx == null)
                return;

            fishingFx.setPosition(getFishSpawnPos(player));
            fishingFx.activeFx(FishingFxType.Wait);
        }

        /// <summary>
        /// Starts the local cast. The dialog receives the fish-up time, the cast index and the
        /// total number of casts. The player's current yaw is sent in a chat message; it is the
        /// same kind of value throwRodOtherPlayer takes as rotation. Unlike the remote version,
        /// nothing here is null-checked.
        /// </summary>
        void throwRod()
        {
            _dialogFishing.startFishing(_nextFishUpTime, currentCount, fishingInfos.Count);

            Player player = MonoSingleton<SquareManager>.instance.localPlayer;
            player.cachedCharacterAnimation.fishingIdle();

            var quaternion = player.cachedTransform.localRotation;

            var eulerAngles = quaternion.eulerAngles;

            var rotation = eulerAngles.y;

            MonoSingleton<ChatManager>.instance.sendFishingStartMessage(rotation);

            player.cachedFishingFXCtrl.fishingFx.setPosition(getFishSpawnPos(player));

            player.cachedFishingFXCtrl.fishingFx.activeFx(FishingFxType.Wait);
        }

        /// <summary>
        /// Point four units along the player's facing, with height fixed at -1.3. For a player at
        /// (0,0,0) facing +z this gives (0,-1.3,4).
        /// </summary>
        Vector3 getFishSpawnPos(Player player)
        {
            Vector3 position = player.cachedTransform.position + player.cachedTransform.forward * 4;
            position.y = -1.3f;

            return position;
        }

        /// <summary>
        /// Plays the pull-up animation and returns its length in seconds, which callers use to time
        /// the end of the catch. fishCode is not read.
        /// </summary>
        float fishUp(Player player, DataCode.Value fishCode)
        {
            float fishUpDelay = player.cachedCharacterAnimation.fishUp();

            return fishUpDelay;
        }

        void showFishUpFX(Player player, uint grade)
        {
            if (player == null)
                return;

            if (player.cachedFishingFXCtrl == null)
                return;

            if (player.cachedFishingFXCtrl.fishingFx == null)
                return;

            player.cachedFishingFXCtrl.fishingFx.setPosition(getFishSpawnPos(player));

            // Grades up to 2 get the small splash and catch effects, higher grades the large ones.
            // In the callers, grade 3 therefore gets large effects but the ordinary catch sound,
            // because the rare sound starts at grade 4.
            if (grade <= 2)
            {
                player.cachedFishingFXCtrl.fishingFx.activeFx(FishingFxType.WaterSmall);
                player.cachedFishingFXCtrl.fishingFx.activeFx(FishingFxType.GetSmall);
                return;
            }

            player.cachedFishingFXCtrl.fishingFx.activeFx(FishingFxType.WaterLarge);
            player.cachedFishingFXCtrl.fishingFx.activeFx(FishingFxType.GetLarge);
        }

        /// <summary>
        /// Handles another player's catch. It puts them into the fishing state if needed and runs
        /// the whole sequence from bite to recast without touching the local session's fields.
        /// </summary>
        public void showFishUpOtherPlayer(Player player, DataCode.Value fishCode)
        {
            if (player == null)
                return;

            if (!player.currentState.isFishing())
                player.trigger(CharacterTriggerId.fishing);

            StartCoroutine(fishingFishUpOtherPlayer(player, fishCode));
        }

        IEnumerator fishingFishUpOtherPlayer(Player player, DataCode.Value fishCode)
        {
            float fishUpDelay = bite(player, fishCode);

            yield return new WaitForSeconds(fishUpDelay);

            // Each wait is followed by a null check because the player object can be destroyed
            // during it; Unity's null comparison is true for destroyed objects.
            if (null == player)
                yield break;

            fishUpDelay = fishUp(player, fishCode);

            FishTemplate fishTemplate = null;

            // An empty catch has no template, so it falls back to effects at _lowestFishGrade and
            // plays no sounds.
            if (fishCode != ContentHelper.Fish.getFishCode(PaymentMethod.Invalid))
                fishTemplate = BaseDataTable<FishTable, FishTemplate, DataCode.Value>.instance.getTemplate(fishCode);

            float delayTerm = 0;

            if (null == fishTemplate)
            {
                showFishUpFX(player, _lowestFishGrade);
            }
            else
            {
                showFishUpFX(player, fishTemplate.grade);

                if (fishTemplate.grade < 4)
                    MonoSingleton<AudioManager>.instance.playSound3DAtTransform("Effects_Fish_Fishup", player.transform);
                else MonoSingleton<AudioManager>.instance.playSound3DAtTransform("Effects_Fish_Rare", player.transform);

                // The species sound plays soundDelayTime after the catch sound. This delay is
                // subtracted from the next wait so that the total wait stays at fishUpDelay.
                delayTerm = fishTemplate.soundDelayTime;

                yield return new WaitForSeconds(delayTerm);

                if (null == player)
                    yield break;

                MonoSingleton<AudioManager>.instance.playSound3DAtTransform(fishTemplate.soundname, player.transform);
            }

            getFishModel(player, fishCode);

            // Example: fishUpDelay of 3 s and soundDelayTime of 1 s give waits of 1 s and then 2
            // s, so fishEnd plays 3 s after fishUp.
            yield return new WaitForSeconds(fishUpDelay - delayTerm);

            if (null == player)
                yield break;

            player.cachedCharacterAnimation.fishEnd();

            player.cachedFishingFXCtrl.fishingFx.deactiveFx();

            // The fish model and effects stay for two seconds. Then the player returns to the
            // waiting pose at their current yaw.
            yield return new WaitForSeconds(2);

            if (null == player)
                yield break;

            player.cachedFishingFXCtrl.releaseFishModel();

            throwRodOtherPlayer(player, player.cachedTransform.eulerAngles.y);
        }

        /// <summary>
        /// Shows bite effects sized by the fish's grade, or by _lowestFishGrade for an empty catch
        /// or a code with no template. Returns how long the caller should wait before fishUp.
        /// </summary>
        float bite(Player player, DataCode.Value fishCode)
        {
            FishTemplate fishTemplate = null;
            if ((int)fishCode != fishEmptyCode)
                fishTemplate = BaseDataTable<FishTable, FishTemplate, DataCode.Value>.instance.getTemplate(fishCode);

            if (fishTemplate != null)
                showBiteFX(player, fishTemplate.grade);
            else showBiteFX(player, _lowestFishGrade);

            return _biteEffectTime;
        }

        void showBiteFX(Player player, uint grade)
        {
            if (player == null)
                return;

            if (player.cachedFishingFXCtrl == null)
                return;

            if (player.cachedFishingFXCtrl.fishingFx == null)
                return;

            player.cachedFishingFXCtrl.fishingFx.setPosition(getFishSpawnPos(player));

            // Same split as showFishUpFX: grades up to 2 get the small effect, higher grades the
            // large one.
            if (grade <= 2)
            {
                player.cachedFishingFXCtrl.fishingFx.activeFx(FishingFxType.SequenceSmall);
                return;
            }

            player.cachedFishingFXCtrl.fishingFx.activeFx(FishingFxType.SequenceLarge);
        }

        void chanceUIEnable(bool enable)
        {
            _dialogFishing.chanceEffectEnable(enable);
        }

        /// <summary>
        /// Every call first stops the current state coroutine, even when it then returns early. So
        /// a call with the current state, or while isFishing is false, leaves no state coroutine
        /// running. StartCoroutine runs the new coroutine up to its first yield before returning,
        /// so a state that calls changeState before yielding hands over to the next state at once.
        /// </summary>
        void changeState(FishingState state)
        {
            if (_fishingCoroutine != null)
                StopCoroutine(_fishingCoroutine);

            _fishingCoroutine = null;

            if (_currentState == state)
                return;

            if (!isFishing)
                return;

            _currentState = state;

            switch (state)
            {
                case FishingState.Waiting:
                    _fishingCoroutine = StartCoroutine(fishingWaiting());
                    break;
                case FishingState.Chance:
                    _fishingCoroutine = StartCoroutine(fishingChance());
                    break;
                case FishingState.Bite:
                    _fishingCoroutine = StartCoroutine(fishingBite());
                    break;
                case FishingState.FishUp:
                    _fishingCoroutine = StartCoroutine(fishingFishUp());
                    break;
                case FishingState.FishingEnd:
                    _fishingCoroutine = StartCoroutine(fishingEnd());
                    break;
                default:
                    break;
            }
        }

        IEnumerator fishingWaiting()
        {
            // Each cast gets fresh timings: fish-up at +10 s, and chance at +2, +3 or +4 s because
            // the integer Random.Range excludes its upper bound.
            _nextFishUpTime = TimeManager.serverTime + new TimeSpan(0, 0, 10);
            _nextChanceTime = TimeManager.serverTime + new TimeSpan(0, 0, UnityEngine.Random.Range(2, 5));

            chanceUIEnable(false);

            throwRod();

            // Moves on before its first yield, so the next state starts in the same frame. Casts
            // without a bobber event go straight to Bite.
            if (isChanceCycle)
                changeState(FishingState.Chance);
            else changeState(FishingState.Bite);

            yield return null;
        }

        IEnumerator fishingChance()
        {
            // Polls once per frame until the chance time has passed, and quits if fishing was
            // closed in the meantime.
            while (true)
            {
                if (!isFishing)
                    yield break;

                yield return null;

                if (_nextChanceTime < TimeManager.serverTime)
                    break;
            }

            // The chance effect stays on for the three-second window. The dialog's successChance
            // is read later, in reqFishingResult.
            chanceUIEnable(true);

            while (true)
            {
                if (!isFishing)
                    yield break;

                yield return null;

                if (chanceEndTime < TimeManager.serverTime)
                    break;
            }

            // Turned off before the isFishing check so that a closed session does not leave the
            // chance effect showing.
            chanceUIEnable(false);

            if (!isFishing)
                yield break;

            changeState(FishingState.Bite);
        }

        /// <summary>
        /// Waits until biteTime, then asks the server for this cast's result and polls each frame
        /// until the success callback sets requestSuccess. On a failed request the flag stays
        /// false, and this loop keeps waiting while requestErrorAction handles the failure.
        /// </summary>
        IEnumerator fishingBite()
        {
            bool requestSuccess = false;

            while (true)
            {
                if (!isFishing)
                    yield break;

                yield return null;

                if (biteTime < TimeManager.serverTime)
                    break;
            }

            reqFishingResult(() => { requestSuccess = true; });

            if (!isFishing)
                yield break;

            while (!requestSuccess)
                yield return null;

            if (!isFishing)
                yield break;

            // curResult is read only after the response has stored it, so other players receive
            // the actual catch code.
            MonoSingleton<ChatManager>.instance.sendFishingUpMessage(curResult);

            float reactTime = bite(MonoSingleton<SquareManager>.instance.localPlayer, (DataCode.Value)curResult);

            yield return new WaitForSeconds(reactTime);

            changeState(FishingState.FishUp);
        }

        /// <summary>
        /// Announces only catches of grade 4 and above. The minimum fish data code and codes
        /// without a template are skipped. The name in the message comes from curResult, which is
        /// the value fishingFishUp passes in.
        /// </summary>
        void broadcastGetFish(DataCode.Value fishCode)
        {
            if (DataCode.getMinDataCode(CodeType.Value.Fish) == fishCode)
                return;

            FishTemplate fishTemplate = BaseDataTable<FishTable, FishTemplate, DataCode.Value>.instance.getTemplate(fishCode);

            if (null == fishTemplate)
                return;

            if (fishTemplate.grade < 4)
                return;

            string strMessage = string.Format(L10n.getText("txt_msg_fishing_chat"), Singleton<Account>.instance.accountNick, L10n.getDataCodeName((DataCode.Value)curResult));
            strMessage = Colors.makeColorNGUIText(strMessage, Colors.itemLegendColor);
            MonoSingleton<ChatManager>.instance.sendFishingBroadcaset(strMessage);
        }

        IEnumerator fishingFishUp()
        {
            while (true)
            {
                if (!isFishing)
                    yield break;

                yield return null;

                // The wait ends ten seconds after the cast. If the server answered later than
                // that, this loop exits on its first pass.
                if (_nextFishUpTime < TimeManager.serverTime)
                    break;
            }

            broadcastGetFish((DataCode.Value)curResult);

            Player player = MonoSingleton<SquareManager>.instance.localPlayer;

            float fishUpDelay = fishUp(player, (DataCode.Value)curResult);

            FishTemplate fishTemplate = null;
            if (curResult != fishEmptyCode)
                fishTemplate = BaseDataTable<FishTable, FishTemplate, DataCode.Value>.instance.getTemplate((DataCode.Value)curResult);

            float delayTerm = 0;

            if (null == fishTemplate)
            {
                showFishUpFX(player, _lowestFishGrade);

                // Only the empty-catch path plays the fail sound, and only for the local player.
                if (player.isLocalPlayer())
                    MonoSingleton<AudioManager>.instance.playSound3DAtTransform("Effects_Fish_Fail", player.transform);
            }
            else
            {
                showFishUpFX(player, fishTemplate.grade);

                if (fishTemplate.grade < 4)
                    MonoSingleton<AudioManager>.instance.playSound3DAtTransform("Effects_Fish_Fishup", player.transform);
                else MonoSingleton<AudioManager>.instance.playSound3DAtTransform("Effects_Fish_Rare", player.transform);

                delayTerm = fishTemplate.soundDelayTime;

                yield return new WaitForSeconds(delayTerm);

                MonoSingleton<AudioManager>.instance.playSound3DAtTransform(fishTemplate.soundname, player.transform);
            }

            getFishModel(player, (DataCode.Value)curResult);

            // Remaining wait after the sound delay, so the animation's own length decides when
            // fishEnd plays.
            yield return new WaitForSeconds(fishUpDelay - delayTerm);

            player.cachedCharacterAnimation.fishEnd();

            // Shows the catch in the dialog as a payment type, together with the amount the server
            // returned for this cast.
            _dialogFishing.setFish(new Rs2.Protocol.Fish() { type = (int)ContentHelper.Fish.getPaymentMethod((DataCode.Value)curResult), value = fishingInfos[currentCount].count });

            player.cachedFishingFXCtrl.fishingFx.deactiveFx();

            yield return new WaitForSeconds(2);

            player.cachedFishingFXCtrl.releaseFishModel();

            // Moves to FishingEnd only while still fishing. If closeFishing ran during the
            // two-second wait, the session has already been torn down.
            if (isFishing)
                changeState(FishingState.FishingEnd);
        }

        /// <summary>
        /// Places the fish model for the code at the effect position, facing back toward the
        /// player. A missing controller, effect or model means no model is shown.
        /// </summary>
        void getFishModel(Player player, DataCode.Value fishCode)
        {
            if (null == player)
                return;

            if (null == player.cachedFishingFXCtrl)
                return;

            if (null == player.cachedFishingFXCtrl.fishingFx)
                return;

            GameObject fishModel = player.cachedFishingFXCtrl.getFishModel(fishCode);

            if (null == fishModel)
                return;

            Transform fishModelTr = fishModel.transform;

            fishModelTr.position = player.cachedFishingFXCtrl.fishingFx.getPosition();

            fishModelTr.forward = -player.cachedTransform.forward;

            fishModel.SetActive(true);
        }

        /// <summary>
        /// Advances to the next cast. After the last one it either buys bait again automatically,
        /// when the dialog's auto option is on, or ends the session with a message. Example: with
        /// three casts, counts 1 and 2 go back to Waiting, and count 3 ends the session.
        /// </summary>
        IEnumerator fishingEnd()
        {
            currentCount++;

            if (currentCount < fishingInfos.Count)
            {
                changeState(FishingState.Waiting);
            }
            else
            {
                if (_dialogFishing.isAutoByeBalt)
                {
                    autoFishing();
                    yield break;
                }

                closeFishing();

                AlertMessage.showBottomMessage(L10n.getText("txt_msg_fishing_end"), Color.white, 1f);
            }

            yield return null;
        }

        void stopFishing()
        {
            changeState(FishingState.None);
        }

        /// <summary>
        /// Opens the menu only at the start of a session, so a renewal while isFishing is true
        /// keeps the existing dialog.
        /// </summary>
        void createDialogFishing()
        {
            if (!isFishing)
            {
                _dialogFishing = MonoSingleton<DialogMenuManager>.instance.openFishingMenu();
            }
        }

        private void reqFishing()
        {
            // With no bait, the player is sent to buy some. Otherwise a yes/no prompt shows the
            // current bait and the configured bait count. Declining turns input back on, since
            // openFishing turned it off.
            if (Singleton<Account>.instance.bait == 0)
            {
                buyBait();
                return;
            }

            MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_fishing_start"), Singleton<Account>.instance.bait, PropertyTable.getUint32("count.fish.bait")), (action) =>
            {
                if (action == MessageBoxAction.Yes)
                {
                    startFish();
                    return;
                }

                fishingInputContorol(true);
            });
        }

        void reqFishingResult(Action responded)
        {
            // Sends the account id, the current cast's fish id and the dialog's success chance. On
            // success, the returned payment type becomes this cast's result code and its value
            // becomes the count; one bait is spent and quests are updated before responded runs.
            // On failure, requestErrorAction receives the retry callback and responded is not
            // called.
            MonoSingleton<SessionManager>.instance.hook_fish(Singleton<Account>.instance.id, fishingInfos[currentCount].fishId, _dialogFishing.successChance, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    DataCode.Value reFishCode = ContentHelper.Fish.getFishCode((PaymentMethod)value.type);

                    fishingInfos[currentCount].resultCode = (int)reFishCode;

                    fishingInfos[currentCount].count = value.value;

                    Singleton<Account>.instance.decreaseBait(1);

                    updateFishingQuests(reFishCode);

                    if (responded != null)
                    {
                        responded();
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Repeats the session without a prompt when the last cast ends. If gold is below the
        /// configured cost, the session closes and a notice is shown. Otherwise the index is reset
        /// and bait is bought again.
        /// </summary>
        void autoFishing()
        {
            uint cost = PropertyTable.getUint32("cost.fish.gold");

            if (cost > Singleton<Account>.instance.gold)
            {
                closeFishing();
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_fishing_shortage_gold"));
                return;
            }

            currentCount = 0;

            reqBuyBalt(true);
        }

        /// <summary>
        /// Buys bait through enterFishZone. On success, the reply list both starts the session and
        /// sets the bait count, one bait per entry. autoBuy only adds a notice showing the cost and
        /// the number of casts. The gold cost is passed to ContentManager after the session starts.
        /// </summary>
        void reqBuyBalt(bool autoBuy = false)
        {
            uint cost = PropertyTable.getUint32("cost.fish.gold");

            MonoSingleton<SessionManager>.instance.enterFishZone(Singleton<Account>.instance.id, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    createDialogFishing();

                    setFishingInfo(value);

                    Singleton<Account>.instance.setBait((uint)value.list.Count);

                    if (autoBuy)
                    {
                        AlertMessage.showBottomMessage(string.Format(L10n.getText("txt_msg_fishing_buybalt"), L10n.toIntString(cost), value.list.Count), Color.white, 1f);
                    }

                    MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Gold, cost);
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        void buyBait()
        {
            uint cost = PropertyTable.getUint32("cost.fish.gold");

            // Shows a gold payment prompt for the configured cost. Only PurchaseOk goes on to
            // reqBuyBalt; cancelling or lacking gold turns input back on.
            MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(PaymentMethod.Gold, cost, L10n.getText("txt_ui_fishing"), string.Format(L10n.getText("txt_msg_fishing_bait"), PropertyTable.getUint32("count.fish.bait")), (result) =>
            {
                if (result != PaymentMessageBoxAction.PurchaseOk)
                {
                    fishingInputContorol(true);

                    return;
                }

                reqBuyBalt();
            }, (notenought) => { fishingInputContorol(true); });
        }

        /// <summary>
        /// Starts with the bait the player already has. The server's list replaces fishingInfos and
        /// sets the bait count to its length.
        /// </summary>
        void startFish()
        {
            MonoSingleton<SessionManager>.instance.start_fish(Singleton<Account>.instance.id, (requestResultCode, value, retryCallback) =>
            {
                if (!SessionManager.isOK(requestResultCode))
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                    return;
                }

                createDialogFishing();

                setFishingInfo(value);

                Singleton<Account>.instance.setBait((uint)value.list.Count);
            });
        }

        void setFishingInfo(FishInfoList value)
        {
            // Rebuilt in place, copying each entry's bobber event and fish id; every entry gets
            // the same fishUpTime, ten seconds after now.
            if (fishingInfos != null)
                fishingInfos.Clear();
            else fishingInfos = new List<fishingInfo>();

            DateTime time = TimeManager.serverTime;

            for (int count = 0; count < value.list.Count; count++)
            {
                fishingInfo info = new fishingInfo();

                info.chance = value.list[count].bobberEvent;

                info.fishId = value.list[count].fishId;

                info.fishUpTime = time.Add(new TimeSpan(0, 0, 10));

                fishingInfos.Add(info);
            }

            // An empty list starts nothing and leaves isFishing unchanged. isFishing is set before
            // changeState because changeState returns early while it is false.
            if (value.list.Count > 0)
            {
                bool wasFishing = isFishing;

                isFishing = true;

                MonoSingleton<SquareManager>.instance.localPlayer.trigger(CharacterTriggerId.fishing);

                changeState(FishingState.Waiting);

                // Zooms only on the first list of a session, so an automatic renewal does not save
                // the zoomed distance as the default.
                if (!wasFishing)
                    fishingCameraContorol(true);
            }
        }

        /// <summary>
        /// Turns InputManager event handling on or off. openFishing turns it off, and each way out
        /// of the session or its prompts turns it back on.
        /// </summary>
        void fishingInputContorol(bool enable)
        {
            MonoSingleton<InputManager>.instance.setEventHandlers(enable, true);
        }

        void fishingCameraContorol(bool enable)
        {
            var camera = MonoSingleton<MainPlayCamera>.instance;
            if (enable)
            {
                // The distance from before fishing is saved before zooming to 10, so that
                // disabling can restore it.
                _defaultCameraDistance = camera.distance;
                camera.zoom(10, 0);
            }
            else
            {
                camera.zoom(_defaultCameraDistance, 0);
            }
        }

        /// <summary>
        /// Adds one to FishCount for every successful result, including one with no template. It
        /// then adds to at most one grade-specific count, when the template's grade matches one of
        /// the listed ItemGrade values; other grades add nothing more.
        /// </summary>
        void updateFishingQuests(DataCode.Value fishCode)
        {
            Account account = Singleton<Account>.instance;

            account.questMgr.addCount(QuestTargetType.FishCount, 1);

            FishTemplate fishTemplate = BaseDataTable<FishTable, FishTemplate, DataCode.Value>.instance.getTemplate(fishCode);

            if (fishTemplate != null)
            {
                switch ((ItemGrade.Value)(int)fishTemplate.grade)
                {
                    case ItemGrade.Value.Normal:
                        account.questMgr.addCount(QuestTargetType.FishNormalCount, 1);
                        break;
                    case ItemGrade.Value.Artifact:
                        account.questMgr.addCount(QuestTargetType.FishArtifactCount, 1);
                        break;
                    case ItemGrade.Value.Legend:
                        account.questMgr.addCount(QuestTargetType.FishLegendCount, 1);
                        break;
                    case ItemGrade.Value.Mythic:
                        account.questMgr.addCount(QuestTargetType.FishMythicCount, 1);
                        break;
                    case ItemGrade.Value.Masterpiece:
                        account.questMgr.addCount(QuestTargetType.FishMasterpieceCount, 1);
                        break;

                    default:
                        break;
                }
            }
        }
    }
}
