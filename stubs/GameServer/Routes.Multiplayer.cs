// Stand-in for the game's servers: the routes of PvP, friendly duel, raid and team deathmatch, answering with the JSON of the
// client's protocol classes, computed from the request and the World.
using System;

namespace GameServer
{
	public static partial class Routes
	{
		static void RegisterMultiplayer(Server server)
		{
		}
	}
}
