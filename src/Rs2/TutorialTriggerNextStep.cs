/*
 * Handles a tutorial area that only the first local-player entry acts on. With justNextStep off,
 * it waits waitTime seconds, opens every gate in targetGates, raises eventPlayerEntered and turns
 * off. With justNextStep on, it raises the event at once but only in the Basic tutorial category,
 * and turns off either way. Entries are ignored while no TutorialController instance exists.
 * completeTutorialStep lets other code open the gates and disable the component directly.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Rs2
{

    public class TutorialTriggerNextStep : AreaTrigger
    {
        [SerializeField]
        private Gate[] targetGates;
        [SerializeField]
        private float waitTime;
        [SerializeField]
        private bool justNextStep;

        private bool enterProcessing;

        public event Action eventPlayerEntered;

        protected override void Start()
        {
            base.Start();

            eventPlayerEnter += new EventDelegate(doPlayerEntered);
        }

        /// <summary>
        /// This neither raises eventPlayerEntered nor turns the area trigger off.
        /// </summary>
        public void completeTutorialStep()
        {
            this.openGates();

            this.enabled = false;
        }
        void doPlayerEntered(BaseCharacter target, AreaTrigger trigger)
        {
            if (false == MonoSingleton<TutorialController>.hasInstance())
            {
                return;
            }

            if (this.enterProcessing == true)
            {
                return;
            }

            Player player = target as Player;
            if (player == null || player.isLocalPlayer() == false)
            {
                return ;
            }

            // Set once the local player has entered, so later entries are ignored.
            enterProcessing = true;

            if (this.justNextStep == false)
            {
                this.StartCoroutine(this.waitOpenAndSendReport());
                return;
            }

            // In any category other than Basic, the trigger is used up without raising the event.
            if (MonoSingleton<TutorialController>.instance.currCategory != Rs2.Protocol.TutorialCategory.Basic)
            {
                this.turnOff();
                return ;
            }

            if (this.eventPlayerEntered != null)
            {
                this.eventPlayerEntered();
            }

            this.turnOff();
        }
        void openGates()
        {
            // A missing array simply means there are no gates to open.
            if (this.targetGates == null)
            {
                return ;
            }

            for (int i = 0; i < this.targetGates.Length; i++)
            {
                this.targetGates[i].openForce();
            }
        }
        System.Collections.IEnumerator waitOpenAndSendReport()
        {
            // The loop body runs only once, since it ends with yield break.
            while (true)
            {
                yield return new WaitForSeconds(this.waitTime);

                this.openGates();

                if (this.eventPlayerEntered != null)
                {
                    this.eventPlayerEntered();
                }

                this.turnOff();

                yield break;
            }
        }
    }

}
