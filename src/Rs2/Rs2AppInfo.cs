using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// What the running app is: the platform it was built for, its bundle id and the market
    /// number sent with store and service-center requests.
    /// </summary>
    public class Rs2AppInfo : Singleton<Rs2AppInfo>
    {
        /// <summary>
        /// Sign-in platforms and build platforms. The number goes to the server as text and to
        /// PlayerPrefs ("AutoLoginPlatform"), where -1 (Unknown) means no auto login.
        /// </summary>
        public enum PlatformCode
        {
            Unknown = -1,
            None = 0,

            // 로그인 플랫폼
            dev,
            Lanroto,
            Guest,
            Facebook,
            googlePlus,
            gameCenter,

            // 빌드 플랫폼
            Editor,
            Development,
            Android,
            iOS,
            RD_Android,
            RD_iOS,
        }

        /// <summary>
        /// ISO 4217 numbers of the currencies the stores report, keyed by their letter code.
        /// </summary>
        private static readonly Dictionary<string, int> _currencyNumbers = new Dictionary<string, int>
        {
            { "KRW", 410 },
            { "USD", 840 },
            { "JPY", 392 },
            { "CNY", 156 },
            { "TWD", 901 },
            { "HKD", 344 },
            { "EUR", 978 },
            { "GBP", 826 },
            { "CAD", 124 },
            { "AUD", 36 },
            { "SGD", 702 },
            { "THB", 764 },
            { "RUB", 643 },
        };

        /// <summary>
        /// The platform this build runs on: the editor, an Android or iOS player, or a
        /// development build of any other player.
        /// </summary>
        public PlatformCode platformCode { get; private set; }

        public Rs2AppInfo()
        {
            if (Application.isEditor)
            {
                platformCode = PlatformCode.Editor;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                platformCode = PlatformCode.Android;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                platformCode = PlatformCode.iOS;
            }
            else
            {
                platformCode = PlatformCode.Development;
            }
        }

        public static string bundleid
        {
            get { return CurrentBundleVersion.bundleIdentifier; }
        }

        /// <summary>
        /// The store the app was installed from, as the number of its build platform.
        /// </summary>
        public static int market
        {
            get { return (int)instance.platformCode; }
        }

        /// <summary>
        /// Turns a store's ISO currency code ("KRW") into its ISO number (410); an unknown or
        /// empty code gives 0.
        /// </summary>
        public static int getCurrencyNumber(string isoCurrencyCode)
        {
            int number;
            if (string.IsNullOrEmpty(isoCurrencyCode) || !_currencyNumbers.TryGetValue(isoCurrencyCode.ToUpperInvariant(), out number))
            {
                return 0;
            }

            return number;
        }
    }
}
