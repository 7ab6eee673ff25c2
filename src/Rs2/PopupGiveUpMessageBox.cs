using System;

namespace Rs2
{
	/// <summary>
	/// Asks whether to give up: a yes/no box whose Yes button carries the give-up text. Yes gives
	/// up, No goes back.
	/// </summary>
	public static class PopupGiveUpMessageBox
	{
		public static void show(string body, Action<MessageBoxAction> callback, string giveUp)
		{
			MonoSingleton<CommonMessageBox>.instance.showYesNo(body, giveUp, L10n.getText("txt_ui_no"), callback);
		}
	}
}
