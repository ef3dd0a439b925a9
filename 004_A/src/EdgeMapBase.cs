/// <summary>
/// Serves as an edge-map base in which every setter discards its value and every getter returns
/// null, false, 0.0 or 0. A subclass such as PlanarEdgeWeights overrides only the accessor it
/// needs.
/// </summary>
internal abstract class EdgeMapBase : zaldaNia.Algorithms.IDataMap, zaldaNia.Algorithms.IDataProvider, zaldaNia.Algorithms.IDataAcceptor, zaldaNia.Algorithms.IEdgeMap
{
	public virtual void Set(object edge, object value)
	{
	}

	public virtual object Get(object edge)
	{
		return null;
	}

	public virtual void SetBool(object edge, bool value)
	{
	}

	public virtual bool GetBool(object edge)
	{
		return false;
	}

	public virtual void SetDouble(object edge, double value)
	{
	}

	public virtual double GetDouble(object edge)
	{
		return 0.0;
	}

	public virtual void SetInt(object edge, int value)
	{
	}

	public virtual int GetInt(object edge)
	{
		return 0;
	}

	protected EdgeMapBase()
	{
	}
}
