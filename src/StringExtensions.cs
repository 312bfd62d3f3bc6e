using System;

namespace meltetix
{
    public static class StringExtensions
    {
        /// <summary>
        /// The enum value named by the text, ignoring case; the default when the text names none.
        /// </summary>
        public static T ToEnum<T>(this string value, T defaultValue) where T : struct
        {
            T result;
            if (string.IsNullOrWhiteSpace(value) || !Enum.TryParse(value, true, out result))
            {
                return defaultValue;
            }
            return result;
        }
    }
}
