/*
 * Offers static push hooks whose InitParse does nothing; the static constructor subscribes an
 * empty handler so OnPushReceived starts non-null.
 */
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;

public static class ParsePushesStub
{
	public static event Action<string, Dictionary<string, object>> OnPushReceived;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void InitParse()
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static ParsePushesStub()
	{
		// This compiles because the handler's object parameter accepts the event's string
		// argument.
		OnPushReceived = EmptyPushHandler;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void EmptyPushHandler(object message, Dictionary<string, object> data)
	{
	}
}
