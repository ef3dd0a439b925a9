namespace zaldaNia.Algorithms
{
	/// <summary>
	/// Write access to data that is bound to objects, most often the nodes or edges of a graph.
	/// </summary>
	public interface IDataAcceptor
	{
		/// <summary>Binds the given value to the given data holder.</summary>
		void Set(object dataHolder, object value);

		/// <summary>Binds the given integer value to the given data holder.</summary>
		void SetInt(object dataHolder, int value);

		/// <summary>Binds the given double value to the given data holder.</summary>
		void SetDouble(object dataHolder, double value);

		/// <summary>Binds the given boolean value to the given data holder.</summary>
		void SetBool(object dataHolder, bool value);
	}
}
