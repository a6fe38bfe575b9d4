using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CyviNor.Settings.Converters
{
    /// <summary>
    /// Writes the enum as its name. Reads a name (any case) or a defined number; anything else
    /// gives default(T) instead of failing the whole settings file.
    /// </summary>
    public class JsonDefaultStringEnumConverter<T> : JsonConverter<T> where T : struct, Enum
    {
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String
                && Enum.TryParse(reader.GetString(), true, out T value)
                && Enum.IsDefined(typeof(T), value))
            {
                return value;
            }

            if (reader.TokenType == JsonTokenType.Number && reader.TryGetInt64(out var number))
            {
                var numeric = (T)Enum.ToObject(typeof(T), number);
                if (Enum.IsDefined(typeof(T), numeric))
                {
                    return numeric;
                }
            }

            return default;
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString());
        }
    }
}
