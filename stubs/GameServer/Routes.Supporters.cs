// Stand-in for the game's servers: the routes of supporters and parties, pets, the catalog, the representative supporter, answering with the JSON of the
// client's protocol classes, computed from the request and the World.
using System;

namespace GameServer
{
	public static partial class Routes
	{
		static void RegisterSupporters(Server server)
		{
		}
	}
}
