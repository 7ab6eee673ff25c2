/*
 * Bridges Unity to Android through Java calls: Init caches the current activity from UnityPlayer
 * and a Java permission helper class in static fields, and every static method that calls Java
 * depends on those, so Init must run first. The runtime permission flow goes as follows:
 * getInitialRequiredPermissions collects required permissions still worth asking for, and
 * requestPermissions passes them to Java as one '|'-joined string. Java reports each result back
 * through onPermited or onNotPermited. Those handlers mark the permission as asked in Settings and
 * invoke the callbacks stored with the latest request.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Reflection = System.Reflection;

namespace Rs2
{
    public class AndroidManager : MonoSingleton<AndroidManager>
    {
		public const string mainClassName = "com.unity3d.player.UnityPlayer";
		public const string permissionClassName = "kr.co.zalbefen.rs2.PermissionManager";
		public enum Permission
		{
			ACCESS_COARSE_LOCATION,			
			ACCESS_FINE_LOCATION,			
			ADD_VOICEMAIL,					
			BODY_SENSORS,					
			CALL_PHONE,						
			CAMERA,							
			GET_ACCOUNTS,					
			PROCESS_OUTGOING_CALLS,			
			READ_CALENDAR,			
			READ_CALL_LOG,			
			READ_CONTACTS,			
			READ_EXTERNAL_STORAGE,	
			READ_PHONE_STATE,		
			READ_SMS,				
			RECEIVE_MMS,			
			RECEIVE_SMS,		
			RECEIVE_WAP_PUSH,		
			RECORD_AUDIO,			
			SEND_SMS,				
			USE_SIP,				
			WRITE_CALENDAR,			
			WRITE_CALL_LOG,			
			WRITE_CONTACTS,			
			WRITE_EXTERNAL_STORAGE,	
		}
		/// <summary>
		/// Checked by getInitialRequiredPermissions; each entry becomes
		/// "android.permission.&lt;NAME&gt;" through getPermissionString.
		/// </summary>
		public static readonly Permission[] requiredPermissions = new Permission[] {
				Permission.READ_PHONE_STATE
			,	Permission.WRITE_EXTERNAL_STORAGE
			,	Permission.RECORD_AUDIO
		};

		/// <summary>
		/// Both are null until Init runs, so static Java calls made before then throw.
		/// </summary>
		static AndroidJavaObject activity;
		static AndroidJavaClass permissionManager;
		/// <summary>
		/// Callbacks belong only to the most recent requestPermissions(string, ...) call and are
		/// replaced by the next one.
		/// </summary>
		static Action<string> permitCallBack;
		static Action<string> notPermitCallBack;

		public override void Init()
        {
			// Unity's UnitySendMessage addresses receivers by GameObject name, so the name matters
			// for reaching onPermited and onNotPermited.
			gameObject.name = "AndroidManager";

			AndroidJavaClass classMainActivity	= new AndroidJavaClass(mainClassName);
			activity = classMainActivity.GetStatic<AndroidJavaObject>("currentActivity");

			permissionManager = new AndroidJavaClass(permissionClassName);
			
			DontDestroyOnLoad(this);
        }

		/// <summary>
		/// 클리어되지 않은 필수 권한을 전부 모아 리턴합니다.
		/// </summary>
		/// <returns>The permissions.</returns>
		public static List<string> getInitialRequiredPermissions() {
			// Below API 23, null means nothing to request; callers must treat null as an empty
			// result.
			if(AndroidManager.getSdkLevel() < 23 /* Android 6, Marshmallow */) {	// SDK 23 부터 checkSelfPermission 등 Runtime 권한 적용
				return null;
			}
			// Stays null when nothing qualifies, so an empty result is null rather than an empty
			// list.
			List<string> ls = null;
			for(int i = 0, n = requiredPermissions.Length; i < n; ++i) {
				string p = getPermissionString(requiredPermissions[i]);
				if(isPermitted(p)) {						// * 권한 있음
					// Clearing the mark means a later revocation is treated as never asked.
					Settings.clearDirty(p);
				}
				else {
					// A denied permission is listed again only if it was never asked, or if
					// Android says a rationale should be shown. A permission that was asked before
					// with no rationale is skipped.
					if(!Settings.isDirty(p) || shouldShowRequestPermissionRationale(p)) {
						if(ls == null)
							ls = new List<string>();
						ls.Add(p);
					}
				}
			}
			return ls;
		}
		public static bool shouldShowRequestPermissionRationale(string permission) {
			return permissionManager.CallStatic<bool>("shouldShowRequestPermissionRationale", permission);
		}
		public static bool isPermitted(string permission) {
			return permissionManager.CallStatic<bool>("hasPermission", permission);
		}
		/// <summary>
		/// For example, READ_PHONE_STATE and RECORD_AUDIO become
		/// "android.permission.READ_PHONE_STATE|android.permission.RECORD_AUDIO", with no trailing
		/// '|'. This overload passes no callbacks.
		/// </summary>
		public static void requestPermissions(List<string> permissions) {
			var sb = new System.Text.StringBuilder();
			for(int i = 0, n = permissions.Count; i < n; ++i) {
				sb.Append(permissions[i]);
				if(i + 1 < n) {
					sb.Append('|');
				}
			}
			requestPermissions(sb.ToString());
		}
		public static void requestPermissions(string permissions, Action<string> onPermit = null, Action<string> notPermit = null) {
			// Resetting first means an empty request also drops the previous request's callbacks.
			resetPermissionCallBacks();
			if(string.IsNullOrEmpty(permissions) == false) {
				permissionManager.CallStatic("requestPermissions", permissions);
				permitCallBack = onPermit;
				notPermitCallBack = notPermit;
			}
		}
		public static string getPermissionString(Permission p) {
			// The enum name is appended as is, so CAMERA gives "android.permission.CAMERA"; member
			// names must equal the Android constant names.
			return "android.permission." + p;
		}

		/// <summary>
		/// Source from PermissionManager.java send message to unity.
		/// </summary>
		[Reflection.Obfuscation(Exclude = true)]
		void onPermited(string permission) {
			// The permission is marked as asked whatever the outcome, which
			// getInitialRequiredPermissions reads later.
			Settings.setDirty(permission);
			if(permitCallBack != null) {
				permitCallBack(permission);
			}
		}
		/// <summary>
		/// Source from PermissionManager.java send message to unity.
		/// </summary>
		[Reflection.Obfuscation(Exclude = true)]
		void onNotPermited(string permission) {
			Settings.setDirty(permission);
			if(notPermitCallBack != null) {
				notPermitCallBack(permission);
			}
		}

		static void resetPermissionCallBacks() {
			notPermitCallBack = null;
			permitCallBack = null;
		}

		public static int getSdkLevel() {
			// The using block releases the Java class reference after the read.
			using(AndroidJavaClass VERSION = new AndroidJavaClass("android.os.Build$VERSION")) {
				return VERSION.GetStatic<int>("SDK_INT");
			}
		}

		public string getPhoneNumber()
        {
			// Returns an empty string, never null, when the permission is missing or Java returns
			// null or empty.
			if (isPermitted(getPermissionString(Permission.READ_PHONE_STATE)))
			{
				string val = androidCall<string>("getPhoneNumber");
				if (string.IsNullOrEmpty(val) == false)
				{
					return val;
				}
			}
			return string.Empty;
        }

		public static void androidCall(string method, params object[] args)
		{
			activity.Call (method, args);
		}

		public static ReturnType androidCall<ReturnType>(string method, params object[] args)
		{
			return activity.Call<ReturnType>(method, args);
		}

		public void nop()
		{
			// reason : 사용하지 않음을 명시하기 위함. 사용하지 않으면 스크립트 파일 내에 메서드의 남용이 이루어지므로 추가
		}

		void showMessageAndQuit(string msg) {
			// Shows a native OK popup and quits the application once it is confirmed.
			CommonMessageBox.showNativeOkPoup(msg, () => {
				GameManager.quitApplication();
			});
		}
	}
}
