// Stand-in for sne's ClientSession: a TCP connection to the game-room server that carries the calls of the
// RpcControllers registered on it. Received calls wait in a queue until handleMessages runs them.
// Wire format (both directions): frame = int32 little-endian body length + body; an empty body is a heartbeat.
// Call body = string RpcClass name (e.g. "GamePlayRpc") + string method name (e.g. "c2g_login") + the
// arguments in order: primitives/strings as OutputStream writes them (ByteStream.cs), enums as their underlying
// type, IStreamable by its serialize, arrays and lists as int32 count (-1 = null) + elements, and the types
// given to registerSerializer (Vector2/3, Quaternion, EntityInfo) by their serializer.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace sne
{
	/// <summary>
	/// Reads (InputStream) or writes (OutputStream) obj; on input the value read is stored back into obj.
	/// </summary>
	public delegate void SerializeDelegate(object stream, ref object obj);

	public class ClientSession<O, I> : IRpcNetwork
		where O : OutputStream, new()
		where I : InputStream, new()
	{
		private const int MaxFrameLength = 16 * 1024 * 1024;

		/// <summary>
		/// Raised on a network thread when the server closes the connection or it drops (not on disconnect()).
		/// </summary>
		public Action delDisconnected;

		/// <summary>
		/// Raised when a received call cannot be read or has no receiver.
		/// </summary>
		public Action<string> delError;

		private readonly float _heartbeatInterval;
		private readonly Dictionary<string, RpcController> _controllers = new Dictionary<string, RpcController>();
		private readonly Dictionary<Type, SerializeDelegate> _serializers = new Dictionary<Type, SerializeDelegate>();
		private readonly ConcurrentQueue<byte[]> _received = new ConcurrentQueue<byte[]>();
		private Connection _connection;
		private volatile bool _validated;
		private long _bandwidthIn;
		private long _bandwidthOut;
		private int _sendPacketCount;
		private int _receivePacketCount;

		private sealed class Connection
		{
			public TcpClient client;
			public NetworkStream stream;
			public readonly BlockingCollection<byte[]> sendQueue = new BlockingCollection<byte[]>();
			public readonly CancellationTokenSource closing = new CancellationTokenSource();
			public int ended;
		}

		/// <summary>
		/// heartbeatInterval: seconds between heartbeats while nothing else is sent, once validated (0 = none).
		/// </summary>
		public ClientSession(float heartbeatInterval)
		{
			_heartbeatInterval = heartbeatInterval;
		}

		public bool isConnected
		{
			get
			{
				Connection connection = _connection;
				return connection != null && Volatile.Read(ref connection.ended) == 0;
			}
		}

		/// <summary>
		/// Total bytes received.
		/// </summary>
		public long bandwidthIn
		{
			get { return Interlocked.Read(ref _bandwidthIn); }
		}

		/// <summary>
		/// Total bytes sent.
		/// </summary>
		public long bandwidthOut
		{
			get { return Interlocked.Read(ref _bandwidthOut); }
		}

		public int sendQueueSize
		{
			get
			{
				Connection connection = _connection;
				return connection == null ? 0 : connection.sendQueue.Count;
			}
		}

		public int receiveQueueSize
		{
			get { return _received.Count; }
		}

		public int sendPacketCount
		{
			get { return Volatile.Read(ref _sendPacketCount); }
		}

		public int receivePacketCount
		{
			get { return Volatile.Read(ref _receivePacketCount); }
		}

		public void registerSerializer(Type type, SerializeDelegate serializer)
		{
			_serializers[type] = serializer;
		}

		public void registerRpcController(RpcController controller)
		{
			_controllers[controller.rpcClassName] = controller;
		}

		/// <summary>
		/// Connects (closing any earlier connection); false when the server cannot be reached.
		/// </summary>
		public bool connect(string host, ushort port)
		{
			disconnect();
			Connection connection = new Connection();
			try
			{
				connection.client = new TcpClient();
				connection.client.NoDelay = true;
				connection.client.Connect(host, port);
				connection.stream = connection.client.GetStream();
			}
			catch (Exception)
			{
				connection.client.Dispose();
				return false;
			}
			_validated = false;
			_connection = connection;
			new Thread(() => receiveLoop(connection)) { IsBackground = true, Name = "sne receive" }.Start();
			new Thread(() => sendLoop(connection)) { IsBackground = true, Name = "sne send" }.Start();
			return true;
		}

		/// <summary>
		/// Closes the connection and drops the calls not yet handled; raises no delDisconnected.
		/// </summary>
		public void disconnect()
		{
			Connection connection = _connection;
			_connection = null;
			if (connection != null)
			{
				Interlocked.Exchange(ref connection.ended, 1);
				close(connection);
			}
			byte[] dropped;
			while (_received.TryDequeue(out dropped))
			{
			}
		}

		/// <summary>
		/// Marks the session as logged in to the room; from then on heartbeats keep it alive.
		/// </summary>
		public void validated()
		{
			_validated = true;
		}

		public void forward(RpcController controller, string rpcName, object[] args)
		{
			Connection connection = _connection;
			if (connection == null)
			{
				return;
			}
			O output = new O();
			output.write(controller.rpcClassName);
			output.write(rpcName);
			Type[] declared = controller.getForwardParameterTypes(rpcName);
			for (int i = 0; i < args.Length; ++i)
			{
				Type declaredType = declared != null && declared.Length == args.Length ? declared[i] : null;
				writeValue(output, args[i], declaredType);
			}
			try
			{
				connection.sendQueue.Add(output.toArray());
			}
			catch (InvalidOperationException)
			{
			}
		}

		/// <summary>
		/// Runs the received calls on the calling thread, in the order they arrived.
		/// </summary>
		public void handleMessages()
		{
			byte[] body;
			while (isConnected && _received.TryDequeue(out body))
			{
				I input = new I();
				input.reset(body);
				RpcController controller;
				MethodInfo receiver;
				object[] args;
				string rpcClass = null;
				string rpcName = null;
				try
				{
					rpcClass = input.readString();
					rpcName = input.readString();
					if (rpcClass == null || !_controllers.TryGetValue(rpcClass, out controller))
					{
						raiseError("unknown rpc class " + rpcClass);
						continue;
					}
					receiver = controller.getReceiver(rpcName);
					if (receiver == null)
					{
						raiseError("unknown rpc " + rpcClass + "." + rpcName);
						continue;
					}
					ParameterInfo[] parameters = receiver.GetParameters();
					args = new object[parameters.Length];
					for (int i = 0; i < parameters.Length; ++i)
					{
						args[i] = readValue(input, parameters[i].ParameterType);
					}
				}
				catch (Exception ex) when (ex is EndOfStreamException || ex is NotSupportedException)
				{
					raiseError("bad rpc " + rpcClass + "." + rpcName + ": " + ex.Message);
					continue;
				}
				try
				{
					receiver.Invoke(controller, args);
				}
				catch (TargetInvocationException ex)
				{
					ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				}
			}
		}

		private void raiseError(string message)
		{
			Action<string> handler = delError;
			if (handler != null)
			{
				handler(message);
			}
		}

		private void writeValue(O output, object value, Type declaredType)
		{
			Type type = value != null ? value.GetType() : declaredType;
			if (type == null)
			{
				throw new NotSupportedException("null rpc argument of unknown type");
			}
			SerializeDelegate serializer;
			if (_serializers.TryGetValue(type, out serializer))
			{
				object obj = value ?? newInstance(type);
				serializer(output, ref obj);
				return;
			}
			if (typeof(IStreamable).IsAssignableFrom(type))
			{
				IStreamable streamable = (IStreamable)(value ?? newInstance(type));
				streamable.serialize(output);
				return;
			}
			if (type.IsEnum)
			{
				Type underlying = Enum.GetUnderlyingType(type);
				writeValue(output, Convert.ChangeType(value ?? Activator.CreateInstance(type), underlying), underlying);
				return;
			}
			if (type.IsArray || isList(type))
			{
				IList list = (IList)value;
				Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				if (list == null)
				{
					output.write(-1);
					return;
				}
				output.write(list.Count);
				foreach (object element in list)
				{
					writeValue(output, element, elementType);
				}
				return;
			}
			switch (Type.GetTypeCode(type))
			{
			case TypeCode.Boolean: output.write((bool)(value ?? false)); return;
			case TypeCode.Byte: output.write((byte)(value ?? (byte)0)); return;
			case TypeCode.SByte: output.write((sbyte)(value ?? (sbyte)0)); return;
			case TypeCode.Int16: output.write((short)(value ?? (short)0)); return;
			case TypeCode.UInt16: output.write((ushort)(value ?? (ushort)0)); return;
			case TypeCode.Int32: output.write((int)(value ?? 0)); return;
			case TypeCode.UInt32: output.write((uint)(value ?? 0u)); return;
			case TypeCode.Int64: output.write((long)(value ?? 0L)); return;
			case TypeCode.UInt64: output.write((ulong)(value ?? 0ul)); return;
			case TypeCode.Single: output.write((float)(value ?? 0f)); return;
			case TypeCode.String: output.write((string)value); return;
			}
			throw new NotSupportedException("rpc argument type " + type);
		}

		private object readValue(I input, Type type)
		{
			SerializeDelegate serializer;
			if (_serializers.TryGetValue(type, out serializer))
			{
				object obj = newInstance(type);
				serializer(input, ref obj);
				return obj;
			}
			if (typeof(IStreamable).IsAssignableFrom(type))
			{
				IStreamable streamable = (IStreamable)newInstance(type);
				streamable.serialize(input);
				return streamable;
			}
			if (type.IsEnum)
			{
				return Enum.ToObject(type, readValue(input, Enum.GetUnderlyingType(type)));
			}
			if (type.IsArray || isList(type))
			{
				int count = input.readInt32();
				if (count < 0)
				{
					return null;
				}
				Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = type.IsArray ? (IList)Array.CreateInstance(elementType, count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < count; ++i)
				{
					object element = readValue(input, elementType);
					if (type.IsArray)
					{
						list[i] = element;
					}
					else
					{
						list.Add(element);
					}
				}
				return list;
			}
			switch (Type.GetTypeCode(type))
			{
			case TypeCode.Boolean: return input.readBool();
			case TypeCode.Byte: return input.readByte();
			case TypeCode.SByte: return input.readSByte();
			case TypeCode.Int16: return input.readInt16();
			case TypeCode.UInt16: return input.readUInt16();
			case TypeCode.Int32: return input.readInt32();
			case TypeCode.UInt32: return input.readUInt32();
			case TypeCode.Int64: return input.readInt64();
			case TypeCode.UInt64: return input.readUInt64();
			case TypeCode.Single: return input.readSingle();
			case TypeCode.String: return input.readString();
			}
			throw new NotSupportedException("rpc argument type " + type);
		}

		private static bool isList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		private static object newInstance(Type type)
		{
			return Activator.CreateInstance(type, true);
		}

		private void receiveLoop(Connection connection)
		{
			try
			{
				byte[] header = new byte[4];
				while (true)
				{
					if (!readFully(connection.stream, header))
					{
						break;
					}
					int length = BitConverter.ToInt32(header, 0);
					if (length < 0 || length > MaxFrameLength)
					{
						break;
					}
					byte[] body = new byte[length];
					if (!readFully(connection.stream, body))
					{
						break;
					}
					Interlocked.Add(ref _bandwidthIn, 4 + length);
					Interlocked.Increment(ref _receivePacketCount);
					if (length > 0)
					{
						_received.Enqueue(body);
					}
				}
			}
			catch (Exception)
			{
			}
			dropped(connection);
		}

		private void sendLoop(Connection connection)
		{
			int heartbeatMilliseconds = _heartbeatInterval > 0 ? (int)(_heartbeatInterval * 1000) : Timeout.Infinite;
			try
			{
				while (true)
				{
					byte[] body;
					if (!connection.sendQueue.TryTake(out body, heartbeatMilliseconds, connection.closing.Token))
					{
						if (connection.sendQueue.IsCompleted)
						{
							break;
						}
						if (!_validated)
						{
							continue;
						}
						body = new byte[0];
					}
					byte[] frame = new byte[4 + body.Length];
					BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
					body.CopyTo(frame, 4);
					connection.stream.Write(frame, 0, frame.Length);
					Interlocked.Add(ref _bandwidthOut, frame.Length);
					Interlocked.Increment(ref _sendPacketCount);
				}
			}
			catch (Exception)
			{
			}
			dropped(connection);
		}

		private static bool readFully(NetworkStream stream, byte[] buffer)
		{
			int offset = 0;
			while (offset < buffer.Length)
			{
				int read = stream.Read(buffer, offset, buffer.Length - offset);
				if (read <= 0)
				{
					return false;
				}
				offset += read;
			}
			return true;
		}

		/// <summary>
		/// The end of a connection seen by a network thread: raises delDisconnected once, unless
		/// disconnect() ended it.
		/// </summary>
		private void dropped(Connection connection)
		{
			if (Interlocked.Exchange(ref connection.ended, 1) != 0)
			{
				return;
			}
			close(connection);
			Action handler = delDisconnected;
			if (handler != null)
			{
				try
				{
					handler();
				}
				catch (Exception ex)
				{
					UnityEngine.Debug.LogException(ex);
				}
			}
		}

		private static void close(Connection connection)
		{
			connection.closing.Cancel();
			connection.sendQueue.CompleteAdding();
			try
			{
				connection.client.Close();
			}
			catch (Exception)
			{
			}
		}
	}
}
