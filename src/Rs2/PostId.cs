/*
 * ulong-backed id where invalid is 0; any other ulong can be cast to PostId.
 */
using UnityEngine;

namespace Rs2
{
	public enum PostId : ulong
	{
		invalid
	}
}
