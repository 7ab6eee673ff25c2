/*
 * Manages one client link to a chat server over a Pomelo client and turns server pushes into calls
 * on an IChatSessionCallback. connect reads the chat server address from Url, opens a fresh
 * PomeloClient, and sends an enter request carrying the session id, appearance flag, transform and
 * previous channel id. Only a successful enter reply moves the session to connectedToConnector and
 * registers the push handlers that route each server event to the callback. Most public send
 * methods return silently unless isConnected, send a JsonObject request, and check the reply code.
 * A failed chat reply reports chatError and disconnects, while a failed guild reply only reports
 * guildServerDown and keeps the session open.
 */
using System;
using UnityEngine;
using Pomelo.DotNetClient;
using Rs2.Protocol;
using SimpleJson;

namespace Rs2
{
    public class ChatSession
    {
        /// <summary>
        /// Lifecycle of the session. connect acts only in none, and connectedToConnector is set
        /// only after the enter reply is accepted. disconnect and network drops return the session
        /// to none.
        /// </summary>
        private enum State
        {
            none,
            querying,
            connectingToConnector,
            connectedToConnector,
        }
        
        /// <summary>
        /// True while the socket is up but the enter handshake has not been confirmed. With no
        /// client, or once the state is connectedToConnector, this is false.
        /// </summary>
        public bool isConnecting
        { 
            get
            {
                return _currentState != State.connectedToConnector && (_client != null && _client.isConnected);
            }
        }
        /// <summary>
        /// Requires both the confirmed enter state and a live client. Most send methods use this as
        /// their gate, so calls made before the enter reply arrives are dropped rather than queued.
        /// </summary>
        public bool isConnected
        { 
            get
            {
                return _currentState == State.connectedToConnector && (_client != null && _client.isConnected);
            }
        }
        /// <summary>
        /// Reset to 0 each time a connector link opens. It is then set from the rid in enter and
        /// channel replies, and channelSelected compares new replies against it to decide whether
        /// the channel changed.
        /// </summary>
        public int currentChannelId { get; private set; }

        private State _currentState;
        /// <summary>
        /// Replaced by every openClient and set to null by closeClient. The reply lambdas use
        /// whatever client is current when they run.
        /// </summary>
        private PomeloClient _client;

        /// <summary>
        /// Sent as the from field of chat and campfire messages. It is also used to drop join and
        /// leave pushes that describe this session's own account.
        /// </summary>
        private ulong _accountId;
        private IChatSessionCallback _callback;

        /// <summary>
        /// The session starts idle; connect opens it for this account and every reply goes to
        /// callback.
        /// </summary>
        public ChatSession(ulong accountId, IChatSessionCallback callback)
        {
            _accountId = accountId;
            _callback = callback;
            _currentState = State.none;
        }

        public void connect(string sessionId, ChatTransform lastTransform, int prevChannelId)
        {
            // Repeated connect calls while connecting or connected are ignored. The caller must
            // call disconnect, which resets the state to none, before connecting again.
            if (_currentState == State.none)
            {
                // The state is set before the asynchronous open starts. Because of this, a second
                // connect in the meantime is ignored, and onNetworkStateChanged treats a drop
                // during the handshake as a real disconnect.
                _currentState = State.connectingToConnector;

                var chatServerAddr = Url.getChatServerAddress();
                // The address pair supplies the host in key and the port in value.
                // Convert.ToUInt16 throws OverflowException for a port outside 0..65535, and that
                // happens here before any client is opened.
                connectToConnector(chatServerAddr.key, Convert.ToUInt16(chatServerAddr.value), sessionId, lastTransform, prevChannelId);
            }
        }
        
        public void disconnect()
        {
            // closeClient detaches the network handler before closing the socket. A deliberate
            // disconnect therefore does not report chatDisconnected. Resetting the state
            // afterwards lets connect run again.
            closeClient();
            
            _currentState = State.none;
        }
        
