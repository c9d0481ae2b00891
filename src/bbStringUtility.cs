/// <summary>
/// Splits a string around one character. Split cuts at the first occurrence, and Trailing returns
/// the part after the last occurrence or a default.
/// </summary>
public class bbStringUtility
{
    public static bool Split(out string argLeading, out string argTrailing, string argValue, char argChar)
    {
        int index = argValue.IndexOf(argChar);

        // Without the character, both outputs are empty and false is returned; the separator
        // itself never appears in either part.
        if (index < 0)
        {
            argLeading = string.Empty;
            argTrailing = string.Empty;
            return false;
        }

        argLeading = argValue.Substring(0, index);
        argTrailing = argValue.Substring(index + 1);
        return true;
    }

    public static string Trailing(string argValue, char argChar)
    {
        return Trailing(argValue, argChar, string.Empty);
    }

    public static string Trailing(string argValue, char argChar, string argDefaultValue)
    {
        // Example: 'a.b.c' with '.' gives 'c', and a string ending in the separator gives an empty
        // string.
        int index = argValue.LastIndexOf(argChar);

        if (index < 0)
        {
            return argDefaultValue;
        }

        return argValue.Substring(index + 1);
    }
}
