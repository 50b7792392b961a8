using System;
using System.Globalization;

/// <summary>
/// Formats the numbers in mission texts the same way in every language.
/// </summary>
public class MissionFormatProvider : IFormatProvider
{
    public object GetFormat(Type formatType)
    {
        return CultureInfo.InvariantCulture.GetFormat(formatType);
    }
}
