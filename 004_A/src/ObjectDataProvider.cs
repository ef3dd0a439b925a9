/// <summary>
/// Keeps one value per Face in a HashMap. All four SetBend* methods write under the same key, so
/// the last call for a face replaces any earlier value. The typed getters return false, 0.0 or 0
/// for a null entry and otherwise unbox to their own type.
/// </summary>
internal class ObjectDataProvider : zaldaNia.Algorithms.IDataProvider, IBendDataProvider
{
	private HashMap data;

	public virtual void SetBendData(Face face, object value)
	{
		data[face] = value;
	}

	public virtual object Get(object dataHolder)
	{
		return data[dataHolder];
	}

	public virtual void SetBendFlag(Face face, bool flag)
	{
		data[face] = flag;
	}

	public virtual bool GetBool(object dataHolder)
	{
		object obj = data[dataHolder];
		if (obj == null)
		{
			return false;
		}

		// The unboxing cast throws InvalidCastException if the face holds another type, such as an
		// int stored by SetBendIndex.
		return LangSupport.ConvertToBoolean((System.IConvertible) ((System.Nullable<bool>) obj));
	}

	public virtual void SetBendValue(Face face, double value)
	{
		data[face] = value;
	}

	public virtual double GetDouble(object dataHolder)
	{
		object obj = data[dataHolder];
		if (obj == null)
		{
			return 0.0;
		}

		return LangSupport.ConvertToDouble((System.IConvertible) ((System.Nullable<double>) obj));
	}

	public virtual void SetBendIndex(Face face, int index)
	{
		data[face] = index;
	}

	public virtual int GetInt(object dataHolder)
	{
		object obj = data[dataHolder];
		if (obj == null)
		{
			return 0;
		}

		return LangSupport.ConvertToInt32((System.IConvertible) ((System.Nullable<int>) obj));
	}

	public virtual void Clear()
	{
		data.Clear();
	}

	public ObjectDataProvider()
	{
		data = new HashMap();
	}
}
