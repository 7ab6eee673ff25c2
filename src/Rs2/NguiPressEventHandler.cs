/*
 * Forwards NGUI press and release events to the HUD controller's grab-pressed and grab-released
 * handlers.
 */
using UnityEngine;

namespace Rs2
{
	public class NguiPressEventHandler : MonoBehaviour
	{
		void OnPress(bool pressed)
		{
			if (pressed) {
				MonoSingleton<HudController>.instance.gevGrabPressed();
			} else {
				MonoSingleton<HudController>.instance.gevGrabReleased();
			}
		}
	}
}
