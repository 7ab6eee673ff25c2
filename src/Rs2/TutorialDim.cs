/*
 * Shows a tutorial dim overlay, either as a full-screen dim or as a dim with a hole around a
 * highlighted target widget. updateContents chooses the mode from the step's display type. The
 * highlight path goes through updateTargetWidget and updateHightLightDim: it starts a TweenScale
 * on the dim and sets up a hand-driven resize of the hole widget, which Update then advances each
 * frame. Four border widgets are placed on the hole's edges. The two press handlers raise their
 * events for every display type except Guide.
 */
using System;
using UnityEngine;

namespace Rs2
{
    public class TutorialDim : TutorialBase
    {
        /// <summary>
        /// Turned on only for DimPopup and JustDim.
        /// </summary>
        [SerializeField]
        private GameObject normalDim;

        /// <summary>
        /// Turned on for HighLightPopup and HighLightNotPopup; HighLightNotDim still tracks the
        /// target but keeps this hidden.
        /// </summary>
        [SerializeField]
        private GameObject highgLightDim;

        [SerializeField]
        private TweenScale dimTweenScale;

        [SerializeField]
        private UIWidget highLightWidget;

        /// <summary>
        /// Divisor that turns the target's pixel size into the tween scale; a 200-wide target with
        /// a value of 100 ends at scale 2.
        /// </summary>
        [SerializeField]
        private float highLightRefSize;

        /// <summary>
        /// Added once to the full width and once to the full height, not to each side.
        /// </summary>
        [SerializeField]
        private float hightLightMargin;

        /// <summary>
        /// Fraction of the final size where both the scale tween and the hole resize begin.
        /// </summary>
        [SerializeField]
        private float startScale;

        [SerializeField]
        private float duration;

        /// <summary>
        /// Entries 0 to 3 are placed at the top, bottom, left and right edges of the hole; later
        /// entries are not moved.
        /// </summary>
        [SerializeField]
        private UIWidget[] dimHoleWidgets;

        /// <summary>
        /// Per-index shift for the border pieces, read at the same index, so it needs an entry for
        /// each of the first four border widgets.
        /// </summary>
        [SerializeField]
        private int[] dimHoleWidgetOffsets;

        [SerializeField]
        private BoxCollider highlightBoxCollider;

        /// <summary>
        /// Resize state that updateWidgetSize sets and Update advances.
        /// </summary>
        private bool enableUpdate;

        private float updateDuration;

        private UIWidget updateSizeTarget;

        private Vector3 updateSizeFrom;

        private Vector3 updateSizeTo;

        /// <summary>
        /// Size change per second, so the frame delta times this gives the step for one frame.
        /// </summary>
        private Vector3 vChangePerSec;

        /// <summary>
        /// Rounded target size; Update compares the widget against it to decide when to stop.
        /// </summary>
        private int toX;

        private int toY;

        public GameObject addRoot { get; set; }

        public event Action eventDimButtonPressed = delegate { };

        public event Action eventDimFieldPressed = delegate { };

