/*
 * Keeps a list of item objects under this object. Items are created from a prefab array and
 * parented here, looked up by child index, and destroyed one at a time or all at once. After each
 * change the attached UITable, when there is one, is asked to lay them out again. Awake caches the
 * transform and table, and disabling the object clears every item.
 */
using UnityEngine;
using Rs2;

namespace Rs2
{
    public class TableController : MonoBehaviour
    {
        /// <summary>
        /// Prefabs are chosen by the index given to addItem, so an index outside this array throws.
        /// </summary>
        [SerializeField]
        GameObject[] itemPrefabObjects;

        private UITable _table;
        private Transform _transform;

        public GameObject[] prefabObjects
        {
            get { return itemPrefabObjects; }
        }
        public int childCounts
        {
            get { return _transform.childCount; }
        }

        void Awake()
        {
            _transform = transform;
            _table = GetComponent<UITable>();
            Unity.setHierarchyCapacity(_transform, 256);
        }

        private void OnDisable()
        {
            removeAllItem();
        }

        /// <summary>
        /// Index 0 by default; pass withReposition false when adding many items, then call
        /// reposition once at the end.
        /// </summary>
        public GameObject addItem(int index = 0, bool withReposition = true)
        {
            // Set again here so adding works even when Awake has not run yet, such as on an object
            // that was never active.
            _transform = transform;
            GameObject itemObj = Unity.instantiate(itemPrefabObjects[index], _transform);
            if (withReposition)
            {
                reposition();
            }
            return itemObj;
        }

        public GameObject getChildObjectInItem(GameObject source, string strName)
        {
            // The array includes source itself and, by Unity's default, only active descendants,
            // so the first match in that order wins.
            Transform[] trarr = source.GetComponentsInChildren<Transform>();
            int count = trarr.Length;
            int i;
            for (i = 0; i < count; i++)
            {
                Transform tr = trarr[i];
                if (tr.name == strName)
                {
                    return tr.gameObject;
                }
            }
            return null;
        }

        public GameObject getItemObject(int index)
        {
            // Out-of-range indexes give null rather than throwing, which lets removeAt skip them.
            if (index < 0)
                return null;
            if (index >= _transform.childCount)
                return null;
            return _transform.GetChild(index).gameObject;
        }
        //---------------------- remove ------------------------------

        public void removeAt(int index)
        {
            GameObject child = getItemObject(index);
            if (child != null)
            {
                // Detached first because Destroy only takes effect later; this drops the child
                // from childCount before reposition runs.
                child.transform.parent = null;
                Object.Destroy(child);
            }
            reposition();
        }
        public void removeAllItem()
        {
            // Null until Awake or addItem has run, so clearing an uninitialised table does
            // nothing.
            if (null == _transform)
                return;

            if (_transform.childCount <= 0)
                return;

            // Runs backwards so GetChild(i) stays valid while detached children leave the list.
            for (int i = _transform.childCount - 1; i >= 0; i--)
            {
                Transform t = _transform.GetChild(i);
                // During OnDisable the object is no longer active in the hierarchy, so children
                // are destroyed in place without being detached.
                if (gameObject.activeInHierarchy)
                    t.parent = null;
                Object.Destroy(t.gameObject);
            }

            reposition();
        }
        
        public void reposition()
        {
            if (_table)
            {
                _table.Reposition();
            }
        }
    }
}//Rs2
