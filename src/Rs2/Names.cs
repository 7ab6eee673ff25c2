/*
 * Const file and prefab names for the prologue and logo movies; the terms, notice, notice board,
 * quit and review board popups; a progress box; a guest purchase warning popup; an invitation
 * mark; and two sound effects. Each value is copied into the code that uses it at compile time.
 */
using UnityEngine;

namespace Rs2
{
	public static class Names
	{
		/// <summary>
		/// Movie entries are full file names with an .mp4 extension, while the prefab and sound
		/// entries carry no extension.
		/// </summary>
		public const string prologueMovieFilename = "prologue.mp4";

		public const string googlePlayLogoFilename = "google.mp4";

		public const string four33TermsPrefabName = "dormenia_terms";

		public const string four33NoticePrefabName = "dormenia_notice";

		public const string four33NoticeBoardPrefabName = "dormenia_notice_board";

		public const string four33QuitPrefabName = "dormenia_quit";

		public const string Four33ReviewBoardPrefabName = "dormenia_review_board";

		public const string progressBoxPrefabName = "progress_box";

		public const string guestPurchaseWarningPopupPrefabName = "guest_purchase_warning_popup";

		public const string invitationMarkPrefabName = "invitation_mark";

		public const string sfxIntroduce = "sfx_introduce";

		public const string sfxStart = "sfx_start";
	}
}
