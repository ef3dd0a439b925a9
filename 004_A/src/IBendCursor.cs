using zaldaNia.Algorithms;

/// <summary>
/// A cursor over the faces of a planar embedding.
/// </summary>
/// <remarks>
/// <see cref="FaceCursor"/> implements it.
/// </remarks>
internal interface IBendCursor : ICursor
{
    /// <summary>
    /// Returns the face the cursor points to.
    /// </summary>
    Face GetBend();
}

/// <summary>
/// The face cursor's current face under the names that some callers use.
/// </summary>
internal static class BendCursorExtensions
{
    public static Face Face(this IBendCursor cursor)
    {
        return cursor.GetBend();
    }
}
