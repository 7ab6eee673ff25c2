/*
 * Wraps Newtonsoft.Json so that errors never throw: fromJson yields default(T) and toJson an empty
 * string on failure. Default settings omit null members, and they are set up both when the app
 * loads and before the class is first used.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Rs2
{
	public class JsonUtil
	{
		static JsonUtil()
		{
			JsonUtil.initialize();
		}

		[RuntimeInitializeOnLoadMethod]
		private static void initialize()
		{
			if (JsonConvert.DefaultSettings != null)
			{
				JsonSerializerSettings jsonSerializerSettings = JsonConvert.DefaultSettings();
				jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;
			}
			else
			{
				JsonConvert.DefaultSettings = (() =>
				{
					JsonSerializerSettings settings = new JsonSerializerSettings();
					settings.NullValueHandling = NullValueHandling.Ignore;
					return settings;
				});
			}
		}

		public static T fromJson<T>(string text)
		{
			// This value is returned unchanged when parsing throws, so a class type gives null.
			T result = default(T);
			try
			{
				result = JsonConvert.DeserializeObject<T>(text);
			}
			catch (Exception)
			{
			}
			return result;
		}

		public static string toJson(object json)
		{
			string result = string.Empty;
			try
			{
				result = JsonConvert.SerializeObject(json);
			}
			catch (Exception)
			{
			}
			return result;
		}
	}
}
