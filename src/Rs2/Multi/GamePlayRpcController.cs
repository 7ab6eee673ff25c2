/*
 * Carries the game-play exchange between client and game server over a client session. The public
 * c2g_ methods send a named call and its arguments through the inherited forward method. The
 * private g2c_ receivers hand the incoming arguments to the stored callback. Enums travel as bytes
 * and entity ids as uint, and receivers cast them back before the callback sees them. A server
 * ping is answered at once with c2g_pong and never reaches the callback.
 */
using System;
using Beebyte.Obfuscator;
using UnityEngine;
using sne;
using Rs2.Protocol;

namespace Rs2.Multi {
  [RpcClass("GamePlayRpc")]
  [Skip]
  public class GamePlayRpcController : RpcController {
    /// <summary>
    /// Set once by the constructor. Every receiver except g2c_ping calls into it, so a null
    /// callback fails at the first other server message.
    /// </summary>
    GamePlayCallback _callback;

    /// <summary>
    /// Joins the controller to session, through which the c2g_ methods are forwarded and the
    /// g2c_ methods are received, and keeps callback for the receivers.
    /// </summary>
    public GamePlayRpcController(ClientSession<OutputStream, InputStream> session, GamePlayCallback callback)
      : base(session) {
      _callback = callback;
    }

    [RpcForward]
    public void c2g_startRaid() {
      // The literal is the same as the method name, and it is the name forward is given for the
      // call.
      const String rpc = "c2g_startRaid";
      forward(rpc);
    }
    [RpcForward]
    public void c2g_levelLoaded() {
      const String rpc = "c2g_levelLoaded";
      forward(rpc);
    }

    [RpcForward]
    public void c2g_spawnPlayer(Vector3 spawnPosition, Quaternion spawnRotation) {
      const String rpc = "c2g_spawnPlayer";
      // Position and rotation are forwarded in this order, after the call name.
      forward(rpc, spawnPosition, spawnRotation);
    }

    [RpcForward]
    public void c2g_readyToPlay() { 
      const String rpc = "c2g_readyToPlay";
      forward(rpc);
    }

    [RpcForward]
    public void c2g_finishPlay(PlayResult pvpResult) { 
      const String rpc = "c2g_finishPlay";
      // The enum is narrowed to a byte for sending. g2c_rewardPvp and g2c_rewardRaid cast the
      // received byte back to PlayResult.
      forward(rpc, (byte) pvpResult);
    } 

    [RpcForward]
    public void c2g_launchWave(String waveName) { 
      const String rpc = "c2g_launchWave";
      forward(rpc, waveName);
    }

    [RpcForward]
    public void c2g_chat(String message) {
      const String rpc = "c2g_chat";
      forward(rpc, message);
    }

    [RpcForward]
    public void c2g_pong() {
      const String rpc = "c2g_pong";
      forward(rpc);
    }

    [RpcForward]
    public void c2g_setObserverState() {
      const String rpc = "c2g_setObserverState";
      forward(rpc);
    }

    [RpcReceive]
    void g2c_syncUserInfo(MultiPlayUserInfo userInfo, UInt64 hostAvatarId) { 
      _callback.syncUserInfo(userInfo, hostAvatarId);
    }

    [RpcReceive]
    void g2c_loadLevel(uint sceneCode, byte teamType) {
      // Both values arrive as plain numbers. A C# enum cast does not check that the number is a
      // defined member.
      _callback.loadLevel((DataCode.Value) sceneCode, (TeamType) teamType);
    }

    [RpcReceive]
    void g2c_playPrepared() { 
      _callback.playPrepared();
    }

    [RpcReceive]
    void g2c_playerSpawned(uint entityId, UInt64 avatarId, byte teamType, 
        Vector3 spawnPosition, Quaternion spawnRotation) {

      // The entity id comes in as a uint and is converted to EntityId. Team type comes in as a
      // byte and is cast to TeamType.
      _callback.playerSpawned((EntityId) entityId, avatarId, (TeamType) teamType,
          spawnPosition, spawnRotation);
    }

    [RpcReceive]
    void g2c_supportersSpawned(UInt64 avatarId, uint playerEntityId, 
        uint supporterEntityId1, uint supporterEntityId2) { 

      // Both supporter ids are converted the same way and keep their order after the player's own
      // id.
      _callback.supportersSpawned(avatarId, (EntityId) playerEntityId, 
          (EntityId) supporterEntityId1, (EntityId) supporterEntityId2);
    }

    [RpcReceive]
    void g2c_petsSpawned(UInt64 avatarId, uint playerEntityId, 
        uint petEntityId1, uint petEntityId2) { 

      _callback.petsSpawned(avatarId, (EntityId) playerEntityId, 
          (EntityId) petEntityId1, (EntityId) petEntityId2);
    }

    [RpcReceive]
    void g2c_playerLeft(UInt64 avatarId, EntityInfo entityInfo) {
      _callback.playerLeft(avatarId, entityInfo);
    }

    [RpcReceive]
    void g2c_hostMigrated(ulong hostAvatarId, EntityInfo hostEntityInfo) {
      _callback.hostMigrated(hostAvatarId, hostEntityInfo);
    }

    [RpcReceive]
    void g2c_startPlay() { 
      // Start, stop and cancel from the server map to the multiPlayStarted, multiPlayStopped and
      // multiPlayCancelled callbacks.
      _callback.multiPlayStarted();
    }

    [RpcReceive]
    void g2c_stopPlay() { 
      _callback.multiPlayStopped();
    }

    [RpcReceive]
    void g2c_cancelPlay() { 
      _callback.multiPlayCancelled();
    }

    [RpcReceive]
    void g2c_rewardPvp(byte pvpResult, PvpReward pvpReward) { 
      // Reverses the byte narrowing done in c2g_finishPlay.
      _callback.pvpFinished((PlayResult) pvpResult, pvpReward);
    }

    [RpcReceive]
    void g2c_rewardRaid(byte raidResult, RaidReward raidReward) { 
      _callback.raidFinished((PlayResult) raidResult, raidReward);
    }

    [RpcReceive]
    void g2c_waveLaunched(String waveName) { 
      _callback.waveLaunched(waveName);
    }

    [RpcReceive]
    void g2c_chatted(UInt64 avatarId, String message) { 
      _callback.chatted(avatarId, message);
    }

    [RpcReceive]
    void g2c_ping() { 
      // Replies from inside the receive path, so each ping sends one outgoing message and the
      // callback is not involved.
      c2g_pong();
    }

    [RpcReceive]
    void g2c_pong(UInt64 avatarId, UInt32 pingTime) { 
      // The avatar id and ping time are passed on unchanged.
      _callback.pong(avatarId, pingTime);
    }
  }
}
