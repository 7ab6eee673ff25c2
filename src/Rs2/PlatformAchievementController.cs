/*
 * Unlocks platform achievements (Google Play on Android, Game Center on iOS) once an account value
 * reaches a threshold from PlatformAchievementTable. updateAchievement scans every template, keeps
 * those whose targetType matches and whose code is not yet in the session set, reads the current
 * value for that type, and calls complete when the value is at least checkValue. complete records
 * the code before submitting, so later updates skip it. The set belongs to this instance only, so
 * a new controller starts with nothing marked unlocked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// 업적들 관리
    /// </summary>
    public class PlatformAchievementController
    {
        /// <summary>
        /// Holds platform achievement codes already unlocked in this session, so the same code is
        /// never sent twice.
        /// </summary>
        private HashSet<string> _completedAchievements = new HashSet<string>();
        
        /// <summary>
        /// 해당 타입에 맞는 업적을 업데이트
        /// </summary>
        public void updateAchievement(PlatformAchievementType type)
        {
            // Several templates may share a type with different thresholds, so one call can unlock
            // more than one. For example, with checkValues 10 and 50 and a current value of 30,
            // only the first one unlocks.
            var templateEnumerator = PlatformAchievementTable.instance.templates.GetEnumerator();
            while (templateEnumerator.MoveNext())
            {
                var template = templateEnumerator.Current;
                if (type != template.targetType)
                    continue;
                if (isCompleted(template))
                    continue;
                var currentvalue = GetPlatformAchievementTypeValue(type);
                if (currentvalue < template.checkValue)
                    continue;
                
                complete(template);
            }
        }
        /// <summary>
        /// 업적을 x 퍼센트 완료할때 
        /// </summary>
        private void IncrementAchievement(string achievementid, float percentages)
        {
            // Only Android and iPhone send anything; on other platforms the call does nothing.
            // Android takes an int, so 49.9 percent is truncated to 49.
            var platform = Application.platform;
            switch (platform)
            {
                case RuntimePlatform.Android:
                    GooglePlayManager.Instance.IncrementAchievementById(achievementid, (int)percentages);
                    break;
                case RuntimePlatform.IPhonePlayer:
                    GameCenterManager.SubmitAchievement(percentages, achievementid);
                    break;
            }
        }
        /// <summary>
        /// 업적을 완료함 
        /// </summary>
        private void complete(PlatformAchievementTemplate template)
        {
            // The code is recorded on every platform, including ones where nothing is sent, so it
            // will not be retried in this session.
            _completedAchievements.Add(template.platformAchievementCode);
            var achievementid = template.platformAchievementCode;
            var platform = Application.platform;
            switch (platform)
            {
                case RuntimePlatform.Android:
                    GooglePlayManager.Instance.UnlockAchievementById(achievementid);
                    break;
                case RuntimePlatform.IPhonePlayer:
                    // Game Center takes a percentage, so 100 reports the achievement as fully
                    // complete.
                    GameCenterManager.SubmitAchievement(100, achievementid);
                    break;
            }
        }
        /// <summary>
        /// 업적 완료 여부 .
        /// </summary>
        private bool isCompleted(PlatformAchievementTemplate template)
        {
            return _completedAchievements.Contains(template.platformAchievementCode);
        }
        private uint GetPlatformAchievementTypeValue(PlatformAchievementType type)
        {
            switch (type)
            {
                case PlatformAchievementType.StageClear:
                    // Values are cast to uint so they compare directly with the template's
                    // checkValue.
                    return (uint)Account.instance.achieveMgr.GetAchievementTypeValue(AchievementTargetType.StageClearCount);
                case PlatformAchievementType.ExpeditionClear:
                    return (uint)Account.instance.achieveMgr.GetAchievementTypeValue(AchievementTargetType.ExpeditionClearCount);
                case PlatformAchievementType.SupporterCount:
                    return (uint)Account.instance.supporterCount;
                case PlatformAchievementType.GoldCount:
                    return Account.instance.gold;
                case PlatformAchievementType.LevelCount:
                    return (uint)Account.instance.activeAvatar.currentLevel;
                // Unknown types yield 0, so only a template with checkValue 0 can complete for
                // them.
                default:
                    return 0;
            }
        }
    }
}
