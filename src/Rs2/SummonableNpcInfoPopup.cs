/*
 * Shows a popup describing a summonable NPC, built from an effect script. setNpc reads the NPC
 * code and level inputs, then activates the object. Activation runs OnEnable, which hides the
 * other loaded avatars when the camera ratio is forced. updateContents then loads this NPC's
 * avatar, fills the type, stat and level labels, and rebuilds the skill icon grid. gevClose
 * deactivates the object; OnDisable then restores the hidden avatars and closes the skill tooltip.
 * The skill icons, the avatar-visibility map and the level inputs stay on the instance between
 * openings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class SummonableNpcInfoPopup : MonoBehaviour
    {
        #region Variable Declaration

        /// <summary>
        /// Widget references assigned in the inspector. updateContents and the icon methods use
        /// them without null checks, except for showWindowAvatar in baseCharacter and vanishPoint
        /// in Awake.
        /// </summary>
        [System.Serializable]
        private struct GUISummonableNpcInfo
        {
            public UILabel levelName;
            public ShowWindowAvatar showWindowAvatar;
            public UISprite npcTypeIcon;
            public UILabel npcTypeName;
            public UISprite npcAttribute;
            public UILabel[] characterBasicAbility;
            public UILabel[] characterAttackAbility;
            public UILabel[] characterDefenceAbility;
            public UILabel characterEtcAbility;
            public UIScrollView scroll;
            public GridController grid;
            public DialogSkillTooltip skillTooltip;
            public SetVanishPoint vanishPoint;
        }

        [SerializeField]
        private GUISummonableNpcInfo guiLink;

        /// <summary>
        /// Stays null until setNpc runs. getSummoneeLevel falls back to the raw summoner level
        /// while it is null.
        /// </summary>
        private EffectScriptTemplate _effectScriptTemp;

        private DataCode.Value _npcCode;
        private NpcTemplate _npcTemplate;

        private SkillGroupTemplate _comboTemplate;
        private SkillGroupTemplate _activeTemplate;

        private int _summonerLevel;     // 소환자 레벨, 소환체의 레벨로 반영되는 값.
        private int _summonSkillLevel;  // 소환체 레벨업 스킬의 스킬 레벨.

        /// <summary>
        /// Created on the first addAllSkillIcons call. It holds every icon subscribed to
        /// showSkillTooltip, so removeAllSkillIcons can unsubscribe and destroy each of them.
        /// </summary>
        private List<SummonableNpcSkillItem> skillItemIcons;

        /// <summary>
        /// Maps each character hidden on enable to its activeSelf value from before hiding, so that
        /// revertPrevLoadedCharacters can restore exactly that state.
        /// </summary>
        private Dictionary<BaseCharacter, bool> prevLoadedChars;

        /// <summary>
        /// Returns null when no avatar widget is linked, instead of throwing.
        /// </summary>
        public BaseCharacter baseCharacter
        {
            get
            {
                if (null == guiLink.showWindowAvatar)
                {
                    return null;
                }

                return guiLink.showWindowAvatar.loadedCharacter;
            }
        }

        #endregion Variable Declaration
        #region MonoBehaviour Function

        private void Awake()
        {
            // UI Viewport Camera를 설정.
            // UI Viewport Source Camera 설정시 강제로 대상 Camera의 배율로 보정해준다.
            if (null != guiLink.vanishPoint)
            {
                if (!GameManager.instance.needForceCameraRatio)
                {
                    // Under an unforced ratio the vanish point component is removed outright
                    // rather than just disabled. The second argument also allows destroying
                    // assets.
                    Object.DestroyImmediate(guiLink.vanishPoint, true);
                }
                else
                {
                    guiLink.vanishPoint.enabled = true;
                }
            }
        }

        private void OnEnable() { hidePrevLoadedCharacters(); }
        /// <summary>
        /// Restores the hidden characters before closing the tooltip. skillTooltip must be
        /// assigned, or disabling throws.
        /// </summary>
        private void OnDisable() { revertPrevLoadedCharacters(); guiLink.skillTooltip.close(); }

        #endregion MonoBehaviour Function
        #region Functions

        /// <param name="effectScriptName">P/T='P380014'</param>
        /// <param name="summonerLevel">소환자 레벨</param>
        /// <param name="summonSkillLevel">소환체(NPC) 레벨업 스킬의 레벨.</param>
        public void setNpc( string  effectScriptName,
                            int     summonerLevel,
                            int     summonSkillLevel )
        {
            this._effectScriptTemp = BaseDataTable< EffectScriptTable, EffectScriptTemplate, string >.instance.getTemplate( effectScriptName );
            // The first effect string is split on '/', and only its first segment is used. For
            // example, "12345/…" gives NPC code 12345.
            string[] dataArray = this._effectScriptTemp.getEffectString(0).Split('/');

            this._summonerLevel = summonerLevel;
            this._summonSkillLevel = summonSkillLevel;

            // Convert.ToUInt32 throws if that segment is not an unsigned number.
            this._npcCode = (DataCode.Value)System.Convert.ToUInt32(dataArray[0]);
            this._npcTemplate = BaseDataTable< NpcTable, NpcTemplate, DataCode.Value >.instance.getTemplate( _npcCode );

            // Activation comes before updateContents, so OnEnable hides the other avatars before
            // this NPC's avatar is loaded.
            setActivation(true);
            updateContents();
        }

        /// <summary>
        /// Computes summoner level + effect value 0 + (skill level − 1) × effect value 1, then
        /// truncates it to an int. For example, summoner 30, values 2 and 1.5, and skill level 3
        /// give 30 + 2 + 2 × 1.5 = 35. At skill level 1 the second value adds nothing.
        /// </summary>
        private int getSummoneeLevel()
        {
            if (null == this._effectScriptTemp )
            {
                return this._summonerLevel;
            }

            float summonerLevelScale    = this._effectScriptTemp.getEffectValue(0);  // 소환자 레벨에 더해줄 수치.
            float summonLevelUpRev      = this._effectScriptTemp.getEffectValue(1);  // 소환체 레벨업 스킬의 스킬 레벨 1에 추가할 수치.

            int summoneeLevel = (int)(this._summonerLevel + summonerLevelScale + ((_summonSkillLevel - 1) * summonLevelUpRev));

            // Negative results are raised to 1.
            if ( summoneeLevel < 0 )
            {
                summoneeLevel = 1;
            }

            return summoneeLevel;
        }

        private void addSkillIcon(  DataCode.Value      skillGroupCode,
                                    int                 index,
                                    SummonableNpcSkillItem.SkillType    skillType )
        {
            // The grid creates the row object, and the row's SummonableNpcSkillItem is configured
            // from it. Subscribing here is matched by the unsubscribe in removeSkillIcon.
            GameObject go = this.guiLink.grid.addItem( false );
            SummonableNpcSkillItem newIcon = go.GetComponent< SummonableNpcSkillItem >();
            newIcon.setSkill( skillGroupCode, index, skillType );
            newIcon.itemPressed += showSkillTooltip;
            this.skillItemIcons.Add( newIcon );
        }

        private void removeSkillIcon( SummonableNpcSkillItem item )
        {
            if( null == item )
            {
                return;
            }

            // Unsubscribes before destroying, so the icon's event no longer references this popup.
            item.itemPressed -= showSkillTooltip;

            Object.Destroy( item.gameObject );
        }

        private void removeAllSkillIcons()
        {
            int i, iend;
            for( i = 0, iend = this.skillItemIcons.Count ; i < iend ; ++i )
            {
                removeSkillIcon( this.skillItemIcons[i] );
            }

            // The list is cleared after the loop, so it only tracks icons from the current build.
            this.skillItemIcons.Clear();
        }

        /// <summary>
        /// Rebuilds the grid from scratch. The combo skill comes first with index 0, then the
        /// active skills, then the passive skills, each numbered from 1. For example, one combo,
        /// two actives and one passive give indices 0, 1, 2 and 1.
        /// </summary>
        private void addAllSkillIcons()
        {
            DataCode.Value comboSkillGroupCode = this._npcTemplate.getSupportersComboSkill();
            List< DataCode.Value > activeSkillGroupCodeList = this._npcTemplate.getAllSupporterActiveSkills();
            List< DataCode.Value > passiveSkillGroupCodeList = this._npcTemplate.getAllSupportersPassiveSkills();

            int i, iend;

            if ( null == this.skillItemIcons )
            {
                this.skillItemIcons = new List< SummonableNpcSkillItem >();
            }
            else
            {
                removeAllSkillIcons();
            }

            // A combo code equal to DataCode.Value.invaid means there is no combo, so no icon is
            // added.
            if ( ( DataCode.Value.invaid ) != comboSkillGroupCode )
            {
                addSkillIcon( comboSkillGroupCode, 0, SummonableNpcSkillItem.SkillType.Combo );
            }

            for ( i = 0, iend = activeSkillGroupCodeList.Count ; i < iend ; ++i )
            {
                addSkillIcon( activeSkillGroupCodeList[ i ], i + 1, SummonableNpcSkillItem.SkillType.Active );
            }

            for ( i = 0, iend = passiveSkillGroupCodeList.Count ; i < iend ; ++i )
            {
                addSkillIcon( passiveSkillGroupCodeList[ i ], i + 1, SummonableNpcSkillItem.SkillType.Passive );
            }

            // Background 사이즈에 맞게 리사이즈 되도록 한다.
            this.guiLink.scroll.ResetPosition();
            this.guiLink.grid.reposition();
        }


        private void updateContents()
        {
            // The type label is the sub-role string, a space, then the role string.
            guiLink.npcTypeName.text = string.Format(
                    "{0} {1}",
                    SubRoleType.getString( this._npcTemplate.subRoleType ),
                    RoleType.getString( this._npcTemplate.roleType )
                    );

            guiLink.npcTypeIcon.spriteName = ContentHelper.Supporter.getMarkByType( this._npcTemplate.roleType );
            // The attribute icon is set to the neutral element here, whatever NPC is loaded.
            guiLink.npcAttribute.spriteName = Elements.getIconName( ElementType.neutral );

            // The avatar is loaded at the computed summonee level. The stats read below come from
            // this loaded character.
            guiLink.showWindowAvatar.loadNpc(   this._npcCode,
                                                true,
                                                AllowEventType.AllRotation,
                                                false,
                                                -10000f,
                                                13,
                                                getSummoneeLevel()  );

            guiLink.showWindowAvatar.setUIViewportSourceCamera();

            #region Forced Camera Ratio

            // Picks a smaller model scale on wide screens. For example, 2400×1080 gives 2.22 ≥
            // 2.165, so the scale is 0.53, while 1920×1080 gives 1.78, so the scale is 0.6.
            if (GameManager.instance.needForceCameraRatio)
            {
                float screenWidth = (float)Screen.width;
                float screenHeight = (float)Screen.height;
                float value = screenWidth / screenHeight;
                var npc = guiLink.showWindowAvatar.loadedCharacter as Npc;
                if (value >= 2.165F)
                {
                    npc.transform.localScale = new Vector3(0.53f, 0.53f, 0.53f);
                }
                else
                {
                    npc.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                }
            }

            #endregion Forced Camera Ratio

            BaseCharacter c = guiLink.showWindowAvatar.loadedCharacter;
            // The helpers receive both the character's stats and the increased stats, and write
            // into the label arrays themselves.
            BaseStats baseStat = c.avatarStats.increasedStats();
            ContentHelper.Avatar.getTextBasicAbility(c.avatarStats, baseStat, guiLink.characterBasicAbility);
            ContentHelper.Avatar.getTextAttackAbility(c.avatarStats, baseStat, guiLink.characterAttackAbility);
            ContentHelper.Avatar.getTextDefenceAbility(c.avatarStats, baseStat, guiLink.characterDefenceAbility);
            guiLink.characterEtcAbility.text = ContentHelper.Avatar.getTextEtcAbility(c.avatarStats, baseStat);

            // The level prefix is wrapped in an NGUI colour tag, with [-] ending the colour.
            // getSummoneeLevel is evaluated again here, so it uses the same inputs as the avatar
            // load.
            guiLink.levelName.text = string.Format(   "[F8DF35FF]Lv{0}[-] {1}",
                                                        getSummoneeLevel(),
                                                        L10n.getDataCodeName( this._npcCode ) );

            // Skill icons are rebuilt last, on every updateContents call.
            addAllSkillIcons();
        }

        private void setActivation(bool activate)
        {
            this.gameObject.SetActive(activate);
        }

        /// <summary>
        /// Runs when an icon is pressed. It always passes the Active category, the summoner's level
        /// and quality 1, whatever the icon's skill type is.
        /// </summary>
        private void showSkillTooltip( SkillGroupTemplate skillGroupTemplate )
        {
            if (null == skillGroupTemplate)
            {
                return;
            }

            int qualitySummary = 1;
            this.guiLink.skillTooltip.displaySupporterSkill(    SkillCategory.Value.Active,
                                                                skillGroupTemplate,
                                                                _summonerLevel,
                                                                qualitySummary          );
            this.guiLink.skillTooltip.gameObject.SetActive(true);
        }

        private void hidePrevLoadedCharacters()
        {
            #region Forced Camera Ratio

            // Avatar hiding only applies when the camera ratio is forced.
            if (!GameManager.instance.needForceCameraRatio)
            {
                return;
            }

            #endregion Forced Camera Ratio

            if (null == this.prevLoadedChars)
            {
                this.prevLoadedChars = new Dictionary<BaseCharacter, bool>();
            }
            else
            {
                // The map is reused but cleared, so only characters hidden during this opening are
                // restored.
                this.prevLoadedChars.Clear();
            }

            // Collects every ShowWindowAvatar that Unity finds, including this popup's own. Any
            // character it has loaded at this point is hidden as well.
            ShowWindowAvatar[] atAvatars = FindObjectsOfType<ShowWindowAvatar>();

            for( int i = 0, iEnd = atAvatars.Length; i < iEnd; i++)
            {
                BaseCharacter c = atAvatars[i].loadedCharacter;
                if( null == c)
                {
                    continue;
                }

                // Add throws if two avatars hold the same character.
                this.prevLoadedChars.Add( c, c.gameObject.activeSelf );
                c.gameObject.SetActive( false );
            }
        }

        /// <summary>
        /// Sets each recorded character back to its saved active state. Entries with a null key are
        /// skipped. The map is kept here and is only cleared on the next enable.
        /// </summary>
        private void revertPrevLoadedCharacters()
        {
            #region Forced Camera Ratio

            if (!GameManager.instance.needForceCameraRatio)
            {
                return;
            }

            #endregion Forced Camera Ratio

            if( null == prevLoadedChars )
            {
                return;
            }

            Dictionary<BaseCharacter, bool>.Enumerator it = this.prevLoadedChars.GetEnumerator();

            while( it.MoveNext() )
            {
                KeyValuePair<BaseCharacter, bool> kv = it.Current;
                if( null == kv.Key )
                {
                    continue;
                }

                kv.Key.gameObject.SetActive( kv.Value );
            }
        }

        /// <summary>
        /// Deactivating the object runs OnDisable, which restores the hidden characters and closes
        /// the tooltip.
        /// </summary>
        public void gevClose()
        {
            setActivation(false);
        }
        #endregion Functions
    }
}
