// Stand-in for sne's StreamExtension: reads or writes a list of IStreamable objects (int32 count, then each
// element). In the global namespace because protocol files call it without `using sne`.
using System.Collections.Generic;
using sne;

public static class StreamExtension
{
	/// <summary>
	/// Input: clears the list and fills it with new elements read from the stream. Output: writes the list.
	/// </summary>
	public static void serialize<T>(this List<T> list, ByteStream stream) where T : IStreamable, new()
	{
		if (stream.isInput())
		{
			InputStream input = stream as InputStream;
			int count = input.readInt32();
			list.Clear();
			for (int i = 0; i < count; ++i)
			{
				T item = new T();
				item.serialize(stream);
				list.Add(item);
			}
		}
		else
		{
			OutputStream output = stream as OutputStream;
			output.write(list.Count);
			for (int i = 0; i < list.Count; ++i)
			{
				list[i].serialize(stream);
			}
		}
	}
}
