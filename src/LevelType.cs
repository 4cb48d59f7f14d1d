/// <summary>
/// The three difficulty curves of StageLevelManager: stage progression, level design per stage
/// and process (light sources) progression.
/// </summary>
public enum LevelType
{
    Stage,
    Design,
    Process,
}
