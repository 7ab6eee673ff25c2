/*
 * Shows a tutorial input indicator (touch, drag or hold) for the current step. setStep hides every
 * indicator, picks the one that matches the step's input type, and calls updateContents, which
 * restarts a small state machine that Update advances once per frame. The machine waits out an
 * optional delay, turns the matching indicator on once, then places it by mirroring the prefab
 * offset to match the flip setting and adding the step's position offsets. With several offsets it
 * cycles through them; with one it places the indicator once and stops.
 */
using System;
using UnityEngine;


namespace Rs2
{
	public class TutorialInput : TutorialBase
	{
		/// <summary>
		/// Order used by Update: Wait, CheckShow, Show, then Show and Update alternate while
		/// cycling offsets; None stops all work.
		/// </summary>
		private enum DisplayState
		{
			None,
			Wait,
			CheckShow,
			Update,
			Show
		}

		public enum InputGuiType
		{
			Touch,
			Drag,
			Hold,
			Boundary
		}

		public enum InputPosType
		{
			None,
			Default,
			InHightLight,
			InPopupBox
		}

		[Serializable]
		public struct GUITutorialInput
		{
			public GameObject objectRoot;
			public Vector3 offset;
			public InputGuiType guiType;
		}

		public float defaultInputDelay { get; set; }

		[SerializeField]
		private GUITutorialInput[] guiInputLinker = null;
		[SerializeField]
		private GameObject dragAndHoldObject = null;

		InputGuiType currInputType = InputGuiType.Touch;

		int showIndex = 0;
		DisplayState displayState = DisplayState.None;
		float waitUntil;

		bool initFirst = false;

		public TutorialPopup popup { get; set; }

		public GameObject addRoot { get; set; }

		public override void setStep(TutorialStep data, DataCode.Value currCode)
		{
			stepData = data;

			// Hides any indicator left over from the previous step before the new one is chosen.
			for (int i = 0; i < guiInputLinker.Length; ++i)
				guiInputLinker[i].objectRoot.SetActive(false);

			if (stepData == null)
			{
				gameObject.SetActive(false);
				return;
			}

			switch (stepData.commonData.inputType)
			{
				case TutorialInputType.GUITouch:
				case TutorialInputType.Touch:
				case TutorialInputType.Dash:
				case TutorialInputType.DoubleDash:
					currInputType = InputGuiType.Touch;                    
					break;

				case TutorialInputType.Hold:
					currInputType = InputGuiType.Hold;                   
					break;

				case TutorialInputType.Drag:
					currInputType = InputGuiType.Drag;
					break;

				// Other input types return without calling updateContents, so displayState keeps
				// whatever value it already had.
				default:
					return;
			}

			updateContents(currCode);
		}

		protected override void updateContents(DataCode.Value currCode)
		{
			showIndex = 0;
			// Unscaled time lets the delay run out even while Time.timeScale is zero.
			waitUntil = Time.unscaledTime + defaultInputDelay;
			displayState = DisplayState.Wait;
		}

		void Update()
		{
			switch (displayState)
			{
				case DisplayState.None:
					return;

				case DisplayState.Wait:
					showIndex = 0;
					// When applyInputDelay is false the delay is skipped and CheckShow runs on the
					// next frame.
					if (stepData.inputData.applyInputDelay && Time.unscaledTime < waitUntil)
					{
						displayState = DisplayState.Wait;
						return;
					}

					displayState = DisplayState.CheckShow;
					return;

				case DisplayState.CheckShow:
					// GUITouch only moves the object to the origin; no indicator is turned on,
					// since setStep hid them all.
					if (stepData.commonData.inputType == TutorialInputType.GUITouch)
					{
						gameObject.transform.position = Vector.zero3;
						displayState = DisplayState.None;
						return;
					}

					var temp = guiInputLinker[(int)currInputType];
					if (temp.objectRoot == null)
					{
						displayState = DisplayState.None;
						return;
					}

					// Cleared so Show turns the indicator on during its first frame.
					initFirst = false;
					displayState = DisplayState.Show;
					return;

				case DisplayState.Update:
					if (waitUntil > Time.unscaledTime)
					{
						return;
					}

					// Past the last offset, setPositionByShowType wraps the index back to zero.
					++showIndex;
					displayState = DisplayState.Show;
					return;

				case DisplayState.Show:
					if (!initFirst)
					{
						initFirst = true;
						setShowFirst();
					}

					setPositionByShowType(guiInputLinker[(int)currInputType].offset);
					return;
			}
		}

