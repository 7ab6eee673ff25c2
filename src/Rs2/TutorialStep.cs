/*
 * Describes one tutorial step. It groups serializable data blocks that TutorialStep then holds
 * together. TutorialPopup reads commonData.displayType to choose visibility and popupData.popupPos
 * to place itself, and TutorialSkip reads commonData.showSkipBtn. TutorialStep itself is not
 * marked serializable, so only its data blocks are stored by Unity serialization.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public class TutorialCommonData
	{
		public Rs2.Protocol.TutorialCategory category;
		public int order;
		public string stepName;
		public int activateGuiStep = -100;
		public TutorialDisplayType displayType;//  default, hightlightNotDim, justDim, hightlightNotPopup, eventDialog
		public uint eventDialogID;
		public TutorialInputType inputType;
		public TutorialWaitType waitType;
		public float lifeTime;
		public GameObject callTarget;
		public string callTargetPath;
		public string function;
		public bool enablePause = false;
		public bool limitedInputToMove = false;
		public bool limitedInputToGUI = false;
		public string dragTargetCompName = "UserCamp_L_0";
		public string lauchTargetWaveName = "Formation_L_5";
		public string openTargetGateName;

		public bool showSkipBtn = false;
		public float messageTime = 0;
		public string requiredObject;
		public bool savePoint = false;
	}

	[Serializable]
	public class TutorialPopupData
	{
		/// <summary>
		/// None leaves the popup where it was; the other values map to nine anchor points.
		/// </summary>
		public TutorialPopupPositionType popupPos;
		public TutorialArrowType arrowType;
		public int arrowSize;
		public string targetWidgetPath;
		public UIWidget targetWidget;
		public Vector2 widgetSize;
	}

	[Serializable]
	public class TutorialInputData
	{
		public TutorialInput.InputPosType	inputPosType;
		public Vector3[]					inputPositionOffsets;
		public UIBasicSprite.Flip			indicatorFlipType;
		public bool							applyInputDelay;
		/// <summary>
		/// Defaults to 2 when not set in serialized data.
		/// </summary>
		public float						inputDisplayDuration	= 2f;
	}

	[Serializable]
	public class TutorialGuideData
	{
		public string[] textureNames;
	}

	/// <summary>
	/// Plain holder whose accessors only read and write their fields. Values are not checked and
	/// blocks may be null, but TutorialPopup dereferences commonData and popupData without a check.
	/// </summary>
	public class TutorialStep
	{
		int _activateGuiStep;
		TutorialCommonData _commonData;
		TutorialPopupData _popupData;
		TutorialInputData _inputData;
		TutorialGuideData _guideData;

		/// <summary>
		/// Separate from commonData.showSkipBtn, which is the flag TutorialSkip reads.
		/// </summary>
		bool _showSkipButton;
		float _successMsgTime;

		#region accessors
		public int activateGuiStep
		{
			get { return _activateGuiStep; }
			set { _activateGuiStep = value; }
		}
		public TutorialCommonData commonData
		{
			get { return _commonData; }
			set { _commonData = value; }
		}
		public TutorialPopupData popupData
		{
			get { return _popupData;}
			set { _popupData = value;}
		}
		public TutorialInputData inputData
		{
			get { return _inputData; }
			set { _inputData = value; }
		}
		public TutorialGuideData guideData
		{
			get { return _guideData; }
			set { _guideData = value; }
		}
		public bool showSkipButton
		{
			get { return _showSkipButton; }
			set { _showSkipButton = value; }
		}
		public float successMsgTime
		{
			get { return _successMsgTime; }
			set { _successMsgTime = value; }
		}
		#endregion
	}
}
