//--------------------------------------------------------------------------
// String拡張
//--------------------------------------------------------------------------
public static class StringExtensions
{
    public static bool ToBool(this string self)
    {
        // For string receivers these overloads win over the object ones, so a null string reaches
        // bool.Parse and throws instead of giving false.
        return bool.Parse(self);
    }

    public static int ToInt(this string self)
    {
        return int.Parse(self);
    }

    public static long ToLong(this string self)
    {
        return long.Parse(self);
    }

    public static float ToFloat(this string self)
    {
        // float.Parse uses the current culture, so the expected decimal separator depends on the
        // device settings.
        return float.Parse(self);
    }
}