        public void setSquareAppearance(bool on)
        {
            if (isConnected == false)
                return;

            var json = new JsonObject();
            // The flag goes out as integer 1 or 0, as in the other handler.appear requests. The
            // channel requests instead send shouldAppear as a bool.
            json.Add("appear", on ? (int)1 : (int)0);
            _client.request("chat.chatHandler.appear", json, data =>
            {
                AppearResult result;
                // If the reply cannot be parsed, it is dropped with no error report, and the
                // session stays connected.
                try
                {
                    result = JsonUtil.fromJson<AppearResult>(data.ToString());
                }
                catch (Exception)
                {
                    return;
                }

                // A failed square appearance change is treated as fatal for chat: the code is
                // reported and the whole session is disconnected.
                if (result.isSucceeded == false)
                {
                    _callback.chatError(result.code);
                    disconnect();
                    return;
                }
                
                // Transforms are forwarded only when turning appearance on. When hiding, any
                // transforms the reply carries are ignored.
                if (on && result.transforms != null)
                    _callback.transformSynced(result.transforms);
            });
        }

        public void sendMoveTo(Vector3 position, Quaternion rotation)
        {
            if (isConnected == false)
                return;

            var json = new JsonObject();
            // Coordinates are rounded to two decimals before sending. For example, x = 1.23456
            // goes out as 1.23, and -0.005 rounds under Math.Round's default to-even rule.
            json.Add("x", (float)Math.Round(position.x, 2));
            json.Add("y", (float)Math.Round(position.y, 2));
            json.Add("z", (float)Math.Round(position.z, 2));
            // The yaw in degrees, which Unity gives in 0..360, is truncated toward zero. For
            // example, 271.8 is sent as 271.
            json.Add("angle", (int)(rotation.eulerAngles.y));
            _client.request("chat.chatHandler.moveTo", json, data =>
            {
                // parseChatCode treats a reply with no code field as ok. Only an explicit non-ok
                // code triggers the error report and disconnect.
                var result = parseChatCode(data);
                if (result != ChatCode.ok)
                {
                    _callback.chatError(result);
                    disconnect();
                }
            });
        }

        public void sendEvade(int angle, bool backward)
        {
            if (isConnected == false)
                return;
            
            var json = new JsonObject();
            json.Add("angle", angle);
            json.Add("backward", backward ? (int)1 : (int)0);
            _client.request("chat.chatHandler.evade", json, data =>
            {
                var error = parseChatCode(data);
                if (error != ChatCode.ok)
                {
                    _callback.chatError(error);
                    disconnect();
                }
            });
        }

        public void sendChatMessage(string msg)
        {
            if (isConnected == false)
                return;
            
            var json = new JsonObject();
            json.Add("content", msg);
            // The sender is always this session's own account id, not a caller-supplied value.
            json.Add("from", _accountId);
            _client.request("chat.chatHandler.send", json, data =>
            {
                var error = parseChatCode(data);
                if (error != ChatCode.ok)
                {
                    _callback.chatError(error);
                    disconnect();
                }
            });
        }
        
        public void sendWhisperMessage(ulong fromAccountId, string fromNickname, ulong fromAvatarId, DataCode.Value fromAvatarCode, string toNickname, string text)
        {
            if (isConnected == false)
                return;
            
            var json = new JsonObject();
            // This and the invite, reject and dual messages below all use the connector's
            // broadcastToChatServers route. They differ only in the cmd field and their payload
            // fields.
            json.Add("cmd", "whisper");
            json.Add("fromAccountId", fromAccountId);
            json.Add("fromNickname", fromNickname);
            json.Add("fromAvatarId", fromAvatarId);
            json.Add("fromAvatarCode", fromAvatarCode);
            json.Add("toNickname", toNickname);
            json.Add("content", text);
            _client.request("connector.entryHandler.broadcastToChatServers", json, data =>
            {
                var error = parseChatCode(data);
                if (error != ChatCode.ok)
                {
                    _callback.chatError(error);
                    disconnect();
                }
            });
        }

        public void sendWhisperResponse(ulong fromAccountId, string fromNickname, ulong toAccountId)
        {
            if (isConnected == false)
                return;
            
            var json = new JsonObject();
            json.Add("cmd", "whisper_response");
            json.Add("fromAccountId", fromAccountId);
            json.Add("fromNickname", fromNickname);
            // Unlike the whisper, which addresses the target by nickname, the response addresses
            // the target by account id in the to field.
            json.Add("to", toAccountId);
            _client.request("connector.entryHandler.broadcastToChatServers", json, data =>
            {
                var error = parseChatCode(data);
                if (error != ChatCode.ok)
                {
                    _callback.chatError(error);
                    disconnect();
                }
            });
        }

