/*
 * Common base for tutorial visuals: Awake calls initialize, and setStep stores the step before
 * calling updateContents, so overrides can read stepData there. addTo attaches the object under
 * another transform, and updateLife hides it after a delay.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class TutorialBase : MonoBehaviour
    {
        protected TutorialStep stepData;


        protected virtual void Awake()
        {
            initialize();
        }

        void OnDestory()
        {
            deinitialize();
        }


        public virtual void setStep(TutorialStep data, DataCode.Value currCode)
        {
            stepData = data;

            updateContents(currCode);
        }


        protected virtual void initialize() { }
        protected virtual void deinitialize() { }

        protected virtual void updateContents(DataCode.Value currCode) { }

        /// <summary>
        /// When run as a coroutine, this hides the object after duration seconds; a duration of
        /// zero or less ends at once and leaves it active.
        /// </summary>
        protected virtual IEnumerator updateLife(float duration)
        {
            if (0 < duration)
            {
                yield return new WaitForSeconds(duration);

                gameObject.SetActive(false);
            }
        }


        protected virtual void addTo(Transform targetTS, bool changeLayer)
        {
            Transform ts = transform;
            ts.parent = targetTS;
            ts.localPosition = Vector.zero3;
            ts.localRotation = Quaternion.identity;

            if (changeLayer) gameObject.layer = targetTS.gameObject.layer;
            ts.localScale = Vector.one3;
        }

    }
}
