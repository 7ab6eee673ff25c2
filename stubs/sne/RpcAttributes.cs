// Stand-in for sne's RPC attributes: RpcClass names the channel of an RpcController (the name its calls
// travel under), RpcForward marks a method that sends a call, RpcReceive a method that a received call runs.
using System;

namespace sne
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class RpcClassAttribute : Attribute
	{
		public string name { get; private set; }

		public RpcClassAttribute(string name)
		{
			this.name = name;
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RpcForwardAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RpcReceiveAttribute : Attribute
	{
	}
}
