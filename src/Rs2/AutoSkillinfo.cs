/*
 * Wraps a Skill with a slot index and a lock flag, and moves those two values to and from a
 * string-keyed dictionary. SerializedString builds that dictionary, and setData reads it back from
 * JSON text. The wrapped Skill itself is never written out, so it must come from the constructor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Rs2 {
	public class AutoSkillinfo {

        public int skillIndex;
        public Skill skillInfo;
        public bool isLock;

        public AutoSkillinfo(Skill skillInfo) {
            this.skillInfo = skillInfo;
        }

        /// <summary>
        /// True only when the wrapped skill reports itself valid and the slot is not locked, so a
        /// locked slot counts as unusable even for a valid skill.
        /// </summary>
        public bool isValid() {
            if (skillInfo.isValid() && !isLock)
                return true;

            return false;
        }

        /// <summary>
        /// Parses the argument's ToString() as JSON. Keys that are missing leave their fields
        /// unchanged. If a conversion throws, the method returns false, but a skillIndex already
        /// assigned stays assigned.
        /// </summary>
        public bool setData(object skillinfo) {
            Dictionary<string, object> dictSave = JsonUtil.fromJson<Dictionary<string, object>>(skillinfo.ToString());
            try {
                if (dictSave.ContainsKey("skillIndex") == true) {
                    skillIndex = System.Convert.ToInt32(dictSave["skillIndex"]);
                }

                if (dictSave.ContainsKey("isLock") == true) {
                    isLock = System.Convert.ToBoolean(dictSave["isLock"]);
                }
            } catch {
                return false;
            }

            

            return true;
        }

        public Dictionary<string, object> SerializedString {
            get {
                Dictionary<string, object> skillInfo = new Dictionary<string, object>();

                skillInfo.Add("skillIndex", skillIndex);
                skillInfo.Add("isLock", isLock);
                

                return skillInfo;
            }
        }
    }
}
