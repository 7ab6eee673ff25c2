/*
 * Starts NPC dialog scenes for the current stage and reports whether one is running.
 * playDialogEvent picks a dialog group from the current scene template by event type and hands it
 * to runTalk. If the account should not see the event, or runTalk starts nothing, the callback
 * runs at once. runTalk picks one of two cached dialog objects, activates it and keeps its
 * controller, which isPlaying reads until completeTalk clears it.
 */
using System;
using UnityEngine;

namespace Rs2
{
	// Token: 0x020004D6 RID: 1238
	public class DialogEventManager : MonoSingleton<DialogEventManager>
	{
		// Token: 0x1700035B RID: 859
		// (get) Token: 0x06001A97 RID: 6807 RVA: 0x000A49CA File Offset: 0x000A2BCA
		public bool isPlaying
		{
			get
			{
				// A null controller, as before any talk or after completeTalk, reports not
				// playing.
				return !(null == this.eventController) && this.eventController.isPlaying;
			}
		}

		// Token: 0x06001A98 RID: 6808 RVA: 0x000A49EC File Offset: 0x000A2BEC
		public static void playDialogEvent(DialogEventType type, Action callback)
		{
			SceneTemplate currentSceneTemplate = MonoSingleton<SceneManager>.instance.currentSceneTemplate;
			DataCode.Value sceneCode = currentSceneTemplate.sceneCode;
			// Skipping the event still runs the callback so the caller's flow goes on.
			if (!Singleton<Account>.instance.shouldShowDialogEvent(sceneCode))
			{
				callback();
				return;
			}
			bool talkStarted = false;
			if (type == DialogEventType.StageBegin)
			{
				// Only the stage-begin case hides the loading screen before the talk starts.
				LoadingSceneController.hide(null);
				talkStarted = MonoSingleton<DialogEventManager>.instance.runTalk(currentSceneTemplate.entry.begin_dialog_id, type, callback, 0, 0f);
			}
			else if (type == DialogEventType.StageEnd)
			{
				// Only stage-end passes the template's dialog reward group; the other cases pass
				// 0, so only a nonzero dialog id can start them.
				talkStarted = MonoSingleton<DialogEventManager>.instance.runTalk(currentSceneTemplate.entry.end_dialog_id, type, callback, currentSceneTemplate.entry.dialog_reward_group, 0f);
			}
			else if (type == DialogEventType.Trigger)
			{
				talkStarted = MonoSingleton<DialogEventManager>.instance.runTalk(currentSceneTemplate.entry.begin_dialog_id, type, callback, 0, 0f);
			}
			// runTalk returns false when the stage type or zero ids block it; the callback then
			// runs here rather than through the controller.
			if (!talkStarted)
			{
				callback();
			}
		}

		// Token: 0x06001A99 RID: 6809 RVA: 0x000A4AD0 File Offset: 0x000A2CD0
		public bool runTalk(int groupId, DialogEventType type, Action callback = null, int rewardGroupId = 0, float duration = 0f)
		{
			// Tutorial talks skip the stage-type check.
			if (type != DialogEventType.Tutorial && !StageType.canPlayDialogEvent(MonoSingleton<SceneManager>.instance.currentStageType))
			{
				return false;
			}
			// With both ids 0 there is nothing to show, e.g. a stage-begin event whose
			// begin_dialog_id is 0 returns false.
			if (groupId == 0 && rewardGroupId == 0)
			{
				return false;
			}
			// Without a SquareManager instance the normal prefab is used; with one, the lobby
			// prefab.
			bool useDefaultNpcTalk = !MonoSingleton<SquareManager>.hasInstance();
			GameObject gameObjectForDialogEvent = this.getGameObjectForDialogEvent(useDefaultNpcTalk);
			gameObjectForDialogEvent.SetActive(true);
			this.eventController = gameObjectForDialogEvent.GetComponent<DialogEventController>();
			// On success the controller receives the callback, so this method never calls it.
			this.eventController.startDialog(groupId, type, rewardGroupId, duration, callback);
			if (MonoSingleton<MainPlayCamera>.hasInstance())
			{
				MonoSingleton<MainPlayCamera>.instance.stopShake();
			}
			return true;
		}

		// Token: 0x06001A9A RID: 6810 RVA: 0x000A4B4B File Offset: 0x000A2D4B
		public void completeTalk()
		{
			this.eventController = null;
		}

		// Token: 0x06001A9B RID: 6811 RVA: 0x000A4B54 File Offset: 0x000A2D54
		private GameObject getGameObjectForDialogEvent(bool useDefaultNpcTalk)
		{
			// Each variant loads its prefab and instantiates it only once; later calls return the
			// same object, which runTalk reactivates.
			if (useDefaultNpcTalk)
			{
				if (null == this.npcTalkNormal)
				{
					if (null == this.prefabNpcTalkNormal)
					{
						this.prefabNpcTalkNormal = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(DialogEventManager.npcTalkPrefabNameNormal);
					}
					this.npcTalkNormal = UnityEngine.Object.Instantiate<GameObject>(this.prefabNpcTalkNormal);
				}
				return this.npcTalkNormal;
			}
			if (null == this.npcTalkLobby)
			{
				if (null == this.prefabNpcTalkLobby)
				{
					this.prefabNpcTalkLobby = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(DialogEventManager.npcTalkPrefabNameLobby);
				}
				this.npcTalkLobby = UnityEngine.Object.Instantiate<GameObject>(this.prefabNpcTalkLobby);
			}
			return this.npcTalkLobby;
		}

		// Token: 0x04001EA5 RID: 7845
		private static readonly string npcTalkPrefabNameNormal = "NPCTalk_N";

		// Token: 0x04001EA6 RID: 7846
		private static readonly string npcTalkPrefabNameLobby = "NPCTalk_Lobby";

		// Token: 0x04001EA7 RID: 7847
		private GameObject prefabNpcTalkNormal;

		// Token: 0x04001EA8 RID: 7848
		private GameObject prefabNpcTalkLobby;

		// Token: 0x04001EA9 RID: 7849
		private GameObject npcTalkNormal;

		// Token: 0x04001EAA RID: 7850
		private GameObject npcTalkLobby;

		// Token: 0x04001EAB RID: 7851
		private DialogEventController eventController;
	}
}
