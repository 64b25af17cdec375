using UnityEngine;
using System;

public static class EnumExtensions
{
    /// <summary>
    /// Determines whether the specified mask(s) are set in variable.
    /// </summary>
    /// <param name="variable"></param>
    /// <param name="value"></param>
    /// <returns>
    ///   <c>true</c> if [contains] [the specified value]; otherwise, <c>false</c>.
    /// </returns>
    public static bool HasFlag(this Enum variable, Enum value)
    {
        if (variable == null)
            return false;

        if (value == null)
            throw new ArgumentNullException("value");

        // Not as good as the .NET 4 version of this function, but should be good enough
        if (value.GetType() != variable.GetType())
        {
            throw new ArgumentException(string.Format(
                "Enumeration type mismatch.  The flag is of type '{0}', was expecting '{1}'.",
                value.GetType(), variable.GetType()));
        }

        // Every bit of value must be set in variable. With variable 0b0110, value 0b0100 gives
        // true and 0b0011 gives false. A zero value always gives true.
        ulong num = Convert.ToUInt64(value);
        return (Convert.ToUInt64(variable) & num) == num;
    }
}
