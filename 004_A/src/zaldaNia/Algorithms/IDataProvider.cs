namespace zaldaNia.Algorithms
{
	/// <summary>
	/// Read access to data that is bound to objects, most often the nodes or edges of a graph.
	/// </summary>
	/// <remarks>
	/// Each getter takes the object the data belongs to. A provider that holds no value for an
	/// object answers with the type's default: <c>null</c>, <c>0</c>, <c>0.0</c> or <c>false</c>.
	/// </remarks>
	public interface IDataProvider
	{
		/// <summary>Returns the value bound to the given data holder.</summary>
		object Get(object dataHolder);

		/// <summary>Returns the integer value bound to the given data holder.</summary>
		int GetInt(object dataHolder);

		/// <summary>Returns the double value bound to the given data holder.</summary>
		double GetDouble(object dataHolder);

		/// <summary>Returns the boolean value bound to the given data holder.</summary>
		bool GetBool(object dataHolder);
	}
}
