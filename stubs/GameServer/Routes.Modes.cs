// Stand-in for the game's servers: the routes of the other battle modes (daily and event dungeons, towers, tutorial, expedition, total war, guild total war, wave defense), answering with the JSON of the
// client's protocol classes, computed from the request and the World.
using System;

namespace GameServer
{
	public static partial class Routes
	{
		static void RegisterModes(Server server)
		{
		}
	}
}
