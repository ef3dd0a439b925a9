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

		/// <summary>Sets all three coordinates at once.</summary>
		void SetLocation(double x, double y, double z);

		/// <summary>Sets the vector back to zero.</summary>
		void Reset();

		/// <summary>The euclidean length of the vector.</summary>
		double Length();

		/// <summary>Scales every coordinate by factor.</summary>
		void Multiply(double factor);
	}
}
