namespace zaldaNia.Geometry {
	/// <summary>
	/// Read access to a point (or vector) in three dimensions.
	/// </summary>
	/// <seealso cref="IMutablePointD"/>
	internal interface IPointD
	{
		double X { get; }

		double Y { get; }

		double Z { get; }
	}
}
