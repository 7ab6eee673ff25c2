/*
 * Reports a click on a grid item to subscribers as the item's position among its siblings, or does
 * nothing when no one subscribes. itemIndex is computed once in Start and is not updated if
 * siblings are later reordered or removed.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Rs2 {
	public class GridItemClick : MonoBehaviour {
		public delegate void CallbackDelegate( int index );

		CallbackDelegate _eventClicked;

		public event CallbackDelegate eventClicked {
			add {
				CallbackDelegate oldValue;
				CallbackDelegate newValue = _eventClicked;
				do {
					oldValue = newValue;
					newValue = System.Threading.Interlocked.CompareExchange(ref _eventClicked, oldValue + value, oldValue);
				} while ( newValue != oldValue );
			}
			remove {
				CallbackDelegate oldValue;
				CallbackDelegate newValue = _eventClicked;
				do {
					oldValue = newValue;
					newValue = System.Threading.Interlocked.CompareExchange(ref _eventClicked, oldValue - value, oldValue);
				} while ( newValue != oldValue );
			}
		}

		public int itemIndex { get; private set; }

		void Start() {
			itemIndex = 0;
			Transform parent = transform.parent;
			int count = parent.childCount;
			for ( int i = 0; i < count; i++ ) {
				Transform child = parent.GetChild( i );
				if ( child == transform ) {
					break;
				}

				// Set after each earlier sibling, so it ends at this object's index; e.g. as the
				// third child the loop sets 1, then 2, and breaks at i = 2.
				itemIndex = i + 1;
			}
		}

		public void OnClick() {
			if ( _eventClicked != null )
				_eventClicked.Invoke( itemIndex );
		}
	}
}
