namespace Rs2
{
    using System;
    using UnityEngine;

    /// <summary>
    /// One stage on a world map or on the daily dungeon map. A tap asks for the stage panel; a
    /// press held on the button shows the stage boss and releasing it hides the boss again.
    /// </summary>
    public class WorldMapStageButton : MonoBehaviour
    {
        [SerializeField]
        private UILabel stageName;
        [SerializeField]
        private GameObject clearedMark;
        [SerializeField]
        private GameObject lockIcon;
        [SerializeField]
        private GameObject bossIcon;
        [SerializeField]
        private GameObject avatarMarker;

        public event Action<DataCode.Value> eventSelectStage;
        public event Action<DataCode.Value> eventSelectBoss;
        public event Action eventReleaseBoss;
        public event Action<ElementType, int> eventSelectStage_daily;
        public event Action<ElementType, int> eventSelectBoss_daily;

        private byte _region;
        private byte _stage;
        private bool _isTutorial;
        private bool _isDailyDungeon;
        private ElementType _elementType;
        private int _dailyStageIndex;
        private DataCode.Value _sceneCode = DataCode.Value.Invalid;

        public DataCode.Value sceneCode
        {
            get { return _sceneCode; }
        }

        /// <summary>
        /// A scenario stage button; which nation and difficulty it opens is set by updateContents.
        /// </summary>
        public void initialize(int region, int stage)
        {
            _region = (byte)region;
            _stage = (byte)stage;
            _isTutorial = false;
            _isDailyDungeon = false;
            stageName.text = string.Format("{0}-{1}", region, stage);
        }

        public void initialize_Tutorial()
        {
            _isTutorial = true;
            _isDailyDungeon = false;
            _sceneCode = PropertyTable.tutorialSceneCode;
        }

        public void updateContents_Tutorial()
        {
            stageName.text = L10n.getDataCodeName(_sceneCode);
            activate(clearedMark, Singleton<Account>.instance.activeAvatar.isClearedStageBySceneCode(_sceneCode));
            activate(lockIcon, false);
            activate(bossIcon, false);
            activate(avatarMarker, false);
        }

        /// <summary>
        /// Points the button at its stage in config's nation and difficulty. A stage after
        /// nextStageCode is shown locked, and the avatar stands on nextStageCode itself.
        /// </summary>
        public void updateContents(MapConfig config, DataCode.Value nextStageCode)
        {
            if (_isTutorial || _isDailyDungeon)
            {
                return;
            }

            _sceneCode = SceneCode.makeSceneCode(config.nation, _region, _stage, config.difficulty);
            var avatar = Singleton<Account>.instance.activeAvatar;
            bool isCleared = avatar.isClearedStageBySceneCode(_sceneCode);
            activate(clearedMark, isCleared);
            activate(lockIcon, !isCleared && isAfter(_sceneCode, nextStageCode));
            activate(avatarMarker, _sceneCode == nextStageCode);

            SceneTemplate template = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(_sceneCode);
            activate(bossIcon, template != null && template.bossNpcCode != DataCode.Value.Invalid);
        }

        /// <summary>
        /// A stage of the daily dungeon of elementType; stageIndex counts from 0 and the label
        /// from 1.
        /// </summary>
        public void setDailyDungeonButton(ElementType elementType, int stageIndex)
        {
            _isDailyDungeon = true;
            _isTutorial = false;
            _elementType = elementType;
            _dailyStageIndex = stageIndex;
            _sceneCode = DataCode.Value.Invalid;
            stageName.text = (stageIndex + 1).ToString();
            activate(clearedMark, false);
            activate(lockIcon, false);
        }

        public void activateAvatar(bool on)
        {
            activate(avatarMarker, on);
        }

        public void activateBoss(bool on)
        {
            activate(bossIcon, on);
        }

        /// <summary>
        /// NGUI sends this on a tap of the button.
        /// </summary>
        private void OnClick()
        {
            if (_isDailyDungeon)
            {
                if (eventSelectStage_daily != null)
                {
                    eventSelectStage_daily(_elementType, _dailyStageIndex);
                }
                return;
            }

            if (eventSelectStage != null)
            {
                eventSelectStage(_sceneCode);
            }
        }

        /// <summary>
        /// NGUI sends this when the button is pressed and when it is released.
        /// </summary>
        private void OnPress(bool isPressed)
        {
            if (!isPressed)
            {
                if (eventReleaseBoss != null)
                {
                    eventReleaseBoss();
                }
                return;
            }

            if (_isDailyDungeon)
            {
                if (eventSelectBoss_daily != null)
                {
                    eventSelectBoss_daily(_elementType, _dailyStageIndex);
                }
                return;
            }

            if (eventSelectBoss != null)
            {
                eventSelectBoss(_sceneCode);
            }
        }

        /// <summary>
        /// Compares by nation, region, stage, then difficulty, the order stages are played in.
        /// </summary>
        private static bool isAfter(DataCode.Value sceneCode, DataCode.Value nextStageCode)
        {
            if (!SceneCode.isValid(nextStageCode))
            {
                return false;
            }
            if (SceneCode.getNation(sceneCode) != SceneCode.getNation(nextStageCode))
            {
                return SceneCode.getNation(sceneCode) > SceneCode.getNation(nextStageCode);
            }
            if (SceneCode.getRegion(sceneCode) != SceneCode.getRegion(nextStageCode))
            {
                return SceneCode.getRegion(sceneCode) > SceneCode.getRegion(nextStageCode);
            }
            if (SceneCode.getIndex(sceneCode) != SceneCode.getIndex(nextStageCode))
            {
                return SceneCode.getIndex(sceneCode) > SceneCode.getIndex(nextStageCode);
            }
            return SceneCode.getDifficulty(sceneCode) > SceneCode.getDifficulty(nextStageCode);
        }

        private static void activate(GameObject target, bool on)
        {
            if (target != null)
            {
                target.SetActive(on);
            }
        }
    }
}
