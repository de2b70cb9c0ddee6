/// <summary>
/// Quality levels with explicit values 0 to 3, from Low up to Ultra.
/// </summary>
public enum eQualityLevel
{
    Low = 0,
    Medium = 1,
    High = 2,
    Ultra = 3
}
