using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace Mivitor.Xampfire.Firestore.Models
{
    /// <summary>
    /// Turns nested JSON objects into nested string-keyed dictionaries in place of JObject values.
    /// </summary>
    class NestedDictionaryConverter : CustomCreationConverter<IDictionary<string, object>>
    {
        public override IDictionary<string, object> Create(Type objectType)
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Also claims type object so untyped dictionary values are read through this converter.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            // in addition to handling IDictionary<string, object>
            // we want to handle the deserialization of dict value
            // which is of type object
            return objectType == typeof(object) || base.CanConvert(objectType);
        }

        /// <summary>
        /// Only objects and nulls go to the dictionary creator; scalars and arrays use the default
        /// deserializer.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.StartObject
                || reader.TokenType == JsonToken.Null)
                return base.ReadJson(reader, objectType, existingValue, serializer);

            // if the next token is not an object
            // then fall back on standard deserializer (strings, numbers etc.)
            return serializer.Deserialize(reader);
        }
    }

    /// <summary>
    /// Converts 'true' or 'false' to a boolean value while ignoring quotes 
    /// </summary>
    public class BoolConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((bool)value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Problem: if you change a bool value back-and-forth between quoted and not quoted values in firebase, it doesn't change the underlying data type of the property...
            // ie: if you type in a quoted "false" it'll give it back to you as a string next time you fetch it
            // Solution: we include a 'quoted check' and adjust the reader value accordingly
            var value = reader.Value;
            // Non-bool values are compared as lowercase text: "1" and "true" give true, anything
            // else gives false.
            if (value is bool)
            {
                return (bool)value;
            } else
            {
                // A null token has no value and gives false.
                var strVal = reader.Value?.ToString().ToLower();
                return strVal == "1" || strVal == "true";
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool);
        }
    }

    /// <summary>
    ///  This is required because the firestore REST API returns empty strings for missing dates
    /// </summary>
    public class DateTimeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((DateTime)value);
        }

        /// <summary>
        /// Blank or missing values become DateTime.MinValue; any other value must already be read
        /// as a DateTime.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Firestore may return these for missing values
            return string.IsNullOrWhiteSpace(reader.Value?.ToString())
                ? DateTime.MinValue
                : (DateTime)reader.Value;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime);
        }
    }

    /// <summary>
    /// Reads a map of dates, putting DateTime.MinValue for null entries; a non-object token yields
    /// null.
    /// </summary>
    public class DictionaryDateTimeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject.FromObject(value).WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.StartObject)
            {
                var jObject = JObject.Load(reader);
                var dict = new Dictionary<string, DateTime>();
                foreach (var childProperty in jObject)
                {
                    // Empty dates are returned as nulls, we should ignore them instead of trying to set them to a date
                    dict[childProperty.Key] = childProperty.Value.Type == JTokenType.Null ? DateTime.MinValue : (DateTime)childProperty.Value;
                }

                return dict;
            }

            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Dictionary<string, DateTime>);
        }
    }
}
