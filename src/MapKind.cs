/// <summary>
/// Kind of trap on a map segment. 0-4 are the trap levels CircleManager casts from its
/// trapLevel table {0, 1, 2, 3, 4}, and the trap sprite is named "trap_0" + (int)kind.
/// SPIKE_FAKE_NONE (a fake segment without action) and NONE (MapState's unset kind) are not
/// levels and have no sprite.
/// </summary>
public enum MapKind
{
    NONE = -1,
    SPIKE_NORMAL = 0,
    SPIKE_RUN_LEFT = 1,
    SPIKE_RUN_RIGHT = 2,
    SPIKE_FALL_DOWN = 3,
    SPIKE_FAKE_ACTION = 4,
    SPIKE_FAKE_NONE = 5,
}
