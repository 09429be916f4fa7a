using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace ETModel
{
    /// <summary>
    /// JSON of public fields only, as Unity serializes them; properties (such as IConfig.Id over
    /// its id field) are left out. Enums are written as numbers.
    /// </summary>
    public static class JsonHelper3
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
        };

        static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                if (!(info.Properties[i].AttributeProvider is FieldInfo)) info.Properties.RemoveAt(i);
            }
        }

        public static string ToJson<T>(T obj)
        {
            return JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(T), options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }

        /// <summary>
        /// One JSON object per entry, the entries split by any of the separators; empty entries
        /// are skipped.
        /// </summary>
        public static IEnumerable<T> FromJsonArr<T>(string text, char[] separators)
        {
            return text.Split(separators, StringSplitOptions.RemoveEmptyEntries)
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Select(FromJson<T>)
                .ToList();
        }

        /// <summary>
        /// Deep copy through JSON, of the object's runtime type.
        /// </summary>
        public static T Clone<T>(T obj)
        {
            if (obj == null) return obj;
            return (T)JsonSerializer.Deserialize(ToJson(obj), obj.GetType(), options);
        }
    }
}
