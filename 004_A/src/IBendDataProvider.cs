using zaldaNia.Algorithms;

/// <summary>
/// Data bound to the faces of a planar embedding: a data provider whose values are set per face.
/// </summary>
internal interface IBendDataProvider : IDataProvider
{
	/// <summary>Binds the given value to the face.</summary>
	void SetBendData(Face face, object value);

	/// <summary>Binds the given flag to the face.</summary>
	void SetBendFlag(Face face, bool flag);

	/// <summary>Binds the given integer to the face.</summary>
	void SetBendIndex(Face face, int index);
}
