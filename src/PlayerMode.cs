/// <summary>
/// The climber starts on the ground; a grab starts climbing.
/// </summary>
public enum PlayerMode
{
    Grounded,
    Climbing,
    Falling
}
