/*
 * Static helpers for walking base types against a generic definition, taking the raw bytes of a
 * string, and deep copying through serialization.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Lanroto
{
    public class CSharpUtility
    {
        public static bool IsSubclassOfRawGeneric(Type generic, Type toCheck)
        {
            // Walks up the BaseType chain comparing open generic definitions, so typeof(List<>)
            // matches a class deriving from List<int>; interfaces are not visited and object ends
            // the walk.
            while (toCheck != null && toCheck != typeof(object))
            {
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                {
                    return true;
                }
                toCheck = toCheck.BaseType;
            }
            return false;
        }

        public static byte[] getBytes(string str)
		{
            // Two bytes per UTF-16 char in memory order, so "ab" yields 4 bytes.
            var bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static T DeepClone<T>(T a)
        {
            using (MemoryStream stream = new MemoryStream()) {
                BinaryFormatter formatter = new BinaryFormatter();
                // The whole object graph must be serializable, or Serialize throws.
                formatter.Serialize(stream, a);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
