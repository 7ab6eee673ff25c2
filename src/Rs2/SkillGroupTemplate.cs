/*
 * Wraps one schema skill group entry, exposing its code, a cooldown-rate rule, a random voice-mute
 * decision and the parsed skill icon path.
 */
using UnityEngine;
using Schemas;

namespace Rs2
{
    public class SkillGroupTemplate : BaseDataTemplate<skill_group_t>
    {
        public DataCode.Value skillGroupCode
        {
            get { return (DataCode.Value) entry.skill_group_code; }
        }

        public SkillGroupTemplate(skill_group_t entry):base(entry)
        {
        }

        /// <summary>
        /// 사용시 쿨타임을 줄여도되는지 리턴.
        /// </summary>
        public bool shouldApplyCooldownTimeRate()
        {
            // Only groups with no positive idle cooldown may have their cooldown reduced.
            return entry.idle_cooldown_time <= 0;
        }

        /// <summary>
        /// true : 묵음. false:사운드추가.
        /// </summary>
        public bool shouldMuteSkillVoice(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
                return true;

            // This first-character check is cheap: names not starting with 'v' or 'V' are never
            // muted and skip the random roll.
            if (groupName[0].ToString().ToLower() != "voice_"[0].ToString())
                return false;

            float random = entry.voice_mute_rate;
            if (RandomUtil.isHit(random))
            {
                // On a hit, "Voice_Attack" is muted while "victory" is not, since the full prefix
                // is checked case-insensitively.
                if (groupName.ToLower().StartsWith("voice_"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

		public KeyValue getSkillIconInfo(){
			//skill_icon format "actor_id/sprite_name"
			string[] subs = entry.skill_icon.Split ("/"[0]);
			return new KeyValue (subs [0], subs [1]);
		}
    }
}
