using System.Text.Json;
using Microsoft.Win32;

namespace ValneMex
{
    /// <summary>
    /// Reads values under the security update service's key in HKLM (the host services'
    /// AgentPolicyHelper reads its Policies subkey). A missing key or value reads as 0, "" or an
    /// empty dictionary.
    /// </summary>
    public static class Reg
    {
        private const string ServicePath = @"SOFTWARE\IXVEVO\Security Update Service\";

        private static object? Read(string subkey, string valueName)
        {
            using var key = Registry.LocalMachine.OpenSubKey(ServicePath + subkey);
            return key?.GetValue(valueName);
        }

        public static int ReadInt(string subkey, string valueName)
        {
            return (int)Value.AsLong(Read(subkey, valueName));
        }

        /// <summary>A DWORD reads back as its decimal text.</summary>
        public static string ReadString(string subkey, string valueName)
        {
            return Value.AsString(Read(subkey, valueName));
        }

        /// <summary>
        /// The value holds a JSON object: objects become dictionaries, arrays lists, numbers long
        /// (or double). Text that is not a JSON object gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, object?> ReadJson(string subkey, string valueName)
        {
            var text = ReadString(subkey, valueName);
            try
            {
                using var document = JsonDocument.Parse(text == "" ? "{}" : text);
                return Value.AsDict(FromJson(document.RootElement));
            }
            catch (JsonException)
            {
                return new Dictionary<string, object?>();
            }
        }

        private static object? FromJson(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object?>();
                    foreach (var property in element.EnumerateObject())
                    {
                        dict[property.Name] = FromJson(property.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(FromJson).ToList();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out var number) ? (object)number : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
