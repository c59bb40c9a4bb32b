// Stand-in for JsonFx as the A* Pathfinding Project bundles it: JsonWriter and JsonReader hand on to
// Newtonsoft.Json, writing and reading public fields and leaving out [JsonIgnore] ones; the A*
// IntKeyDictionaryConverter reads and writes dictionaries with int keys. Not JsonFx.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Pathfinding.Serialization.JsonFx
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class JsonIgnoreAttribute : Attribute { }

	/// <summary>A type converter for the reader; it works as a Newtonsoft.Json converter.</summary>
	public abstract class JsonConverter : Newtonsoft.Json.JsonConverter { }

	public class JsonReaderSettings
	{
		internal readonly List<JsonConverter> converters = new List<JsonConverter>();

		public void AddTypeConverter(JsonConverter converter) { converters.Add(converter); }
	}

	// Public instance fields only, without the [JsonIgnore] ones.
	sealed class FieldsOnly : DefaultContractResolver
	{
		internal static readonly FieldsOnly instance = new FieldsOnly();

		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			List<MemberInfo> list = new List<MemberInfo>();
			foreach (FieldInfo f in objectType.GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (!f.IsDefined(typeof(JsonIgnoreAttribute), true)) list.Add(f);
			return list;
		}
	}

	public class JsonWriter
	{
		readonly StringBuilder output;

		public JsonWriter(StringBuilder output) { this.output = output; }

		/// <summary>Writes the value as compact JSON.</summary>
		public void Write(object value)
		{
			JsonSerializer s = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = FieldsOnly.instance });
			using (StringWriter w = new StringWriter(output)) s.Serialize(w, value);
		}
	}

	public class JsonReader
	{
		readonly string input;
		readonly JsonReaderSettings settings;

		public JsonReader(string input, JsonReaderSettings settings)
		{
			this.input = input;
			this.settings = settings ?? new JsonReaderSettings();
		}

		public object Deserialize(Type type)
		{
			JsonSerializerSettings s = new JsonSerializerSettings { ContractResolver = FieldsOnly.instance };
			foreach (JsonConverter c in settings.converters) s.Converters.Add(c);
			return JsonConvert.DeserializeObject(input, type, s);
		}
	}
}

namespace Pathfinding.Serialization
{
	/// <summary>Reads and writes dictionaries with int keys as JSON objects keyed by the number.</summary>
	public class IntKeyDictionaryConverter : JsonFx.JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(Dictionary<,>)
				&& objectType.GetGenericArguments()[0] == typeof(int);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteStartObject();
			foreach (DictionaryEntry e in (IDictionary)value)
			{
				writer.WritePropertyName(e.Key.ToString());
				serializer.Serialize(writer, e.Value);
			}
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null) return null;
			IDictionary d = (IDictionary)Activator.CreateInstance(objectType);
			Type valueType = objectType.GetGenericArguments()[1];
			while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
			{
				int key = int.Parse((string)reader.Value);
				reader.Read();
				d[key] = serializer.Deserialize(reader, valueType);
			}
			return d;
		}
	}
}