        public void sendCampfireMessage(int campfireSlot, bool big)
        {
            if (isConnected == false)
                return;
            
            var json = new JsonObject();
            json.Add("slot", campfireSlot);
            json.Add("from", _accountId);
            // The big flag goes out as integer 1 or 0. The receiving side reads slot, big and the
            // sender's accountId back out of CampfireMessageInfo in campfired.
            json.Add("big", big ? (int)1 : (int)0);
            _client.request("chat.chatHandler.campfire", json, data =>
            {
                var error = parseChatCode(data);
                if (error != ChatCode.ok)
                {
                    _callback.chatError(error);
                    disconnect();
                }
            });
        }
        
        public void sendRaidPartyInvitationMessage(ulong fromAccountId, string fromNickname, DataCode.Value raidCode, ulong lobbyKey, ulong toAccountId)
        {
            if (isConnected == false)
                return;

            var json = new JsonObject();
            // A new invitation. The cancel variant below reuses the same cmd with cancel set to
            // true, and the invited push handler branches on that flag.
            json.Add("cmd", "invite");
            json.Add("fromAccountId", fromAccountId);
            json.Add("fromNickname", fromNickname);
            json.Add("raidCode", raidCode);
            json.Add("lobbyKey", lobbyKey);
            json.Add("to", toAccountId);
            _client.request("connector.entryHandler.broadcastToChatServers", json, (data) =>
            {
                var error = parseChatCode(data);
                if (error != ChatCode.ok)
                {
                    _callback.chatError(error);
                    disconnect();
                }
            });
        }

        public void sendRaidPartyCancelInvitationMessage(string fromNickname, ulong toAccountId)
        {
            if (isConnected == false)
                return;
            
            var json = new JsonObject();
            json.Add("cmd", "invite");
            // Cancel is sent as a real bool, not 1/0. The cancel message carries only the nickname
            // and the target, with no raid code or lobby key.
            json.Add("cancel", true);
            json.Add("fromNickname", fromNickname);
            json.Add("to", toAccountId);
            _client.request("connector.entryHandler.broadcastToChatServers", json, data =>
            {
                var error = parseChatCode(data);
                if (error != ChatCode.ok)
                {
                    _callback.chatError(error);
                    disconnect();
                }
            });
        }
        
        public void sendRaidPartyRejectMessage(ulong fromAccountId, string fromNickname, DataCode.Value raidCode, ulong toAccountId, int reason)
        {
            if (isConnected == false)
                return;

            var json = new JsonObject();
            json.Add("cmd", "reject");
            json.Add("fromAccountId", fromAccountId);
            json.Add("fromNickname", fromNickname);
            json.Add("raidCode", raidCode);
            json.Add("to", toAccountId);
            // The reason code is passed through as an int without interpretation here.
            json.Add("reason", reason);
            _client.request("connector.entryHandler.broadcastToChatServers", json, (data) =>
            {
                var error = parseChatCode(data);
                if (error != ChatCode.ok)
                {
                    _callback.chatError(error);
                    disconnect();
                }
            });
        }
        
        public void sendFriendlyDualInvitationMessage(ulong fromAccountId, string fromNickname, ulong fromAvatarId, ulong toAccountId)
        {
            if (isConnected == false)
                return;

            var json = new JsonObject();
            // Dual invitations mirror the raid invitations. The cancel variant reuses invite_dual
            // with cancel set to true, and dualInvited branches on it.
            json.Add("cmd", "invite_dual");
            json.Add("fromAccountId", fromAccountId);
            json.Add("fromNickname", fromNickname);
            json.Add("fromAvatarId", fromAvatarId);
            json.Add("to", toAccountId);
            _client.request("connector.entryHandler.broadcastToChatServers", json, (data) =>
            {
                var error = parseChatCode(data);
                if (error != ChatCode.ok)
                {
                    _callback.chatError(error);
                    disconnect();
                }
            });
        }
        
