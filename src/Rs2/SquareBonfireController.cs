/*
 * Spawns one bonfire object for each configured generation entry, 0.2 seconds apart, and lights
 * them from campfire lists by slot number. setFire applies a list at once when bonfires already
 * exist. Otherwise it stores the list as pending and starts the spawn coroutine, which applies the
 * pending list when it finishes. Slot n maps to _squareBonfires[n-1], and slots outside 1..Count
 * are ignored. Disabling or destroying the component stops the coroutine and clears its handle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{
    [System.Serializable]
    public class SquareBonfireGenInfo
    {
        public string prefabName;
        public Vector3 scale;
        public GameObject generatePos;
        public AreaTrigger areaTrigger;
    }

    public class SquareBonfireController : MonoBehaviour
    {
        [SerializeField] private SquareBonfireGenInfo[] bonfireGenInfos;
        [SerializeField] private GameObject bonfireHeadMessagePrefab;

        private List<SquareBonfire> _squareBonfires = new List<SquareBonfire>();
        public List<SquareBonfire> squareBonfires { get { return _squareBonfires; } }

        private Coroutine _doSpawnSquareEventBonfiresCoroutine = null;
        /// <summary>
        /// Holds the list that setFireList applies once spawning finishes.
        /// </summary>
        private CampfireList _pendingCampfireList = null;


        void OnDisable()
        {
            if (_doSpawnSquareEventBonfiresCoroutine != null)
                StopCoroutine(_doSpawnSquareEventBonfiresCoroutine);
            
            _doSpawnSquareEventBonfiresCoroutine = null;
        }


        void OnDestroy()
        {
            if (_doSpawnSquareEventBonfiresCoroutine != null)
                StopCoroutine(_doSpawnSquareEventBonfiresCoroutine);
            
            _doSpawnSquareEventBonfiresCoroutine = null;
        }


        public void setFire(CampfireList campfireList)
        {
            if (_squareBonfires.Count > 0)
            {
                setFireList(campfireList);
            }
            else
            {
                // A later call made during spawning overwrites this, so only the newest list is
                // applied at the end.
                _pendingCampfireList = campfireList;
                // The null check keeps a second spawn coroutine from starting while one is
                // running.
                if (_doSpawnSquareEventBonfiresCoroutine == null)
                    _doSpawnSquareEventBonfiresCoroutine = StartCoroutine(doSpawnSquareEventBonfires(campfireList));
            }
        }


        /// <summary>
        /// Differs from removeFires only in passing true to extinguishFire.
        /// </summary>
        public void deactiveFires()
        {
            for (int i = 0; i < _squareBonfires.Count; ++i)
            {
                _squareBonfires[i].extinguishFire(true);
            }
        }


        public void removeFires()
        {
            for (int i = 0; i < _squareBonfires.Count; ++i)
            {
                _squareBonfires[i].extinguishFire(false);
            }
        }


        public void addFire(CampfireInfo campfireInfo)
        {
            if (campfireInfo == null)
                return;

            int index = campfireInfo.slot;

            // The slot is 1-based, so with 5 bonfires slot 5 lights index 4, while slot 0 or 6 is
            // dropped.
            if (index <= 0 || index > _squareBonfires.Count)
                return;
            
            _squareBonfires[index - 1].makeFire(campfireInfo);
        }


        public void setFireList(CampfireList campfireList)
        {
            if (campfireList == null || campfireList.list == null)
                return;

            // Every bonfire is extinguished first, so afterwards only slots named in the list
            // receive makeFire.
            removeFires();
            for (int i = 0; i < campfireList.list.Count; i++)
            {
                if (campfireList.list[i].slot <= 0 || campfireList.list[i].slot > _squareBonfires.Count)
                    continue;
                
                _squareBonfires[campfireList.list[i].slot - 1].makeFire(campfireList.list[i]);
            }
        }


        private IEnumerator doSpawnSquareEventBonfires(CampfireList campfireList)
        {
            // Spawning starts from an empty list, so bonfires tracked earlier are dropped.
            _squareBonfires.Clear();

            WaitForSeconds spawnPeriod = new WaitForSeconds(0.2f);

            SquareBonfireGenInfo genInfo = null;
            int bonfireGenInfosCount = bonfireGenInfos.Length;

            for (int i = 0; i < bonfireGenInfosCount; ++i)
            {
                // The wait comes before each spawn, so the first bonfire appears 0.2 seconds in.
                yield return spawnPeriod;

                // If there is no SquareManager instance, spawning stops early. Clearing the handle
                // lets a later setFire start spawning again.
                if (MonoSingleton<SquareManager>.hasInstance() == false)
                {
                    StopCoroutine(_doSpawnSquareEventBonfiresCoroutine);
                    _doSpawnSquareEventBonfiresCoroutine = null;
                    yield break;
                }

                genInfo = bonfireGenInfos[i];

                Transform parentTransform = genInfo.generatePos.transform;

                GameObject prefab = MonoSingleton<ResourceManager>.instance.loadSquareNpcPrefab(genInfo.prefabName);

                GameObject bonfire = Unity.instantiate(prefab, parentTransform);

                // Names are numbered from 1, matching the slot passed to initialize.
                bonfire.name = "bonfireObj_" + (i + 1);
                bonfire.transform.localScale = genInfo.scale;

                SquareBonfire squareBonfire = bonfire.GetComponent<SquareBonfire>();

                // An object without a SquareBonfire component stays in the scene but is not
                // tracked.
                if (null != squareBonfire)
                {
                    squareBonfire.initialize((byte)(i + 1), genInfo.areaTrigger, bonfireHeadMessagePrefab);
                    _squareBonfires.Add(squareBonfire);
                }
            }
            _doSpawnSquareEventBonfiresCoroutine = null;
            // This applies the pending list rather than the coroutine's argument, so the latest
            // setFire call wins.
            setFireList(_pendingCampfireList);
        }
    }
}
