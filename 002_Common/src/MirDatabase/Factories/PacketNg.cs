/*
 * Wraps a value with its CLR type as a JSON token, and turns the whole wrapper to and from JSON
 * text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;

namespace Common.MirDatabase.Factories
{
    public class PacketNg
    {
        public Type Type { get; set; }
        public JToken Value { get; set; }

        public static PacketNg FromValue<T>(T value)
        {
            return new PacketNg
            {
                Type = typeof(T),
                Value = JToken.FromObject(value)
            };
        }

        public static string Serialize(PacketNg message)
            => JToken.FromObject(message).ToString();
        /// <summary>
        /// Value comes back as a JToken; callers turn it into an object using Type.
        /// </summary>
        public static PacketNg Deserialize(string data)
            => JToken.Parse(data).ToObject<PacketNg>();
    }
}
