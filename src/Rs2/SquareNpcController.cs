/*
 * Spawns the square's event NPCs one at a time from inspector data and registers each one by event
 * type, so callers can switch its icon, exclamation mark and trigger collider through that lookup.
 * Spawning runs as a coroutine that sets spawnedSquareNpcs when it finishes. The quest-flag update
 * waits on that flag, while getSquareNpc and the icon and collider calls act only on NPCs already
 * registered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// Setup data for one NPC: the event it serves, the prefab loaded by name, its scale, the
    /// anchor it is parented to and its area trigger.
    /// </summary>
    [System.Serializable]
    public class SquareNpcGenInfo
    {
        public SquareEventType eventType;
        public uint npcCode;
        public string prefabName;
        public Vector3 scale;
        public GameObject generatePos;
        public AreaTrigger areaTrigger;
    }

    public class SquareNpcsController : MonoBehaviour
    {
        [SerializeField] private SquareNpcGenInfo[] npcGenInfos;
        [SerializeField] private GameObject squareNpcHeadMessagePrefab;
        [SerializeField] private GameObject squareNpcHeadMessageAlwaysPopPrefab;

        /// <summary>
        /// Filled only during spawning and keyed by event type; types outside the range from zero
        /// up to Boundary are never added.
        /// </summary>
        private Dictionary<SquareEventType, SquareNpc> squareEventNpcs = new Dictionary<SquareEventType, SquareNpc>();
        /// <summary>
        /// Set when the spawn loop finishes; waitAndUpdateQuestNewFlags polls it.
        /// </summary>
        private bool spawnedSquareNpcs;

        public void spawnSquareEventNpcs()
        {
            StartCoroutine(doSpawnSquareEventNpcs());
        }

        public SquareNpc getSquareNpc(SquareEventType eventType)
        {
            // Returns null for a type that spawning has not reached yet or that was never
            // registered.
            if (!(squareEventNpcs.ContainsKey(eventType)))
                return null;

            return squareEventNpcs[eventType];
        }

        public SquareNpcGenInfo getSquareNpcGenInfo(SquareEventType eventType)
        {
            for (int i = 0;  i < npcGenInfos.Length; ++i)
            {
                if (npcGenInfos[i].eventType == eventType)
                    return npcGenInfos[i];
            }

            return null;
        }

        public void resetAllCollider()
        {
            foreach (var obj in squareEventNpcs)
                obj.Value.enableTriggerCollider(false);
        }

        public void updateQuestNewFlags()
        {
            StartCoroutine(waitAndUpdateQuestNewFlags());
        }

        /// <summary>
        /// These five types are the ones given the always-pop head message prefab in initializeNpc;
        /// types not yet spawned are skipped.
        /// </summary>
        public void showNpcIconAlwaysPopup(bool show)
        {
            showIcon(SquareEventType.EventShop, show);
            showIcon(SquareEventType.Compose, show);
            showIcon(SquareEventType.NormalEquipmentShop, show);
            showIcon(SquareEventType.FishShop, show);
            showIcon(SquareEventType.LedendaryEquipmentShop, show);
        }

        private IEnumerator doSpawnSquareEventNpcs()
        {
            // The delay comes before each NPC, so five entries take about one second before
            // spawnedSquareNpcs turns true.
            var wfs = new WaitForSeconds(0.2f);
            {
                for (int i = 0; i < npcGenInfos.Length; ++i)
                {
                    yield return wfs;

                    var info = npcGenInfos[i];
                    var parent = info.generatePos.transform;

                    var prefab = MonoSingleton<ResourceManager>.instance.loadSquareNpcPrefab(info.prefabName);
                    var go = Unity.instantiate(prefab, parent);
                    go.transform.localScale = info.scale;

                    var npc = go.GetComponent<SquareNpc>();

                    // A clone without a SquareNpc component stays in the scene but is neither
                    // initialized nor registered.
                    if (null != npc)
                        initializeNpc(npc, info);
                }

                spawnedSquareNpcs = true;
            }
        }

        private void initializeNpc(SquareNpc npc, SquareNpcGenInfo info)
        {
            // Shop and compose NPCs get the always-pop head message prefab; every other type gets
            // the normal one.
            if(info.eventType == SquareEventType.Compose
                || info.eventType == SquareEventType.NormalEquipmentShop
                || info.eventType == SquareEventType.EventShop
                || info.eventType == SquareEventType.FishShop
                || info.eventType == SquareEventType.LedendaryEquipmentShop)
            {
                npc.initialize(info.eventType, info.areaTrigger, squareNpcHeadMessageAlwaysPopPrefab);
            }
            else
            npc.initialize(info.eventType, info.areaTrigger, squareNpcHeadMessagePrefab);

            // Dictionary.Add throws on a repeated key, so each event type in this range may appear
            // at most once in npcGenInfos.
            if (info.eventType >= 0 && info.eventType < SquareEventType.Boundary)
                squareEventNpcs.Add(info.eventType, npc);
        }

        private IEnumerator waitAndUpdateQuestNewFlags()
        {
            var wfs = new WaitForSeconds(0.5f);
            {
                // When called before or during spawning, this checks again every half second until
                // the spawn loop has finished.
                while (!spawnedSquareNpcs)
                    yield return wfs;

                var questMgr = Singleton<Account>.instance.questMgr;
                if (null != questMgr)
                {
                    // The daily quest mark shows for a new or a cleared town quest; the job change
                    // mark likewise covers a pending job change quest or any of the three cleared
                    // job quest kinds.
                    showExclamationMark(SquareEventType.DailyQuest, questMgr.hasNewTownQuest || questMgr.hasClearQuest(QuestType.TownQuest));
                    showExclamationMark(SquareEventType.ChallengeQuest, questMgr.hasClearQuest(QuestType.ChallengeQuest));
                    showExclamationMark(SquareEventType.JobChangeQuest, (questMgr.hasJobChangeQuest || 
                                                                         questMgr.hasClearQuest(QuestType.JobQuest1) ||
                                                                         questMgr.hasClearQuest(QuestType.JobQuest2) ||
                                                                         questMgr.hasClearQuest(QuestType.JobQuest3)));               
                    showExclamationMark(SquareEventType.EventQuest, Singleton<Account>.instance.seasonBundleController.hasNewSeasonBundle);
                }

                // The achievement mark is updated even when questMgr is null.
                showExclamationMark(SquareEventType.Achievement, Singleton<Account>.instance.achieveMgr.isClearedAchievements());
            }
        }

        private void showExclamationMark(SquareEventType eventType, bool show)
        {
            if (!(squareEventNpcs.ContainsKey(eventType)))
                return;

            squareEventNpcs[eventType].showExclamationMark(show);
        }

        private void showIcon(SquareEventType eventType, bool show)
        {
            if (!(squareEventNpcs.ContainsKey(eventType)))
                return;

            squareEventNpcs[eventType].showIcon(show);
        }
    }

    /// <summary>
    /// Compares event types by plain enum equality and hashes them with the enum's own hash code.
    /// </summary>
    public class SquareEventTypeComparer : IEqualityComparer<SquareEventType>
    {
        public virtual bool Equals(SquareEventType x, SquareEventType y)
        {
            return (x == y);
        }

        public virtual int GetHashCode(SquareEventType obj)
        {
            return obj.GetHashCode();
        }
    }
}