        public void sendFriendlyDualCancelInvitationMessage(string fromNickname, ulong toAccountId)
        {
            if (isConnected == false)
                return;
            
            var json = new JsonObject();
            json.Add("cmd", "invite_dual");
            json.Add("cancel", true);
            json.Add("fromNickname", fromNickname);
            json.Add("to", toAccountId);
            _client.request("connector.entryHandler.broadcastToChatServers", json, data =>
            {
                var error = parseChatCode(data);
                if (error != ChatCode.ok)
                {
                    _callback.chatError(error);
                    disconnect();
                }
            });
        }
        
        public void sendFriendlyDualRejectMessage(ulong fromAccountId, string fromNickname, ulong toAccountId, int reason)
        {
            if (isConnected == false)
                return;

            var json = new JsonObject();
            // Rejection and acceptance use their own cmd values, reject_dual and accept_dual,
            // rather than a flag on invite_dual.
            json.Add("cmd", "reject_dual");
            json.Add("fromAccountId", fromAccountId);
            json.Add("fromNickname", fromNickname);
            json.Add("to", toAccountId);
            json.Add("reason", reason);
            _client.request("connector.entryHandler.broadcastToChatServers", json, (data) =>
            {
                var error = parseChatCode(data);
                if (error != ChatCode.ok)
                {
                    _callback.chatError(error);
                    disconnect();
                }
            });
        }
        
        public void sendFriendlyDualAcceptMessage(ulong fromAccountId, string fromNickname, ulong fromAvatarId, ulong toAccountId)
        {
            if (isConnected == false)
                return;

            var json = new JsonObject();
            json.Add("cmd", "accept_dual");
            json.Add("fromAccountId", fromAccountId);
            json.Add("fromNickname", fromNickname);
            json.Add("fromAvatarId", fromAvatarId);
            json.Add("to", toAccountId);
            _client.request("connector.entryHandler.broadcastToChatServers", json, (data) =>
            {
                var error = parseChatCode(data);
                if (error != ChatCode.ok)
                {
                    _callback.chatError(error);
                    disconnect();
                }
            });
        }
        
        public void sendSelectChannelMessage(int channelId, ChatTransform playerTransform)
        {
            if (isConnected == false)
                return;

            var json = new JsonObject();
            // The channel id goes out as rid. The appearance flag is read from the callback at the
            // moment of sending, not cached. The reply goes through channelSelected, and only a
            // false result, meaning an unparsable reply or a critical error, disconnects.
            json.Add("rid", channelId);
            json.Add("appear", _callback.shouldAppear());
            json.Add("transform", playerTransform.toJson());
            _client.request("connector.entryHandler.channel", json, data =>
            {
                if (channelSelected(data) == false)
                    disconnect();
            });
        }
        
        public void sendRecommendChannelMessage(ChatTransform playerTransform)
        {
            if (isConnected == false)
                return;
            
            var json = new JsonObject();
            json.Add("appear", _callback.shouldAppear());
            json.Add("transform", playerTransform.toJson());
            // No rid is sent, so the server chooses the channel. The reply is handled exactly as
            // for an explicit selection, including the channel-changed comparison.
            _client.request("connector.entryHandler.recommend", json, data =>
            {
                if (channelSelected(data) == false)
                    disconnect();
            });
        }
        
        public void enterGuildChannel(ChatTransform playerTransform, ulong guildId, bool shouldAppear)
        {
            var json = new JsonObject();
            // The guild id is sent as decimal text, for example 42 becomes "42". Appearance here
            // comes from the caller instead of the callback's shouldAppear.
            json.Add("gid", guildId.ToString());
            json.Add("appear", shouldAppear);
            json.Add("transform", playerTransform.toJson());
            _client.request("connector.entryHandler.enterGuild", json, (data) =>
            {
                // enteredToGuildChannel reports guildServerDown on a non-ok code. Nothing on this
                // path disconnects the chat session.
                enteredToGuildChannel(data);
            });
        }
        
        public void leaveGuildChannel()
        {
            var json = new JsonObject();
            // An empty request. The reply content is not examined, and guildLeft is reported
            // whenever any reply arrives.
            _client.request("connector.entryHandler.leaveGuild", json, data =>
            {
                leftFromGuildChannel(data);
            });
        }
        
