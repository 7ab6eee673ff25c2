/*
 * Tracks skill cooldowns for one entity as absolute expiry times on the game clock. Each skill
 * gets its own entry the first time it is set with a positive time, and one global cooldown sits
 * alongside these entries. Setting a cooldown can also start the global one. Availability checks
 * the global cooldown first, so while it runs it blocks every skill, but the reported time left
 * covers only the skill's own entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rs2
{
    public class CooldownTimeController
    {
        /// <summary>
        /// For this code, isAvailable consults only the global cooldown.
        /// </summary>
        public const DataCode.Value globalCooldownSkillCode = DataCode.Value.Invalid;

        private class CooldownTime
        {
            /// <summary>
            /// A value of 0 means never set or reset, and it always counts as available.
            /// </summary>
            float _expireTime = 0;

            public void set(float time)
            {
                // At a game time of 10, a time of 3 gives an expiry of 13, and the skill is
                // available again from 13.
                _expireTime = TimeManager.gameTime + time;
            }
            public void reset()
            {
                _expireTime = 0;
            }

            public bool isAvailable()
            {
                return _expireTime <= 0 || TimeManager.gameTime >= _expireTime;
            }

            public float getLeftTime()
            {
                // Once the expiry has passed, this difference goes below zero; only reset returns
                // it to 0.
                return _expireTime > 0 ? _expireTime - TimeManager.gameTime : 0;
            }
        }

        Dictionary<DataCode.Value, CooldownTime> _cooldownTimes = new Dictionary<DataCode.Value, CooldownTime>();

        // For global CooldownTime
        CooldownTime _globalCooldown = new CooldownTime();

        private BaseEntity _owner;

        public CooldownTimeController(BaseEntity owner)
        {
            _owner = owner;
        }

        public void set(SkillTemplate skillTemplate, int fixedCooldownTime = 0)
        {
            var skillCode = skillTemplate.skillCode;

            // A positive fixed time is used in seconds as given and leaves the global cooldown
            // untouched. For example, 5 gives exactly 5 seconds whatever the template says.
            bool hasFixTime = fixedCooldownTime > 0;

            float time = 0f;

            if (hasFixTime)
            {
                time = fixedCooldownTime;
            }
            else
            {
                time = getCooldownTime(skillTemplate);

                if (skillTemplate.shouldUseGlobalCooldownTime())
                {
                    setGlobal(skillTemplate.entry.global_cooldown_time);
                }
            }

            setNormal(skillCode, time);
        }

        public void reset(DataCode.Value skillCode)
        {
            var cooldown = getCooldownTime(skillCode);
            if (cooldown != null)
                cooldown.reset();
        }

        /// <summary>
        /// The global cooldown is cleared even when an exception is given. With the default Invalid
        /// code, no stored skill is skipped unless one is keyed by Invalid.
        /// </summary>
        public void resetAllExcept(DataCode.Value exceptSkillCode = DataCode.Value.Invalid)
        {
            _globalCooldown.reset();

            foreach (var kv in _cooldownTimes)
            {
                var key = kv.Key;
                if (key == exceptSkillCode)
                    continue;

                // Only values are changed, never keys, so the enumeration stays valid.
                _cooldownTimes[key].reset();
            }
        }

        public bool isAvailable(DataCode.Value skillCode)
        {
            if (!_globalCooldown.isAvailable())
                return false;

            if (skillCode == globalCooldownSkillCode) // global cooldown
            {
                return true;     // no set cooldown for global cooldown skill.
            }

            CooldownTime cooldownTime = getCooldownTime(skillCode);

            // A skill that has never had a positive cooldown is always available once the global
            // cooldown has passed.
            if (cooldownTime == null)
                return true;

            bool result = cooldownTime.isAvailable();

            return result;
        }

        /// <summary>
        /// Unknown skills report 0, and the global cooldown is not included.
        /// </summary>
        public float getLeftCooldownTime(DataCode.Value skillCode)
        {
            CooldownTime cooldownTime = getCooldownTime(skillCode);
            if (cooldownTime == null)
                return 0;

            return cooldownTime.getLeftTime();
        }

        private void setGlobal(float time)
        {
            _globalCooldown.set(time);
        }

        private void setNormal(DataCode.Value skillCode, float time)
        {
            // for normal cooldown
            if (time <= 0)
            {
                return;
            }

            CooldownTime cooldownTime = getCooldownTime(skillCode);
            if (cooldownTime == null)
            {
                cooldownTime = new CooldownTime();

                _cooldownTimes.Add(skillCode, cooldownTime);
            }

            cooldownTime.set(time);
        }

        private float getCooldownTime(SkillTemplate skillTemplate)
        {
            // Non-character owners use the template's raw cooldown, while characters get it
            // through their avatar stats.
            if (!_owner.isCharacter)
            {
                return skillTemplate.entry.cooldown_time;
            }

            BaseCharacter character = _owner as BaseCharacter;
            return character.avatarStats.getCooldownTime(skillTemplate);
        }

        private CooldownTime getCooldownTime(DataCode.Value skillCode)
        {
            CooldownTime result = null;
            _cooldownTimes.TryGetValue(skillCode, out result);

            return result;
        }
    }
}
