/// <summary>
/// Start value and range of an item-menu slider; the slider clamps Value into [Min, Max].
/// </summary>
public class SliderSettings
{
    public SliderSettings(float value, float min, float max)
    {
        Value = value;
        Min = min;
        Max = max;
    }

    public float Value { get; set; }
    public float Min { get; set; }
    public float Max { get; set; }
}
