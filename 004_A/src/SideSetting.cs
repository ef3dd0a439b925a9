/// <summary>
/// What a route search through the dual graph returns: the primal edges the route crosses
/// (Maximum) or the dual edges of the route itself (Minimum).
/// </summary>
internal enum SideSetting
{
    Maximum,
    Minimum
}
