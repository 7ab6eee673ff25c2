/*
 * Shows a death popup and reacts when its animation finishes. aevFinish, hooked up by initialize,
 * hides the popup and closes an open CommonPayBox. Unless play has finished, it then quits in
 * tower stages, or, if the local player is still dead, records the continuous-battle stop reason
 * and either enters observer mode (multiplayer raid) or quits. Pausing and resuming the animation
 * do nothing in multiplayer raids.
 */
namespace Rs2
{
	using System;
	using UnityEngine;

	[Serializable]
	public class DeathPopup
	{
		[SerializeField]
		private GameObject root;
		[SerializeField]
		private AnimationPlayer animationPlayer;

		public bool isActive { get; private set; }

		private void aevFinish()
		{
			this.show(false);

			if (MonoSingleton<CommonPayBox>.hasInstance() && MonoSingleton<CommonPayBox>.instance.isOpen)
			{
				MonoSingleton<CommonPayBox>.instance.hide();
			}

			PlayManager manager = MonoSingleton<PlayManager>.instance;
			if (manager.isFinished)
			{
				return;
			}

			// Tower stages quit here without checking whether the local player is dead.
			if (MonoSingleton<SceneManager>.instance.isTower)
			{
				MonoSingleton<HudController>.instance.gevQuitClicked();
				return;
			}

			// If the local player is no longer dead, the popup just closes.
			if (!manager.localPlayer.isDead())
			{
				return;
			}

			if (MonoSingleton<ContinuousBattleManager>.hasInstance() && MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle())
			{
				MonoSingleton<ContinuousBattleManager>.instance.setStopReson(ContinuousBattleManager.StopResonType.PlayerDied);
			}

			if (MonoSingleton<SceneManager>.instance.isMultiPlayRaid)
			{
				MonoSingleton<HudController>.instance.setObserverMode();
			}
			else
			{
				MonoSingleton<HudController>.instance.gevQuitClicked();
			}
		}

		public void initialize()
		{
			// Must run once before the popup is shown, or aevFinish never fires.
			this.animationPlayer.eventFinish += new AnimationPlayer.FinishDelegate(this.aevFinish);
			return;
		}

		public void pauseCountdown()
		{
			if (!MonoSingleton<SceneManager>.instance.isMultiPlayRaid)
			{
				this.animationPlayer.pause();
			}
		}

		public void resumeCountdown()
		{
			if (!MonoSingleton<SceneManager>.instance.isMultiPlayRaid)
			{
				this.animationPlayer.resume();
			}
		}

		public void show(bool on)
		{
			this.root.SetActive(on);
			// Hiding pauses the animation outside raids; showing again does not resume it, so
			// resumeCountdown must be called separately.
			if (!on)
			{
				this.pauseCountdown();
			}
			this.isActive = on;
		}
	}
}
