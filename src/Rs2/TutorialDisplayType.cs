namespace Rs2
{
	/// <summary>
	/// None is 0; HighLightNotPopup was appended last and is 8.
	/// </summary>
	public enum TutorialDisplayType
	{
		None = 0,
		HighLightPopup,		// ObjectHighlight만 적용, exceptObject기준으로 어둡게, exceptObject보이게
		HighLightNotDim,	// ObjectHighlight만 적용, Dim적용 안됨
		DimPopup,		// exceptObject만 보여짐
		purePopup,		// popuPObject는 보여짐, 아무것도 적용 안됨
		Guide,		// 화살표가 추가됨.. highlight는 HighLightPopup과 동일
		EventDialog,	// EventDialog와 동일
		JustDim,		// 그냥 Dim처리만 해줌..

		HighLightNotPopup,
	}
}
