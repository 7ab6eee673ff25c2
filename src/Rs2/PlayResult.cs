/*
 * Match outcomes; unknown is 0, the default of an unset field.
 */
using UnityEngine;

namespace Rs2
{
	public enum PlayResult
	{
		unknown,
		win,
		lose,
		draw,
		cancel
	}
}
