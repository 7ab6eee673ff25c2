/*
 * Loads the unit image-board popup prefab once during Init, attaches it under this singleton's
 * object at local origin, and keeps its Four33UnitForumPopup component. Calls to open are
 * forwarded to that popup, so Init must have run and found the component first.
 */
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// 画像掲示板
    /// </summary>
    public class Four33UnitForum : MonoSingleton<Four33UnitForum>
    {
        /// <summary>
        /// Popup found in the loaded prefab's hierarchy; it stays null until loadPrefab runs or if
        /// the prefab has no such component.
        /// </summary>
        private Four33UnitForumPopup _unitforumPopup;

        public override void Init()
        {
            loadPrefab();
        }

        /// <summary>
        /// 画像掲示板を開く
        /// </summary>
        /// <param name="unitCode">Unit.code</param>
        /// <param name="type">画像掲示板種別</param>
        public void open( DataCode.Value unitCode, Rs2.UnitforumType type )
        {
            // If no popup is held, the request is ignored silently.
            if ( _unitforumPopup != null )
            {
                _unitforumPopup.open( unitCode, type );
            }
        }

        /// <summary>
        /// prefab読み込み
        /// </summary>
        private void loadPrefab()
        {
            // The null check keeps repeated Init calls from loading and attaching a second copy of
            // the prefab.
            if ( _unitforumPopup == null )
            {
                GameObject popupObject = MonoSingleton<ResourceManager>.instance.loadGui( "dormenia_unitforum" );
                popupObject.transform.parent    = gameObject.transform;
                popupObject.transform.localPosition = Vector.zero3;
                // GetComponentInChildren searches the root object too, so the component may sit on
                // the prefab root or any descendant.
                _unitforumPopup = popupObject.GetComponentInChildren<Four33UnitForumPopup>();
            }
        }

    }
}
