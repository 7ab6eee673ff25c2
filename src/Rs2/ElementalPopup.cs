/*
 * On gevClose, notifies every close subscriber and then destroys its own game object. A no-op
 * default delegate lets that call skip a null check, and subscriptions change the handler list
 * through a compare-and-swap loop.
 */
using UnityEngine;
using System;

namespace Rs2 {
	public class ElementalPopup : MonoBehaviour {
		private static readonly Action dummyClosePressed = delegate {
		};
		private Action _eventClosePressed = dummyClosePressed;

		public event Action eventClosePressed {
			add {
				var newValue = _eventClosePressed;
				var oldValue = default(Action);
				do {
					oldValue = newValue;
					// Retries if another thread swapped the field between the read and the
					// exchange.
					newValue = System.Threading.Interlocked.CompareExchange(ref _eventClosePressed, oldValue + value, oldValue);
				} while (newValue != oldValue);
			}
			remove {
				var newValue = _eventClosePressed;
				var oldValue = default(Action);
				do {
					oldValue = newValue;
					newValue = System.Threading.Interlocked.CompareExchange(ref _eventClosePressed, oldValue - value, oldValue);
				} while (newValue != oldValue);
			}
		}

		public void gevClose() {
			_eventClosePressed();
			GameObject.Destroy(gameObject);
		}
	}
}
