/*
 * Runs a brainless egg NPC with a set lifetime. When the lifetime starts, it schedules an alert
 * tween for one second before the end, and Update plays that tween once when game time reaches it.
 * When the lifetime finishes, a living egg under this client's control applies its effect script
 * to itself at level 1, and the tween is turned off.
 */
using UnityEngine;

namespace Rs2
{
	public class SnorterEggRaidAI : NpcAI
	{
		[SerializeField]
		private string effectScriptCode;

		[SerializeField]
		private UITweener tweenerAlert;

		private float _alertTime;

		protected override void OnEnable()
		{
			base.OnEnable();
			base.npc.cachedTransform.localScale = Vector.one3;
		}

		private void Update()
		{
			if (_alertTime <= TimeManager.gameTime)
			{
				playAlert();
				// float.MaxValue disarms the check, so the alert plays once per scheduling.
				_alertTime = float.MaxValue;
			}
		}

		protected override bool hasBrain()
		{
			return false;
		}

		public override void sevLifeTimeStarted(float duration)
		{
			// A duration of 10 at game time 100 puts the alert at 109. A duration under 1 lands in
			// the past, so the alert plays on the next Update.
			float duration2 = duration - 1f;
			_alertTime = TimeManager.gameTime + duration2;
		}

		public override void sevLifeTimeFinished()
		{
			if (base.npc.shouldControl() && !base.npc.isDead())
			{
				hatchSnorter();
			}
			tweenerAlert.enabled = false;
		}

		private void hatchSnorter()
		{
			int hatchingLevel = 1;
			EffectLevelRate levelRate = EffectLevelRate.defaultLevelRate;
			Singleton<EffectScriptManager>.instance.applyEffectScript(base.npc, base.npc, effectScriptCode, levelRate, hatchingLevel, false, false);
		}

		private void playAlert()
		{
			tweenerAlert.ResetToBeginning();
			tweenerAlert.PlayForward();
		}
	}
}
