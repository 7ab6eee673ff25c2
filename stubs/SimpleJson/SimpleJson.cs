// Stand-in for SimpleJson: JsonObject (a string-keyed dictionary), JsonArray (a list) and the parser/writer,
// done with Newtonsoft.Json. Parsed numbers are long (integers) or double; objects and arrays become
// JsonObject and JsonArray; ToString gives compact JSON.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJson
{
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString()
		{
			return SimpleJson.SerializeObject(this);
		}
	}

	public class JsonArray : List<object>
	{
		public override string ToString()
		{
			return SimpleJson.SerializeObject(this);
		}
	}

	public static class SimpleJson
	{
		public static string SerializeObject(object json)
		{
			return JsonConvert.SerializeObject(json, Formatting.None);
		}

		/// <summary>
		/// Parses JSON text into JsonObject, JsonArray, string, long, double, bool or null; throws on bad JSON.
		/// </summary>
		public static object DeserializeObject(string json)
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				JToken token = JToken.ReadFrom(reader);
				while (reader.Read())
				{
					if (reader.TokenType != JsonToken.Comment)
					{
						throw new JsonReaderException("Additional text after the JSON value.");
					}
				}
				return FromToken(token);
			}
		}

		private static object FromToken(JToken token)
		{
			switch (token.Type)
			{
			case JTokenType.Object:
				JsonObject obj = new JsonObject();
				foreach (JProperty property in ((JObject)token).Properties())
				{
					obj[property.Name] = FromToken(property.Value);
				}
				return obj;
			case JTokenType.Array:
				JsonArray array = new JsonArray();
				foreach (JToken item in (JArray)token)
				{
					array.Add(FromToken(item));
				}
				return array;
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return ((JValue)token).Value;
			}
		}
	}
}
