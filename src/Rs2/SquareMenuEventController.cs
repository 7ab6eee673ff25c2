/*
 * Spawns one menu object per configured entry under that entry's anchor, and keeps the spawned
 * objects that carry a SquareMenuObject so the show and hide helpers can pass calls on to them.
 * createMenuIcons must run first, because both helpers work only on the objects it stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// Inspector data for one menu object: the anchor it is parented to, its local scale, and the
    /// trigger, state and head-message flag passed to SquareMenuObject.initialize.
    /// </summary>
    [Serializable]
    public class SquareMenuObjectGenInfo
    {
        public Vector3 scale;
        public GameObject generatePos;
        public AreaTrigger areaTrigger;
        public SquareMenuState state;
        public bool hideHeadMessage;
    }

    public class SquareMenuEventController : MonoBehaviour
    {
        [SerializeField] private SquareMenuObjectGenInfo[] menuObjectGenInfos;
        [SerializeField] private GameObject menuHeadMessagePrefab;

        private List<SquareMenuObject> _squareMenuObjects = new List<SquareMenuObject>();

        public void createMenuIcons()
        {
            // Without a SquareManager instance nothing is spawned, so the list stays empty and
            // both helpers then do nothing.
            if (!SquareManager.hasInstance())
                return;

            for (int i = 0, size = menuObjectGenInfos.Length; i < size; ++i)
            {
                var info = menuObjectGenInfos[i];
                var parent = info.generatePos.transform;

                var prefab = MonoSingleton<ResourceManager>.instance.loadSquareNpcPrefab("o_menuObject");
                var go = Unity.instantiate(prefab, parent);
                // The clone takes its anchor's name, so several spawned menu objects can be told
                // apart in the hierarchy.
                go.name = info.generatePos.name;
                go.transform.localScale = info.scale;

                var menuObject = go.GetComponent<SquareMenuObject>();
                if (null != menuObject)
                {
                    menuObject.initialize(info.areaTrigger, menuHeadMessagePrefab, info.state, info.hideHeadMessage);
                    _squareMenuObjects.Add(menuObject);
                }
            }
        }

        public void showHeadMessageHelper()
        {
            for (int i = 0, size = _squareMenuObjects.Count; i < size; ++i)
                _squareMenuObjects[i].showHeadMessageHelper();
        }

        public void hideHeadMessageHelper()
        {
            for (int i = 0, size = _squareMenuObjects.Count; i < size; ++i)
                _squareMenuObjects[i].hideHeadMessageHelper();
        }
    }
}
