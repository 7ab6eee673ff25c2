/*
 * Entry point for the guild total war HUD. load instantiates the prefab under the HUD's UIRoot,
 * keeps it as the static instance and initializes it. The remaining methods forward to two panels.
 * The ready panel is used around the opening cutscene. The play panel is used for boss damage,
 * phase changes and supporter tags.
 */
using UnityEngine;
using System;
using Rs2.Protocol;

namespace Rs2
{
    public class HudGuildTotalWarController : MonoBehaviour
    {
        [SerializeField]
        private GUIGuildTotalWarReady   guiReady = null;
        
        [SerializeField]
        private GUIGuildTotalWarPlay    guiPlay = null;

		[NonSerialized]
		private static HudGuildTotalWarController instance_;

        public static HudGuildTotalWarController	load()
		{
			GameObject	prefab = ResourceManager.instance.loadGuiPrefab("hud_guild_totalwar");
			
			// If the prefab cannot be loaded, null is returned and any previously stored instance
			// is kept.
			if (prefab == null) 
				return null;
			
			UIRoot		uiRoot = HudController.instance.GetComponentInChildren<UIRoot>();
			GameObject	gameObject = NGUITools.AddChild(uiRoot.gameObject, prefab);
			instance = gameObject.GetComponent<HudGuildTotalWarController>();
			instance.initialize();
            
			return instance;
		}

        public void initialize()
        {
            guiPlay.initialize();
        }
        
        public void showGUI(bool on)
        {
            guiPlay.showGUI(on);
        }
        
        /// <summary>
        /// The top bar and gold widget hidden here are not shown again by stopStartCutScene, which
        /// only restores the ready panel's own objects.
        /// </summary>
        public void playStartCutScene()
        {
            guiReady.hideGameObjects();
            guiReady.ready(true);
        }
        
        public void stopStartCutScene()
        {
            guiReady.ready(false);
        }
        
        public void updateBossDamage(UInt64 damage)
        {
            guiPlay.updateDamage(damage);
        }
        
        public void prepareBossPhase()
        {
            // Returns early while the animation is playing, so repeated calls do not restart it
            // midway.
            if ( guiPlay.bossPhaseAnimation.isPlaying )
                return;
            
            guiPlay.bossPhaseAnimation.Stop();
            guiPlay.bossPhaseAnimation.Play();
        }

        public void startTagCountdown(int slotIndex, TeamSupporterInfo nextSupporterInfo, Action callback)
        {
            guiPlay.startTagCountdown(slotIndex, nextSupporterInfo, callback);
        }
        
        public void stopTagCountdown(BaseCharacter character)
        {
            guiPlay.stopTagCountdown(character);
        }
        
        public void stopAllTagCountdown()
        {
            guiPlay.stopAllTagCountdown();
        }

		public void phaseTransited(int roundIndex)
		{
			// Rounds are zero-based, so roundIndex 0 selects sprite Guildboss_1 and roundIndex 2
			// selects Guildboss_3.
			guiPlay.bossSprite.spriteName = string.Format("Guildboss_{0}", roundIndex + 1);
		}

        //getter
        public TargetPortrait           bossPortrait  { get { return guiPlay.bossPortrait; } }
        /// <summary>
        /// Both getters read through guiPlay and expose its portraits as their base types.
        /// </summary>
        public SupporterPortrait[]      supporters    { get { return guiPlay.supporters; } }

		public static HudGuildTotalWarController instance
		{
			get { return instance_; }
			private set { instance_ = value; }
		}
    }
}
