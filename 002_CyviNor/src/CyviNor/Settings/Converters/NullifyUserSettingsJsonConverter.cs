using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CyviNor.Settings.Converters
{
    /// <summary>
    /// Writes the user section as null, so the username and password never reach the settings
    /// text that goes to logs and reports. Reading is the normal deserialization.
    /// </summary>
    public class NullifyUserSettingsJsonConverter : JsonConverter<UserSettingsSection>
    {
        public override UserSettingsSection? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Options without this converter, so the section is read normally instead of recursing.
            return JsonSerializer.Deserialize<UserSettingsSection>(ref reader, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public override void Write(Utf8JsonWriter writer, UserSettingsSection value, JsonSerializerOptions options)
        {
            writer.WriteNullValue();
        }
    }
}