		void setShowFirst()
		{
			for (int i = 0; i < guiInputLinker.Length; ++i)
			{
				var temp = guiInputLinker[i];

				temp.objectRoot.SetActive(currInputType == temp.guiType);

				// Only the first linker entry gets the step's sprite flip.
				if (i != 0)
					continue;

				var sprites = temp.objectRoot.GetComponents<UI2DSprite>();
				if (sprites == null)
					continue;

				for (int j = 0; j < sprites.Length; ++j)
					sprites[j].flip = stepData.inputData.indicatorFlipType;
			}

			dragAndHoldObject.SetActive(currInputType == InputGuiType.Drag || currInputType == InputGuiType.Hold);
		}

		void setLocalPosition(Vector3 targetPos)
		{
			Transform tr = gameObject.transform;
			tr.localPosition = targetPos;
		}

		void setPositionByShowType(Vector3 prefabOffest)
		{
			var data = stepData.inputData;

			if (data.inputPosType == TutorialInput.InputPosType.None)
				return;

			var basicPos = prefabOffest;

			// Mirrors the offset to match the flipped sprite, so (30, 10, 0) with Horizontally
			// becomes (-30, 10, 0).
			if (data.indicatorFlipType == UIBasicSprite.Flip.Horizontally)
			{
				basicPos.x = basicPos.x * -1f;
			}
			else if (data.indicatorFlipType == UIBasicSprite.Flip.Vertically)
			{
				basicPos.y = basicPos.y * -1f;
			}
			else if (data.indicatorFlipType == UIBasicSprite.Flip.Both)
			{
				basicPos.x = basicPos.x * -1f;
				basicPos.y = basicPos.y * -1f;
			}

			var tempPOs = data.inputPositionOffsets;
			if (tempPOs == null)
			{
				// The machine stops, but the mirrored prefab offset is still applied below on this
				// frame.
				displayState = DisplayState.None;
			}
			else if (tempPOs.Length > 1)
			{
				if (showIndex >= tempPOs.Length)
					showIndex = 0;

				basicPos += tempPOs[showIndex];
				// Each offset stays up for an equal share of the duration: 3 seconds over 3
				// offsets gives 1 second each before Update moves on.
				waitUntil = Time.unscaledTime + data.inputDisplayDuration / tempPOs.Length;
				displayState = DisplayState.Update;
			}
			else if (showIndex < tempPOs.Length)
			{
				basicPos += tempPOs[showIndex];
				waitUntil = Time.unscaledTime + data.inputDisplayDuration / tempPOs.Length;
				displayState = DisplayState.None;
			}

			var popupData = stepData.popupData;

			if (data.inputPosType == TutorialInput.InputPosType.Default)
			{
				addTo(addRoot.transform, true);

				setLocalPosition(basicPos);
				return;
			}
			else if (data.inputPosType == TutorialInput.InputPosType.InHightLight)
			{
				addTo(popupData.targetWidget.transform, true);

				setLocalPosition(basicPos);
			}
			else if (data.inputPosType == TutorialInput.InputPosType.InPopupBox)
			{
				addTo(popup.transform, true);

				setLocalPosition(basicPos);
			}

			// Default returned above; for the other types the local position is set first, then
			// the transform moves under addRoot, and assigning Transform.parent keeps that world
			// position.
			Transform parent = transform;
			parent.parent = addRoot.transform;
		}
	}
}
