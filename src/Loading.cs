/// <summary>
/// Loading state: the nTime.Ms at which the level was up (0 while it is still loading).
/// </summary>
internal static class Loading
{
    internal static float loadingFinish;
}
