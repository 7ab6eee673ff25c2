/*
 * Opens the GLink home view, running SDK setup lazily until a call finds both a GLink instance and
 * an existing Account.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class NaverCafeManager
	{
		private static bool _isInitialized;

		[MethodImpl (MethodImplOptions.NoInlining)]
		public NaverCafeManager()
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void cafeHome()
		{
			if (!_isInitialized) {
				initialize();
			}
			IGLink iGLink = GLink.sharedInstance();
			if (iGLink != null) {
				iGLink.executeHome();
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private static void initialize()
		{
			IGLink iGLink = GLink.sharedInstance();
			if (iGLink == null) {
				return;
			}
			iGLink.setShowWidgetWhenUnloadSDK(true);
			if (!Singleton<Account>.hasInstance()) {
				return;
			}
			iGLink.syncGameUserId(Singleton<Account>.instance.id.ToString());
			// Reached only when an Account exists, so calls made before one exists repeat the
			// setup each time.
			_isInitialized = true;
		}
	}
}
