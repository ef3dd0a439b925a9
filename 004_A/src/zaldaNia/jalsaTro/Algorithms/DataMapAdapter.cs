namespace zaldaNia.jalsaTro.Algorithms
{
	/// <summary>
	/// Abstract base for data maps whose accessors do nothing and whose getters return default values.
	/// </summary>
	public abstract class DataMapAdapter : IDataMap
	{
		/// <summary>
		/// Subclasses override only the accessors they need; every other setter drops the value and
		/// every getter returns null, false or zero.
		/// </summary>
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
			return 0d;
		}

		public virtual void SetInt(object dataHolder, int value)
		{
		}

		public virtual int GetInt(object dataHolder)
		{
			return 0;
		}

		protected DataMapAdapter()
		{
		}
	}
}
