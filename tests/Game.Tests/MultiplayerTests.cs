using System.Linq;
using Rs2;
using UnityEngine;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
    // Chat, the lobby square and the multiplayer fights, against the server stand-in's chat, match and
    // game room servers.
    public class MultiplayerTests
    {
        [Fact]
        public void ChatMessageReachesTheChannel()
        {
            using (var game = new GameHost())
            {
                GameServer.Account other = OtherPlayer(game, "tester2", "Marian");
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");

                // The lobby connects to the chat server with the login's session and enters a channel.
                game.RunUntil(() => ChatManager.instance.isConnected);
                int channel = ChatManager.instance.currentChannelId;
                Assert.True(channel > 0);
                Assert.Contains(Account.instance.id, game.Server.Chat.Channels[channel]);

                // Another player enters the same channel through the chat client with its own session.
                var received = new System.Collections.Concurrent.ConcurrentQueue<SimpleJson.JsonObject>();
                var client = new Pomelo.DotNetClient.PomeloClient(false);
                client.on("onChat", received.Enqueue);
                string session = game.Server.World.OpenSession(other);
                other.CurrentAvatar = other.Avatars[0].Id;
                client.initClientExtented("127.0.0.1", game.Server.World.ChatPort, 1200, () => client.connect(null, hs =>
                {
                    var enter = new SimpleJson.JsonObject();
                    enter.Add("sessionId", session);
                    enter.Add("rid", channel);
                    client.request("connector.entryHandler.enter", enter, reply => received.Enqueue(reply));
                }));
                game.RunUntil(() => game.Server.Chat.Channels[channel].Contains(other.Id) && ChatManager.instance.isChannelParticipating(other.Id));

                // The player opens the chat dialog, types a message and sends it: the other player
                // gets it from the player's account, and the dialog shows it.
                game.Do("tap DialogGameInfoUI gevOpenChatDialog");
                var input = (UIInput)Player.GetMember(Player.Find("ChatInput"), "_input");
                input.value = "hello";
                input.Submit();
                game.RunUntil(() => received.Any(m => m.ContainsKey("content") && (string)m["content"] == "hello"));
                Assert.Equal(Account.instance.id, System.Convert.ToUInt64(received.Single(m => m.ContainsKey("content"))["uid"]));
                game.RunUntil(() => ChatLabels().Contains("hello"));

                // The other player's message reaches the player's dialog with the sender's name.
                var say = new SimpleJson.JsonObject();
                say.Add("content", "hi there");
                client.request("chat.chatHandler.send", say, reply => { });
                game.RunUntil(() => ChatLabels().Contains("hi there"));
                Assert.Contains("tester2", ChatLabels());
                client.disconnect();
            }
        }

        // The texts of the chat dialog's messages.
        static string ChatLabels()
        {
            return string.Join("\n", Player.Find("ChatDlgCtrl").GetComponentsInChildren<UILabel>().Select(l => l.text));
        }
    }
}
