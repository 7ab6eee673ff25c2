using System;

namespace Rs2
{
	/// <summary>
	/// None is 0; the others follow in order.
	/// </summary>
	public enum TutorialInputType
	{
		// 입력 없음, 출력물 표시
		None = 0,

		// GUI을 Touch해야함 < 한동안은 아이콘 하나도 없으면 자유 입력받음 >
		GUITouch,

		// 캐릭터 Touch < 좀더 정확한 이동 = 화면 터치 >	// 한동안은 떼는 순간 밖에 있으면 아이템 얻음
		Touch,

		// 캐릭터 Dash(터치 2번)
		Dash,

		// 캐릭터 Double 연속 Dash(터치 2번 + 터치 2번)
		DoubleDash,

		// 캐릭터 이동 입력후 홀드 ( 👆꾹 - 엡솔루 자동으로 비활성화됨 )	// push범위 좀더 느슨하게
		Hold,

		// 캐릭터 Drag ( 👆밀기 - 캐릭터 움직이고, 엡솔룻 가이드가 캐릭터 따라감, 캐릭터 멈추면 사라짐)
		Drag,

		// 첫 그랩 시 기술 입력 대기
		Step_Grab,

		/// <summary>
		/// Last member, value 8.
		/// </summary>
		Step_Skill,
	}
}