        public void setGuildAppearance(bool on)
        {
            if (isConnected == false)
                return;

            var json = new JsonObject();
            json.Add("appear", on ? (int)1 : (int)0);
            _client.request("guild.guildHandler.appear", json, data =>
            {
                AppearResult result;
                try
                {
                    result = JsonUtil.fromJson<AppearResult>(data.ToString());
                }
                catch (Exception)
                {
                    return;
                }

                // Unlike the square appearance change, a failure here reports guildServerDown and
                // leaves the chat session connected.
                if (result.isSucceeded == false)
                {
                    _callback.guildServerDown();
                    return;
                }
                
                if (on && result.transforms != null)
                    _callback.guildTransformSynced(result.transforms);
            });
        }
        
        public void sendGuildChatMessage(string msg)
        {
            if (isConnected == false)
                return;

            var json = new JsonObject();
            json.Add("content", msg);
            json.Add("from", _accountId);
            _client.request("guild.guildHandler.send", json, (data) =>
            {
                var result = parseChatCode(data);
                // Guild request failures never disconnect. They only tell the callback that the
                // guild server is down.
                if (result != ChatCode.ok)
                    _callback.guildServerDown();
            });
        }
        
        public void sendGuildMoveTo(Vector3 position, Quaternion rotation)
        {
            if (isConnected == false)
                return;

            var json = new JsonObject();
            // Same two-decimal rounding and truncated yaw as sendMoveTo, sent to the guild handler
            // instead.
            json.Add("x", (float)Math.Round(position.x, 2));
            json.Add("y", (float)Math.Round(position.y, 2));
            json.Add("z", (float)Math.Round(position.z, 2));
            json.Add("angle", (int)(rotation.eulerAngles.y));
            _client.request("guild.guildHandler.moveTo", json, (data) =>
            {
                var result = parseChatCode(data);
                if (result != ChatCode.ok)
                    _callback.guildServerDown();
            });
        }

        private void queryEntry(Action<bool, string, ushort> callback)
        {
            _currentState = State.querying;
            
            var chatServerAddr = Url.getChatServerAddress();
            openClient(chatServerAddr.key, Convert.ToUInt16(chatServerAddr.value), hsResult =>
            {
                var json = new JsonObject();
                json.Add("uid", _accountId.ToString());
                _client.request("gate.gateHandler.queryEntry", json, data =>
                {
                    object code;
                    if (data.TryGetValue("code", out code) == false)
                    {
                        callback(false, null, 0);
                        return;
                    }

                    int error_code = Convert.ToInt32(code);
                    if (error_code == 500)
                    {
                        callback(false, null, 0);
                        return;
                    }
                    
                    object chatServerHost;
                    object chatServerPort;
                    if (data.TryGetValue("host", out chatServerHost))
                    {
                        if (data.TryGetValue("port", out chatServerPort))
                        {
                            callback(true, chatServerHost.ToString(), Convert.ToUInt16(chatServerPort));
                            return;
                        }
                    }

                    callback(false, null, 0);
                });
            });
        }

        private void connectToConnector(string host, ushort port, string sessionId, ChatTransform playerTransform, int prevChannelId)
        {
            openClient(host, port, result =>
            {
                // The channel id is reset once the socket opens so that no stale id from an
                // earlier link survives. connectedToConnector then sets it from the enter reply.
                currentChannelId = 0;
                var json = new JsonObject();
                json.Add("sessionId", sessionId);
                // Appearance is read when the socket opens, not when connect was called. A change
                // in between is therefore reflected in the enter request.
                json.Add("appear", _callback.shouldAppear());
                json.Add("transform", playerTransform.toJson());
                // prevChannelId is sent as rid alongside the session id and transform.
                json.Add("rid", prevChannelId);
                _client.request("connector.entryHandler.enter", json, data =>
                {
                    // Only an accepted enter reply promotes the state. A parse failure or an error
                    // code disconnects, returning the session to none so connect can be retried.
                    if (connectedToConnector(data))
                        _currentState = State.connectedToConnector;
                    else
                        disconnect();
                });
            });
        }
        
