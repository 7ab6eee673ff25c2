/*
 * Displays a rotating set of loading-screen images with a progress bar and percentage label, all
 * reached through one serialized bundle of scene references. Callers toggle the panel with show
 * and feed progress through updateProgressBar, while the previous and next handlers step through
 * the images with wrap-around.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Rs2
{
    public class CartoonLoading : MonoBehaviour
    {
        [SerializeField]
        private GUICartoonLoading guiLinker;

        /// <summary>
        /// Cached once in Start, so images added to the list later are never reached by the
        /// wrap-around.
        /// </summary>
        private int totalCount;
        private int currIndex;

        private void Start()
        {
            this.totalCount = this.guiLinker.cartoons.Count;

            if (null != this.guiLinker.message)
            {
                this.guiLinker.message.text = L10n.getText("txt_ui_assetupdate_updating");
            }
        }

        public void updateProgressBar(float value)
        {
            this.guiLinker.progressBar.value = value;
            // The percentage is rounded up, so a value of 0.421 shows as 43%.
            this.guiLinker.progressLabel.text = string.Format("{0}%", Mathf.CeilToInt(value * 100));
        }

        public void show(bool value)
        {
            this.guiLinker.root.SetActive(value);

            if (value)
            {
                // Showing always restarts at the first image with an empty bar, which requires at
                // least one texture in the list.
                this.currIndex = 0;
                this.guiLinker.progressBar.value = 0;
                this.updateTexture();
            }
        }

        #region assets
        private void updateTexture()
        {
            this.guiLinker.targetTexture.mainTexture = this.guiLinker.cartoons[this.currIndex];
        }
        #endregion assets

        #region gui events
        public void gevPrevCartoon()
        {
            --this.currIndex;

            if (0 > this.currIndex)
            {
                // Stepping back from the first image wraps to the last, e.g. with 4 images index 0
                // becomes 3.
                this.currIndex = this.totalCount - 1;
            }

            updateTexture();
        }

        public void gevNextCartoon()
        {
            ++this.currIndex;

            if (this.currIndex >= this.totalCount)
            {
                this.currIndex = 0;
            }

            updateTexture();
        }
        #endregion gui events

        [Serializable]
        private struct GUICartoonLoading
        {
            public GameObject root;
            public UITexture targetTexture;
            public List<Texture> cartoons;
            public UILabel message;
            public UIProgressBar progressBar;
            public UILabel progressLabel;
        }
    }
}
