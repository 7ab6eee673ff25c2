/*
 * Retry or next-stage choices after play; None is 0.
 */
using UnityEngine;

namespace Rs2
{
	public enum PlayTryType
	{
		None,
		RetryStage,
		RetryFloor,
		NextStage,
		NextFloor
	}
}
