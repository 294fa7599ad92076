// Stand-in for the MiniJSON string extensions: JSON text to Hashtable/ArrayList via System.Text.Json.
using System;
using System.Collections;
using System.Text.Json;

public static class MiniJsonExtensions
{
	public static Hashtable hashtableFromJson(this string json) => Parse(json) as Hashtable;
	public static ArrayList arrayListFromJson(this string json) => Parse(json) as ArrayList;

	static object Parse(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return ToValue(doc.RootElement);
		}
		catch (Exception)
		{
			return null;
		}
	}

	static object ToValue(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
					table[p.Name] = ToValue(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement v in e.EnumerateArray())
					list.Add(ToValue(v));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
