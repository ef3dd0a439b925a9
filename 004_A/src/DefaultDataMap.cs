/*
 * Implements the map interfaces with setters that do nothing and getters that return null, false,
 * 0.0 or 0. A subclass overrides only the accessors it stores, and any accessor not overridden
 * drops writes and reads back the default.
 */
using zaldaNia.Algorithms;
using zaldaNia.Utils.Annotations;
internal abstract class DefaultDataMap : IDataMap, IDataProvider, IDataAcceptor, INodeMap
{
	#region Methods
	public virtual void Set(object dataHolder, object value)
	{
	}
	public virtual object Get(object dataHolder)
	{
		return null;
	}
	public virtual void SetBool(object dataHolder, bool value)
	{
	}
	public virtual bool GetBool(object dataHolder)
	{
		return false;
	}
	public virtual void SetDouble(object dataHolder, double value)
	{
	}
	public virtual double GetDouble(object dataHolder)
	{
		return 0.0;
	}
	public virtual void SetInt(object dataHolder, int value)
	{
	}
	public virtual int GetInt(object dataHolder)
	{
		return 0;
	}
	#endregion
}
