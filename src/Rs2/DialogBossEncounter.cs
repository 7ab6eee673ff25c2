/*
 * Plays a boss introduction: game time is paused, the camera is tweened to frame the current boss,
 * and its localized name and dialog are shown before everything is restored. startBossEncounter
 * clears the skip flag and runs waitForPlay on PlayManager, keeping the handle so
 * stopBossEncounter can cut it short. The intro ends after keepTime of unscaled time, or earlier
 * when gevSkip sets the flag, which also happens when the app resumes from pause. Both the normal
 * end and stopBossEncounter clear GameManager.playingBossEncounter.
 */
using System.Collections;
using System.Collections.Generic;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public class DialogBossEncounter : MonoBehaviour
	{
		[SerializeField] float					tweenDuration;
		[SerializeField] float					playTime;
		[SerializeField] float					keepTime;
		[SerializeField] float					resumeTime;
		[SerializeField] float					blackOutKeepTime;
		[SerializeField] UILabel				bossName;
		[SerializeField] UILabel				bossSubName;
		[SerializeField] UILabel				bossDialog;
		bool									_shouldSkip;
		Coroutine								_coroutine;
		void Awake()
		{
			setActive(false);
		}
		void OnApplicationPause(bool pauseState)
		{
			// Resuming the app (pauseState false) ends a running intro instead of waiting out its
			// remaining time.
			if(false == pauseState)
				gevSkip();
		}
		public void gevSkip()
		{
			// Never reset here; startBossEncounter clears it before each new intro.
			_shouldSkip = true;
		}
		public void startBossEncounter(SceneTemplate sceneTemplate, Vector3 cameraOffset)
		{
			_shouldSkip = false;
			var playMgr = MonoSingleton<PlayManager>.instance;
			playMgr.bossEncountered(true);
			// The coroutine runs on PlayManager, so it has to be stopped through
			// PlayManager.StopCoroutine, as stopBossEncounter does.
			_coroutine = playMgr.StartCoroutine(waitForPlay(sceneTemplate, cameraOffset));
		}
		public void stopBossEncounter()
		{
			if(null != _coroutine)
			{
				MonoSingleton<PlayManager>.instance.StopCoroutine(_coroutine);
				_coroutine = null;
			}
			setActive(false);
			MonoSingleton<GameManager>.instance.playingBossEncounter = false;
		}
		IEnumerator waitForPlay(SceneTemplate sceneTemplate, Vector3 cameraOffset)
		{
			var boss			= default(Npc);
			var bossTpl			= default(NpcTemplate);
			var bossTr			= default(Transform);
			var bossCtrl		= default(CharacterController);
			var bossHeight		= default(float);
			var focusOffset		= default(Vector3);
			var cameraOffset2	= default(Vector3);
			var countdown		= default(float);

			TimeManager.pause();
			var playMgr = MonoSingleton<PlayManager>.instance;
			var bosses = getBosses();
			if(null != bosses)
			{
				for(var i = 0; i < bosses.Count; i++)
				{
					// Every boss gets a temporary layer for the intro; only bosses still alive
					// afterwards have it restored below.
					bosses[i].setTemporaryLayers(8);
				}
			}

			boss				= playMgr.currentBoss;
			bossTpl				= boss.npcTemplate;
			bossName.text		= L10n.getDataCodeName(bossTpl.npcCode);
			bossSubName.text	= L10n.getDataCodeSubDesc(bossTpl.npcCode);
			bossDialog.text		= L10n.getDataCodeDesc(bossTpl.npcCode);
			bossTr				= boss.cachedTransform;
			bossCtrl			= boss.cachedCharacterController;
			// Height of the boss's effect anchor above its root, used to scale the camera framing.
			bossHeight			= boss.effectPosition.position.y - bossTr.position.y;
			// Example: radius 1, height 2 and a zero cameraOffset give (1.5, 2, 3) in boss-local
			// right/up/forward terms.
			cameraOffset2.x		= bossCtrl.radius * 1.5f + cameraOffset.x;
			cameraOffset2.y		= bossHeight + cameraOffset.y;
			cameraOffset2.z		= bossHeight * 1.5f + cameraOffset.z;
			// The focus point sits right of and above the boss, while the camera is placed on its
			// left side, raised and pushed out along its facing; with (1.5, 2, 3) the camera is at
			// -right*1.5 + up*2 + forward*3.
			focusOffset			= (bossTr.right * cameraOffset2.x) +
								  (bossTr.up * cameraOffset2.y);
			cameraOffset2		= (-bossTr.right * cameraOffset2.x) +
								  (bossTr.up * cameraOffset2.y) +
								  (bossTr.forward * cameraOffset2.z);
			MonoSingleton<MainPlayCamera>.instance.startBossEncounter(boss.cachedTransform, tweenDuration, focusOffset, cameraOffset2);

			// The dialog UI appears halfway through playTime, after the camera tween has begun.
			yield return new WaitForSeconds(playTime * 0.5f);

			MonoSingleton<MainPlayCamera>.instance.playBlackout(0f, blackOutKeepTime, 0f, true);
			MonoSingleton<TargetIndicator>.instance.activate(false);
			setActive(true);
			checkForceCameraRatio();

			if(false == playMgr.localPlayer.isTransformed)
				AudioManager.playBgm("BGMs_Raid_001");

			if(null != bosses)
			{
				for(var i = 0; i < bosses.Count; i++)
				{
					var npc = bosses[i];
					// Only living bosses have their animation frozen.
					if(null != npc && false == npc.isDead())
						npc.cachedCharacterAnimation.pause(true);
				}
			}

			countdown = 0f;
			// Counts unscaled time so the wait advances while game time is paused; with keepTime 3
			// it ends after about 3 real seconds unless skipped first.
			while(false == _shouldSkip)
			{
				yield return null;
				countdown += Time.unscaledDeltaTime;
				if(countdown >= keepTime)
					break;
			}

			if(null != bosses)
			{
				for(var i = 0; i < bosses.Count; i++)
				{
					var npc = bosses[i];
					if(null == npc || npc.isDead())
						continue;
					npc.restoreLayers();
					npc.cachedCharacterAnimation.pause(false);
				}
				bosses.Clear();
				bosses = null;
			}

			MonoSingleton<MainPlayCamera>.instance.stopBossEncounter(tweenDuration);
			setActive(false);
			// The blackout is cut short only on skip; otherwise it runs for its own
			// blackOutKeepTime.
			if(_shouldSkip)
				MonoSingleton<MainPlayCamera>.instance.stopBlackout();

			yield return new WaitForSeconds(resumeTime);

			playMgr.bossEncountered(false);
			MonoSingleton<MainPlayCamera>.instance.finishBossEncounter();
			MonoSingleton<TargetIndicator>.instance.activate(true);
			TimeManager.resume();

			// Finishing the intro advances the stage-entry tutorial when one is playing.
			if(MonoSingleton<TutorialManager>.hasInstance() &&
			   MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.stageEnter))
			{
				MonoSingleton<TutorialManager>.instance.tryNextStep();
			}
			MonoSingleton<GameManager>.instance.playingBossEncounter = false;
			_coroutine = null;
		}
		/// <summary>
		/// Returns null rather than an empty list when no boss is found, which is why callers check
		/// for null.
		/// </summary>
		List<Npc> getBosses()
		{
			var bosses = default(List<Npc>);
			foreach(var monster in MonoSingleton<PlayManager>.instance.monsters)
			{
				var entity = monster.Value;
				if(false == entity.isNpc)
					continue;
				var npc = entity as Npc;
				if(false == npc.isBoss)
					continue;
				if(null == bosses)
					bosses = new List<Npc>();
				bosses.Add(npc);
			}
			return bosses;
		}
		/// <summary>
		/// The HUD's GUI camera is turned off while the dialog is visible and back on when it is
		/// hidden.
		/// </summary>
		void setActive(bool on)
		{
			NGUITools.SetActiveChildren(this.gameObject, on);
			MonoSingleton<HudController>.instance.enableGuiCamera(!on);
		}

		void checkForceCameraRatio()
		{
			// When a forced aspect ratio is required, it is applied to every camera under this
			// dialog.
			if(!MonoSingleton<GameManager>.instance.needForceCameraRatio)
			{
				return;
			}

			var camList = default(Camera[]);
			camList = GetComponentsInChildren<Camera>();
			for(var i = 0; i < camList.Length; i++)
			{
				MonoSingleton<ForceCameraRatioManager>.instance.CalculateAndSetCameraRatios(camList[i]);
			}
		}
	}
}
