// Stand-in for the game's servers: one call to a route, with its path values, fields and session.
using System.Collections.Generic;

namespace GameServer
{
	public sealed class Call
	{
		public readonly World World;
		public readonly Request Request;
		private readonly Dictionary<string, string> _values;

		public Call(World world, Request request, Dictionary<string, string> values)
		{
			World = world;
			Request = request;
			_values = values;
		}

		/// <summary>
		/// A {value} of the route's path.
		/// </summary>
		public string this[string name]
		{
			get { return _values[name]; }
		}

		public ulong Id(string name)
		{
			return ulong.Parse(_values[name]);
		}

		/// <summary>
		/// Every value of a form or query field, in the order sent.
		/// </summary>
		public List<string> Fields(string name)
		{
			List<string> values;
			if (Request.Form.TryGetValue(name, out values) || Request.Query.TryGetValue(name, out values))
			{
				return values;
			}
			return new List<string>();
		}

		public string Field(string name)
		{
			List<string> values = Fields(name);
			return values.Count > 0 ? values[0] : null;
		}

		public int IntField(string name)
		{
			int value;
			return int.TryParse(Field(name), out value) ? value : 0;
		}

		/// <summary>
		/// The account the request's session belongs to.
		/// </summary>
		public Account SessionAccount
		{
			get
			{
				string session;
				ulong id;
				if (!Request.Cookies.TryGetValue("session", out session) || !World.Sessions.TryGetValue(session, out id))
				{
					throw new Refused(World.SessionEnded);
				}
				return World.FindAccount(id);
			}
		}

		/// <summary>
		/// The account named by {account} in the path.
		/// </summary>
		public Account Account
		{
			get { return World.FindAccount(Id("account")); }
		}

		/// <summary>
		/// The avatar named by {avatar}, of the account named by {account}.
		/// </summary>
		public Avatar Avatar
		{
			get { return Account.FindAvatar(Id("avatar")); }
		}
	}
}
