/*
 * Shows an arrow beside a tutorial step's target widget, and hides it when there is no step or its
 * arrow type is None. setStep in the base stores the step and then calls updateContents. That
 * sizes the arrow for the screen's aspect and, when a target widget is set, parents the arrow
 * under it, offsets it by half the target's size and rotates it to face the chosen way.
 */
using UnityEngine;

namespace Rs2
{
    public class TutorialArrow : TutorialBase
    {
        [SerializeField] UIWidget widget;


        protected override void updateContents(DataCode.Value currCode)
        {
            // A null step hides the arrow, so one left over from an earlier step is not shown.
            if (null == stepData)
            {
                gameObject.SetActive(false);
                return;
            }

            TutorialPopupData popupData = stepData.popupData;
            if (TutorialArrowType.None == popupData.arrowType)
            {
                gameObject.SetActive(false);
                return;
            }
            else gameObject.SetActive(true);

            // Screen height-to-width ratio, scaled so a 16:9 screen gives 1; for example, 1024x768
            // gives 768/1024*1280/720 ≈ 1.333, so an arrowSize of 60 becomes a height of 80.
            float widthRatio = (float)Screen.height / (float)Screen.width * 1280f / 720f;

            widget.height = (int)Mathf.Ceil(popupData.arrowSize * widthRatio);

            // With no target widget, the arrow keeps its previous parent, position and rotation.
            updateTargetWidget(popupData);
        }


        private void updatePosition(Transform widgetTS, Vector2 widgetSize)
        {
            Transform ts = transform;

            // Parenting under the target makes the offsets below local to it, and the scale reset
            // means the arrow takes the target's scale.
            ts.parent = widgetTS;
            ts.localScale = Vector.one3;
            ts.localRotation = Quaternion.identity;

            // Each offset is half the target's size, opposite to the arrow's direction; for
            // example, an Up arrow on a target 80 high sits at y = -40.
            int offsetX = 0, offsetY = 0;
            switch (stepData.popupData.arrowType)
            {
                case TutorialArrowType.Up:
                    offsetY = -Mathf.RoundToInt(widgetSize.y * 0.5f);
                    break;
                case TutorialArrowType.Down:
                    offsetY = Mathf.RoundToInt(widgetSize.y * 0.5f);
                    break;
                case TutorialArrowType.Left:
                    offsetX = Mathf.RoundToInt(widgetSize.x * 0.5f);
                    break;
                case TutorialArrowType.Right:
                    offsetX = -Mathf.RoundToInt(widgetSize.x * 0.5f);
                    break;
                default:
                    break;
            }

            // Down turns half round and Left and Right turn a quarter each way; Up and any
            // unlisted type keep 0.
            float rotationZ = 0f;
            switch (stepData.popupData.arrowType)
            {
                case TutorialArrowType.Up:
                    rotationZ = 0f;
                    break;
                case TutorialArrowType.Down:
                    rotationZ = 180f;
                    break;
                case TutorialArrowType.Left:
                    rotationZ = 90f;
                    break;
                case TutorialArrowType.Right:
                    rotationZ = -90f;
                    break;
                default:
                    break;
            }


            ts.localPosition = new Vector3(offsetX, offsetY, 0f);
            ts.localRotation = Quaternion.Euler(new Vector3(0f, 0f, rotationZ));
        }

        private void updateTargetWidget(TutorialPopupData popupData)
        {
            if (null == popupData.targetWidget) return;

            updatePosition(popupData.targetWidget.transform, new Vector2(popupData.targetWidget.width, popupData.targetWidget.height));
        }
    }
}
