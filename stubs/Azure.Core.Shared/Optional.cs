// Stand-in for Azure.Core's Optional/Optional<T> generated-client helpers, which Azure SDK ships as
// shared source (not in the Azure.Core package, not served here). Compiled into Sismologia.Forms.
using System.Collections;
using System.Collections.Generic;

namespace Azure.Core
{
    internal static class Optional
    {
        public static bool IsDefined<T>(T? value) where T : struct => value.HasValue;

        public static bool IsDefined(object value) => value != null;

        public static bool IsDefined(string value) => value != null;

        public static bool IsDefined(IEnumerable value) => value != null;

        public static T? ToNullable<T>(Optional<T> optional) where T : struct => optional.IsDefined ? optional.Value : (T?)null;

        public static T? ToNullable<T>(Optional<T?> optional) where T : struct => optional.Value;

        /// <summary>An absent (or null) list reads as an empty one.</summary>
        public static IReadOnlyList<T> ToList<T>(Optional<IReadOnlyList<T>> optional) => optional.Value ?? new List<T>();
    }

    /// <summary>A value that may not have been given; assigning anything, null included, defines it.</summary>
    internal readonly struct Optional<T>
    {
        public Optional(T value)
        {
            Value = value;
            IsDefined = true;
        }

        /// <summary>The value, or default(T) when not defined.</summary>
        public T Value { get; }

        public bool IsDefined { get; }

        public static implicit operator Optional<T>(T value) => new Optional<T>(value);
    }
}
