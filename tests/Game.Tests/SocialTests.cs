using System.Linq;
using Rs2;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
    // The social contents from the lobby: friends, post, attendance, achievements, quests, settings -
    // driven by the device's touches, against the server stand-in.
    public class SocialTests
    {
        [Fact]
        public void FriendRequestAccepted()
        {
            using (var game = new GameHost())
            {
                GameServer.Account other = OtherPlayer(game, "tester2", "Marian");
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account me = Me(game);

                // The other player asks; the friends dialog's requests tab shows it, and the player
                // accepts it.
                game.Server.World.RequestFriend(other, me);
                game.Do("tap DialogLobby gevFriends");
                game.RunUntil(() => game.IsActive("DialogFriend") && game.Label("DialogFriend", "friendsCount") == "0/50");
                game.Do("tap DialogFriend gevTabAcceepFriends");
                game.RunUntil(() => Account.instance.requestedFriends.ContainsKey(other.Id) && game.IsActive("DialogFriendsItem"));
                Assert.Equal("tester2", game.Label("DialogFriend", "levelAndName"));
                game.Do("tap DialogFriendsItem gevAcceptFriend");
                Yes(game);
                game.RunUntil(() => Account.instance.friends.ContainsKey(other.Id));

                // Both are friends of each other on the server; the request is gone.
                Assert.True(me.Friends.ContainsKey(other.Id));
                Assert.True(other.Friends.ContainsKey(me.Id));
                Assert.Empty(other.FriendRequests);
                Assert.Empty(Account.instance.requestedFriends);

                // The friends tab lists the friend with its character.
                game.Do("tap DialogFriend gevTabGameFriends");
                game.RunUntil(() => game.Label("DialogFriend", "levelAndName") == "tester2");
                Assert.Equal("1/50", game.Label("DialogFriend", "friendsCount"));
                Assert.Equal("Marian", game.Server.World.FindAvatar(Account.instance.friends[other.Id].avatarId).Name);

                // Removing the friend ends it for both.
                game.Do("tap DialogFriendsItem gevDeleteOrReject");
                Yes(game);
                game.RunUntil(() => Account.instance.friends.Count == 0);
                Assert.Empty(me.Friends);
                Assert.Empty(other.Friends);
                Assert.Equal("0/50", game.Label("DialogFriend", "friendsCount"));
            }
        }

        [Fact]
        public void FriendSearchFindsOthersOnly()
        {
            using (var game = new GameHost())
            {
                GameServer.Account other = OtherPlayer(game, "tester2", "Marian");
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.Do("tap DialogLobby gevFriends", "tap DialogFriend gevSearchFriends");

                // Oneself and too short a name are refused on the device; an unknown name by the
                // server, with its message.
                foreach (string name in new[] { "tester1", "t" })
                {
                    SetSearchName(name);
                    game.Do("tap DialogFriendsSearch gevSearchFriends");
                    Assert.True(CommonMessageBox.instance.isOpen);
                    game.Do("tap DialogMessageBox gevOkClicked");
                }
                SetSearchName("nobody");
                game.Do("tap DialogFriendsSearch gevSearchFriends");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Contains("There is no player of that name.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked");

                // The other player is found and asked; the server holds the request, the player's
                // list of sent requests shows it.
                SetSearchName("tester2");
                game.Do("tap DialogFriendsSearch gevSearchFriends");
                game.RunUntil(() => game.IsActive("DialogFriendsItem"));
                game.Do("tap DialogFriendsItem gevProposeFriend");
                Yes(game);
                game.RunUntil(() => Account.instance.requestFriendsByMe.ContainsKey(other.Id));
                Assert.True(Me(game).FriendRequests.ContainsKey(other.Id));
                Assert.Equal(new[] { Me(game).Id }, game.Server.World.FriendRequestsTo(other).Select(a => a.Id));
            }
        }


        // What the player types in the search popup's name field.
        static void SetSearchName(string name)
        {
            object gui = Player.GetMember(Player.Find("DialogFriendsSearch"), "guiLinker");
            ((UIInput)Player.GetMember(gui, "inputName")).value = name;
        }
    }
}
