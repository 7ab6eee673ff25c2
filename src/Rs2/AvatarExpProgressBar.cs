using System;
using System.Collections;
using UnityEngine;

namespace Rs2 {
	/// <summary>
	/// 아바타의 성장 진행 바
	/// 아바타의 현재 렙, 성장률, 바 진행 상황을 컨트롤한다.
	/// </summary>
	public class AvatarExpProgressBar : MonoBehaviour
	{
		#region field

        [SerializeField]
		private UILabel lv;					// 현재 레벨을 표시하는 텍스트
		
        [SerializeField]
		private UILabel expRate;			// 아바타 성장률을 표시하는 텍스트
		
        [SerializeField]
		private UIProgressBar expBar;		// 아바타 성장률을 시각적으로 표시해주는 프로그래스바
        
		[SerializeField]
		private GameObject levelUpEffect;	// 레벨업 이펙트

		private bool _useLevelUpEffectOnce;	// 레벨업 이펙트를 한 번만 발동하는지 여부

        private float _gaugeSoundDelay = 0.25f;
		
        #endregion

        #region method
		
        /// <summary>
		/// 아바타 정보의 변경사항을 컨트롤하는 인스턴스 초기화
		/// </summary>
		/// <param name="avatar">성장을 표시할 아바타. 서포터 또는 플레이어</param>
		/// <param name="useLevelUpEffectOnce">레벨업 이펙트의 일회성 재생 여부</param>
		public void initialize(AvatarBase avatar, bool useLevelUpEffectOnce = false)
		{
		    float exprate;
            if (null != lv)
			{
				lv.text = "Lv" + avatar.prevLevel;
			}
			expBar.value = avatar.prevExpRatio;
			exprate = avatar.prevExpRatio * 100;
			// MAX is shown when the previous ratio is effectively full or the current level is the
			// cap, so a capped avatar never shows a percentage.
			if (avatar.prevExpRatio >= 0.9999f
				|| avatar.currentLevel == PropertyTable.maxAvatarLevel)
			{
				expRate.text = "MAX";
			}
			else {
                // Clamped so rounding to two decimals cannot print 100.00% for a ratio just under
                // 0.9999; e.g. 0.99996 gives 99.996, shown as 99.99%.
                if (exprate > 99.99f)
                    exprate = 99.99f;
				expRate.text = string.Format("{0}%", exprate.ToString("N2"));
			}
			_useLevelUpEffectOnce = useLevelUpEffectOnce;
		}
		
        /// <summary>
		/// 진행바의 변경사항을 업데이트(렙, 성장률, 바의 진행 상황)을 하는 함수
		/// </summary>
		/// <param name="avatar">성장을 표시할 아바타, 서포터 또는 플레이어</param>
		/// <param name="isLevelUp">레벨업이 일어났는지 여부</param>
		private void updateLevel(AvatarBase avatar, bool isLevelUp)
		{
			// Redraws label, bar and rate from the avatar's prev values before any level-up
			// feedback.
			initialize(avatar, _useLevelUpEffectOnce);

            // With the one-shot flag set, intermediate level-ups during the fill play no sound or
            // effect; the coroutine clears the flag before its final update so the effect fires
            // once at the end.
            if (!isLevelUp || _useLevelUpEffectOnce)
			{
				return;
			}

			// Stopping first restarts the sound instead of overlapping it when several level-ups
			// land close together.
			MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Level up_Battle_001");
			MonoSingleton<AudioManager>.instance.playEffectSound("UI_Level up_Battle_001");
			
            if (levelUpEffect != null)
			{
				levelUpEffect.SetActive(true);
			}
		}
		
