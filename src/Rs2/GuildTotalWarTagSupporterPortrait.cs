/*
 * Shows the next supporter waiting to tag in and plays its entry animation. showTagPortrait fills
 * and reveals the portrait and records its position. startTagPlay then runs the animation as a
 * coroutine on PlayManager's instance. Once the clip's length has elapsed, it hides the portrait,
 * restores the position and invokes the callback. stopTagPlay cancels that coroutine, so the
 * callback is skipped, and then performs the same reset.
 */
using UnityEngine;
using System.Collections;
using System;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{
    [Serializable]
    public class GuildTotalWarTagSupporterPortrait : SupporterPortrait
    {
        [SerializeField]
        private GameObject	tagGameObject = null;

        [SerializeField]
        private GameObject	tagArrow = null;

        [SerializeField]
        private Animation	tagAnimation = null;

		[SerializeField]
		private UITexture	iconTexture = null;

        private Coroutine	_tagPlayCoroutine = null;
        /// <summary>
        /// The position is captured when the portrait is shown and restored on every stop, so any
        /// movement from the animation does not carry into the next tag.
        /// </summary>
        private Vector3		_origPosition;

        public void showTagPortrait(TeamSupporterInfo nextSupporterInfo)
        {
            _origPosition = tagGameObject.transform.position;

            NpcTemplate	npcTemplate = NpcTable.instance.getTemplate(nextSupporterInfo.npcDataCode);
            
            show(true);
            initialize(npcTemplate, nextSupporterInfo.grade, (int)nextSupporterInfo.level);
			iconTexture.mainTexture = ResourceManager.instance.loadCardIconTexture(npcTemplate.iconName);
        }

        public void startTagPlay(Action callback)
        {
            _tagPlayCoroutine = PlayManager.instance.StartCoroutine(doStartTagAnimation(callback));
        }

        public void stopTagPlay()
        {
            if (_tagPlayCoroutine != null)
                PlayManager.instance.StopCoroutine(_tagPlayCoroutine);

            stopTagAnimation();
        }
        
        private IEnumerator doStartTagAnimation(Action callback)
        {
            tagAnimation.Play();
            tagArrow.SetActive(false);
            // Waiting for the clip's length in seconds makes the callback follow the end of the
            // animation.
            yield return new WaitForSeconds(tagAnimation.clip.length);
            
            stopTagAnimation();
            callback();
        }

        private void stopTagAnimation()
        {
            tagAnimation.Stop();
            show(false);
            tagGameObject.transform.position = _origPosition;
            
            // Clearing the handle keeps stopTagPlay from stopping a coroutine that has already
            // finished.
            _tagPlayCoroutine = null;
        }

        private void show(bool on)
        {
            tagGameObject.SetActive(on);
            tagArrow.SetActive(on);

            if (on)
            {
                // Resetting alpha to 1 makes the portrait start fully visible, whatever alpha an
                // earlier animation left on it.
                AnimatedAlpha   alpha = tagGameObject.GetComponent<AnimatedAlpha>();

                if (alpha != null)
                    alpha.alpha = 1f;
            }
        }
    }
}
