using System;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Algorithms.Util
{
	/// <summary>
	/// Helpful class to create <see cref="zaldaNia.Algorithms.IDataProvider"/>s
	/// and to manipulate Data providers of a graph easily.
	/// </summary>
	public static class DataProviders
	{

		/// <summary>
		/// Creates a data provider for edges that returns the value stored in the
		/// given array at the index of an edge.
		/// </summary>
		/// <seealso cref="IDataProvider"/>
		/// <returns>A data provider for Edges.</returns>
		public static IDataProvider CreateEdgeDataProvider(double[] data)
		{
			// Values are looked up by edge index, so every array must be at least as long as the
			// highest index used; types passed as null throw when they are read.
			return new EdgeDataProvider(data, null, null, null);
		}

		/// <seealso cref="CreateEdgeDataProvider(double[])"/>
		public static IDataProvider CreateEdgeDataProvider(int[] data)
		{
			return new EdgeDataProvider(null, data, null, null);
		}

		/// <seealso cref="CreateEdgeDataProvider(double[])"/>
		public static IDataProvider CreateEdgeDataProvider(bool[] data)
		{
			return new EdgeDataProvider(null, null, data, null);
		}

		/// <seealso cref="CreateEdgeDataProvider(double[])"/>
		public static IDataProvider CreateEdgeDataProvider(object[] data)
		{
			return new EdgeDataProvider(null, null, null, data);
		}

		/// <returns> A data provider that provides objects, primitive double, int and boolean
		/// values.</returns>
		/// <seealso cref="CreateEdgeDataProvider(double[])"/>
		public static IDataProvider CreateEdgeDataProvider(double[] doubleData,
			int[] intData, bool[] boolData, object[] objectData)
		{
			return new EdgeDataProvider(doubleData, intData, boolData, objectData);
		}

		/// <summary>
		/// Creates a data provider for nodes that returns the value stored in the
		/// given array at the index of a node.
		/// </summary>
		/// <seealso cref="IDataProvider"/>
		/// <returns>A data provider for Nodes.</returns>
		public static IDataProvider CreateNodeDataProvider(double[] data)
		{
			return new NodeDataProvider(data, null, null, null);
		}

		/// <seealso cref="CreateNodeDataProvider(double[])"/>
		public static IDataProvider CreateNodeDataProvider(int[] data)
		{
			return new NodeDataProvider(null, data, null, null);
		}

		/// <seealso cref="CreateNodeDataProvider(double[])"/>
		public static IDataProvider CreateNodeDataProvider(bool[] data)
		{
			return new NodeDataProvider(null, null, data, null);
		}

		/// <seealso cref="CreateNodeDataProvider(double[])"/>
		public static IDataProvider CreateNodeDataProvider(object[] data)
		{
			return new NodeDataProvider(null, null, null, data);
		}

		/// <returns> A data provider that provides objects, primitive double, int and boolean
		/// values.</returns>
		/// <seealso cref="CreateNodeDataProvider(double[])"/>
		public static IDataProvider CreateNodeDataProvider(double[] doubleData,
			int[] intData, bool[] boolData, object[] objectData)
		{
			return new NodeDataProvider(doubleData, intData, boolData, objectData);
		}

		/// <summary>
		/// Creates a DataProvider for providing the same value for all Mapped items.
		/// </summary>
		/// <returns>A DataProvider for which all mappings have the same value.</returns>
		public static IDataProvider CreateConstantDataProvider(object data)
		{
			return new ConstantDataProvider(data);
		}

		/// <summary>
		/// Creates a source node data provider based on a existing node data provider.
		/// For a given Edge e, the result will be the data provider under node 
		/// e.source for the require data type.
		/// </summary>
		/// <param name="nodeData">The existing node data provider</param>
		/// <returns>A source node data provider based on the specified node data provider.</returns>
		public static IDataProvider CreateSourceDataProvider(IDataProvider nodeData)
		{
			return new EndpointDataProvider(nodeData, true);
		}

		/// <summary>
		/// Creates a target node data provider based on a existing node data provider.
		/// For a given Edge e, the result will be the data provider under node 
		/// e.target for the require data type.
		/// </summary>
		/// <param name="nodeData">The existing node data provider</param>
		/// <returns>A target node data provider based on the specified node data provider.</returns>
		public static IDataProvider CreateTargetDataProvider(IDataProvider nodeData)
		{
			return new EndpointDataProvider(nodeData, false);
		}

		/// <summary>
		/// Negates the truth value provided by the specified data provider.
		/// </summary>
		public static IDataProvider CreateNegatedDataProvider(IDataProvider data)
		{
			return new NegatedDataProvider(data);
		}

		////=========================================================
		//// internal
		////=========================================================

		internal class EdgeDataProvider : IDataProvider
		{
			/// <summary>
			/// The arrays are stored as passed, so later writes by the caller show through this
			/// provider.
			/// </summary>
			internal double[] doubleValues;
			internal int[] intValues;
			internal bool[] boolValues;
			internal object[] objectValues;

			internal EdgeDataProvider(double[] doubleData, int[] intData, bool[] boolData, object[] objectData)
			{
				this.doubleValues = doubleData;
				this.intValues = intData;
				this.boolValues = boolData;
				this.objectValues = objectData;
			}

			public virtual double GetDouble(object dataHolder)
			{
				return doubleValues[((Edge)dataHolder).Index];
			}

			public virtual int GetInt(object dataHolder)
			{
				return intValues[((Edge)dataHolder).Index];
			}

			public virtual bool GetBool(object dataHolder)
			{
				return boolValues[((Edge)dataHolder).Index];
			}

			public virtual object Get(object dataHolder)
			{
				return objectValues[((Edge)dataHolder).Index];
			}
		}

		internal class ConstantDataProvider : DataProviderAdapter
		{
			private object data;

			internal ConstantDataProvider(object data)
			{
				this.data = data;
			}

			public override Object Get(object dataHolder)
			{
				return data;
			}

			/// <summary>
			/// The stored value must implement IConvertible for the numeric getters, and must be a
			/// bool or null for GetBool, or these casts throw.
			/// </summary>
			public override double GetDouble(object dataHolder)
			{
				return LangSupport.ConvertToDouble((IConvertible)data);
			}

			public override int GetInt(object dataHolder)
			{
				return LangSupport.ConvertToInt32((IConvertible)data);
			}

			public override bool GetBool(object dataHolder)
			{
				return LangSupport.ConvertToBoolean((bool?)data);
			}
		}

		internal class NodeDataProvider : IDataProvider
		{
			internal double[] doubleValues;
			internal int[] intValues;
			internal bool[] boolValues;
			internal object[] objectValues;

			internal NodeDataProvider(double[] doubleData, int[] intData, bool[] boolData, object[] objectData)
			{
				this.doubleValues = doubleData;
				this.intValues = intData;
				this.boolValues = boolData;
				this.objectValues = objectData;
			}

			public virtual double GetDouble(object dataHolder)
			{
				return doubleValues[((Node)dataHolder).Index];
			}

			public virtual int GetInt(object dataHolder)
			{
				return intValues[((Node)dataHolder).Index];
			}

			public virtual bool GetBool(object dataHolder)
			{
				return boolValues[((Node)dataHolder).Index];
			}

			public virtual object Get(object dataHolder)
			{
				return objectValues[((Node)dataHolder).Index];
			}
		}

		/// <summary>
		/// Only GetBool is overridden; every other getter falls back to DataProviderAdapter.
		/// </summary>
		internal class NegatedDataProvider : DataProviderAdapter
		{
			internal IDataProvider inner;

			internal NegatedDataProvider(IDataProvider data)
			{
				this.inner = data;
			}

			public override bool GetBool(Object dataHolder)
			{
				return !inner.GetBool(dataHolder);
			}
		}

		/// <summary>
		/// Maps an edge to one of its end nodes and asks the inner node provider for that node's
		/// value, so the argument must be an Edge.
		/// </summary>
		internal class EndpointDataProvider : IDataProvider
		{
			internal IDataProvider inner;
			internal bool useSource;

			internal EndpointDataProvider(IDataProvider data, bool getSourceValue)
			{
				this.inner = data;
				this.useSource = getSourceValue;
			}

			public virtual object Get(object dataHolder)
			{
				return inner.Get(useSource?((Edge)dataHolder).Source: ((Edge)dataHolder).Target);
			}

			public virtual bool GetBool(object dataHolder)
			{
				return inner.GetBool((useSource) ? ((Edge)dataHolder).Source : ((Edge)dataHolder).Target);
			}

			public virtual int GetInt(object dataHolder)
			{
				return inner.GetInt((useSource) ? ((Edge)dataHolder).Source : ((Edge)dataHolder).Target);
			}

			public virtual double GetDouble(object dataHolder)
			{
				return inner.GetDouble((useSource) ? ((Edge)dataHolder).Source : ((Edge)dataHolder).Target);
			}
		}

		/// <summary>
		/// This class simplifies the analysis of a graph by temporarily
		/// setting different kind of data provider and restoring the original
		/// data providers at the end.
		/// </summary>
		public class DataProviderOverlayManager
		{
			readonly Graph graph;
			internal YList overlays;

			public DataProviderOverlayManager(Graph graph)
			{
				this.graph = graph;
				overlays = new YList();
			}

			public virtual void AddDataProvider(object dataProviderKey, IDataProvider newDataProvider)
			{
				// The provider already under the key is recorded before it is replaced, including
				// null when there was none, so it can be put back later.
				overlays.Add(new OverlayEntry(dataProviderKey, graph.GetDataProvider(dataProviderKey)));
				graph.AddDataProvider(dataProviderKey, newDataProvider);
			}

			public virtual void RestoreOriginalDataProviders()
			{
				// Entries are replayed oldest first; if one key was overlaid twice, the second
				// entry's saved provider is the first overlay, which is reinstated last and stays
				// in place.
				for(var it = overlays.GetForwardIterator(); it.IsEnabled();)
				{
					var entry = (OverlayEntry)it.GetValue();
					graph.RemoveDataProvider(entry.key);
					// A key that had no provider before the overlay is left without one after
					// restoring.
					if(entry.previousProvider != null)
					{
						graph.AddDataProvider(entry.key, entry.previousProvider);
					}
				}
				// Clearing lets the manager be reused for a new round of overlays.
				overlays.Clear();
			}

			internal class OverlayEntry
			{
				internal object key;
				internal IDataProvider previousProvider;

				internal OverlayEntry(object objectValue, IDataProvider providerValue)
				{
					this.key = objectValue;
					this.previousProvider = providerValue;
				}
			}
		}
	}
}
