/*
 * Fills the guild raid clear result screen: total damage and elapsed clear time as text, then a
 * fixed array of reward slots. Rewards are shown only when the list is non-empty and the account
 * has a guild with a nonzero id; otherwise every slot is hidden. Rewards beyond the slot count are
 * dropped. setAnimationEvent caches the GuiAnimationEventHandler on first call and marks the
 * GuildTotalwar_Result clip skippable.
 */
using UnityEngine;
using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2
{
    /// <summary>
    /// 길드 레이드 클리어 결과
    /// </summary>
    public class ClearResultGuildTotalWar : MonoBehaviour
    {
        [SerializeField]
        UILabel        _totalDamage;

        [SerializeField]
        UILabel        _clearTime;

        [SerializeField]
        GuildTotalWarClearRewardInfo[] _rewardIcons;

        GuiAnimationEventHandler _animationEventHandler;

        //------------------------------------------------------------------------
        /// <summary>
        /// 길드 레이드 클리어 결과 정보
        /// </summary>
        public void setClearResult(long totalDamage, int clearTime, List<ItemInfo> rewards)
        {
            _totalDamage.text = totalDamage.toIntString();
            _clearTime.text = GUITime.elapsedTimeToString(clearTime);

            // A null or empty list hides all slots before the guild check is reached.
            if (null == rewards || rewards.Count <= 0)
            {
                for (int i = 0, count = _rewardIcons.Length; i < count; i++)
                {
                    _rewardIcons[i].baseObject.SetActive(false);
                }
                return;
            }

            // 길드가 없을때에도 보상 아이템이 없다.
            Account account = Account.instance;
            if (null == account.guild || 0 == account.guild.guildId)
            {
                for (int i = 0, count = _rewardIcons.Length; i < count; i++)
                {
                    _rewardIcons[i].baseObject.SetActive(false);
                }
                return;
            }

            for (int i = 0, count = rewards.Count; i < count; i++)
            {
                // Example: five rewards and three slots fill slots 0 to 2 and stop; the extra
                // rewards are not shown.
                if (i >= _rewardIcons.Length)
                {
                    break;
                }
                // Slots past the reward count are hidden after this loop.
                _rewardIcons[i].baseObject.SetActive(true);
                _rewardIcons[i].rewardSprite.spriteName = ContentHelper.Item.getIconName(rewards[i].itemDataCode);
                _rewardIcons[i].rewardAmount.text = rewards[i].itemCount.toIntString();
            }

            // Starts at the reward count: with two rewards and four slots, slots 2 and 3 are
            // hidden; with more rewards than slots the loop does not run.
            for (int i = rewards.Count, count = _rewardIcons.Length; i < count; i++)
            {
                _rewardIcons[i].baseObject.SetActive(false);
            }

            return;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// 애니메이션 이벤트 핸들러에 이벤트를 설정한다.
        /// </summary>
        public void setAnimationEvent(GuiAnimationEventHandler.dAnimationFunc animationEvent)
        {
            // Lookup and clip setup happen only once; each call replaces the callback.
            if (null == _animationEventHandler)
            {
                _animationEventHandler = GetComponent<GuiAnimationEventHandler>();
                _animationEventHandler.setSkippableClipName("GuildTotalwar_Result");
            }
            _animationEventHandler.animationEvent = animationEvent;
        }
    } //end of class

} //end of namespace
