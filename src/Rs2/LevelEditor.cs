/*
 * Holds scene lighting settings on a singleton component: ambient colour, lights, two intensities.
 */
using System;
using UnityEngine;

namespace Rs2
{
	public class LevelEditor : MonoSingleton<LevelEditor>
	{
		public	Color		ambientColor;
		public	Light[]		lights;

		[Range(0, 8)]
		public	float		realTimeIntensity;

		[Range(0, 8)]
		public	float		bakeIntensity;
	}
}
