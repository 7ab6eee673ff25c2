/*
 * Quality levels in falling order: high is 0, medium 1, low 2.
 */
using UnityEngine;

namespace Rs2
{
	public enum GraphicQuality
	{
		high,
		medium,
		low
	}
}
