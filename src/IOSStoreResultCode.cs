/*
 * Holds store result code constants, where STATUS_OK is 0.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class IOSStoreResultCode {

	public const int STATUS_OK = 0;






	[MethodImpl(MethodImplOptions.NoInlining)]
	public IOSStoreResultCode()
	{
	}




}
