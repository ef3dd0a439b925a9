using System;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using System.Collections.Generic;
using zaldaNia.Utils;
using zaldaNia.Graph;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Makes a jalsaTro graph instance available to YLayout algorithms.
	/// Basically, generates <see cref="IDataProvider" />/<see cref="IMapper{TKey,TValue}" />
	/// instances according to the class relationship. This relationship forms the TelriVanAdapter
	/// as a type conversion utility from
	/// <see cref="IMapper{TKey,TValue}" /> to <see cref="IDataProvider" />/<see cref="IDataAcceptor" />/<see cref="IDataMap" />/
	/// <see cref="IEdgeMap" />/
	/// <see cref="INodeMap" />instances and vice versa.
	/// Also offers access to the original graph that may have edge-to-edge connections.
	/// </summary>
	public class TelriVanAdapter
	{
		/// <summary>
		/// An intermediate layout graph used for the layout process set up by this adapter.
		/// Does not support edge-to-edge connections.
		/// </summary>
		[NotNull]
		public zaldaNia.Algorithms.Graph TelriVan
		{
			get { return graph; }
		}

		/// <summary>
		/// Gets the original graph instance that will be adapted.
		/// May have edge-to-edge connections.
		/// </summary>
		[NotNull]
		public IGraph OriginalGraph
		{
			get { return igraph; }
		}
		#region Private variables and classes

		/// <summary>
		/// Built once in the constructor and filled by CopyGraph; items added to the original graph
		/// later have no copy here.
		/// </summary>
		[NotNull]
		private readonly zaldaNia.Algorithms.Graph graph;
		[NotNull]
		private readonly IGraph igraph;
		/// <summary>
		/// Maps original graph, nodes and edges to their copies; shares one dictionary for all item
		/// kinds, so lookups rely on the casts in the getters.
		/// </summary>
		[NotNull]
		private readonly IMapper<object, object> originalToCopy;
		/// <summary>
		/// Maps copies back to originals; the data provider and data map adapters resolve every
		/// layout graph key through this dictionary.
		/// </summary>
		[NotNull]
		private readonly IMapper<object, object> copyToOriginal;


		#endregion

		///<summary>
		/// Initializes a new instance of the <see cref="TelriVanAdapter"/> class.
		///</summary>
		///<param name="originalGraph">The graph to adapt.</param>
		///<exception cref="ArgumentNullException">if the specified <see cref="IGraph">IGraph</see> instance is <c>null</c></exception>
		///<exception cref="InvalidGraphStructureException">if the <see cref="IGraph"/> instance has edge-to-edge connections</exception>
		public TelriVanAdapter([NotNull] IGraph originalGraph)
		{
			if (originalGraph == null)
			{
				throw new ArgumentNullException("originalGraph");
			}

			// The mappers and the layout graph must exist before CopyGraph, which writes into all
			// three.
			igraph = originalGraph;
			originalToCopy = new DictionaryMapper<object, object>();
			copyToOriginal = new DictionaryMapper<object, object>();
			graph = new zaldaNia.Algorithms.Graph();

			// On failure the constructor throws, so a partly copied graph is never exposed through
			// an instance.
			if (!CopyGraph(originalGraph))
			{
				throw new InvalidGraphStructureException(
					"The graph contains edge to edge connections.");
			}
		}

		#region Private methods

		/// <summary>
		/// Copies all nodes first, then all edges, so each edge's end nodes already have copies.
		/// Returns false on the first edge lacking a source or target node; edges copied before
		/// that stay in the graph.
		/// </summary>
		private bool CopyGraph([NotNull] IGraph igraph)
		{

			// Copy a graph.

			// A mapping between the original and its copy.
			copyToOriginal[graph] = igraph;
			// A mapping between the copy and the original.
			originalToCopy[igraph] = graph;

			// Store all the nodes of the graph and build a hash table original node&gt;copy node
			// and the other way around.

			foreach (INode node in igraph.Nodes)
			{
				// Nodes are created in the enumeration order of the original graph, so the copy
				// keeps that order.
				Node yNode = graph.CreateNode();
				copyToOriginal[yNode] = node;
				originalToCopy[node] = yNode;
			}

			// Store all the edges of the graph and build a hash map original edge&gt;copy edge
			// and the other way around. Use an access of the hash maps of the nodes for speeding up.
			foreach (IEdge edge in igraph.Edges)
			{
				INode sourceNode = edge.GetSourceNode();
				INode targetNode = edge.GetTargetNode();
				// An edge attached to another edge yields no source or target node; the layout
				// graph cannot represent that.
				if (sourceNode == null || targetNode == null)
				{
					return false;
				}

				// Both lookups succeed because every node was copied in the loop above.
				Node sourceYNode = GetCopiedNode(sourceNode);
				Node targetYNode = GetCopiedNode(targetNode);

				Edge yEdge = graph.CreateEdge(sourceYNode, targetYNode);
				copyToOriginal[yEdge] = edge;
				originalToCopy[edge] = yEdge;
			}

			return true;
		}
		#endregion

		#region Public methods


		/// <summary>
		/// Gets the original node of the specified node.
		/// </summary>
		/// <returns>the original node of the specified one in the layout graph being adapted. May be <c>null</c> if <paramref name="node">node</paramref> is not known by this adapter instance.</returns>
		/// <param name="node">The item to query.</param>
		[CanBeNull]
		public INode GetOriginalNode([NotNull] Node node)
		{
			// The as cast yields null for an unknown key or for a key that maps to a non-node
			// item.
			return copyToOriginal[node] as INode;
		}

		/// <summary>
		/// Gets the original edge of the specified edge.
		/// </summary>
		/// <returns>the original edge of the specified one in the layout graph being adapted. May be <c>null</c> if <paramref name="edge">edge</paramref> is not known by this adapter.</returns>
		/// <param name="edge">The item to query.</param>
		[CanBeNull]
		public IEdge GetOriginalEdge([NotNull] Edge edge)
		{
			return copyToOriginal[edge] as IEdge;
		}

		/// <summary>
		/// Gets the copied node of the specified node.
		/// </summary>
		/// <returns>the node used by the adapted layout algorithm, or <c>null</c> if <paramref name="node">node</paramref> is not known by this adapter instance.</returns>
		/// <param name="node">The item to query.</param>
		[CanBeNull]
		public Node GetCopiedNode([NotNull] INode node)
		{
			return originalToCopy[node] as Node;
		}

		/// <summary>
		/// Gets the copied edge of the specified edge.
		/// </summary>
		/// <returns>the edge used by the adapted layout algorithm, or <c>null</c> if <paramref name="edge">edge</paramref> is not known by this adapter instance.</returns>
		/// <param name="edge">The item to query.</param>
		[CanBeNull]
		public Edge GetCopiedEdge([NotNull] IEdge edge)
		{
			return originalToCopy[edge] as Edge;
		}

		/// <summary>
		/// Exchanges the specified list of edges with their associated original counterparts into an enumerable instance.
		/// </summary>
		/// <returns>an enumerable instance of the original edges in the input graph.</returns>
		/// <param name="edges">the list of edges to transform.</param>
		/// <exception cref="ArgumentNullException">if the argument is null.</exception>
		[NotNull]
		public IListEnumerable<IEdge> CreateEdgeEnumerable([NotNull] EdgeList edges)
		{
			if (edges == null)
			{
				throw new ArgumentNullException("edges");
			}
			// Each entry is looked up individually; unknown edges become null entries rather than
			// being skipped, so the result keeps the input count and order.
			IList<IEdge> list = new List<IEdge>(edges.Count);
			IEdgeCursor cursor = edges.Edges();
			while (cursor.Ok)
			{
				list.Add(GetOriginalEdge(cursor.Edge));
				cursor.Next();
			}
			return new ListEnumerable<IEdge>(list);
		}

		/// <summary>
		/// Exchanges the specified list of nodes with their associated original counterparts into an enumerable instance.
		/// </summary>
		/// <returns>an enumerable instance of the original nodes in the input graph.</returns>
		/// <param name="nodes">the list of nodes to transform.</param>
		/// <exception cref="ArgumentNullException">if the argument is null.</exception>
		[NotNull]
		public IListEnumerable<INode> CreateNodeEnumerable([NotNull] NodeList nodes)
		{
			if (nodes == null)
			{
				throw new ArgumentNullException("nodes");
			}
			// As with edges, unknown nodes become null entries, keeping count and order of the
			// input list.
			IList<INode> list = new List<INode>(nodes.Count);
			INodeCursor cursor = nodes.Nodes();
			while (cursor.Ok)
			{
				list.Add(GetOriginalNode(cursor.Node));
				cursor.Next();
			}
			return new ListEnumerable<INode>(list);
		}

		/// <summary>
		/// Exchanges the specified enumerable of edges with their associated copies from the underlying layout graph.
		/// </summary>
		/// <returns>an <see cref="EdgeList">EdgeList</see> instance.</returns>
		/// <param name="edges">the edges to copy from the original model into the layout graph structure.</param>
		/// <exception cref="ArgumentNullException">if the argument is null.</exception>
		[NotNull]
		public EdgeList CreateEdgeList([NotNull] IEnumerable<IEdge> edges)
		{
			if (edges == null)
			{
				throw new ArgumentNullException("edges");
			}
			EdgeList list = new EdgeList();
			foreach (IEdge edge in edges)
			{
				// An edge unknown to this adapter is added as null.
				list.Add(GetCopiedEdge(edge));
			}
			return list;
		}

		/// <summary>
		/// Exchanges the specified enumerable of nodes with their associated copies from the underlying layout graph.
		/// </summary>
		/// <returns>an <see cref="NodeList">NodeList</see> instance.</returns>
		/// <param name="nodes">the nodes to copy from the original model into the layout graph structure.</param>
		/// <exception cref="ArgumentNullException">if the argument is null.</exception>
		[NotNull]
		public NodeList CreateNodeList([NotNull] IEnumerable<INode> nodes)
		{
			if (nodes == null)
			{
				throw new ArgumentNullException("nodes");
			}
			NodeList list = new NodeList();
			foreach (INode node in nodes)
			{
				// A node unknown to this adapter is added as null.
				list.Add(GetCopiedNode(node));
			}
			return list;
		}
		#endregion

		#region IMapper to IDataProvider methods

		/// <summary>
		/// Adapts an <see cref="IMapper{TKey,TValue}" /> to an <see cref="IDataProvider" />.
		/// </summary>
		/// <typeparam name="K">the key type.</typeparam>
		/// <typeparam name="V">the value type.</typeparam>
		/// <param name="mapper">the <see cref="IMapper{TKey,TValue}" /> instance.</param>
		/// <returns>an <see cref="IDataProvider" />.</returns>
		/// <exception cref="ArgumentNullException">if the specified <see cref="IMapper{TKey,TValue}" /> is <c>null</c></exception>
		[NotNull]
		public IDataProvider CreateDataProvider<K, V>([NotNull] IMapper<K, V> mapper) where K : class
		{
			if (mapper == null)
			{
				throw new ArgumentNullException("mapper");
			}
			// The resulting provider is keyed by layout graph items and translates each key back
			// to its original item before asking the mapper.
			return new OriginalItemDataProvider<K, V>(mapper, this);
		}

		/// <summary>
		/// Adapts a mapping delegate into an <see cref="IDataProvider" />.
		/// </summary>
		/// <typeparam name="K">the key type.</typeparam>
		/// <typeparam name="V">the value type.</typeparam>
		/// <param name="getter">the mapping delegate.</param>
		/// <returns>an <see cref="IDataProvider" />.</returns>
		/// <exception cref="ArgumentNullException">if the specified <see cref="MapperDelegate{TKey,TValue}" /> is <c>null</c></exception>
		[NotNull]
		public IDataProvider CreateDataProvider<K, V>([NotNull] MapperDelegate<K, V> getter) where K : class
		{
			if (getter == null)
			{
				throw new ArgumentNullException("getter");
			}
			// Wraps the delegate as a mapper, so it behaves exactly like the mapper overload.
			return CreateDataProvider(Mappers.FromDelegate(getter));
		}
		#endregion

		#region IDataProvider to IMapper methods

		/// <summary>
		/// Adapts an <see cref="INodeMap"/> instance into an <see cref="IMapper{TKey,TValue}"/> instance
		/// that maps <see cref="INode">INode</see> instances to values of arbitrary type.
		/// </summary>
		/// <typeparam name="T">the type of the values that the mapper maps nodes to</typeparam>
		/// <param name="nodeMap">the <see cref="INodeMap"/> instance to be adapted.</param>
		/// <returns>an <see cref="IMapper{TKey,TValue}"/> instance mapping nodes to values.</returns>
		[NotNull]
		public IMapper<INode, T> CreateMapper<T>([NotNull] INodeMap nodeMap)
		{
			if (nodeMap == null)
			{
				throw new ArgumentNullException("nodeMap");
			}
			// The mapper is keyed by original nodes and translates each to its copy before reading
			// the node map.
			return new NodeMapper<T>(nodeMap, this);
		}

		/// <summary>
		/// Adapts an <see cref="IEdgeMap"/> instance into an <see cref="IMapper{TKey,TValue}"/> instance
		/// that maps <see cref="IEdge">IEdge</see> instances to values of arbitrary type.
		/// </summary>
		/// <typeparam name="T">the type of the values that the mapper maps edges to</typeparam>
		/// <param name="edgeMap">the <see cref="IEdgeMap"/> instance to be adapted.</param>
		/// <returns>an <see cref="IMapper{TKey,TValue}"/> instance mapping edges to values.</returns>
		[NotNull]
		public IMapper<IEdge, T> CreateMapper<T>([NotNull] IEdgeMap edgeMap)
		{
			if (edgeMap == null)
			{
				throw new ArgumentNullException("edgeMap");
			}
			return new EdgeMapper<T>(edgeMap, this);
		}

		/// <summary>
		/// Adapts an <see cref="IDataProvider"/> or <see cref="IDataMap"/> instance into an <see cref="IMapper{TKey,TValue}"/> instance
		/// that maps <see cref="IModelItem">IModelItem</see> instances to values of arbitrary type.
		/// </summary>
		/// <typeparam name="T">the type of the values that the mapper maps model items to</typeparam>
		/// <param name="dataProvider">the <see cref="IDataProvider"/> or <see cref="IDataMap"/> instance to be adapted.</param>
		/// <returns>an <see cref="IMapper{TKey,TValue}"/> instance mapping model items to values.</returns>
		[NotNull]
		public IMapper<IModelItem, T> CreateMapper<T>([NotNull] IDataProvider dataProvider)
		{
			if (dataProvider == null)
			{
				throw new ArgumentNullException("dataProvider");
			}
			// Only nodes and edges are translated; any other model item reads as default(T) and
			// writes are ignored.
			return new ModelItemMapper<T>(dataProvider, this);
		}
		#endregion

		#region IDataProvider to IDataMap methods

		/// <summary>
		/// Adapts a generic mapper instance into an updatable <see cref="IDataMap"/> instance
		/// whose keys are the items of the layout graph.
		/// </summary>
		/// <typeparam name="K">the key type</typeparam>
		/// <typeparam name="V">the value type</typeparam>
		/// <param name="mapper">the <see cref="IMapper{TKey,TValue}"/> instance to adapt</param>
		/// <returns>an updatable <see cref="IDataMap"/> instance adapting the <see cref="IMapper{TKey,TValue}"/> instance</returns>
		/// <exception cref="ArgumentNullException">if the specified <see cref="IMapper{TKey,TValue}" /> is <c>null</c></exception>
		[NotNull]
		public IDataMap CreateDataMap<K, V>([NotNull] IMapper<K, V> mapper) where K : class
		{
			if (mapper == null)
			{
				throw new ArgumentNullException("mapper");
			}
			return new OriginalItemDataMap<K, V>(mapper, this);
		}
		#endregion

		#region Mapper to Node-/EdgeMap methods

		/// <summary>
		/// Creates an <see cref="INodeMap"/> instance from an instance of the <see cref="IMapper{TKey,TValue}">IMapper&lt;INode, V&gt;</see> interface.
		/// </summary>
		/// <typeparam name="V">the type of the node values.</typeparam>
		/// <param name="mapper">the <see cref="IMapper{TKey,TValue}"/> instance.</param>
		/// <returns>an <see cref="INodeMap"/> instance.</returns>
		/// <exception cref="ArgumentNullException">if the specified map is <c>null</c></exception>
		[NotNull]
		public INodeMap CreateNodeMap<V>([NotNull] IMapper<INode, V> mapper)
		{
			if (mapper == null)
			{
				throw new ArgumentNullException("mapper");
			}
			// Rewraps the typed mapper as an object-keyed one so the node map can pass original
			// nodes as plain objects.
			return new NodeMapAdapter(CreateGenericMapper(mapper), this);
		}

		/// <summary>
		/// Creates an <see cref="INodeMap"/> instance from a mapping delegate.
		/// </summary>
		/// <typeparam name="V">the type of the node values.</typeparam>
		/// <param name="getter">the mapping delegate instance.</param>
		/// <returns>an <see cref="INodeMap"/> instance.</returns>
		/// <exception cref="ArgumentNullException">if the specified <see cref="MapperDelegate{TKey,TValue}" /> is <c>null</c></exception>
		[NotNull]
		public INodeMap CreateNodeMap<V>([NotNull] MapperDelegate<INode, V> getter)
		{
			if (getter == null)
			{
				throw new ArgumentNullException("getter");
			}
			return CreateNodeMap(Mappers.FromDelegate(getter));
		}

		/// <summary>
		/// Creates an <see cref="IEdgeMap"/> instance from an instance of the
		/// <see cref="IMapper{TKey,TValue}">IMapper&lt;IEdge, V&gt;</see> interface.
		/// </summary>
		/// <typeparam name="V">the type of the edge values.</typeparam>
		/// <param name="mapper">the <see cref="IMapper{TKey,TValue}"/> instance.</param>
		/// <returns>an <see cref="IEdgeMap"/> instance.</returns>
		/// <exception cref="ArgumentNullException">if the specified <see cref="IMapper{TKey,TValue}" /> is <c>null</c></exception>
		[NotNull]
		public IEdgeMap CreateEdgeMap<V>([NotNull] IMapper<IEdge, V> mapper)
		{
			if (mapper == null)
			{
				throw new ArgumentNullException("mapper");
			}
			return new EdgeMapAdapter(CreateGenericMapper(mapper), this);
		}

		/// <summary>
		/// Creates an <see cref="IEdgeMap"/> instance from a mapping delegate.
		/// </summary>
		/// <typeparam name="V">the type of the edge values.</typeparam>
		/// <param name="getter">the mapping delegate instance.</param>
		/// <returns>an <see cref="IEdgeMap"/> instance.</returns>
		/// <exception cref="ArgumentNullException">if the specified <see cref="MapperDelegate{TKey,TValue}" /> is <c>null</c></exception>
		[NotNull]
		public IEdgeMap CreateEdgeMap<V>([NotNull] MapperDelegate<IEdge, V> getter)
		{
			if (getter == null)
			{
				throw new ArgumentNullException("getter");
			}
			return CreateEdgeMap(Mappers.FromDelegate(getter));
		}
		#endregion

		#region Helper methods

		/// <summary>
		/// Returns the mapper itself when it already takes object keys and values; otherwise wraps
		/// it in a GenericMapper built for its own IMapper type arguments. Returns null for a null
		/// argument, for types without an IMapper interface, or when the wrapper cannot be built.
		/// </summary>
		private static IMapper<object, object> CreateGenericMapper(object mapper)
		{
			if (mapper != null)
			{
				if (mapper is IMapper<Object, Object>)
				{
					return mapper as IMapper<Object, Object>;
				}
				Type type = mapper.GetType();
				Type mapperType = GetTMapperInterface(type);
				if (mapperType == null)
				{
					return null;
				}
				Type[] args = mapperType.GetGenericArguments();
				Type generic = typeof(GenericMapper<,>);
				try
				{
					Type genMapper = generic.MakeGenericType(args);
					// Looks up a constructor taking the concrete runtime type; if none exists, ci
					// is null and Invoke throws, which the catch turns into a null result.
					System.Reflection.ConstructorInfo ci = genMapper.GetConstructor(new Type[] { type });
					return ci.Invoke(new Object[] { mapper }) as IMapper<Object, Object>;
				}
				catch (Exception)
				{
					// Ignore
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first IMapper interface in the order GetInterfaces reports them, so a type
		/// implementing several IMapper instantiations yields one of them.
		/// </summary>
		private static Type GetTMapperInterface(Type type)
		{
			// Iterate over all implemented interfaces
			foreach (Type iface in type.GetInterfaces())
			{
				Type ifType = iface;
				// If the implemented interface is generic ...
				if (ifType.IsGenericType)
				{
					// get its definition... 
					if (ifType.IsGenericTypeDefinition)
					{
						// and test if it is an instantiation of the IMapper{TKey,TValue} interface
						if (ifType == typeof(IMapper<,>))
						{
							// A generic type definition has no concrete arguments, so the caller
							// would get open type parameters from GetGenericArguments.
							return ifType;
						}
					}
					else if (ifType.GetGenericTypeDefinition() ==
						typeof(IMapper<,>))
					{
						return ifType;
					}
				}
			}
			return null;
		}
		#endregion

		#region Adapter classes

		private sealed class NodeMapper<T> : IMapper<INode, T>
		{
			private readonly IDataProvider dataProvider;
			private readonly TelriVanAdapter adapter;

			public NodeMapper(IDataProvider dataProvider, TelriVanAdapter adapter)
			{
				this.dataProvider = dataProvider;
				this.adapter = adapter;
			}

			public T this[INode node]
			{
				get
				{
					// A node without a copy is passed as a null key to the provider.
					object value = dataProvider.Get(adapter.GetCopiedNode(node));
					if (value != null)
					{
						// A value of a different type causes an InvalidCastException here; only
						// null falls back to default(T).
						return (T) value;
					}
					return default(T);
				}
				set
				{
					// Writes are dropped silently when the provider is read-only.
					if (dataProvider is INodeMap)
					{
						((INodeMap) dataProvider).Set(adapter.GetCopiedNode(node), value);
					}
				}
			}
		}

		private sealed class ModelItemMapper<T> : IMapper<IModelItem, T>
		{
			private readonly IDataProvider dataProvider;
			private readonly TelriVanAdapter adapter;

			public ModelItemMapper(IDataProvider dataProvider, TelriVanAdapter adapter)
			{
				this.dataProvider = dataProvider;
				this.adapter = adapter;
			}

			public T this[IModelItem item]
			{
				get
				{
					if (item is INode)
					{
						object value = dataProvider.Get(adapter.GetCopiedNode((INode) item));
						if (value != null)
						{
							return (T) value;
						}
						return default(T);
					}
					if (item is IEdge)
					{
						object value = dataProvider.Get(adapter.GetCopiedEdge((IEdge) item));
						if (value != null)
						{
							return (T) value;
						}
						return default(T);
					}
					// Items that are neither nodes nor edges always read as default(T).
					return default(T);
				}
				set
				{
					// Writes only reach the provider when it is also a data map; otherwise they
					// are ignored.
					IDataMap dataMap = dataProvider as IDataMap;
					if (dataMap != null)
					{
						if (item is INode)
						{
							dataMap.Set(adapter.GetCopiedNode((INode) item), value);
							return;
						}
						if (item is IEdge)
						{
							dataMap.Set(adapter.GetCopiedEdge((IEdge) item), value);
						}
					}
				}
			}
		}

		private sealed class EdgeMapper<T> : IMapper<IEdge, T>
		{
			private readonly IDataProvider dataProvider;
			private readonly TelriVanAdapter adapter;

			public EdgeMapper(IDataProvider dataProvider, TelriVanAdapter adapter)
			{
				this.dataProvider = dataProvider;
				this.adapter = adapter;
			}

			public T this[IEdge edge]
			{
				get
				{
					object value = dataProvider.Get(adapter.GetCopiedEdge(edge));
					if (value != null)
					{
						return (T) value;
					}
					return default(T);
				}
				set
				{
					// Writes are dropped silently when the provider is not an edge map.
					if (dataProvider is IEdgeMap)
					{
						((IEdgeMap) dataProvider).Set(adapter.GetCopiedEdge(edge), value);
					}
				}
			}
		}

		private class OriginalItemDataProvider<T, U> : IDataProvider where T : class
		{
			private readonly TelriVanAdapter adapter;
			private readonly DataProviderAdapter<T, U> dataProvider;

			public OriginalItemDataProvider(IMapper<T, U> mapper, TelriVanAdapter adapter)
			{
				dataProvider = new DataProviderAdapter<T, U>(mapper);
				this.adapter = adapter;
			}

			public object Get(object dataHolder)
			{
				// A key without an original is looked up as null in the wrapped mapper.
				return dataProvider.Get(adapter.copyToOriginal[dataHolder]);
			}

			public int GetInt(object dataHolder)
			{
				return dataProvider.GetInt(adapter.copyToOriginal[dataHolder]);
			}

			public double GetDouble(object dataHolder)
			{
				return dataProvider.GetDouble(adapter.copyToOriginal[dataHolder]);
			}

			public bool GetBool(object dataHolder)
			{
				return dataProvider.GetBool(adapter.copyToOriginal[dataHolder]);
			}
		}

		private class OriginalItemDataMap<T, U> : IDataMap where T : class
		{
			private readonly TelriVanAdapter adapter;
			private readonly DataMapAdapter<T, U> dataMap;

			public OriginalItemDataMap(IMapper<T, U> mapper, TelriVanAdapter adapter)
			{
				dataMap = new DataMapAdapter<T, U>(mapper);
				this.adapter = adapter;
			}

			public object Get(object dataHolder)
			{
				return dataMap.Get(adapter.copyToOriginal[dataHolder]);
			}

			public int GetInt(object dataHolder)
			{
				return dataMap.GetInt(adapter.copyToOriginal[dataHolder]);
			}

			public double GetDouble(object dataHolder)
			{
				return dataMap.GetDouble(adapter.copyToOriginal[dataHolder]);
			}

			public bool GetBool(object dataHolder)
			{
				return dataMap.GetBool(adapter.copyToOriginal[dataHolder]);
			}

			public void Set(object dataHolder, object value)
			{
				// Writes land on the original item, so values set by the layout algorithm become
				// visible in the original mapper.
				dataMap.Set(adapter.copyToOriginal[dataHolder], value);
			}

			public void SetInt(object dataHolder, int value)
			{
				dataMap.SetInt(adapter.copyToOriginal[dataHolder], value);
			}

			public void SetDouble(object dataHolder, double value)
			{
				dataMap.SetDouble(adapter.copyToOriginal[dataHolder], value);
			}

			public void SetBool(object dataHolder, bool value)
			{
				dataMap.SetBool(adapter.copyToOriginal[dataHolder], value);
			}
		}

		private class NodeMapAdapter : INodeMap
		{
			private readonly IMapper<object, object> mapper;
			private readonly TelriVanAdapter adapter;

			public NodeMapAdapter(IMapper<object, object> mapper, TelriVanAdapter adapter)
			{
				this.mapper = mapper;
				this.adapter = adapter;
			}

			public void Set(object node, object value)
			{
				// The cast throws if the key is not a layout graph node; a node with no original
				// reaches the mapper as a null key.
				object original = adapter.GetOriginalNode((Node) node);
				mapper[original] = value;
			}

			public object Get(object node)
			{
				object original = adapter.GetOriginalNode((Node) node);
				return mapper[original];
			}

			public void SetBool(object node, bool value)
			{
				Set(node, value);
			}

			public bool GetBool(object node)
			{
				object value = Get(node);
				// Non-convertible values, including null, read as false instead of throwing.
				return value is IConvertible && Convert.ToBoolean(value);
			}

			public void SetDouble(object node, double value)
			{
				Set(node, value);
			}

			public double GetDouble(object node)
			{
				object value = Get(node);
				if (!(value is IConvertible))
				{
					// Non-convertible values, including null, read as zero; convertible but
					// unparseable ones such as a non-numeric string still throw from Convert.
					return 0d;
				}
				return Convert.ToDouble(value);
			}

			public void SetInt(object node, int value)
			{
				Set(node, value);
			}

			public int GetInt(object node)
			{
				object value = Get(node);
				if (!(value is IConvertible))
				{
					return 0;
				}
				return Convert.ToInt32(value);
			}
		}

		private class EdgeMapAdapter : IEdgeMap
		{
			private readonly IMapper<object, object> mapper;
			private readonly TelriVanAdapter adapter;

			public EdgeMapAdapter(IMapper<object, object> mapper, TelriVanAdapter adapter)
			{
				this.mapper = mapper;
				this.adapter = adapter;
			}

			public void Set(object edge, object value)
			{
				// The cast throws if the key is not a layout graph edge.
				object original = adapter.GetOriginalEdge((Edge) edge);
				mapper[original] = value;
			}

			public object Get(object edge)
			{
				object original = adapter.GetOriginalEdge((Edge) edge);
				return mapper[original];
			}

			public void SetBool(object edge, bool value)
			{
				Set(edge, value);
			}

			public bool GetBool(object edge)
			{
				object value = Get(edge);
				// Non-convertible values, including null, read as false.
				return value is IConvertible && Convert.ToBoolean(value);
			}

			public void SetDouble(object edge, double value)
			{
				Set(edge, value);
			}

			public double GetDouble(object edge)
			{
				object value = Get(edge);
				if (!(value is IConvertible))
				{
					return 0d;
				}
				return Convert.ToDouble(value);
			}

			public void SetInt(object edge, int value)
			{
				Set(edge, value);
			}

			public int GetInt(object edge)
			{
				object value = Get(edge);
				if (!(value is IConvertible))
				{
					return 0;
				}
				return Convert.ToInt32(value);
			}
		}

		private sealed class GenericMapper<T, U> : IMapper<object, object>
		{
			private readonly IMapper<T, U> mapper;

			public GenericMapper(IMapper<T, U> mapper)
			{
				this.mapper = mapper;
			}

			public object this[object key]
			{
				get
				{
					// Keys of the wrong type, including null, read as null instead of throwing a
					// cast exception.
					if (key is T)
					{
						return mapper[(T) key];
					}
					return null;
				}
				set
				{
					// A write with a mismatched key or value type, or a null value, is dropped
					// without notice.
					if (key is T && value is U)
					{
						mapper[(T) key] = (U) value;
					}
				}
			}
		}
		#endregion
	}
}
