//--------------------------------------------------------------------------
// 単体オブジェクト拡張
//--------------------------------------------------------------------------
public static class ObjectExtensions
{
    public static bool ToBool(this object self)
    {
        // Returns false for null; otherwise it parses the value's ToString, so only "true" or
        // "false" text in any case is accepted.
        return self != null && bool.Parse(self.ToString());
    }

    public static int ToInt(this object self)
    {
        // Unlike ToBool, a null receiver throws here because ToString is called on it; numbers are
        // parsed in the current culture.
        return int.Parse(self.ToString());
    }

    public static long ToLong(this object self)
    {
        return long.Parse(self.ToString());
    }

    public static float ToFloat(this object self)
    {
        return float.Parse(self.ToString());
    }
}
