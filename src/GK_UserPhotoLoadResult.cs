/*
 * Result carrying a Texture2D photo and its GK_PhotoSize, each exposed through a read-only
 * property.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class GK_UserPhotoLoadResult : ISN_Result {

	private Texture2D _Photo;
	private GK_PhotoSize _Size;

	public Texture2D Photo {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {
			return _Photo;
		}
	}


	public GK_PhotoSize Size {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {
			return _Size;
		}
	}

}
