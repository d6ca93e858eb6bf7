/*
 * Turns JSON text into plain .NET values and back using Newtonsoft.Json. Decode reads the text
 * into a token tree, and ToObject walks that tree recursively. Each JSON object becomes a
 * Dictionary<string, object> and each array a List<object>, both holding converted children.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Conversion
{
	/// <summary>
	/// JSONの変換
	/// Decodeは Dictionary<string, object> / List<object> / long / double / string / bool / null を返す
	/// </summary>
	public static class Json
	{
		public static object Decode(string json)
		{
			// 日付らしい文字列も文字列のまま読む（後ろのゼロ埋めなどは読まない）
			var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
			return ToObject(JToken.ReadFrom(reader));
		}

		public static string Encode(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		private static object ToObject(JToken token)
		{
			switch (token.Type) {
			case JTokenType.Object:
				return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
			case JTokenType.Array:
				// Arrays convert element by element through the same recursion, so an empty array
				// gives an empty list.
				return token.Select(ToObject).ToList();
			default:
				return ((JValue)token).Value;
			}
		}
	}
}
