/*
 * Classifies the numeric result codes of multiplayer requests. Only ecOk counts as success, and
 * every other value, named or not, is a failure. A fixed subset of failures is further marked as
 * connection errors, and the critical set is built on top of that connection set.
 */
using System.Runtime.CompilerServices;

namespace Rs2.Multi
{
  public static class ErrorCode
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool isSucceeded(ErrorCode.Value ec)
    {
      return ec == ErrorCode.Value.ecOk;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool isFailed(ErrorCode.Value ec)
    {
      // Defined as the negation of isSucceeded, so an undefined cast value such as 99 also counts
      // as failed.
      return !ErrorCode.isSucceeded(ec);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool isCriticalError(ErrorCode.Value ec)
    {
      // Critical means the eight connection codes plus ecGameRoomUserNotFound, nine values in all;
      // any other failure, such as ecGameRoomNotPlaying, is not critical.
      return ErrorCode.isConnectionError(ec) || ec == ErrorCode.Value.ecGameRoomUserNotFound;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool isConnectionError(ErrorCode.Value ec)
    {
      return ec == ErrorCode.Value.ecServerIsFull
        || ec == ErrorCode.Value.ecAuthenticateFailed
        || ec == ErrorCode.Value.ecAlreadyLoggedIn
        || ec == ErrorCode.Value.ecUserNotFound
        || ec == ErrorCode.Value.ecGameRoomNotFound
        || ec == ErrorCode.Value.ecGameRoomAlreadyEntered
        || ec == ErrorCode.Value.ecGameRoomLocked
        || ec == ErrorCode.Value.ecGameRoomSecretMismatched;
    }

    public enum Value
    {
      ecOk = 0,
      ecServerIsFull = 2,
      ecAuthenticateFailed = 3,
      ecAlreadyLoggedIn = 5,
      ecUserNotFound = 11,
      ecGameRoomNotFound = 21,
      ecGameRoomAlreadyEntered = 22,
      ecGameRoomLocked = 23,
      ecGameRoomSecretMismatched = 24,
      ecGameRoomUserNotFound = 25,
      ecGameRoomPlayerAreadySpawned = 26,
      ecGameRoomPlayerNotReadied = 27,
      ecGameRoomNotPrepared = 28,
      ecGameRoomNoAuthority = 29,
      ecGameRoomNoHostPlayer = 30,
      ecGameRoomPlayerNotFound = 31,
      ecGameRoomPlayerNotHost = 32,
      ecGameRoomNotPlaying = 33,
    }
  }
}