        private bool connectedToConnector(JsonObject data)
        {
            // A null result means the reply could not be deserialized. The method returns false
            // without calling chatError, and the caller disconnects.
            var entryData = parseChannelInfo(data);
            if (entryData == null)
                return false;

            // An error code on enter is always fatal here. isCritical is not consulted, unlike in
            // channelSelected.
            if (entryData.code != ChatCode.ok)
            {
                _callback.chatError(entryData.code);
                return false;
            }

            currentChannelId = entryData.rid;
            // chatConnected is reported first, then chatJoined with the channel's user list.
            _callback.chatConnected();
            chatChannelEntered(entryData);

            // Push handlers are registered only after a successful enter, so a failed enter leaves
            // the client with none. Each openClient creates a new PomeloClient, so these
            // registrations happen once per client.
            _client.on("onAdd", participantJoined);
            _client.on("onLeave", participantLeft);
            _client.on("onChat", chatArrived);
            _client.on("onWhisper", whisperArrived);
            _client.on("onWhisperResponse", whisperResponsed);
            _client.on("onCampfire", campfired);
            _client.on("onInvite", invited);
            _client.on("onReject", rejected);
            _client.on("onInviteDual", dualInvited);
            _client.on("onRejectDual", dualRejected);
            _client.on("onAcceptDual", dualAccepted);
            _client.on("onPush", pushed);
            _client.on("onMoveTo", movedTo);
            _client.on("onEvade", evaded);
            _client.on("onChatServerDown", chatServerDown);
            _client.on("onGuildAdd", guildMemberJoined);
            _client.on("onGuildLeave", guildMemberLeft);
            _client.on("onGuildChat", guildChatArrived);
            _client.on("onGuildMoveTo", guildMovedTo);
            _client.on("onGuildChatHistory", guildChatHistory);
            _client.on("onGuildServerDown", guildServerDown);

            return true;
        }

        private bool enteredToGuildChannel(JsonObject data)
        {
            // Returns false when the reply cannot be parsed or the error is marked critical. A
            // non-critical error still reports guildServerDown but returns true.
            var entryData = parseGuildChannelInfo(data);
            if (entryData == null)
                return false;

            if (entryData.code != ChatCode.ok)
            {
                _callback.guildServerDown();
                return !entryData.isCritical;
            }
            
            // On success, the parsed GuildChannelInfo is handed whole to guildJoined.
            guildChannelEntered(entryData);

            return true;
        }

        private bool leftFromGuildChannel(JsonObject data)
        {
            // The reply data is not read. The leave is reported unconditionally.
            guildChannelLeft();
            return true;
        }
        
        private bool channelSelected(JsonObject data)
        {
            var entryData = parseChannelInfo(data);
            if (entryData == null)
                return false;

            // A non-critical error reports chatError but keeps the session, because the method
            // returns true. A critical one returns false, and the caller disconnects.
            if (entryData.code != ChatCode.ok)
            {
                _callback.chatError(entryData.code);
                return !entryData.isCritical;
            }

            // For example, if currentChannelId is 3, a reply with rid 3 reports
            // chatChannelChanged(false), while rid 5 reports true and stores 5. The user list is
            // re-sent either way.
            bool channelChanged = entryData.rid != currentChannelId;
            currentChannelId = entryData.rid;
            _callback.chatChannelChanged(channelChanged);
            chatChannelEntered(entryData);
            
            return true;
        }

        private ChatChannelInfo parseChannelInfo(JsonObject data)
        {
            ChatChannelInfo channelInfo = null;
            try
            {
                // The JsonObject is serialized back to text and then deserialized into the typed
                // class. Any exception during this round trip yields null, which callers treat as
                // failure.
                channelInfo = JsonUtil.fromJson<ChatChannelInfo>(data.ToString());
            }
            catch (Exception)
            {
                return null;
            }
            return channelInfo;
        }
        
        private GuildChannelInfo parseGuildChannelInfo(JsonObject data)
        {
            GuildChannelInfo channelInfo = null;

            try
            {
                channelInfo = JsonUtil.fromJson<GuildChannelInfo>(data.ToString());
            }
            catch (Exception)
            {
                return null;
            }

            return channelInfo;
        }

        private ChatCode parseChatCode(JsonObject data)
        {
            object code;
            // A missing code means ok. A present value is converted to int and cast to ChatCode
            // without checking that it names a defined member.
            if (data.TryGetValue("code", out code))
                return (ChatCode)Convert.ToInt32(code);
            
            return ChatCode.ok;
        }

        private void chatChannelEntered(ChatChannelInfo channelInfo)
        {
            // Passes the channel's full user list. participantJoined later calls chatJoined with a
            // single participant for each new arrival.
            _callback.chatJoined(channelInfo.users);
        }
        
