using UnityEngine;

namespace Rs2
{
	public class AndroidClipBoard
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void setText( string textToCopy )
		{
			#if !UNITY_EDITOR && UNITY_ANDROID
			var unityPlayer             =   new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var activity                =   unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			var clipbrd                 =   activity.Call<AndroidJavaObject>("getSystemService", "clipboard");
			var clipDataClass           =   new AndroidJavaClass("android.content.ClipData");
			var clip                    =   clipDataClass.CallStatic<AndroidJavaObject>("newPlainText", "label", textToCopy);
			
			clipbrd.Call("setPrimaryClip", clip);
			#endif
		}
	}
}
