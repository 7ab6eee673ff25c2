/*
 * Banner entry for a shop list that holds one shop group code, shows a banner texture for it, and
 * hands that code to Callback when clicked. setItem must run before LoadTexture, because the
 * banner is loaded from "BannerImgs/" followed by the code's localized sub-description.
 */
using System;
using UnityEngine;
namespace Rs2
{
	public class EventShopListItem : MonoBehaviour
	{
		[Serializable]
		public struct GUIEventShopListItem
		{
			public UITexture shopTexture;
		}

		[SerializeField]
		GUIEventShopListItem			guiLinker;

		DataCode.Value					_shopGroupCode;

		public Action<DataCode.Value>	Callback;

		public void 					setItem (DataCode.Value groupCode)
		{
			_shopGroupCode = groupCode;
		}

		public void 					setTexture (Texture2D texture)
		{
			guiLinker.shopTexture.mainTexture = texture;
		}

		public DataCode.Value			getGroupCode ()
		{
			return _shopGroupCode;
		}

		public void						LoadTexture ()
		{
			string						resourcePath;
			Texture2D					bannerTexture;

			resourcePath = "BannerImgs/";
			resourcePath += L10n.getDataCodeSubDesc (_shopGroupCode);
			// A texture that is already present, whether from setTexture or an earlier load, is
			// kept, and no resource is loaded.
			if (guiLinker.shopTexture.mainTexture != null) {
				return;
			}
			bannerTexture = Resources.Load<Texture2D> (resourcePath);
			guiLinker.shopTexture.mainTexture = bannerTexture;
		}

		public void 					gevClick ()
		{
			if (Callback != null) {
				Callback (_shopGroupCode);
			}
		}
	}
}
