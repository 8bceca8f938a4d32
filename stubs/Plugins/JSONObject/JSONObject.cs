// Replacement for the JSONObject plugin (a JSON library for Unity): a JSON tree that the game's saved data
// (BaseData) reads and writes, parsed with System.Text.Json and printed back as JSON text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public double n;
	public bool b;

	public float f { get { return (float)n; } }
	public int Count { get { return list == null ? 0 : list.Count; } }
	public static JSONObject arr { get { return Create(Type.ARRAY); } }

	public static implicit operator bool(JSONObject o) { return o != null; }

	public static JSONObject Create() { return new JSONObject(); }
	public static JSONObject Create(Type t)
	{
		JSONObject o = new JSONObject { type = t };
		if (t == Type.OBJECT || t == Type.ARRAY) o.list = new List<JSONObject>();
		if (t == Type.OBJECT) o.keys = new List<string>();
		return o;
	}
	public static JSONObject StringObject(string s) { return new JSONObject { type = Type.STRING, str = s }; }
	static JSONObject number(double d) { return new JSONObject { type = Type.NUMBER, n = d }; }
	static JSONObject boolean(bool v) { return new JSONObject { type = Type.BOOL, b = v }; }

	// Parses JSON text; text that is not JSON gives a NULL node.
	public static JSONObject Create(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) return from(doc.RootElement);
		}
		catch (JsonException) { return Create(); }
	}

	static JSONObject from(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				JSONObject o = Create(Type.OBJECT);
				foreach (JsonProperty p in e.EnumerateObject()) o.SetField(p.Name, from(p.Value));
				return o;
			case JsonValueKind.Array:
				JSONObject a = Create(Type.ARRAY);
				foreach (JsonElement x in e.EnumerateArray()) a.Add(from(x));
				return a;
			case JsonValueKind.String: return StringObject(e.GetString());
			case JsonValueKind.Number: return number(e.GetDouble());
			case JsonValueKind.True: return boolean(true);
			case JsonValueKind.False: return boolean(false);
			default: return Create();
		}
	}

	public JSONObject this[int index] { get { return index >= 0 && index < Count ? list[index] : null; } }
	public JSONObject this[string name]
	{
		get
		{
			int i = keys == null ? -1 : keys.IndexOf(name);
			return i < 0 ? null : list[i];
		}
		set { SetField(name, value); }
	}

	public void SetField(string name, JSONObject value)
	{
		if (type != Type.OBJECT) { type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>(); }
		int i = keys.IndexOf(name);
		if (value == null) value = Create();
		if (i >= 0) list[i] = value;
		else { keys.Add(name); list.Add(value); }
	}
	public void SetField(string name, bool value) { SetField(name, boolean(value)); }
	public void SetField(string name, float value) { SetField(name, number(value)); }
	public void SetField(string name, int value) { SetField(name, number(value)); }

	public void Add(JSONObject value)
	{
		if (type != Type.ARRAY) { type = Type.ARRAY; list = new List<JSONObject>(); keys = null; }
		list.Add(value ?? Create());
	}
	public void Add(bool value) { Add(boolean(value)); }
	public void Add(float value) { Add(number(value)); }
	public void Add(int value) { Add(number(value)); }
	public void Add(string value) { Add(StringObject(value)); }

	public override string ToString()
	{
		StringBuilder s = new StringBuilder();
		print(s);
		return s.ToString();
	}

	void print(StringBuilder s)
	{
		switch (type)
		{
			case Type.STRING: s.Append(JsonSerializer.Serialize(str ?? "")); break;
			case Type.NUMBER: s.Append(n.ToString("R", CultureInfo.InvariantCulture)); break;
			case Type.BOOL: s.Append(b ? "true" : "false"); break;
			case Type.ARRAY:
				s.Append('[');
				for (int i = 0; i < list.Count; i++) { if (i > 0) s.Append(','); list[i].print(s); }
				s.Append(']');
				break;
			case Type.OBJECT:
				s.Append('{');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) s.Append(',');
					s.Append(JsonSerializer.Serialize(keys[i])).Append(':');
					list[i].print(s);
				}
				s.Append('}');
				break;
			default: s.Append("null"); break;
		}
	}
}
