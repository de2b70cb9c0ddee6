/*
 * Holds the app's sound system. App creates a SoundSystemBase, initializes it with the mixer and
 * hands it to Initialize; everything else plays sounds through Instance. Play returns a
 * SoundHandle, which stays valid while that sound plays and goes stale when it ends or is stopped.
 */
public static class SoundSystem
{
    /// <summary>
    /// Null until Initialize is called.
    /// </summary>
    public static ISoundSystem Instance { get; private set; }

    public static void Initialize(ISoundSystem soundSystem)
    {
        Instance = soundSystem;
    }

    /// <summary>
    /// Names one playing sound: the emitter that plays it and the play number it had when the sound
    /// started, so a handle kept after the emitter was reused is seen as stale. default is invalid.
    /// </summary>
    public struct SoundHandle
    {
        internal readonly object emitter;
        internal readonly int seq;

        internal SoundHandle(object emitter, int seq)
        {
            this.emitter = emitter;
            this.seq = seq;
        }
    }
}
