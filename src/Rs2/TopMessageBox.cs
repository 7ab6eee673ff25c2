/*
 * Shows a top banner with a coloured centre label, optionally hiding it after a delay that ends
 * with a flash of the box sprite.
 */
namespace Rs2
{
    using System.Collections;
    using UnityEngine;

    public class TopMessageBox : MonoBehaviour
    {
        public UILabel centerLabel;
        private UISprite boxSprite;

        private bool _isVisible = false;

        void Awake()
        {
            this.boxSprite = this.GetComponent<UISprite>();
            this.setVisible(false);
        }

        /// <summary>
        /// With a duration of 0 or less the box stays up until hide is called.
        /// </summary>
        public void show(float duration)
        {
            this.setVisible(true);
            if ( duration > 0.0f )
                StartCoroutine(hideAfter(duration));
        }

        public void hide()
        {
            // Deactivating the GameObject also stops any running hideAfter coroutine.
            this.setVisible(false);
        }

        public void setCenterMessage(string text, Color color)
        {
            this.centerLabel.text = text;
            this.centerLabel.color = color;
        }

        IEnumerator hideAfter(float duration)
        {
            yield return new WaitForSeconds(duration);
            // The box waits for the flash to finish before it is hidden.
            yield return StartCoroutine(Gui.flashWidget(boxSprite));
            this.setVisible(false);
        }

        void setVisible(bool on)
        {
            _isVisible = on;
            this.gameObject.SetActive(_isVisible);
            // Each show restores full alpha and enables the sprite, so a box left faded or
            // disabled starts fully visible.
            if (this._isVisible)
            {
                var clr = boxSprite.color;
                clr.a = 1.0f;
                boxSprite.color = clr;
                boxSprite.enabled = true;
            }
        }

    }
}
