namespace zaldaNia.Algorithms.Util
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Provides static factory methods for the various map types provided by the Algorithms library.
	/// <para>
	/// For example, if a node-based k/v-map is required, use 
	/// <br/><code>INodeMap map = CreateHashedNodeMap();</code><br/>
	/// to create a new map.
	/// </para>
	/// </summary>
	public static class Maps
	{
		/// <summary>
		/// Creates a new HashMap and puts the given key/value-pairs into the map.
		/// </summary>
		/// <returns>
		/// The newly creates hash map with the initial values.
		/// </returns>
		public static IDictionary<K, V> CreateHashMap<K, V>(ICollection<KeyValuePair<K, V>> entries = null)
		{
			HashMap dict = new HashMap();
			if (entries != null)
			{
				foreach (var entry in entries)
				{
					dict.Put(entry.Key, entry.Value);
				}
			}
			return (IDictionary<K, V>)(object)dict;
		}

		/// <summary>
		/// Creates a new HashSet and uses the given items for its initialization.
		/// </summary>
		/// <param name="items">This collection is used to initialize the created HashSet.</param>
		public static ICollection<T> CreateHashSet<T>(IEnumerable<T> items = null)
		{
			// A collection that already implements ICollection<object> is handed to the set's
			// collection constructor. Any other sequence is added item by item.
			if (items is ICollection<object>)
			{
				return (ICollection<T>)(object)new HashSet((ICollection<object>)items);
			}
			else
			{
				HashSet newSet = new HashSet();

				if (items != null)
				{
					newSet.AddAll(items);
				}
				return (ICollection<T>)(object)newSet;
			}
		}

		/// <summary>
		/// Creates a new array-based node map with Doubles. The array is used as the internal container for the data provided by the map.
		/// </summary>
		/// <param name="data">The array supplying the initial values and type of the internal container</param>
		/// <returns>The created node map</returns>
		public static INodeMap CreateIndexNodeMap(double[] data)
		{
			// The array is not copied. Writes through the map land in the caller's array, and each
			// slot is addressed by Node.Index.
			return new ArrayNodeMap(data, null, null, null);
		}

		/// <summary>
		/// Creates a new array-based node map with Integers. The array is used as the internal container for the data provided by the map.
		/// </summary>
		/// <param name="data">The array supplying the initial values and type of the internal container</param>
		/// <returns>The created node map</returns>
		public static INodeMap CreateIndexNodeMap(Int32[] data)
		{
			return new ArrayNodeMap(null, data, null, null);
		}

		/// <summary>
		/// Creates a new array-based node map with Boolean values. The array is used as the internal container for the data provided by the map.
		/// </summary>
		/// <param name="data">The array supplying the initial values and type of the internal container</param>
		/// <returns>The created node map</returns>
		public static INodeMap CreateIndexNodeMap(Boolean[] data)
		{
			return new ArrayNodeMap(null, null, data, null);
		}

		/// <summary>
		/// Creates a new array-based node map with arbitrary objects. The array is used as the internal container for the data provided by the map.
		/// </summary>
		/// <param name="data">The array supplying the initial values and type of the internal container</param>
		/// <returns>The created node map</returns>
		public static INodeMap CreateIndexNodeMap(object[] data)
		{
			return new ArrayNodeMap(null, null, null, data);
		}

		/// <summary>
		/// Creates a new array-based node map which holds different types of values. This allows to provide different arrays for all
		/// supported data types ({int, double, bool, object}) and thus reduces the need to create boxed primitive values.
		/// The arrays are used as internal container for the data provided by the map.
		/// </summary>
		/// <param name="doubleData">The array supplying the initial values for double array or null of not required</param>
		/// <param name="intData">The array supplying the initial values for int array or null of not required</param>
		/// <param name="boolData">The array supplying the initial values for boolean array or null of not required</param>
		/// <param name="objectData">The array supplying the initial values for object array or null of not required</param>
		/// <returns>The created node map</returns>
		public static INodeMap CreateIndexNodeMap(double[] doubleData, int[] intData, bool[] boolData, object[] objectData)
		{
			return new ArrayNodeMap(doubleData, intData, boolData, objectData);
		}

		/// <summary>
		/// Creates a new array-based edge map with Doubles. The array is used as the internal container for the data provided by the map.
		/// </summary>
		/// <param name="data">The array supplying the initial values and type of the internal container</param>
		/// <returns>The created edge map</returns>
		public static IEdgeMap CreateIndexEdgeMap(double[] data)
		{
			return new ArrayEdgeMap(data, null, null, null);
		}

		/// <summary>
		/// Creates a new array-based edge map with Integers. The array is used as the internal container for the data provided by the map.
		/// </summary>
		/// <param name="data">The array supplying the initial values and type of the internal container</param>
		/// <returns>The created edge map</returns>
		public static IEdgeMap CreateIndexEdgeMap(Int32[] data)
		{
			return new ArrayEdgeMap(null, data, null, null);
		}

		/// <summary>
		/// Creates a new array-based edge map with Boolean values. The array is used as the internal container for the data provided by the map.
		/// </summary>
		/// <param name="data">The array supplying the initial values and type of the internal container</param>
		/// <returns>The created edge map</returns>
		public static IEdgeMap CreateIndexEdgeMap(Boolean[] data)
		{
			return new ArrayEdgeMap(null, null, data, null);
		}

		/// <summary>
		/// Creates a new array-based edge map with arbitrary objects. The array is used as the internal container for the data provided by the map.
		/// </summary>
		/// <param name="data">The array supplying the initial values and type of the internal container</param>
		/// <returns>The created edge map</returns>
		public static IEdgeMap CreateIndexEdgeMap(object[] data)
		{
			return new ArrayEdgeMap(null, null, null, data);
		}

		/// <summary>
		/// Creates a new array-based edge map which holds different types of values. This allows to provide different arrays for all
		/// supported data types ({int, double, bool, object}) and thus reduces the need to create boxed primitive values.
		/// The arrays are used as internal container for the data provided by the map.
		/// </summary>
		/// <param name="doubleData">The array supplying the initial values for double array or null of not required</param>
		/// <param name="intData">The array supplying the initial values for int array or null of not required</param>
		/// <param name="boolData">The array supplying the initial values for boolean array or null of not required</param>
		/// <param name="objectData">The array supplying the initial values for object array or null of not required</param>
		/// <returns>The created edge map</returns>
		public static IEdgeMap CreateIndexEdgeMap(double[] doubleData, int[] intData, bool[] boolData, object[] objectData)
		{
			return new ArrayEdgeMap(doubleData, intData, boolData, objectData);
		}

		/// <summary>
		/// Creates a new hash map-based node map. The hash map is used as the internal container for the data provided by the map. 
		/// The created node map offers type-safe accessor methods.
		/// </summary>
		/// <returns>The created node map</returns>
		public static INodeMap CreateHashedNodeMap()
		{
			return new DictionaryDataMap(new HashMap());
		}

		/// <summary>
		/// Creates a node based map from the given dictionary of key/value pairs. The dictionary is used as an internal map,
		/// i.e. all modifications to the map will be reflected in the backing dictionary. Therefore do not use the dictionary
		/// as standalone.
		/// </summary>
		/// <param name="map">The dictionary with backing values</param>
		/// <returns>The created node map</returns>
		public static INodeMap CreateNodeMap(IDictionary<object, object> map)
		{
			return new DictionaryDataMap(map);
		}

		/// <summary>
		/// Creates a new hash map-based edge map. The hash map is used as the internal container for the data provided by the map. 
		/// The created edge map offers type-safe accessor methods.
		/// </summary>
		/// <returns>The created edge map</returns>
		public static IEdgeMap CreateHashedEdgeMap()
		{
			return new DictionaryDataMap(new HashMap());
		}

		/// <summary>
		/// Creates a edge based map from the given dictionary of key/value pairs. The dictionary is used as an internal map,
		/// i.e. all modifications to the map will be reflected in the backing dictionary. Therefore do not use the dictionary
		/// as standalone.
		/// </summary>
		/// <param name="map">The dictionary with backing values</param>
		/// <returns>The created edge map</returns>
		public static IEdgeMap CreateEdgeMap(IDictionary<object, object> map)
		{
			return new DictionaryDataMap(map);
		}

		/// <summary>
		/// Creates a new hash map-based data map. The hash map is used as the internal container for the data provided by the map. 
		/// The created data map offers type-safe accessor methods.
		/// </summary>
		/// <returns>The created data map</returns>
		public static IDataMap CreateHashedDataMap()
		{
			return CreateDataMap(new HashMap());
		}

		/// <summary>
		/// Creates a new data map from the given dictionary. The created data map offers type-safe accessor methods.
		/// </summary>
		/// <param name="map">The dictionary containing the initial data</param>
		/// <returns>The created data map</returns>
		public static IDataMap CreateDataMap(IDictionary<object, object> map)
		{
			return new DictionaryDataMap(map);
		}

		/// <summary>
		/// Node map backed by up to four parallel arrays indexed by Node.Index. Only the arrays
		/// supplied at construction can be used; the typed accessors for the others throw
		/// NotSupportedException.
		/// </summary>
		internal sealed class ArrayNodeMap : IDataMap, INodeMap
		{
			internal double[] DoubleValues;
			internal int[] IntValues;
			internal bool[] BoolValues;
			/// <summary>
			/// These arrays must be long enough for every node index. An index outside the array is
			/// not caught, so IndexOutOfRangeException reaches the caller.
			/// </summary>
			internal object[] ObjectValues;

			internal ArrayNodeMap(double[] doubleData, int[] intData, bool[] boolData, object[] objectData)
			{
				this.DoubleValues = doubleData;
				this.IntValues = intData;
				this.BoolValues = boolData;
				this.ObjectValues = objectData;
			}

			public object Get(object dataHolder)
			{
				try
				{
					// Failures are translated after the fact rather than checked up front. A wrong
					// key type becomes ArgumentException.
					return ObjectValues[((Node)dataHolder).Index];
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Argument must be of type Node.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Argument must be non-null.");
					}
					if (dataHolder is Node && ((Node)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Argument is not in graph");
					}
					// Reached when the key is a valid node but the object array was never
					// supplied.
					throw new System.NotSupportedException("Cannot get Object from this type of Map!");
				}
			}

			public double GetDouble(object dataHolder)
			{
				try
				{
					return DoubleValues[((Node)dataHolder).Index];
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Argument must be of type Node.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Argument must be non-null.");
					}
					if (dataHolder is Node && ((Node)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Argument is not in graph");
					}
					throw new System.NotSupportedException("Cannot get double from this type of Map!");
				}
			}

			public int GetInt(object dataHolder)
			{
				try
				{
					return IntValues[((Node)dataHolder).Index];
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Argument must be of type Node.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Argument must be non-null.");
					}
					if (dataHolder is Node && ((Node)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Argument is not in graph");
					}
					throw new System.NotSupportedException("Cannot get int from this type of Map!");
				}
			}

			public bool GetBool(object dataHolder)
			{
				try
				{
					return BoolValues[((Node)dataHolder).Index];
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Argument must be of type Node.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Argument must be non-null.");
					}
					if (dataHolder is Node && ((Node)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Argument is not in graph");
					}
					throw new System.NotSupportedException("Cannot get boolean from this type of Map!");
				}
			}

			public void Set(object dataHolder, object value)
			{
				try
				{
					ObjectValues[((Node)dataHolder).Index] = value;
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Key must be of type Node.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Key must be non-null.");
					}
					if (dataHolder is Node && ((Node)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Key is not in graph");
					}
					throw new System.NotSupportedException("Cannot set Object in this type of Map!");
				}
			}

			public void SetDouble(object dataHolder, double value)
			{
				try
				{
					DoubleValues[((Node)dataHolder).Index] = value;
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Key must be of type Node.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Key must be non-null.");
					}
					if (dataHolder is Node && ((Node)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Key is not in graph");
					}
					throw new System.NotSupportedException("Cannot set double in this type of Map!");
				}
			}

			public void SetInt(object dataHolder, int value)
			{
				try
				{
					IntValues[((Node)dataHolder).Index] = value;
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Key must be of type Node.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Key must be non-null.");
					}
					if (dataHolder is Node && ((Node)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Key is not in graph");
					}
					throw new System.NotSupportedException("Cannot set int in this type of Map!");
				}
			}

			public void SetBool(object dataHolder, bool value)
			{
				try
				{
					BoolValues[((Node)dataHolder).Index] = value;
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Key must be of type Node.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Key must be non-null.");
					}
					if (dataHolder is Node && ((Node)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Key is not in graph");
					}
					throw new System.NotSupportedException("Cannot set boolean in this type of Map!");
				}
			}
		}

		/// <summary>
		/// Edge counterpart of ArrayNodeMap. Slots are addressed by Edge.Index, and the same rules
		/// apply to array length, error translation and arrays that were not supplied.
		/// </summary>
		sealed class ArrayEdgeMap : IDataMap, IEdgeMap
		{
			internal double[] DoubleValues;
			internal int[] IntValues;
			internal bool[] BoolValues;
			internal object[] ObjectValues;

			internal ArrayEdgeMap(double[] doubleData, int[] intData, bool[] boolData, object[] objectData)
			{
				this.DoubleValues = doubleData;
				this.IntValues = intData;
				this.BoolValues = boolData;
				this.ObjectValues = objectData;
			}

			public object Get(object dataHolder)
			{
				try
				{
					return ObjectValues[((Edge)dataHolder).Index];
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Argument must be of type Edge.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Argument must be non-null.");
					}
					if (dataHolder is Edge && ((Edge)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Argument is not in graph");
					}
					throw new System.NotSupportedException("Cannot get Object from this type of Map!");
				}
			}

			public double GetDouble(object dataHolder)
			{
				try
				{
					return DoubleValues[((Edge)dataHolder).Index];
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Argument must be of type Edge.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Argument must be non-null.");
					}
					if (dataHolder is Edge && ((Edge)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Argument is not in graph");
					}
					throw new System.NotSupportedException("Cannot get double from this type of Map!");
				}
			}

			public int GetInt(object dataHolder)
			{
				try
				{
					return IntValues[((Edge)dataHolder).Index];
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Argument must be of type Edge.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Argument must be non-null.");
					}
					if (dataHolder is Edge && ((Edge)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Argument is not in graph");
					}
					throw new System.NotSupportedException("Cannot get int from this type of Map!");
				}
			}

			public bool GetBool(object dataHolder)
			{
				try
				{
					return BoolValues[((Edge)dataHolder).Index];
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Argument must be of type Edge.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Argument must be non-null.");
					}
					if (dataHolder is Edge && ((Edge)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Argument is not in graph");
					}
					throw new System.NotSupportedException("Cannot get boolean from this type of Map!");
				}
			}

			public void Set(object dataHolder, object value)
			{
				try
				{
					ObjectValues[((Edge)dataHolder).Index] = value;
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Key must be of type Edge.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Key must be non-null.");
					}
					if (dataHolder is Edge && ((Edge)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Key is not in graph");
					}
					throw new System.NotSupportedException("Cannot set Object in this type of Map!");
				}
			}

			public void SetDouble(object dataHolder, double value)
			{
				try
				{
					DoubleValues[((Edge)dataHolder).Index] = value;
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Key must be of type Edge.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Key must be non-null.");
					}
					if (dataHolder is Edge && ((Edge)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Key is not in graph");
					}
					throw new System.NotSupportedException("Cannot set double in this type of Map!");
				}
			}

			public void SetInt(object dataHolder, int value)
			{
				try
				{
					IntValues[((Edge)dataHolder).Index] = value;
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Key must be of type Edge.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Key must be non-null.");
					}
					if (dataHolder is Edge && ((Edge)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Key is not in graph");
					}
					throw new System.NotSupportedException("Cannot set int in this type of Map!");
				}
			}

			public void SetBool(object dataHolder, bool value)
			{
				try
				{
					BoolValues[((Edge)dataHolder).Index] = value;
				}
				catch (System.InvalidCastException)
				{
					throw new System.ArgumentException("Key must be of type Edge.");
				}
				catch (System.NullReferenceException)
				{
					if (dataHolder == null)
					{
						throw new System.ArgumentException("Key must be non-null.");
					}
					if (dataHolder is Edge && ((Edge)dataHolder).Graph == null)
					{
						throw new System.ArgumentException("Key is not in graph");
					}
					throw new System.NotSupportedException("Cannot set boolean in this type of Map!");
				}
			}
		}

		/// <summary>
		/// Read-only view over a dictionary. Every key is passed straight to the dictionary
		/// indexer, so missing-key behaviour is whatever that dictionary does.
		/// </summary>
		internal class DictionaryDataProvider : IDataProvider
		{
			internal IDictionary<object, object> Entries;

			internal DictionaryDataProvider(IDictionary<object, object> map)
			{
				this.Entries = map;
			}

			public virtual object Get(object dataHolder)
			{
				return Entries[dataHolder];
			}

			public virtual int GetInt(object dataHolder)
			{
				object value = Entries[dataHolder];
				// Values that are not IConvertible, including null, read as 0 instead of throwing.
				if (!(value is System.IConvertible))
				{
					return 0;
				}
				return LangSupport.ConvertToInt32((System.IConvertible)value);
			}

			public virtual double GetDouble(object dataHolder)
			{
				object value = Entries[dataHolder];
				if (!(value is System.IConvertible))
				{
					return 0.0d;
				}
				return LangSupport.ConvertToDouble((System.IConvertible)value);
			}

			public virtual bool GetBool(object dataHolder)
			{
				// Only a boxed true reads as true. Null, missing values and any other type read as
				// false.
				return true.Equals(Entries[dataHolder]);
			}
		}

		/// <summary>
		/// One class serves node, edge and plain data maps, since keys are arbitrary objects. All
		/// writes go into the shared dictionary passed in.
		/// </summary>
		internal class DictionaryDataMap : Maps.DictionaryDataProvider, IDataMap, IEdgeMap, INodeMap
		{
			internal DictionaryDataMap(IDictionary<object, object> map) : base(map)
			{
			}

			public virtual void Set(object dataHolder, object value)
			{
				Entries[dataHolder] = value;
			}

			public virtual void SetInt(object dataHolder, int value)
			{
				// Stored boxed. A later GetDouble converts it through IConvertible, so an int
				// written here can be read back as a double.
				Entries[dataHolder] = value;
			}

			public virtual void SetDouble(object dataHolder, double value)
			{
				Entries[dataHolder] = value;
			}

			public virtual void SetBool(object dataHolder, bool value)
			{
				Entries[dataHolder] = value;
			}
		}

		/// <summary>
		/// A double map whose entries are stamped with a version, so that all values fall back to the default
		/// at once whenever a new default is set.
		/// </summary>
		internal sealed class VersionedDoubleMap : IDataMap, IEdgeMap, INodeMap
		{
			private int version;
			private readonly IDataProvider provider;
			private readonly IDataAcceptor acceptor;
			private double defaultValue;
			/// <summary>
			/// Cached boxed copy, so Get can return the default without boxing on every call.
			/// </summary>
			private double? boxedDefault;

			public VersionedDoubleMap(IDataMap map, double defaultValue) : this(map, map, defaultValue)
			{
			}

			public VersionedDoubleMap(IDataProvider provider, IDataAcceptor acceptor, double defaultValue)
			{
				this.provider = provider;
				this.acceptor = acceptor;
				// Also bumps version to 1. Entries created after this are stamped with the current
				// version.
				SetDefault(defaultValue);
			}

			public void SetDefault(double value)
			{
				defaultValue = value;
				boxedDefault = value;
				// Raising the version makes every existing entry stale at once. Values revert to
				// the new default without touching the backing store.
				version++;
			}

			public object Get(object dataHolder)
			{
				// The backing map must hold only VersionedDoubleEntry values or null, otherwise
				// this cast throws InvalidCastException.
				VersionedDoubleEntry entry = (VersionedDoubleEntry)provider.Get(dataHolder);
				if (entry == null)
				{
					return boxedDefault;
				}
				// An entry written before the last SetDefault counts as unset.
				if (entry.Version != version)
				{
					return boxedDefault;
				}
				return entry.Value;
			}

			public void Set(object dataHolder, object value)
			{
				// Values that are not IConvertible throw InvalidCastException at this cast.
				SetDouble(dataHolder, LangSupport.ConvertToDouble((System.IConvertible)value));
			}

			public bool GetBool(object dataHolder)
			{
				throw new System.NotSupportedException();
			}

			public double GetDouble(object dataHolder)
			{
				VersionedDoubleEntry entry = (VersionedDoubleEntry)provider.Get(dataHolder);
				if (entry == null)
				{
					return defaultValue;
				}
				if (entry.Version != version)
				{
					return defaultValue;
				}
				return entry.Value;
			}

			public int GetInt(object dataHolder)
			{
				// Rounds half to even before truncating. Example: 2.5 gives 2 and 3.5 gives 4.
				return LangSupport.TruncateToInt(LangSupport.RoundToEven(GetDouble(dataHolder)));
			}

			public void SetBool(object dataHolder, bool value)
			{
				throw new System.NotSupportedException();
			}

			public void SetDouble(object dataHolder, double value)
			{
				VersionedDoubleEntry entry = (VersionedDoubleEntry)provider.Get(dataHolder);
				if (entry == null)
				{
					VersionedDoubleEntry newEntry = new VersionedDoubleEntry();
					newEntry.Value = value;
					newEntry.Version = version;
					// Only new entries go through the acceptor. Later writes change the entry in
					// place, so the provider must keep returning this same instance.
					acceptor.Set(dataHolder, newEntry);
					return;
				}
				entry.Value = value;
				// Re-stamping revives a stale entry under the current version.
				entry.Version = version;
			}

			public void SetInt(object dataHolder, int value)
			{
				SetDouble(dataHolder, value);
			}

			/// <summary>
			/// Mutable holder, so updates need no further write to the backing map.
			/// </summary>
			internal sealed class VersionedDoubleEntry
			{
				public int Version;
				public double Value;
			}
		}

		/// <summary>
		/// An int map whose entries are stamped with a version, so that all values fall back to the default
		/// at once whenever a new default is set.
		/// </summary>
		internal sealed class VersionedIntMap : IDataMap, IEdgeMap, INodeMap
		{
			private int version;
			private readonly IDataAcceptor acceptor;
			private readonly IDataProvider provider;
			private int defaultValue;
			private int? boxedDefault;

			/// <summary>
			/// The same map serves as both reader and writer of entries.
			/// </summary>
			public VersionedIntMap(IDataMap map, int defaultValue) : this(map, map, defaultValue)
			{
			}

			public VersionedIntMap(IDataProvider provider, IDataAcceptor acceptor, int defaultValue)
			{
				this.provider = provider;
				this.acceptor = acceptor;
				SetDefault(defaultValue);
			}

			public void SetDefault(int value)
			{
				defaultValue = value;
				boxedDefault = value;
				// Raising the version makes every previously written value read as the new
				// default.
				version++;
			}

			public object Get(object dataHolder)
			{
				// The backing map must hold only VersionedIntEntry values or null, otherwise this
				// cast throws InvalidCastException.
				VersionedIntEntry entry = (VersionedIntEntry)provider.Get(dataHolder);
				if (entry == null)
				{
					return boxedDefault;
				}
				if (entry.Version != version)
				{
					return boxedDefault;
				}
				return entry.Value;
			}

			public void Set(object dataHolder, object value)
			{
				// Non-IConvertible values throw InvalidCastException at this cast. Conversion
				// follows LangSupport.ConvertToInt32.
				SetInt(dataHolder, LangSupport.ConvertToInt32((System.IConvertible)value));
			}

			public bool GetBool(object dataHolder)
			{
				throw new System.NotSupportedException();
			}

			public double GetDouble(object dataHolder)
			{
				// The int is widened to double, so no precision is lost.
				return GetInt(dataHolder);
			}

			public int GetInt(object dataHolder)
			{
				VersionedIntEntry entry = (VersionedIntEntry)provider.Get(dataHolder);
				if (entry == null)
				{
					return defaultValue;
				}
				if (entry.Version != version)
				{
					return defaultValue;
				}
				return entry.Value;
			}

			public void SetBool(object dataHolder, bool value)
			{
				throw new System.NotSupportedException();
			}

			public void SetDouble(object dataHolder, double value)
			{
				// Writing doubles is refused rather than silently rounding them to int.
				throw new System.NotSupportedException();
			}

			public void SetInt(object dataHolder, int value)
			{
				VersionedIntEntry entry = (VersionedIntEntry)provider.Get(dataHolder);
				if (entry == null)
				{
					VersionedIntEntry newEntry = new VersionedIntEntry();
					newEntry.Value = value;
					newEntry.Version = version;
					// Only new entries are handed to the acceptor. Later writes change the stored
					// instance in place.
					acceptor.Set(dataHolder, newEntry);
					return;
				}
				entry.Value = value;
				// Re-stamping makes an entry that is stale after SetDefault current again.
				entry.Version = version;
			}

			internal sealed class VersionedIntEntry
			{
				public int Version;
				public int Value;
			}
		}
	}
}
