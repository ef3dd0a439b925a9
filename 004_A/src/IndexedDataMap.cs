/*
 * Keeps one value per graph object in position Index of that object's slots array, so all maps
 * from one registry share each object's array by position. When an object's array is too short,
 * every setter asks the owner to grow it to the registry's SlotCount and then retries. Getters on
 * a short array return the type default: null, false, 0 or 0.0. The int and double getters convert
 * any IConvertible value they find, so a value stored as int can be read back as double.
 */
using System;
using zaldaNia.Algorithms;

internal sealed class IndexedDataMap : IDataMap, IDataProvider, IDataAcceptor, IEdgeMap
{
	/// <summary>
	/// This is the slot position inside every holder's slots array. Retrying after a resize relies
	/// on ResizeMap leaving the array longer than Index; otherwise the setter would recurse again.
	/// </summary>
	internal int Index;

	internal string Name;

	internal bool Marked;

	internal MapRegistry Owner;

	/// <summary>
	/// Entry i holds i in the positive table and -i in the negative table, for i from 0 to 126.
	/// </summary>
	internal static readonly int?[] CachedPositives;

	internal static readonly int?[] CachedNegatives;

	static IndexedDataMap()
	{
		CachedPositives = new int?[127];
		CachedNegatives = new int?[127];
		for (int i = CachedPositives.Length - 1; i >= 0; i--)
		{
			CachedPositives[i] = i;
		}
		for (int j = CachedNegatives.Length - 1; j >= 0; j--)
		{
			CachedNegatives[j] = -j;
		}
	}

	internal IndexedDataMap(int index, string name, MapRegistry owner)
	{
		Index = index;
		Name = name;
		Owner = owner;
	}

	public void Set(object dataHolder, object value)
	{
		try
		{
			if (((zaldaNia.Algorithms.GraphObject)dataHolder).slots.Length > Index)
			{
				((zaldaNia.Algorithms.GraphObject)dataHolder).slots[Index] = value;
			}
			else
			{
				zaldaNia.Algorithms.GraphObject holder;
				// ResizeMap receives the holder, its current length and the registry's slot count.
				// The same call then repeats against the grown array.
				Owner.ResizeMap(holder = (zaldaNia.Algorithms.GraphObject)dataHolder, holder.slots.Length, Owner.SlotCount);
				Set(dataHolder, value);
			}
		}
		catch (System.IndexOutOfRangeException)
		{
			zaldaNia.Algorithms.GraphObject holder;
			Owner.ResizeMap(holder = (zaldaNia.Algorithms.GraphObject)dataHolder, holder.slots.Length, Owner.SlotCount);
			Set(dataHolder, value);
		}
	}

	public object Get(object dataHolder)
	{
		try
		{
			if (((zaldaNia.Algorithms.GraphObject)dataHolder).slots.Length > Index)
			{
				return ((zaldaNia.Algorithms.GraphObject)dataHolder).slots[Index];
			}
			// An object whose array predates this map simply reads as null. No resize happens
			// here.
			return null;
		}
		catch (System.IndexOutOfRangeException)
		{
			// Unlike the typed getters, this catch path grows the array but does not retry, so it
			// still returns null.
			zaldaNia.Algorithms.GraphObject holder;
			Owner.ResizeMap(holder = (zaldaNia.Algorithms.GraphObject)dataHolder, holder.slots.Length, Owner.SlotCount);
			return null;
		}
	}

	public void SetBool(object dataHolder, bool value)
	{
		try
		{
			if (((zaldaNia.Algorithms.GraphObject)dataHolder).slots.Length > Index)
			{
				((zaldaNia.Algorithms.GraphObject)dataHolder).slots[Index] = value;
			}
			else
			{
				zaldaNia.Algorithms.GraphObject holder;
				Owner.ResizeMap(holder = (zaldaNia.Algorithms.GraphObject)dataHolder, holder.slots.Length, Owner.SlotCount);
				SetBool(dataHolder, value);
			}
		}
		catch (System.IndexOutOfRangeException)
		{
			zaldaNia.Algorithms.GraphObject holder;
			Owner.ResizeMap(holder = (zaldaNia.Algorithms.GraphObject)dataHolder, holder.slots.Length, Owner.SlotCount);
			SetBool(dataHolder, value);
		}
	}

	public bool GetBool(object dataHolder)
	{
		try
		{
			if (((zaldaNia.Algorithms.GraphObject)dataHolder).slots.Length > Index)
			{
				object obj = ((zaldaNia.Algorithms.GraphObject)dataHolder).slots[Index];
				// An empty slot reads as false. A non-null slot is expected to hold a bool.
				if (obj == null)
				{
					return false;
				}
				return LangSupport.ConvertToBoolean((bool?)obj);
			}
			return false;
		}
		catch (System.IndexOutOfRangeException)
		{
			zaldaNia.Algorithms.GraphObject holder;
			Owner.ResizeMap(holder = (zaldaNia.Algorithms.GraphObject)dataHolder, holder.slots.Length, Owner.SlotCount);
			return GetBool(dataHolder);
		}
	}

