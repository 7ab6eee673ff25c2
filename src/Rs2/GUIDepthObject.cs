/*
 * Registers this GUI object with the DialogBaseOrderController singleton when it is enabled, and
 * removes it when it is disabled or destroyed, raising pushEvent and popEvent around those calls.
 * activate hides the object either by toggling it or by zeroing its scale. closeGUIObject lets
 * closeEvent take the place of plain deactivation.
 */
using System;
using UnityEngine;

namespace Rs2
{
	public class GUIDepthObject : MonoBehaviour
	{
		public event Action pushEvent;

		public event Action popEvent;

		public Action closeEvent;

		public bool doNotClosePrevObject;

		public bool activateByScale;

		private Vector3 _oldLocalScale;

		private void Awake()
		{
			// Captures the starting scale so that activate(true) has a value to restore even if
			// activate(false) never ran.
			_oldLocalScale = base.transform.localScale;
		}

		private void OnEnable()
		{
			// pushEvent fires only when the controller exists and accepts the push, but popEvent
			// fires whether or not the controller exists.
			if (Singleton<DialogBaseOrderController>.hasInstance() && Singleton<DialogBaseOrderController>.instance.pushGUIPopup(this) && this.pushEvent != null)
			{
				this.pushEvent();
			}
		}

		private void OnDisable()
		{
			if (this.popEvent != null)
			{
				this.popEvent();
			}
			if (Singleton<DialogBaseOrderController>.hasInstance())
			{
				Singleton<DialogBaseOrderController>.instance.popGUIPopup(this);
			}
		}

		private void OnDestroy()
		{
			if (this.popEvent != null)
			{
				this.popEvent();
			}
			if (Singleton<DialogBaseOrderController>.hasInstance())
			{
				Singleton<DialogBaseOrderController>.instance.popGUIPopup(this);
			}
		}

		public void activate(bool on)
		{
			// In scale mode the GameObject stays active, so OnEnable and OnDisable do not run and
			// the controller is neither pushed nor popped.
			if (activateByScale)
			{
				if (on)
				{
					base.transform.localScale = _oldLocalScale;
					return;
				}
				// The current scale is saved before shrinking, unless already shrunk, so a later
				// activate(true) restores whatever scale was set while visible.
				if (base.transform.localScale != Vector.zero3)
				{
					_oldLocalScale = base.transform.localScale;
				}
				base.transform.localScale = Vector.zero3;
			}
			else
			{
				base.gameObject.SetActive(on);
			}
		}

		public void closeGUIObject()
		{
			if (closeEvent != null)
			{
				closeEvent();
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}
	}
}
