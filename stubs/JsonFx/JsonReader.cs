// Stand-in for JsonFx 1.x (the JSON library): JsonReader.Deserialize<T>, handed on to
// Newtonsoft.Json 13.0.3 with JsonFx's mapping: public fields and properties by their exact
// (case-sensitive) names, unknown keys ignored, and a JSON number or boolean read into a string
// member as its text ("True", "12", "1.5").
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public static class JsonReader
    {
        /// <summary>
        /// Dates stay text and decimals keep their digits, so string members get the text as sent.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            Converters = { new ExactNameConverter() },
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Decimal,
        };

        /// <summary>
        /// Reads the JSON text into a new T.
        /// </summary>
        public static T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value, settings);
        }

        /// <summary>
        /// Reads a JSON object into a class member by member, matching keys to public fields and
        /// properties by exact name.
        /// </summary>
        class ExactNameConverter : JsonConverter
        {
            public override bool CanWrite
            {
                get { return false; }
            }

            public override bool CanConvert(Type objectType)
            {
                return objectType.IsClass && objectType != typeof(string) && !typeof(IEnumerable).IsAssignableFrom(objectType);
            }

            public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                JObject json = JObject.Load(reader);
                object result = Activator.CreateInstance(objectType);
                foreach (JProperty pair in json.Properties())
                {
                    PropertyInfo property = objectType.GetProperty(pair.Name, BindingFlags.Public | BindingFlags.Instance);
                    FieldInfo field = objectType.GetField(pair.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (property != null && property.GetSetMethod() != null)
                    {
                        property.SetValue(result, Read(pair.Value, property.PropertyType, serializer));
                    }
                    else if (field != null && !field.IsInitOnly)
                    {
                        field.SetValue(result, Read(pair.Value, field.FieldType, serializer));
                    }
                }
                return result;
            }

            static object Read(JToken token, Type type, JsonSerializer serializer)
            {
                JValue value = token as JValue;
                if (type == typeof(string) && value != null && value.Value != null && !(value.Value is string))
                {
                    return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
                }
                return token.ToObject(type, serializer);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
