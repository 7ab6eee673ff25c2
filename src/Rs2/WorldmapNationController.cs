namespace Rs2
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Map of one nation on the world map dialog: one root per region, each with a place for every
    /// stage button. Only the region of the selected stage is shown, unless all regions are turned
    /// on.
    /// </summary>
    public class WorldmapNationController : MonoBehaviour
    {
        private const int StagesPerRegion = 7;

        [Serializable]
        private struct GUIRegion
        {
            public GameObject root;
            public GameObject[] stagePoints;
        }

        [SerializeField]
        private GUIRegion[] regions;
        [SerializeField]
        private GameObject tutorialStagePoint;

        private DialogWorldMap _worldMap;

        /// <summary>
        /// Lays the stage buttons of the selected nation and difficulty on their places and shows
        /// the region of the selected stage.
        /// </summary>
        public void setInfomations(DialogWorldMap worldMap)
        {
            _worldMap = worldMap;
            MapConfig config = worldMap.mapConfig;
            short regionCount = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getAllRegionCount(config.nation);

            for (int i = 0; i < regions.Length; i++)
            {
                int region = i + 1;
                regions[i].root.SetActive(region == config.region);
                if (region > regionCount)
                {
                    continue;
                }

                GameObject[] stagePoints = regions[i].stagePoints;
                for (int j = 0; j < stagePoints.Length && j < StagesPerRegion; j++)
                {
                    int stage = j + 1;
                    // Buttons are keyed by (region - 1) * 7 + (stage - 1), the key the boss
                    // tooltip looks them up by.
                    int index = (region - 1) * StagesPerRegion + (stage - 1);
                    WorldMapStageButton stageButton = worldMap.getStageButton(region, stage, index);
                    setParent(stageButton.transform, stagePoints[j].transform);
                    stageButton.gameObject.SetActive(true);
                    stageButton.updateContents(config, worldMap.nextStageCode);
                }
            }

            // The tutorial stage sits on the first nation's map only.
            if (tutorialStagePoint != null && config.nation == StageNation.First)
            {
                WorldMapStageButton tutorialButton = worldMap.getTutorialStageButton();
                setParent(tutorialButton.transform, tutorialStagePoint.transform);
                tutorialButton.updateContents_Tutorial();
            }

            worldMap.updateRegionState(config.region);
        }

        public void setActiveAllRegion(bool value)
        {
            for (int i = 0; i < regions.Length; i++)
            {
                regions[i].root.SetActive(value);
            }
        }

        public void gevPrevRegion()
        {
            if (_worldMap == null || _worldMap.mapConfig == null)
            {
                return;
            }
            MapConfig config = _worldMap.mapConfig;
            // Only regions of this nation; the nation arrows of the dialog cross nations.
            if (config.region <= 1)
            {
                return;
            }
            config.region = (byte)(config.region - 1);
            config.stage = 1;
            setInfomations(_worldMap);
        }

        public void gevNextRegion()
        {
            if (_worldMap == null || _worldMap.mapConfig == null)
            {
                return;
            }
            MapConfig config = _worldMap.mapConfig;
            short regionCount = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getAllRegionCount(config.nation);
            if (config.region >= regionCount)
            {
                return;
            }
            config.region = (byte)(config.region + 1);
            config.stage = 1;
            setInfomations(_worldMap);
        }

        private void setParent(Transform child, Transform parent)
        {
            child.parent = parent;
            child.localPosition = Vector.zero3;
            child.localRotation = Rotation.identity;
            child.localScale = Vector.one3;
        }
    }
}
