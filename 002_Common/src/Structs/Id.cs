/*
 * Wraps a Guid in a struct typed by T, which no member uses, so ids differ only in their static
 * type; implicit conversions go both ways, and equality and hashing rest on the wrapped Guid
 * alone.
 */
using System;

namespace Common.Structs
{
    public struct Id<T> : IId
    {
        public Guid Value { get; set; }

        public Id(Guid value)
        {
            Value = value;
        }
        
        public static implicit operator Guid(Id<T> id) => id.Value;
        public static implicit operator Id<T>(Guid value) => new Id<T>(value);

        public override string ToString()
        {
            return Value.ToString();
        }

        public static bool IsNullOrEmpty(Id<T> id)
        {
            return Guid.Empty.Equals(id);
        }
        
        /// <summary>
        /// A null nullable id counts as empty, the same as one holding Guid.Empty.
        /// </summary>
        public static bool IsNullOrEmpty(Id<T>? id)
        {
            return id == null || Guid.Empty.Equals(id.Value);
        }

        public override bool Equals(object? obj)
        {
            switch (obj)
            {
                case Guid guid:
                    return Equals(guid);
                // Any IId with the same Guid matches, so an Id with another type argument compares
                // equal.
                case IId id:
                    return id.Value.Equals(Value);
                default:
                    return base.Equals(obj);
            }
        }

        public bool Equals(Id<T> other)
        {
            return Value.Equals(other.Value);
        }

        public bool Equals(Guid guid)
        {
            return guid.Equals(Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
