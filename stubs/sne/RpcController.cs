// Stand-in for sne's RpcController: the base of a channel of remote calls. forward sends a call by name with
// its arguments through the session; calls received for this channel (its RpcClass name) run the method of
// that name marked [RpcReceive], with the arguments read by the method's parameter types.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace sne
{
	/// <summary>
	/// What an RpcController needs of its session (ClientSession implements it).
	/// </summary>
	public interface IRpcNetwork
	{
		void registerRpcController(RpcController controller);

		void forward(RpcController controller, string rpcName, object[] args);
	}

	public abstract class RpcController
	{
		private readonly IRpcNetwork _network;
		private readonly Dictionary<string, MethodInfo> _receivers = new Dictionary<string, MethodInfo>();
		private readonly Dictionary<string, Type[]> _forwardParameterTypes = new Dictionary<string, Type[]>();

		/// <summary>
		/// The channel name from [RpcClass], or the class name when there is none.
		/// </summary>
		public string rpcClassName { get; private set; }

		protected RpcController(IRpcNetwork network)
		{
			_network = network;
			RpcClassAttribute rpcClass = GetType().GetCustomAttribute<RpcClassAttribute>();
			rpcClassName = rpcClass != null ? rpcClass.name : GetType().Name;

			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (MethodInfo method in GetType().GetMethods(flags))
			{
				if (method.IsDefined(typeof(RpcReceiveAttribute), true))
				{
					_receivers[method.Name] = method;
				}
				else if (method.IsDefined(typeof(RpcForwardAttribute), true))
				{
					ParameterInfo[] parameters = method.GetParameters();
					Type[] types = new Type[parameters.Length];
					for (int i = 0; i < parameters.Length; ++i)
					{
						types[i] = parameters[i].ParameterType;
					}
					_forwardParameterTypes[method.Name] = types;
				}
			}
			network.registerRpcController(this);
		}

		/// <summary>
		/// Sends the call rpcName with args (each written by its own type) to the server.
		/// </summary>
		protected void forward(string rpcName, params object[] args)
		{
			_network.forward(this, rpcName, args ?? new object[0]);
		}

		internal MethodInfo getReceiver(string rpcName)
		{
			MethodInfo method;
			return _receivers.TryGetValue(rpcName, out method) ? method : null;
		}

		/// <summary>
		/// The parameter types of the [RpcForward] method of that name (used for arguments given as null).
		/// </summary>
		internal Type[] getForwardParameterTypes(string rpcName)
		{
			Type[] types;
			return _forwardParameterTypes.TryGetValue(rpcName, out types) ? types : null;
		}
	}
}
