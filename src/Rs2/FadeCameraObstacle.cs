/*
 * Every 0.1 s while a target is set, casts a ray from the target toward this object. The nearest
 * hit renderer on layersToFade is switched to fadeShader, and its previous shader is stored in
 * _fadedRenderers. Once the line is clear, every stored renderer gets its shader back and the
 * record is emptied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public class FadeCameraObstacle : MonoBehaviour
    {
        public LayerMask layersToFade;
        public Transform target = null;
        public Shader fadeShader;

        private Transform _transform;
        /// <summary>
        /// The key check keeps a renderer from being faded twice, which would overwrite its real
        /// shader with fadeShader.
        /// </summary>
        private Dictionary<Renderer, Shader> _fadedRenderers = new Dictionary<Renderer, Shader>();
        private Coroutine _coroutine = null;
        
        void Awake()
        {
            _transform = transform;
        }
        void OnDisable()
        {
            // Unity stops coroutines when the component is disabled, so the stale handle is
            // dropped.
            _coroutine = null;
        }

        public void setTargetPlayer(Transform t, float radius)
        {
            // Only one checking loop runs at a time; setting a new target restarts it.
            if (null != _coroutine)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }
            target = t;

            _coroutine = StartCoroutine(doCheckObstacle());
        }

        void fadeObstacles()
        {
            Vector3 direction = _transform.position - target.position;
            float distance = direction.magnitude;
            RaycastHit hit;

            // Only the nearest hit is handled, so one obstacle is faded per check. Earlier ones
            // stay faded until the line is fully clear.
            if (Physics.Raycast(target.position, direction, out hit, distance, layersToFade))
            {
                Transform tTarget = hit.transform;
                Renderer renderer = tTarget.GetComponent<Renderer>();

                if (null != renderer && !_fadedRenderers.ContainsKey(renderer))
                {
                    Shader shader = renderer.material.shader;

                    renderer.material.shader = fadeShader;
                    _fadedRenderers.Add(renderer, shader);
                }
            }
            else
            {
                var iter = _fadedRenderers.GetEnumerator();

                while(iter.MoveNext())
                {
                    var pair = iter.Current;
                    Renderer renderer = pair.Key;
                    Shader shader = pair.Value;

                    renderer.material.shader = shader;
                }

                _fadedRenderers.Clear();
            }
        }

        private IEnumerator doCheckObstacle()
        {
            WaitForSeconds wfs = new WaitForSeconds(0.1f);
            // The loop ends when target becomes null, leaving any faded renderers as they are.
            while (target != null)
            {
                fadeObstacles();

                yield return wfs;
            }
        }
	}
}
