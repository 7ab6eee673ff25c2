/*
 * Switches game input while this component is active: on enable it waits until both the input
 * manager and EasyTouch exist and applies the flag, and on disable it applies the opposite value,
 * but only when the cinema manager allows disabling.
 */
using HedgehogTeam.EasyTouch;
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class InputSwitchAgent : MonoBehaviour
    {
        [SerializeField]
        private bool enableFirst = false;
        //--------- Function -------------------
        //Timeライン以下の関数	(OnEnable -> Start -> UnpDate -> OnDisable)
        //---------- OnEnable ----------
        private void OnEnable()
        {
            StartCoroutine(setValue());
        }
        //---------- OnDisable ----------
        private void OnDisable()
        {
            if (!MonoSingleton<CinemaManager>.hasInstance() ||
                !MonoSingleton<CinemaManager>.instance.canDisable())
            {
                return;
            }
            changeValue();
        }

        IEnumerator setValue()
        {
            var wait = new WaitForEndOfFrame();

            while (!MonoSingleton<InputManager>.hasInstance() || EasyTouch.instance == null)
            {
                yield return wait;
            }

            changeValue();
        }

        void changeValue()
        {
            MonoSingleton<InputManager>.instance.setEventHandlers(enableFirst, false);
            EasyTouch.SetEnabled(enableFirst);
            // Flipping here makes the next call undo this one; with enableFirst false, enabling
            // turns input off and a later disable turns it back on.
            enableFirst = !enableFirst;
        }
    }
}
