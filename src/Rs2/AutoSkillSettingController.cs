/*
 * Holds the auto-skill priority order for the active avatar, as two parallel lists: one for normal
 * skills and one for transform skills. skillInitialze rebuilds both lists from the avatar's active
 * skills and renumbers them, loadSkill overlays the saved order from the avatar's stored JSON, and
 * saveSkill writes the order back under one key. The dialog opened by openAutoSkillSetting reads
 * and reorders the list for its current tab through curAutoSkillInfo and changeSkillNumber, and is
 * refreshed after each renumbering. Because curAutoSkillInfo reads the dialog's tab, it needs the
 * dialog to have been opened first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class AutoSkillSettingController : MonoSingleton<AutoSkillSettingController>
    {
        /// <summary>
        /// Chooses the list from the dialog's current tab, so _skillSetting must already be set;
        /// any tab other than Normal returns the transform list.
        /// </summary>
        public List<AutoSkillinfo> curAutoSkillInfo
        {
            get
            {
                if (_skillSetting._currentTab == AutoSkillTab.Normal)
                {
                    return _normalSkillInfo;
                }

                return _transformSkillInfo;
            }
        }

        private List<AutoSkillinfo> _normalSkillInfo = new List<AutoSkillinfo>();
        private List<AutoSkillinfo> _transformSkillInfo = new List<AutoSkillinfo>();
        /// <summary>
        /// Set only once saved data has been parsed, so later Init calls rebuild the lists but skip
        /// reloading.
        /// </summary>
        private bool _isLoadSkillInfo;


        private DialogAutoSkillSetting _skillSetting;
        private GameObject _skillSettingObject;

        public bool[] autoPetSkill;

        public bool isOpenAutoSkillSetting => _skillSetting != null && _skillSetting._isSetting;

        public DialogAutoSkillSetting dialogSkillSetting => _skillSetting;

        public override void Init()
        {
            initialize();
        }

        /// <summary>
        /// Both lists are filled in step by skillInitialze, so the bound is checked against the
        /// normal list's count for either kind; out of range gives null.
        /// </summary>
        public AutoSkillinfo getAutoSkillInfo(bool transform, int index)
        {
            if (_normalSkillInfo.Count <= index)
            {
                return null;
            }

            if (transform)
            {
                return _transformSkillInfo[index];
            }

            return _normalSkillInfo[index];
        }

        public void openAutoSkillSetting(Transform parent)
        {
            // The ref field receives the popup's GameObject, which the reparenting below uses.
            _skillSetting = GUIObject.activate<DialogAutoSkillSetting>(ref _skillSettingObject, "DialogAutoSkillSetting_Popup");

            if (null != parent)
            {
                // After reparenting, local scale and position are reset so the popup sits at the
                // new parent's origin.
                _skillSettingObject.transform.parent = parent;

                _skillSettingObject.transform.localScale = Vector.one3;
                _skillSettingObject.transform.localPosition = Vector.zero3;
            }

            _skillSetting.openAutoSkillSetting();
        }

        private void initialize()
        {
            // The lists are rebuilt from the avatar on every call, so each Init starts from the
            // avatar's own skill order.
            skillInitialze();

            if (_isLoadSkillInfo)
            {
                return;
            }

            loadSkill();
        }

        public void saveSkill()
        {
            // If two unlocked entries share a number, the user's order is dropped and rebuilt from
            // the avatar. That rebuild numbers unlocked entries 1..n, so when it calls back here
            // with save set, this check passes and no loop occurs.
            if (!skillNumberExamination())
            {
                skillInitialze();
            }

            // Keys look like "normalskill0", "normalskill1" and so on, plus the two counts, so
            // loadSkill can read entries back by position.
            Dictionary<string, object> datas = new Dictionary<string, object>();

            for (int i = 0; i < _normalSkillInfo.Count; i++)
            {
                datas.Add("normalskill" + i, _normalSkillInfo[i].SerializedString);
            }

            for (int tcount = 0; tcount < _transformSkillInfo.Count; tcount++)
            {
                datas.Add("transformskill" + tcount, _transformSkillInfo[tcount].SerializedString);
            }

            datas.Add("normalskillcount", _normalSkillInfo.Count);

            datas.Add("transformskillcount", _transformSkillInfo.Count);

            string batchdata = JsonUtil.toJson(datas);

            Singleton<Account>.instance.activeAvatar.setAutoSkillData("autoskillsetting", batchdata);
        }

        private void loadSkill()
        {
            Avatar _avatar = Singleton<Account>.instance.activeAvatar;

            if (_avatar != null)
            {
                bool _continue = false;

                string saveDataString = _avatar.getAutoSkillData("autoskillsetting");

                if (!string.IsNullOrEmpty(saveDataString))
                {
                    var data = JsonUtil.fromJson<Dictionary<string, object>>(saveDataString);

                    if (null != data)
                    {
                        // The counts are cast straight to long, which is the numeric type the
                        // stored JSON is expected to yield; a missing key throws here.
                        long normalCount = (long)data["normalskillcount"];
                        long transformCount = (long)data["transformskillcount"];

                        for (int i = 0; i < normalCount; i++)
                        {
                            // A saved count larger than the current list (e.g. 5 saved entries but
                            // 4 valid skills now) means the avatar's skills changed, so loading
                            // stops and defaults are used.
                            if (_normalSkillInfo.Count <= i)
                            {
                                _continue = true;
                                break;
                            }

                            if (!_normalSkillInfo[i].setData(data["normalskill" + i]))
                            {
                                _continue = true;
                                break;
                            }
                        }

                        for (int i = 0; i < transformCount; i++)
                        {
                            if (_transformSkillInfo.Count <= i)
                            {
                                _continue = true;
                                break;
                            }

                            if (!_transformSkillInfo[i].setData(data["transformskill" + i]))
                            {
                                _continue = true;
                                break;

                            }
                        }

                        // Any mismatch or failed entry discards the partial load, rebuilds from
                        // the avatar and saves that default order.
                        if (_continue)
                        {
                            skillInitialze(true);
                        }

                        // Marked as loaded even after the fallback, so the saved data is not read
                        // again.
                        _isLoadSkillInfo = true;
                    }
                    else
                    {
                        skillInitialze(true);
                    }
                }
                else
                {
                    skillInitialze(true);
                }

            }
        }

        private object getJsonData(Dictionary<string, object> data, string key)
        {
            if (data.ContainsKey(key))
            {
                return data[key];
            }

            return null;
        }

        /// <summary>
        /// Locked entries are parked at Count and unlocked entries are renumbered 1..n in their
        /// current relative order. Example with four entries: unlocked priorities 5, 2 and 9 plus
        /// one locked entry become 2, 1 and 3, and the locked entry gets 4.
        /// </summary>
        public void resetActiveNumber(List<AutoSkillinfo> autoSkillInfo)
        {
            if (autoSkillInfo == null)
            {
                return;
            }

            List<int> index = new List<int>();

            for (int i = 0; i < autoSkillInfo.Count; i++)
            {
                if (autoSkillInfo[i].isLock)
                {
                    autoSkillInfo[i].skillIndex = autoSkillInfo.Count;
                }
                else
                {
                    index.Add(i);
                }
            }

            // The sort uses the indices' existing skillIndex values, so a gap or tie from template
            // priorities still yields a dense 1-based order; tied entries may come out in any
            // order.
            index.Sort((n1, n2) => autoSkillInfo[n1].skillIndex.CompareTo(autoSkillInfo[n2].skillIndex));

            for (int id = 0; id < index.Count; id++)
            {
                autoSkillInfo[index[id]].skillIndex = id + 1;
            }

            if (dialogSkillSetting != null)
            {
                dialogSkillSetting.setSkillNumber();
            }
        }

        /// <summary>
        /// Swaps priorities within the tab shown in the dialog and redraws its numbers; this needs
        /// the dialog to be open.
        /// </summary>
        public void changeSkillNumber(int index1, int index2)
        {
            int temp = curAutoSkillInfo[index1].skillIndex;

            curAutoSkillInfo[index1].skillIndex = curAutoSkillInfo[index2].skillIndex;
            curAutoSkillInfo[index2].skillIndex = temp;

            _skillSetting.setSkillNumber();
        }

        public void skillInitialze(bool save = false)
        {
            _normalSkillInfo.Clear();
            _transformSkillInfo.Clear();

            Avatar avatar = Singleton<Account>.instance.activeAvatar;

            if (avatar == null)
            {
                return;
            }

            // Each valid active skill adds one entry to both lists from the same slot i, which
            // keeps the two lists equal in length and aligned by index.
            for (int i = 0; i < avatar.activeSkills.Length; ++i)
            {
                if (avatar.activeSkills[i] == null)
                {
                    continue;
                }

                if (!avatar.activeSkills[i].isValid())
                {
                    continue;
                }

                setActiveSkillInfo(avatar.activeSkills[i]);

                setTransformSkillInfo(avatar.transformActiveSkills[i]);
            }

            // Template priorities or positions may repeat or skip, so both lists are normalized
            // before any save.
            resetActiveNumber(_normalSkillInfo);
            resetActiveNumber(_transformSkillInfo);

            if (!save)
            {
                return;
            }

            saveSkill();
        }

        private void setActiveSkillInfo(Skill skillinfo)
        {
            AutoSkillinfo info = null;
            SkillGroupTemplate groupTemplate = skillinfo.skillGroupTemplate;

            info = new AutoSkillinfo(skillinfo);

            _normalSkillInfo.Add(info);

            if (groupTemplate == null)
            {
                // Without a group template, the entry's 1-based position in the list is used as
                // its starting priority.
                _normalSkillInfo[_normalSkillInfo.Count - 1].skillIndex = _normalSkillInfo.Count;
            }
            else
            {
                // With a template, the template's auto_priority seeds the order; resetActiveNumber
                // then compacts it.
                _normalSkillInfo[_normalSkillInfo.Count - 1].skillIndex = groupTemplate.entry.auto_priority;
            }
        }

        private void setTransformSkillInfo(Skill skillinfo)
        {
            AutoSkillinfo info = new AutoSkillinfo(skillinfo);

            _transformSkillInfo.Add(info);

            SkillGroupTemplate groupTemplate = skillinfo.skillGroupTemplate;

            if (groupTemplate != null)
            {
                _transformSkillInfo[_transformSkillInfo.Count - 1].skillIndex = skillinfo.skillGroupTemplate.entry.auto_priority;
            }
            else
            {
                _transformSkillInfo[_transformSkillInfo.Count - 1].skillIndex = _transformSkillInfo.Count;
            }
        }

        /// <summary>
        /// Compares every unlocked pair in each list, O(n²), and returns false on the first
        /// duplicate number; locked entries are skipped because they all share Count.
        /// </summary>
        private bool skillNumberExamination()
        {
            for (int i = 0; i < _normalSkillInfo.Count; ++i)
            {
                for (int next = i + 1; next < _normalSkillInfo.Count; ++next)
                {
                    if (_normalSkillInfo[i].isLock || _normalSkillInfo[next].isLock)
                    {
                        continue;
                    }

                    if (_normalSkillInfo[i].skillIndex == _normalSkillInfo[next].skillIndex)
                    {
                        return false;
                    }
                }
            }

            for (int i = 0; i < _transformSkillInfo.Count; ++i)
            {
                for (int next = i + 1; next < _transformSkillInfo.Count; ++next)
                {
                    if (_transformSkillInfo[i].isLock || _transformSkillInfo[next].isLock)
                    {
                        continue;
                    }

                    if (_transformSkillInfo[i].skillIndex == _transformSkillInfo[next].skillIndex)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
