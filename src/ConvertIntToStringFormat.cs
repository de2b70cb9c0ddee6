/// <summary>
/// Zero-pads an integer to at least three digits, so 7 gives "007" and 1234 stays "1234".
/// </summary>
public static class ConvertIntToStringFormat
{
    public static string ToInventoryNameId(this int value)
    {
        return value.ToString("000");
    }
}
