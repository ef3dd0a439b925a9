namespace zaldaNia.Geometry {
	/// <summary>
	/// A point (or vector) in three dimensions whose coordinates can be changed in place, so
	/// force calculations can reuse one scratch vector.
	/// </summary>
	/// <seealso cref="Vector3D"/>
	internal interface IMutablePointD : IPointD
	{
		new double X { get; set; }

		new double Y { get; set; }

		new double Z { get; set; }
	}
}