        private void participantJoined(JsonObject data)
        {
            Participant participant;
            try
            {
                participant = JsonUtil.fromJson<Participant>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }

            // Join pushes about this session's own account are dropped, so the callback sees only
            // other participants.
            if (participant.accountId == _accountId) {return;}
            _callback.chatJoined(participant);
        }

        private void participantLeft(JsonObject data)
        {
            object element;

            // A push without uid is ignored. The value is converted with Convert.ToUInt64 before
            // comparing it with the own account id.
            if (data.TryGetValue("uid", out element) == false) {return;}

            var uid = Convert.ToUInt64(element);
            if (uid == _accountId) {return;}
            
            _callback.chatLeft(uid);
        }
        
        private void chatArrived(JsonObject data)
        {
            ChatMessageInfo msgInfo;
            try
            {
                msgInfo = JsonUtil.fromJson<ChatMessageInfo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }
            
            // A push that cannot be parsed is dropped without any report. The same holds for every
            // typed push handler below.
            _callback.chatted(msgInfo);
        }
        
        private void whisperArrived(JsonObject data)
        {
            WhisperMessageInfo whisperMessageInfo;
            try
            {
                whisperMessageInfo = JsonUtil.fromJson<WhisperMessageInfo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }
            
            _callback.whispered(whisperMessageInfo);
        }
        
        private void whisperResponsed(JsonObject data)
        {
            WhisperResponseInfo whisperResponseInfo;
            try
            {
                whisperResponseInfo = JsonUtil.fromJson<WhisperResponseInfo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }
            
            _callback.whisperResponsed(whisperResponseInfo);
        }
        
        private void campfired(JsonObject data)
        {
            CampfireMessageInfo campfireMessageInfo;
            try
            {
                campfireMessageInfo = JsonUtil.fromJson<CampfireMessageInfo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }

            // The parsed message is unpacked into three arguments rather than passed as an object.
            _callback.campfired(campfireMessageInfo.accountId, campfireMessageInfo.slot, campfireMessageInfo.big);
        }
        
        private void invited(JsonObject data)
        {
            InvitationMessageInfo invitationMessageInfo;
            try
            {
                invitationMessageInfo = JsonUtil.fromJson<InvitationMessageInfo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }

            // Invitations and their cancellations arrive on the same onInvite push and are split
            // on the cancel flag.
            if (invitationMessageInfo.cancel)
            {
                _callback.inviteCancelled(invitationMessageInfo);
                return;
            }

            _callback.invited(invitationMessageInfo);
        }
        
        private void rejected(JsonObject data)
        {
            RejectMessageInfo rejectMessageInfo;
            try
            {
                rejectMessageInfo = JsonUtil.fromJson<RejectMessageInfo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }

            _callback.rejected(rejectMessageInfo);
        }
        
        private void dualInvited(JsonObject data)
        {
            InvitationMessageInfo invitationMessageInfo;
            try
            {
                invitationMessageInfo = JsonUtil.fromJson<InvitationMessageInfo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }

            // The same cancel split as invited, routed to the dual callbacks.
            if (invitationMessageInfo.cancel)
            {
                _callback.dualInviteCancelled(invitationMessageInfo);
                return;
            }

            _callback.dualInvited(invitationMessageInfo);
        }
        
        private void dualRejected(JsonObject data)
        {
            RejectMessageInfo rejectMessageInfo;
            try
            {
                rejectMessageInfo = JsonUtil.fromJson<RejectMessageInfo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }
            
            _callback.dualRejected(rejectMessageInfo);
        }

        private void dualAccepted(JsonObject data)
        {
            AcceptMessageInfo acceptMessageInfo;
            try
            {
                acceptMessageInfo = JsonUtil.fromJson<AcceptMessageInfo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }

            _callback.dualAccepted(acceptMessageInfo);
        }
        
        private void pushed(JsonObject data)
        {
            ChatSystemMessaageInfo pushMsgInfo;
            try
            {
                pushMsgInfo = JsonUtil.fromJson<ChatSystemMessaageInfo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }
            
            // Only the msg text of a system push reaches the callback.
            _callback.chatSystemMessage(pushMsgInfo.msg);
        }

