/*
 * Shows a supporter slot that swaps between this portrait and a separate empty-slot object, with
 * an optional five-second tag countdown. Occupancy changes go through occupied, which calls
 * setEmpty so only one of the two objects is active at a time. The countdown coroutine runs on the
 * PlayManager instance, and startTagCountdown stops any running countdown first, so
 * _tagCountdownCoroutine holds at most one handle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Rs2
{
    [System.Serializable]
    public class GuildTotalWarSupporterPortrait : SupporterPortrait
    {
        [SerializeField] private GameObject emptySlot;
        [SerializeField] private UILabel tagCountdown;

        private Coroutine _tagCountdownCoroutine;

        /// <summary>
        /// When the slot is unoccupied, only the empty-slot object is toggled and the base class
        /// never sees the call.
        /// </summary>
        public override void setActive(bool on)
        {
            if (isOccupied)
            {
                base.setActive(on);
            }
            else
            {
                emptySlot.SetActive(on);
            }
        }

        public void initialize()
        {
            setEmpty(true);
        }

        public void startTagCountdown(bool canTag, System.Action callback)
        {
            stopTagCountdown();
            // Because the coroutine is hosted on PlayManager, it keeps running even after setEmpty
            // deactivates this portrait's gameObject.
            _tagCountdownCoroutine = MonoSingleton<PlayManager>.instance.StartCoroutine(doTagCountdown(delegate
            {
                if (!canTag)
                {
                    // If tagging is not allowed, the slot is cleared before the caller's callback
                    // runs.
                    occupied(false);
                }
                callback();
            }));
        }

        public void stopTagCountdown()
        {
            if (_tagCountdownCoroutine != null)
            {
                MonoSingleton<PlayManager>.instance.StopCoroutine(_tagCountdownCoroutine);
            }
            _tagCountdownCoroutine = null;
            tagCountdown.gameObject.SetActive(false);
        }

        protected override void occupied(bool on)
        {
            base.occupied(on);
            setEmpty(!on);
        }

        private void setEmpty(bool isEmpty)
        {
            gameObject.SetActive(!isEmpty);
            emptySlot.SetActive(isEmpty);
        }

        private IEnumerator doTagCountdown(Action callback)
        {
            const int waitTime = 5;

            tagCountdown.gameObject.SetActive(true);
            WaitForSeconds oneSecWait = new WaitForSeconds(1);

            // Shows 5, 4, 3, 2, 1 for one second each, so the callback fires about five seconds
            // after the start.
            for (int second = waitTime; second > 0; second--)
            {
                tagCountdown.text = second.ToString();
                yield return oneSecWait;
            }

            tagCountdown.gameObject.SetActive(false);
            // The handle is cleared before the callback, so a countdown that the callback starts
            // keeps its own handle.
            _tagCountdownCoroutine = null;
            callback();
        }
    }
}
