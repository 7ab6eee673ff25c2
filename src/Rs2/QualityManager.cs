/*
 * Chooses and applies the graphics quality level and the frame rate. On Init, the object is kept
 * across scene loads. The saved level, or a memory-based guess when none is saved, is stored in
 * Settings and then applied to Unity's QualitySettings. setFrameRate reads the level back from
 * Settings, so setQuality must store it before calling setFrameRate. The skill camera and effect
 * checks return false while the measured fps is below PropertyTable.fpsLowWaterMark.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class QualityManager : MonoSingleton<QualityManager>
	{
		[MethodImpl (MethodImplOptions.NoInlining)]
		public QualityManager()
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public override void Init()
		{
			Object.DontDestroyOnLoad(gameObject);
			initQuality();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void setMaxQuality()
		{
			Quality maxQuality = getMaxQuality();
			setQuality(maxQuality);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void setQuality(Quality qualityLevel)
		{
			Settings.setQuality((int)qualityLevel);
			setFrameRate();
			bool applyExpensiveChanges = true;
			QualitySettings.SetQualityLevel((int)qualityLevel, applyExpensiveChanges);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void setFrameRate()
		{
			Quality quality = (Quality)Settings.getQuality();
			// Low caps at 20 fps. Other levels use 24 while a SquareManager instance exists, and
			// 30 when none does.
			if (quality == Quality.Low) {
				Application.targetFrameRate = 20;
			} else if (!MonoSingleton<SquareManager>.hasInstance()) {
				Application.targetFrameRate = 30;
			} else {
				Application.targetFrameRate = 24;
			}
			// vSync is turned off so that Unity follows targetFrameRate instead of the display
			// refresh.
			QualitySettings.vSyncCount = 0;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void setFixedTimestep(bool shouldBeTight)
		{
			// Tight uses 0.02 s (50 physics steps per second); otherwise 0.05 s (20 per second).
			Time.fixedDeltaTime = ((!shouldBeTight) ? 0.05f : 0.02f);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static string getCurrentQualityString()
		{
			// The stored Settings value indexes QualitySettings.names directly, so it must lie
			// between 0 and names.Length - 1.
			return QualitySettings.names[Settings.getQuality()];
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static Quality getMaxQuality()
		{
			// Returns the highest index in the project's quality list; with six levels, this is 5.
			return (Quality)(QualitySettings.names.Length - 1);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void turnOffRealtimeShadow()
		{
			Light[] lights = Object.FindObjectsOfType<Light>();
			for (int i = 0; i < lights.Length; i++) {
				Light light = lights[i];
				// Only directional lights lose their shadows; all other lights are left unchanged.
				if (light.type == LightType.Directional) {
					light.shadows = LightShadows.None;
				}
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static Quality getDetectedQualityLevel()
		{
			// systemMemorySize is in megabytes, so devices with less than about 2 GB get Medium.
			if (SystemInfo.systemMemorySize < 2000) {
				return Quality.Medium;
			}
			return Quality.High;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private static bool isTegra3()
		{
			// All three checks must pass: at least 4 processor cores, an NVIDIA vendor string and
			// a device name containing TEGRA 3, with both names compared in upper case.
			string deviceName = SystemInfo.graphicsDeviceName.ToUpper();
			string vendor = SystemInfo.graphicsDeviceVendor.ToUpper();
			if (SystemInfo.processorCount < 4) {
				return false;
			}
			if (vendor.IndexOf("NVIDIA") == -1) {
				return false;
			}
			if (deviceName.IndexOf("TEGRA 3") == -1) {
				return false;
			}
			return true;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static bool canShakeCameraBySkill()
		{
			if (isInLowFrameRate()) {
				return false;
			}
			return true;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static bool canZoomCameraBySkill()
		{
			if (isInLowFrameRate()) {
				return false;
			}
			return true;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static bool canBlackOutBySkill()
		{
			if (isInLowFrameRate()) {
				return false;
			}
			return true;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static bool canPlaySkillEffect()
		{
			if (isInLowFrameRate()) {
				return false;
			}
			return true;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static bool isInLowFrameRate()
		{
			return FpsCounter.fps < PropertyTable.fpsLowWaterMark;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void initQuality()
		{
			Quality qualityLevel;
			int savedQuality = Settings.getQuality();
			// -1 from Settings means that no level has been saved yet.
			if (savedQuality == -1) {
				qualityLevel = getDetectedQualityLevel();
			} else {
				qualityLevel = (Quality)savedQuality;
			}
			setQuality(qualityLevel);
		}
	}
}
