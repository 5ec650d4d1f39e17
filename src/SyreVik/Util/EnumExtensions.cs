/*
 * Converts an enum value to int through Convert.ToInt32.
 */
using System;

namespace SyreVik.Util
{
    public static class EnumExtensions
    {
        public static int ToInt(this Enum inValue)
        {
            return Convert.ToInt32(inValue);
        }
    }
}
