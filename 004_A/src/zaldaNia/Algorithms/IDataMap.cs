namespace zaldaNia.Algorithms
{
	/// <summary>
	/// Data that can be both read and written: an <see cref="IDataProvider"/> and an
	/// <see cref="IDataAcceptor"/> in one.
	/// </summary>
	public interface IDataMap : IDataProvider, IDataAcceptor
	{
	}
}
