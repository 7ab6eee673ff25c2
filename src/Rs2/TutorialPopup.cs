/*
 * Shows a tutorial step's title and description popup. It places the popup at one of nine anchors
 * and lets other code subscribe to presses on the popup or on its dim background. setStep is the
 * entry point: it stores the step, passes it to the dim and the arrow, then refreshes the popup.
 * updateContents decides visibility from the step's display type and, when shown, repositions the
 * popup, plays a sound and fills the localized texts. Because updatePosition uses halfBaseSize,
 * initialize has to run before a step is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public class TutorialPopup : TutorialBase
	{
		/// <summary>
		/// Label that receives the localized name for the current code; Awake clears it.
		/// </summary>
		[SerializeField]
		UILabel title = null;
		[SerializeField]
		UILabel desc = null;
		/// <summary>
		/// Margin in pixels added inward from the edge, on both axes, for every non-centered
		/// anchor.
		/// </summary>
		[SerializeField]
		int offset = 0;
		[SerializeField]
		UISprite baseSprite= null;
		/// <summary>
		/// Half the base sprite's width and height, cached by initialize. It stays zero until then,
		/// which would let an edge-anchored popup hang half outside the area.
		/// </summary>
		Vector2 halfBaseSize;


		/// <summary>
		/// The accessors add and remove handlers with a compare-and-swap loop. If another thread
		/// replaces the delegate between the read and the swap, the loop retries, so no
		/// subscription is lost. Removing a handler that was never added leaves the list unchanged.
		/// </summary>
		public event Action eventPopupPressed
		{
			add
			{
				Action oldValue = null;
				Action newValue = null;
				do
				{
					oldValue = _eventPopupPressed;

					newValue = (Action)Delegate.Combine(oldValue, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref _eventPopupPressed, newValue, oldValue) != oldValue);
			}
			remove
			{
				Action oldValue = null;
				Action newValue = null;
				do
				{
					oldValue = _eventPopupPressed;

					newValue = (Action)Delegate.Remove(oldValue, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref _eventPopupPressed, newValue, oldValue) != oldValue);
			}
		}
		
		public event Action eventPopupDimPressed
		{
			add
			{
				Action oldValue = null;
				Action newValue = null;
				do
				{
					oldValue = _eventPopupDimPressed;

					newValue = (Action)Delegate.Combine(oldValue, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref _eventPopupDimPressed, newValue, oldValue) != oldValue);
			}
			remove
			{
				Action oldValue = null;
				Action newValue = null;
				do
				{
					oldValue = _eventPopupDimPressed;

					newValue = (Action)Delegate.Remove(oldValue, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref _eventPopupDimPressed, newValue, oldValue) != oldValue);
			}
		}

		public TutorialDim dim { get; set; }
		public TutorialArrow arrow { get; set; }
		private System.Action _eventPopupPressed;
		private System.Action _eventPopupDimPressed;

		protected	override	void	Awake()
		{
			base.Awake();

			title.text = string.Empty;
			desc.text = string.Empty;
		}
		/// <summary>
		/// Reads the sprite size once, so later changes to the sprite's size are not seen until
		/// this runs again.
		/// </summary>
		protected	override	void	initialize()
		{
			halfBaseSize = new Vector2(baseSprite.width* 0.5f, baseSprite.height * 0.5f);
		}

		/// <summary>
		/// dim and arrow must be assigned before this call or it throws. They get the step before
		/// the popup updates itself.
		/// </summary>
		public override void setStep(TutorialStep data, DataCode.Value currCode)
		{
			stepData = data;
			dim.setStep(stepData, currCode);
			arrow.setStep(stepData, currCode);
			updateContents(currCode);
		}
		protected	override	void			updateContents(DataCode.Value currCode)
		{
			// A null step hides the popup. Any later step must still pass through setStep to show
			// it again.
			if (stepData == null)
			{
				gameObject.SetActive(false);
			}
			else
			{
				TutorialCommonData commonData = stepData.commonData;

				// These six display types show no popup. Every other type activates it, including
				// any type added later.
				if (commonData.displayType == TutorialDisplayType.None ||
					commonData.displayType == TutorialDisplayType.HighLightNotDim ||
					commonData.displayType == TutorialDisplayType.Guide ||
					commonData.displayType == TutorialDisplayType.EventDialog ||
					commonData.displayType == TutorialDisplayType.JustDim ||
					commonData.displayType == TutorialDisplayType.HighLightNotPopup)
				{
					gameObject.SetActive(false);
				}
				else
				{
					gameObject.SetActive(true);

					// Runs before the texts are set and after activation, so a hidden popup is
					// never repositioned.
					updatePosition();

					MonoSingleton<AudioManager>.instance.playEffectSound("UI_DialogButton_001");

					title.text = L10n.getDataCodeName(currCode);
					desc.text = L10n.getDataCodeDesc(currCode);
				}
			}
		}
		void updatePosition()
		{
			TutorialPopupData popupData = stepData.popupData;
			// None keeps whatever position the popup already had, including one set by an earlier
			// step.
			if (popupData.popupPos == TutorialPopupPositionType.None)
			{
				return;
			}

			Transform trans = gameObject.transform;


			float posX;
			float posY;

			// Fixed half extents of the layout area. Each edge anchor puts the popup's edge at the
			// area edge plus offset. For example, with a 400 by 200 sprite and an offset of 10,
			// BottomLeft gives x = -640 + 200 + 10 = -430 and y = -360 + 100 + 10 = -250.
			float halfWidth = 640f;
			float halfHeight = 360f;


			switch (popupData.popupPos)
			{
			case TutorialPopupPositionType.BottomLeft:
				posX = -halfWidth + halfBaseSize.x + offset;
				posY = -halfHeight + halfBaseSize.y + offset;
				break;
			case TutorialPopupPositionType.Bottom:
				posX = 0;
				posY = -halfHeight + halfBaseSize.y + offset;
				break;
			case TutorialPopupPositionType.BottomRight:
				posX = halfWidth - halfBaseSize.x - offset;
				posY = -halfHeight + halfBaseSize.y + offset;
				break;
			case TutorialPopupPositionType.Left:
				posX = -halfWidth + halfBaseSize.x + offset;
				posY = 0;
				break;
			case TutorialPopupPositionType.Center:
				posX = 0;
				posY = 0;
				break;
			case TutorialPopupPositionType.Right:
				posX = halfWidth - halfBaseSize.x - offset;
				posY = 0;
				break;
			case TutorialPopupPositionType.TopLeft:
				posX = -halfWidth + halfBaseSize.x + offset;
				posY = halfHeight - halfBaseSize.y - offset;
				break;
			case TutorialPopupPositionType.Top:
				posX = 0;
				posY = halfHeight - halfBaseSize.y - offset;
				break;
			case TutorialPopupPositionType.TopRight:
				posX = halfWidth - halfBaseSize.x - offset;
				posY = halfHeight - halfBaseSize.y - offset;
				break;
			default:
				posX = 0;
				posY = 0;
				break;
			}

			trans.localPosition = new Vector3(posX, posY, 0);
		}


		/// <summary>
		/// Invokes the dim-press subscribers through the backing field directly.
		/// </summary>
		public void gevPressDim()
		{
			_eventPopupDimPressed.SafeInvoke();
		}

		public void gevPressPopup()
		{
			_eventPopupPressed.SafeInvoke();
		}
	}
}