	public void SetInt(object dataHolder, int value)
	{
		try
		{
			if (((zaldaNia.Algorithms.GraphObject)dataHolder).slots.Length > Index)
			{
				// Every branch stores a number equal to value. For example, -5 passes the check -5
				// > -127 and takes CachedNegatives[5], which is -5, while -127 fails it and is
				// stored directly.
				if (value >= 0)
				{
					if (value < CachedPositives.Length)
					{
						((zaldaNia.Algorithms.GraphObject)dataHolder).slots[Index] = CachedPositives[value];
					}
					else
					{
						((zaldaNia.Algorithms.GraphObject)dataHolder).slots[Index] = value;
					}
				}
				else if (value > -CachedNegatives.Length)
				{
					((zaldaNia.Algorithms.GraphObject)dataHolder).slots[Index] = CachedNegatives[-value];
				}
				else
				{
					((zaldaNia.Algorithms.GraphObject)dataHolder).slots[Index] = value;
				}
			}
			else
			{
				zaldaNia.Algorithms.GraphObject holder;
				Owner.ResizeMap(holder = (zaldaNia.Algorithms.GraphObject)dataHolder, holder.slots.Length, Owner.SlotCount);
				SetInt(dataHolder, value);
			}
		}
		catch (System.IndexOutOfRangeException)
		{
			zaldaNia.Algorithms.GraphObject holder;
			Owner.ResizeMap(holder = (zaldaNia.Algorithms.GraphObject)dataHolder, holder.slots.Length, Owner.SlotCount);
			SetInt(dataHolder, value);
		}
	}

	public int GetInt(object dataHolder)
	{
		try
		{
			if (((zaldaNia.Algorithms.GraphObject)dataHolder).slots.Length > Index)
			{
				object obj = ((zaldaNia.Algorithms.GraphObject)dataHolder).slots[Index];
				if (obj == null)
				{
					return 0;
				}
				// An empty slot reads as 0. Any IConvertible content, such as a stored double or
				// bool, is converted rather than rejected.
				return LangSupport.ConvertToInt32((IConvertible)obj);
			}
			return 0;
		}
		catch (System.IndexOutOfRangeException)
		{
			zaldaNia.Algorithms.GraphObject holder;
			Owner.ResizeMap(holder = (zaldaNia.Algorithms.GraphObject)dataHolder, holder.slots.Length, Owner.SlotCount);
			return GetInt(dataHolder);
		}
	}

	public void SetDouble(object dataHolder, double value)
	{
		try
		{
			if (((zaldaNia.Algorithms.GraphObject)dataHolder).slots.Length > Index)
			{
				((zaldaNia.Algorithms.GraphObject)dataHolder).slots[Index] = value;
			}
			else
			{
				zaldaNia.Algorithms.GraphObject holder;
				Owner.ResizeMap(holder = (zaldaNia.Algorithms.GraphObject)dataHolder, holder.slots.Length, Owner.SlotCount);
				SetDouble(dataHolder, value);
			}
		}
		catch (System.IndexOutOfRangeException)
		{
			zaldaNia.Algorithms.GraphObject holder;
			Owner.ResizeMap(holder = (zaldaNia.Algorithms.GraphObject)dataHolder, holder.slots.Length, Owner.SlotCount);
			SetDouble(dataHolder, value);
		}
	}

	public double GetDouble(object dataHolder)
	{
		try
		{
			if (((zaldaNia.Algorithms.GraphObject)dataHolder).slots.Length > Index)
			{
				object obj = ((zaldaNia.Algorithms.GraphObject)dataHolder).slots[Index];
				if (obj == null)
				{
					return 0.0;
				}
				return LangSupport.ConvertToDouble((IConvertible)obj);
			}
			return 0.0;
		}
		catch (System.IndexOutOfRangeException)
		{
			zaldaNia.Algorithms.GraphObject holder;
			Owner.ResizeMap(holder = (zaldaNia.Algorithms.GraphObject)dataHolder, holder.slots.Length, Owner.SlotCount);
			return GetDouble(dataHolder);
		}
	}

	public override string ToString()
	{
		return GetType() + " : " + Name + " : " + Index;
	}

	/// <summary>
	/// Marked starts false, and Mark only ever sets it to true.
	/// </summary>
	public bool IsMarked()
	{
		return Marked;
	}

	public void Mark()
	{
		Marked = true;
	}
}
