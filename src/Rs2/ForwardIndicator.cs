/*
 * Makes an indicator follow a target transform each frame, copying its rotation and its position
 * lifted 0.1 units. activate shows the object and starts the follow coroutine for a target, and
 * hides it for null.
 */
using UnityEngine;

namespace Rs2
{
    public class ForwardIndicator : MonoSingleton<ForwardIndicator>
    {
        
        private Transform _transform;

        
        private Transform _target;
        public override void Init()
        {
            _transform = transform;
            gameObject.SetActive(false);
        }
        
        public void activate(Transform target)
        {
            this._target = target;
            if (this._target != null)
            {
                base.gameObject.SetActive(true);
                base.StartCoroutine(this.updateTransform());
            }
            else
            {
                base.gameObject.SetActive(false);
            }
        }

        
        private System.Collections.IEnumerator updateTransform()
        {
            for (; ; )
            {
                // Yields first, so following begins on the next frame; a null or destroyed target
                // ends the loop but leaves the object shown at its last pose.
                yield return null;
                if (this._target == null)
                {
                    break;
                }
                Vector3 position = this._target.position;
                position.y += 0.1f;
                this._transform.position = position;
                this._transform.rotation = this._target.rotation;
            }
            yield break;
        }
    }
}
