namespace Evvezo.Data
{
    /// <summary>
    /// Difficulty of generated notes; MidiHelper casts the stage's midiType to it, so the values
    /// follow MidiHelper.MidiType (SuperEasy = 0 .. SuperHard = 4).
    /// </summary>
    public enum Difficulty
    {
        SuperEasy = 0,
        Easy = 1,
        Normal = 2,
        Advanced = 3,
        SuperHard = 4,
    }
}
