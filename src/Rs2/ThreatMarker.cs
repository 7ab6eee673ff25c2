/*
 * Tints a marker's material, using the _TintColor property when the shader declares it and the
 * main color otherwise.
 */
using UnityEngine;

namespace Rs2
{
    public class ThreatMarker : MonoBehaviour
    {
        [SerializeField]
        private Renderer markerRenderer;

        public void setColor(Color color)
        {
            Material material = this.markerRenderer.material;
            if (material.HasProperty("_TintColor"))
            {
                this.markerRenderer.material.SetColor("_TintColor", color);
            }
            else
            {
                this.markerRenderer.material.color = color;
            }
        }
    }
}
