/*
 * Displays a progress bar with a title, a percentage or seconds label, a message and an optional
 * bottom message, and raises eventClose when gevClose is called.
 */
namespace Rs2
{
    using UnityEngine;

    public class ProgressBox : MonoBehaviour
    {
        public UIProgressBar progressBar;
        public UILabel title;
        public UILabel progressLabel;
        public UILabel message;
        public UILabel bottomMessage;

        public delegate void CloseDelegate();
        /// <summary>
        /// Raised by gevClose, which does nothing when no handler is attached.
        /// </summary>
        public event CloseDelegate eventClose;

        public void gevClose()
        {
            if (this.eventClose != null)
            {
                this.eventClose();
            }
        }

        /// <summary>
        /// Without text the label shows progress rounded up to a whole percent: 0.123 becomes 12.3
        /// and then 13, shown as 13%.
        /// </summary>
        public void setProgress(float progress, string text = null)
        {
            this.progressBar.value = progress;
            if (text != null)
            {
                this.progressLabel.text = text;
            }
            else
            {
                this.progressLabel.text = string.Format("{0}%", Mathf.CeilToInt(progress * 100));
            }
        }

        public void setProgressSecond(float progress, int currSec, int totalSec)
        {
            this.progressBar.value = progress;
            this.progressLabel.text = string.Format("{0}/{1}{2}", currSec, totalSec, L10n.getText("txt_ui_time_seconds"));
        }

        /// <summary>
        /// This also hides the bottom message, so call setBottomMessage after setTitle when both
        /// are needed.
        /// </summary>
        public void setTitle(string msg)
        {
            this.title.text = msg;
            this.bottomMessage.enabled = false;
        }

        public void setMessage(string msg)
        {
            this.message.text = msg;
        }

        public void setBottomMessage(string msg)
        {
            this.bottomMessage.text = msg;
            this.bottomMessage.enabled = true;
        }

        public float getProgress()
        {
            return this.progressBar.value;
        }
    }
}
