/// <summary>
/// Sound mixer groups; _Count comes after the last group, so its value, 4, equals the number of
/// groups.
/// </summary>
public enum SoundMixerGroup
{
    Music, 
    SFX, 
    UI,
    Narrative,
    _Count
};
