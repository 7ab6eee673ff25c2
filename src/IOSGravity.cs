/*
 * Holds integer gravity constants for TOP, BOTTOM, LEFT, RIGHT and CENTER; the class itself keeps
 * no state.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class IOSGravity
{
	public const int BOTTOM = 80;
	public const int CENTER = 17;
	public const int RIGHT = 5;
	public const int LEFT = 3;
	public const int TOP = 48;
		




	[MethodImpl(MethodImplOptions.NoInlining)]
	public IOSGravity()
	{
	}




}
