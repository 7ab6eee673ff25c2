/*
 * Keeps copies of a template object as children of this transform and lays them out through an
 * attached UIGrid. The template is set in the inspector or loaded by name in Awake. Items are
 * addressed by child index, and disabling the component destroys every child.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Rs2 {
	public class GridController : MonoBehaviour {
		private UIGrid _grid;

		public GameObject item;
		[SerializeField] string itemPrefabName;
		Transform _transform;

		public UIGrid grid {
			get {
				return _grid;
			}
			private set {
				_grid = value;
			}
		}

		private void Awake() {
			_transform = transform;

			grid = GetComponent<UIGrid>();

			// The inspector reference wins; the prefab name is only a fallback.
			if ( item == null ) {
				if ( !string.IsNullOrEmpty( itemPrefabName ) ) {
					item = MonoSingleton<ResourceManager>.instance.loadGuiPrefab( itemPrefabName );
				}
			}

			Unity.setHierarchyCapacity( _transform, 256 );
		}

		void OnDisable() {
			removeAllItem();
		}

		public GameObject addItem( bool shouldReposit = true ) {
			// Re-caches the transform so adding works even before Awake has run.
			_transform = transform;
			GameObject itemObject = Unity.instantiate( item, _transform );
			if ( shouldReposit ) {
				reposition();
			}

			return itemObject;
		}

		public GameObject getChildObjectInItem( GameObject source, string strName ) {
			var transforms = source.GetComponentsInChildren<Transform>();
			for ( int i = 0, count = transforms.Length; i < count; i++ ) {
				var childTransform = transforms[i];
				if ( childTransform.name == strName ) {
					return childTransform.gameObject;
				}
			}

			return null;
		}

		public GameObject getItemObject( int index ) {
			if ( index < 0 || index >= _transform.childCount ) {
				return null;
			}

			GameObject ret = _transform.GetChild( index ).gameObject;
			return ret;
		}

		public int getItemCount() {
			return _transform.childCount;
		}

		public void removeAt( int index ) {
			GameObject target = getItemObject( index );
			if ( target != null ) {
				target.SetActive( false );
				// Destroy takes effect only at the end of the frame, so detaching first removes
				// the item from childCount at once for the reposition and later index lookups.
				target.transform.parent = null;
				Destroy( target );
			}

			reposition();
		}

		public void removeAllItem() {
			if ( _transform == null )
				return;

			if ( _transform.childCount <= 0 )
				return;

			// Walks backwards because detaching shifts later indices; when this object is
			// inactive, children are destroyed without being detached.
			for ( int i = _transform.childCount - 1; i >= 0; i-- ) {
				Transform child = _transform.GetChild( i );

				if ( gameObject.activeInHierarchy ) {
					child.gameObject.SetActive( false );
					child.parent = null;
				}

				Destroy( child.gameObject );
			}

			reposition();
		}

		public void reposition() {
			if ( grid != null ) {
				grid.Reposition();
			}
		}

		public void sortByName( bool isAscending ) {
			Unity.sortChildrenByName( _transform, isAscending );
		}
	}
}
