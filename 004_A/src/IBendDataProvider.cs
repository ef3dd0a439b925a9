using zaldaNia.Algorithms;

/// <summary>
/// A data provider over the faces of a planar embedding that also stores the values it provides,
/// as a traversal keeps its state per face.
/// </summary>
/// <remarks>
/// <see cref="ObjectDataProvider"/> implements it.
/// </remarks>
internal interface IBendDataProvider : IDataProvider
{
    /// <summary>Stores a value for the face.</summary>
    void SetBendData(Face face, object value);

    /// <summary>Stores a flag for the face.</summary>
    void SetBendFlag(Face face, bool flag);

    /// <summary>Stores an int for the face.</summary>
    void SetBendIndex(Face face, int index);
}
