/// <summary>
/// The six frustum planes in the order nHelp.FrustumPlanes fills them.
/// </summary>
public enum FrustrumSide
{
    Left,
    Right,
    Up,
    Down,
    Near,
    Far
}
