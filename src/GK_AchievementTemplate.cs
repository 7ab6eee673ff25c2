/*
 * Serializable achievement record; when the settings flag is on, Progress is read from
 * GameCenterManager by Id, otherwise from _progress.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[System.Serializable]
public class GK_AchievementTemplate {
	
	public bool IsOpen;
	
	
	public string Id;
	
	public string Title;

	public string Description;

	public float _progress = 0f;
	
	public Texture2D Texture;

	public float Progress
	{ 
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			// The setter still writes _progress, but reads skip it while this flag is set.
			if (IOSNativeSettings.Instance.UsePPForAchievements) {
				return GameCenterManager.GetAchievementProgress(this.Id);
			}

			return _progress;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			_progress = value;
		}
	}
}
