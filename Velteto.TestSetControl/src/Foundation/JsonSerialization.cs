/*
 * Wraps Json.NET with one shared settings object: enums are written as names and null members are
 * left out, in both directions. ToEnum maps text back to an enum member, matching its EnumMember
 * value. DeepEquals compares two JSON objects by content, and the Add helpers return their target
 * so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Velteto.TestSetControl.Foundation
{
    
    internal static class JsonSerialization
    {
        private static readonly JsonSerializerSettings serializerSettings =
            new JsonSerializerSettings
            {
                Converters = new List<JsonConverter> { new StringEnumConverter() },
                NullValueHandling = NullValueHandling.Ignore
            };

        public static string ToJson(this object toSerialize)
        {
            return JsonConvert.SerializeObject(toSerialize, serializerSettings);
        }

        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json, serializerSettings);
        }

        public static T ToEnum<T>(this string value) where T : struct
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("Must not be null or empty", nameof(value));
            }

            var enumType = typeof(T);
            foreach (var enumName in Enum.GetNames(enumType))
            {
                // Reads the EnumMember attribute on the member's field, if there is one;
                // SingleOrDefault yields null when none is present.
                var jsonAttribute = (enumType.GetField(enumName)?.GetCustomAttributes(typeof(EnumMemberAttribute), false) as EnumMemberAttribute[])?.SingleOrDefault();

                // An attribute's Value must match exactly; a member without the attribute matches
                // only by its exact, case-sensitive name. For example, a member Foo marked with
                // the value foo matches only foo.
                if (jsonAttribute?.Value == value || (jsonAttribute == null && string.Equals(enumName, value, StringComparison.Ordinal)))
                {
                    return (T)Enum.Parse(enumType, enumName);
                }
            }
            throw new InvalidOperationException($"The value '{value}' could not be found.");
        }
        
        public static bool DeepEquals(string json1, string json2)
        {
            var isFirstEmpty = string.IsNullOrEmpty(json1);
            var isSecondEmpty = string.IsNullOrEmpty(json2);

            if (isFirstEmpty && isSecondEmpty)
            {
                return true;
            }

            if (isFirstEmpty || isSecondEmpty)
            {
                return false;
            }

            // Both texts are parsed as JSON objects, so a top-level array or invalid text throws.
            return JToken.DeepEquals(JObject.Parse(json1), JObject.Parse(json2));
        }

        internal static JObject AddProperty(this JObject jsonObject, string name, JToken value)
        {
            // JObject.Add throws when the name already exists on the object.
            jsonObject.Add(name, value);
            return jsonObject;
        }

        internal static JArray AddObject(this JArray jsonArray, JObject jsonObject)
        {
            jsonArray.Add(jsonObject);
            return jsonArray;
        }
    }
}
