/*
 * Runs a dialog talk the first time a character enters the area. The talk plays only if that
 * character is the local player and the account wants dialog shown for the current scene.
 */
using UnityEngine;

namespace Rs2
{
    public class StageEventTriggerByPlayerEnter : AreaTrigger
    {
        /// <summary>
        /// Dialog group passed to runTalk.
        /// </summary>
        public int groupID;
        protected override void Start()
        {
            base.Start();

            eventPlayerEnter += new EventDelegate(onStageEventLaunch);
        }

        void onStageEventLaunch(BaseCharacter character, AreaTrigger trigger)
        {
            // The trigger turns off before the local-player check, so an entry by any character
            // uses it up.
            turnOff();

            Player player = character as Player;

            if (player.isLocalPlayer() == false)
            {
                return;
            }

            if (Singleton<Account>.instance.shouldShowDialogEvent(MonoSingleton<SceneManager>.instance.currentSceneCode))
            {
                MonoSingleton<DialogEventManager>.instance.runTalk(groupID, DialogEventType.Trigger);
            }
        }
    }
}