        private void movedTo(JsonObject data)
        {
            MoveTo moveTo;
            try
            {
                moveTo = JsonUtil.fromJson<MoveTo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }

            // The avatar id and the position built by MoveTo.getPosition are forwarded; the angle
            // field plays no part here.
            _callback.movedTo(moveTo.avatarId, moveTo.getPosition());
        }

        private void evaded(JsonObject data)
        {
            Evade evade;
            try
            {
                evade = JsonUtil.fromJson<Evade>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }

            // The angle and backward values are forwarded as parsed.
            _callback.evaded(evade.avatarId, evade.angle, evade.backward);
        }

        private void chatServerDown(JsonObject data)
        {
            // disconnect detaches the network handler before closing. A server-down push therefore
            // returns the session to none without calling chatDisconnected or chatError.
            disconnect();
        }
        
        private void guildChannelEntered(GuildChannelInfo channelInfo)
        {
            _callback.guildJoined(channelInfo);
        }

        private void guildChannelLeft()
        {
            _callback.guildLeft();
        }

        private void guildMemberJoined(JsonObject data)
        {
            Participant participant;
            try
            {
                participant = JsonUtil.fromJson<Participant>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }

            if (participant.accountId == _accountId) {return;}
            // Own-account guild join pushes are filtered the same way as channel joins.
            _callback.guildMemberJoined(participant);
        }

        private void guildMemberLeft(JsonObject data)
        {
            object element;

            // Same uid handling as participantLeft, reported to the guild callbacks instead.
            if (data.TryGetValue("uid", out element) == false) {return;}

            var uid = Convert.ToUInt64(element);
            if (uid == _accountId) {return;}
            
            _callback.guildMemberLeft(uid);
        }
        
        private void guildChatArrived(JsonObject data)
        {
            ChatMessageInfo msgInfo;
            try
            {
                msgInfo = JsonUtil.fromJson<ChatMessageInfo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }
            
            // Guild chat reuses ChatMessageInfo and goes to guildChatted instead of chatted.
            _callback.guildChatted(msgInfo);
        }

        private void guildMovedTo(JsonObject data)
        {
            MoveTo moveTo;
            try
            {
                moveTo = JsonUtil.fromJson<MoveTo>(data.ToString());
            }
            catch (Exception)
            {
                return;
            }

            _callback.guildMovedTo(moveTo.avatarId, moveTo.getPosition());
        }

        private void guildChatHistory(JsonObject data)
        {
            
        }

        private void guildServerDown(JsonObject data)
        {
            // The guild push only informs the callback. Unlike onChatServerDown, it does not
            // disconnect.
            _callback.guildServerDown();
        }

        private void openClient(string host, ushort port, Action<JsonObject> callback)
        {
            // A fresh client is created on every call, and the previous reference in _client is
            // overwritten.
            _client = new PomeloClient(false);
            // The network handler is attached before initialization, so drops during the handshake
            // reach onNetworkStateChanged.
            _client.NetWorkStateChangedEvent += onNetworkStateChanged;
            _client.initClientExtented(host, port, 1200, () =>
            {
                // connect is issued only after initialization completes. The callback then
                // receives the JsonObject that connect delivers, and connectToConnector sends its
                // enter request from there.
                _client.connect(null, callback);
            });
        }

        private void closeClient()
        {
            // The null check makes repeated closes harmless. Detaching the handler before
            // disconnecting keeps any state event from this deliberate close from being handled.
            if (_client != null)
            {
                    _client.NetWorkStateChangedEvent -= onNetworkStateChanged;
                    _client.disconnect();
                _client = null;
            }
        }

        /// <summary>
        /// Reacts whenever the session is not idle; a drop while querying, connecting or connected
        /// closes the client, resets _currentState to none and reports chatDisconnected.
        /// </summary>
        private void onNetworkStateChanged(NetWorkState state)
        {
            if (_currentState == State.none)
                return;

            // Other network states are ignored. Only DISCONNECTED tears the session down.
            if (state == NetWorkState.DISCONNECTED)
            {
                // The client is closed and released before the state is reset and the callback is
                // told, so a reconnect started from chatDisconnected finds the session idle.
                closeClient();
                _currentState = State.none;
                _callback.chatDisconnected();
            }
        }

        private void onLogDebug(string msg)
        {
        }

        private void onLogWarning(string msg)
        {
        }
    }
}
