/*
 * Provides app configuration stored as a ScriptableObject asset.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Rs2
{
    public class AppSettings : ScriptableObject
    {
        public ObscuredString androidWebClientId;

        public string extraBundleNamePrefix;

        public string assetNameSuffix;

        private static AppSettings _instance;

        public static AppSettings instance
        {
            get
            {
                // First access loads and caches the Resources asset named AppSettings; when it is
                // missing, null is returned and the next access retries the load.
                if (_instance == null)
                {
                    _instance = (Resources.Load("AppSettings") as AppSettings);
                }
                return _instance;
            }
        }
    }
}