        /// <summary>
		/// 아바타 성장 정보의 변경사항을 즉시 갱신
		/// </summary>
		/// <param name="avatar">성장을 표시할 아바타, 서포터 또는 플레이어</param>
		public void gainExpImmediate(AvatarBase avatar)
		{
			// The effect is hidden first so a previous level-up effect does not stay visible on a
			// new update.
			if (null != levelUpEffect)
			{
				levelUpEffect.SetActive(false);
			}
			if (null == avatar) return;
			ulong expAfter = avatar.currentExperience;
			int prevLevel = avatar.prevLevel;
			// Level is compared against prevLevel captured before setExp, so a level-up is
			// detected only if setExp changes the current level.
			avatar.setExp(expAfter);
			updateLevel(avatar, prevLevel != avatar.currentLevel);
			avatar.updateStats(null, false, false);
			if (avatar.isPlayer && prevLevel != avatar.currentLevel)
			{
				MonoSingleton<ChatManager>.instance.sendRespwanMessage();
			}
		}

        /// <summary>
		/// 아바타 성장 정보를 프로그래스바로 표시하며 갱신하는 코루틴 함수
		/// </summary>
		/// <param name="avatar">성장을 표시할 아바타, 서포터 또는 플레이어</param>
		/// <param name="updateAvatarCard">성장을 끝낸 후 아바타 카드를 갱신할 이벤트</param>
		/// <param name="callBack">성장을 끝낸 후 호출 할 이벤트</param>
		/// <returns>IEnumerator, 코루틴</returns>
		public IEnumerator gainExpProgressBar(AvatarBase avatar, Action updateAvatarCard, Action callBack = null)
		{
			if (null != levelUpEffect)
			{
				levelUpEffect.SetActive(false);
			}
			if (null == avatar) yield break;

			ulong expStart = avatar.prevExperience;
			ulong expEnd = avatar.currentExperience;
			// Assumes currentExperience is not below prevExperience; the unsigned subtraction
			// would wrap otherwise.
			ulong interval = expEnd - expStart;
			float progress = 0, soundActiveProgress = 0;
			int prevLevel = avatar.prevLevel;
			int levelStart = avatar.prevLevel;

			while (true)
			{
				// Progress grows by elapsed seconds, so the fill takes about one second regardless
				// of frame rate; e.g. interval 500 at progress 0.4 gives expStart + 200.
				progress += Time.deltaTime;
				ulong expOffset = (ulong)(interval * progress) + expStart;
				avatar.setPrevExpForLevelUpCalculate(expOffset);

				soundActiveProgress += Time.deltaTime;
				// The gauge sound repeats every _gaugeSoundDelay seconds (0.25 by default) while
				// the bar fills.
				if (soundActiveProgress >= _gaugeSoundDelay)
				{
					soundActiveProgress = 0f;
					MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Benefit_001");
					MonoSingleton<AudioManager>.instance.playEffectSound("UI_Benefit_001");
				}

				bool isLevelUp = prevLevel != avatar.prevLevel;
				if (isLevelUp)
				{
					// Tracking the level reached so far makes each further level-up during the
					// fill trigger once.
					prevLevel = avatar.prevLevel;
				}
				updateLevel(avatar, isLevelUp);

				// Stops at the target experience, at the level cap, or after one second, whichever
				// comes first.
				if (avatar.prevExperience >= expEnd
					|| avatar.prevLevel >= PropertyTable.maxAvatarLevel
					|| progress >= 1f)
				{
					break;
				}
				yield return null;
			}

			if (callBack != null)
			{
				callBack();
			}
			// After the loop the prev values are synced so the final redraw shows the end state
			// even if the loop stopped early.
			avatar.syncPrevExp();
			_useLevelUpEffectOnce = false;
			// Compared against the starting level, so the final update and chat notice reflect the
			// whole gain, not the last frame.
			updateLevel(avatar, levelStart != avatar.currentLevel);
			if (avatar.isPlayer && levelStart != avatar.currentLevel)
			{
				MonoSingleton<ChatManager>.instance.sendRespwanMessage();
			}
			updateAvatarCard();
		}
		#endregion
	}
}
