using System;
using Beebyte.Obfuscator;
using sne;

namespace Rs2.Multi {
  /// <summary>
  /// Handles the room login exchange and session errors.
  /// </summary>
  [RpcClass("GameSessionRpc")]
  [Skip]
  public class GameSessionRpcController : RpcController {
    GameSessionCallback _callback;

    /// <summary>
    /// Joins the controller to session, through which c2g_login is forwarded and the g2c_
    /// answers are received, and keeps callback for them.
    /// </summary>
    public GameSessionRpcController(ClientSession<OutputStream, InputStream> session, GameSessionCallback callback)
      : base(session) {
      _callback = callback;
    }

    /// <summary>
    /// gameRoomId and secret are sent as given; the server answers with g2c_login or g2c_error.
    /// </summary>
    [RpcForward]
    public void c2g_login(UInt32 gameRoomId, UInt32 secret, UInt64 avatarId) {
      const String rpc = "c2g_login";
      forward(rpc, gameRoomId, secret, avatarId);
    }

    [RpcReceive]
    void g2c_error(UInt16 errorCode) { 
      // The error code is cast unchecked, so codes outside ErrorCode.Value still reach the
      // callback.
      var errorCodeEnum = (ErrorCode.Value) errorCode;
      _callback.sessionError(errorCodeEnum);
    }

    [RpcReceive]
    void g2c_login(UInt32 gameRoomId) { 
      _callback.sessionLoggedIn(gameRoomId);
    }
  }
}
