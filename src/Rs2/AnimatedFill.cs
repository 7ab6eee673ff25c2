/*
 * Copies the serialized fillAmount onto the sibling UIBasicSprite every frame, in edit mode too,
 * so whatever changes fillAmount here drives the sprite's fill.
 */
namespace Rs2
{
    using UnityEngine;

    [ExecuteInEditMode]
    [RequireComponent(typeof(UIBasicSprite))]
    public class AnimatedFill : MonoBehaviour
    {
        [Range(0f, 1f)]
        public float fillAmount;
        private UIBasicSprite mBasicSprite;

        private void Awake()
        {
            this.mBasicSprite = this.GetComponent<UIBasicSprite>();
        }

        void Update()
        {
            this.mBasicSprite.fillAmount = this.fillAmount;
        }
    }
}