        protected override void updateContents(DataCode.Value currCode)
        {
            // Runs before the null check, so addRoot must already be set even when the step is
            // empty.
            Transform transform = base.transform;
            transform.gameObject.layer = addRoot.layer;
            transform.parent = addRoot.transform;
            if (stepData == null)
            {
                base.gameObject.SetActive(false);
                return;
            }
            TutorialCommonData commonData = stepData.commonData;
            TutorialPopupData popupData = stepData.popupData;
            if (commonData.displayType == TutorialDisplayType.HighLightPopup
                || commonData.displayType == TutorialDisplayType.HighLightNotDim
                || commonData.displayType == TutorialDisplayType.HighLightNotPopup)
            {
                base.gameObject.SetActive(true);
                normalDim.SetActive(false);
                // Worked case: HighLightPopup gives true, HighLightNotPopup gives true, and
                // HighLightNotDim gives false.
                bool showHighlightDim;
                if (commonData.displayType == TutorialDisplayType.HighLightPopup)
                {
                    showHighlightDim = true;
                }
                else
                {
                    showHighlightDim = TutorialDisplayType.HighLightNotPopup == commonData.displayType;
                }
                highgLightDim.SetActive(showHighlightDim);
                updateTargetWidget(commonData, popupData);
            }
            else if (commonData.displayType == TutorialDisplayType.DimPopup || commonData.displayType == TutorialDisplayType.JustDim)
            {
                base.gameObject.SetActive(true);
                normalDim.SetActive(true);
                highgLightDim.SetActive(false);
                addTo(addRoot.transform, false);
            }
            else
            {
                // Any other display type hides the whole overlay.
                base.gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            if (!enableUpdate)
            {
                return;
            }
            // Unscaled time keeps the resize moving while Time.timeScale is zero.
            updateDuration -= Time.unscaledDeltaTime;
            if (0f < updateDuration)
            {
                updateSizeFrom += vChangePerSec * Time.unscaledDeltaTime;
                updateSizeTarget.width = Mathf.RoundToInt(updateSizeFrom.x);
                updateSizeTarget.height = Mathf.RoundToInt(updateSizeFrom.y);
                // A size at or under its target is set straight to the target, so a shrinking size
                // never passes below it.
                if (toX >= updateSizeTarget.width)
                {
                    updateSizeTarget.width = toX;
                }
                if (toY >= updateSizeTarget.height)
                {
                    updateSizeTarget.height = toY;
                }
                // Stops early once both sides match, without waiting for the timer.
                if (toX == updateSizeTarget.width && toY == updateSizeTarget.height)
                {
                    enableUpdate = false;
                }
            }
            else
            {
                // When time runs out, the exact target is written so rounding drift leaves nothing
                // behind.
                updateSizeTarget.width = toX;
                updateSizeTarget.height = toY;
                updateDuration = 0f;
                enableUpdate = false;
            }
        }

        private void updateHightLightDim(string objectName, string widgetName, Vector2 widgetSize)
        {
            UIWidget widget = null;
            GameObject targetObject = GameObject.Find(objectName);
            if (null == targetObject)
            {
                base.gameObject.SetActive(false);
                return;
            }
            // The first child widget whose name matches wins, and a missing object or widget hides
            // the overlay.
            UIWidget[] widgets = targetObject.GetComponentsInChildren<UIWidget>();
            for (int i = 0; i < widgets.Length; i++)
            {
                if (widgets[i].name.CompareTo(widgetName) == 0)
                {
                    widget = widgets[i];
                    break;
                }
            }
            if (null == widget)
            {
                base.gameObject.SetActive(false);
                return;
            }
            updateHightLightDim(widget, widgetSize);
        }

        private void updateHightLightDim(UIWidget widget, Vector2 widgetSize)
        {
            if (null == widget)
            {
                base.gameObject.SetActive(false);
                return;
            }
            addTo(widget.transform, true);
            // A zero size means the widget's own width and height are used.
            if (Vector.zero2 == widgetSize)
            {
                widgetSize = new Vector2(widget.width, widget.height);
            }
            // This must be set before updateWidgetSize, which divides by it. At zero the rate
            // becomes infinite, but the first Update then sees a non-positive timer and snaps
            // straight to the target.
            updateDuration = duration;
            // Example: a 200x100 target, ref size 100 and startScale 0.5 tween from (1, 0.5) to
            // (2, 1).
            Vector3 to = new Vector3(widgetSize.x / highLightRefSize, widgetSize.y / highLightRefSize, 1f);
            dimTweenScale.enabled = true;
            dimTweenScale.from = new Vector3(to.x * startScale, to.y * startScale, 1f);
            dimTweenScale.to = to;
            dimTweenScale.duration = updateDuration;
            dimTweenScale.ResetToBeginning();
            // With margin 20, that target gives a 220x120 hole that starts at 110x60.
            Vector2 holeSize = new Vector2(widgetSize.x + hightLightMargin, widgetSize.y + hightLightMargin);
            // Clears the previous resize before starting a new one.
            updateSizeTarget = null;
            updateSizeFrom = Vector.zero3;
            updateSizeTo = Vector.zero3;
            vChangePerSec = Vector.zero3;
            toX = 0;
            toY = 0;
            updateWidgetSize(highLightWidget, holeSize * startScale, holeSize);
            // Setting parent keeps the world position, so any placement made while under the
            // target stays once the overlay is back under addRoot.
            base.transform.parent = addRoot.transform;
            float halfWidth = holeSize.x * 0.5f;
            float halfHeight = holeSize.y * 0.5f;
            // For a 220x120 hole, the top piece sits at y=60 and the left at x=-110, each plus its
            // offset. The side pieces take the hole height so they span the gap between the top
            // and bottom pieces.
            for (int i = 0; i < dimHoleWidgets.Length; i++)
            {
                UIWidget holeWidget = dimHoleWidgets[i];
                if (0 == i)
                {
                    holeWidget.transform.localPosition = new Vector3(0f, halfHeight + dimHoleWidgetOffsets[i], 0f);
                }
                else if (1 == i)
                {
                    holeWidget.transform.localPosition = new Vector3(0f, -halfHeight + dimHoleWidgetOffsets[i], 0f);
                }
                else if (2 == i)
                {
                    holeWidget.transform.localPosition = new Vector3(-halfWidth + dimHoleWidgetOffsets[i], 0f, 0f);
                    holeWidget.height = Mathf.RoundToInt(holeSize.y);
                }
                else if (3 == i)
                {
                    holeWidget.transform.localPosition = new Vector3(halfWidth + dimHoleWidgetOffsets[i], 0f, 0f);
                    holeWidget.height = Mathf.RoundToInt(holeSize.y);
                }
            }
        }

        private void updateWidgetSize(UIWidget targetWidget, Vector2 from, Vector2 to)
        {
            if (null == targetWidget)
            {
                return;
            }
            updateSizeTarget = targetWidget;
            updateSizeFrom = from;
            updateSizeTo = to;
            updateSizeTarget.width = Mathf.RoundToInt(updateSizeFrom.x);
            updateSizeTarget.height = Mathf.RoundToInt(updateSizeFrom.y);
            // Example: going from 110 to 220 over 0.5 seconds is 220 per second.
            vChangePerSec = (updateSizeTo - updateSizeFrom) / updateDuration;
            toX = Mathf.RoundToInt(updateSizeTo.x);
            toY = Mathf.RoundToInt(updateSizeTo.y);
            enableUpdate = true;
        }

        private void updateTargetWidget(TutorialCommonData commonData, TutorialPopupData popupData)
        {
            // A path alone does not start a highlight here, and with neither a widget nor a path
            // the collider is left as it was.
            if (null == popupData.targetWidget && string.IsNullOrEmpty(popupData.targetWidgetPath))
            {
                return;
            }
            if (null != popupData.targetWidget)
            {
                updateHightLightDim(popupData.targetWidget, popupData.widgetSize);
            }
            // The box collider over the highlight is on only when the step names no drag target
            // component.
            highlightBoxCollider.enabled = string.IsNullOrEmpty(commonData.dragTargetCompName);
        }

        /// <summary>
        /// Forwards the button press unless step data is missing or the step is a Guide.
        /// </summary>
        public void gevPressButton()
        {
            if (stepData != null && stepData.commonData != null)
                if (stepData.commonData.displayType != TutorialDisplayType.Guide)
                {
                    if (eventDimButtonPressed != null)
                    {
                        eventDimButtonPressed();
                    }
                }
        }

        /// <summary>
        /// Same rule as gevPressButton, but for taps on the dim field.
        /// </summary>
        public void gevPressDim()
        {
            if (stepData != null && stepData.commonData != null)
                if (stepData.commonData.displayType != TutorialDisplayType.Guide)
                {
                    if (eventDimFieldPressed != null)
                    {
                        eventDimFieldPressed();
                    }
                }
        }
    }
}
