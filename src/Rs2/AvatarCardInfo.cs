/*
 * Serializable group of UI widget references for one avatar card; it is a struct, so assigning it
 * copies the references, not the widgets.
 */
using System;

namespace Rs2
{
	[Serializable]
	public struct AvatarCardInfo
	{
		public UITexture avatarImage;

		public UISprite frame;

		public UISprite roleSprite;

		public UISprite elementSprite;

		public UILabel npcNameLabel;

		public UILabel jobLabel;

		public UISprite dimSprite;

		public UISprite totalWarDimSprite;

		public UILabel levelLabel;

		public UISprite newIcon;

		public UISprite evolIcon;

		public UILabel statusLabel;

		public UILabel cardAmount;

		/// <summary>
		/// GameObject is fully qualified here because this file imports only System.
		/// </summary>
		public UnityEngine.GameObject representativeSupporterIcon;
	}
}
