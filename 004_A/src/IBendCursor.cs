using zaldaNia.Algorithms;

/// <summary>
/// A cursor over the faces of a planar embedding.
/// </summary>
internal interface IBendCursor : ICursor
{
	/// <summary>The face the cursor points to.</summary>
	Face GetBend();
}
