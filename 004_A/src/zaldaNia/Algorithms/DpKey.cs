using zaldaNia.Utils.Annotations;

namespace zaldaNia.Algorithms
{
	/// <summary>
	///   Key used to identify <see cref = "Edge" />-specific data in a <see cref = "Graph" />.
	/// </summary>
	/// <typeparam name="TValue">The type of the data.</typeparam>
	public class EdgeDpKey<TValue> : DpKeyBase<TValue>
	{
		/// <summary>
		/// Creates a new instance of EdgeDpKey.
		/// </summary>
		/// <param name="declaringType">The implementing type of the requesting algorithm.</param>
		/// <param name="name">The name of this key. For general algorithms this should be a qualified name like 'MinCostFlowEdgeFlows'.</param>
		public EdgeDpKey(System.Type declaringType, string name)
			: base(declaringType, name)
		{
		}
	}

	/// <summary>
	/// Key used to identify <see cref="Graph" />-specific data in a <see cref="Graph" />.
	/// </summary>
	/// <typeparam name="TValue">The type of the data.</typeparam>
	public class GraphDpKey<TValue> : DpKeyBase<TValue>
	{
		/// <summary>
		/// Creates a new instance of GraphDpKey.
		/// </summary>
		/// <param name="declaringType">The implementing type of the requesting algorithm.</param>
		/// <param name="name">The name of this key. For general algorithms this should be a qualified name like 'MinCostFlowEdgeFlows'.</param>
		public GraphDpKey(System.Type declaringType, string name)
			: base(declaringType, name)
		{
		}
	}

	/// <summary>
	/// Key used to identify <see cref="GraphObject" />-specific data in a <see cref="Graph" />.
	/// </summary>
	/// <typeparam name="TValue">The type of the data.</typeparam>
	public class GraphObjectDpKey<TValue> : DpKeyBase<TValue>
	{
		/// <summary>
		/// Creates a new instance of GraphObjectDpKey.
		/// </summary>
		/// <param name="declaringType">The implementing type of the requesting algorithm.</param>
		/// <param name="name">The name of this key. For general algorithms this should be a qualified name like 'MinCostFlowEdgeFlows'.</param>
		public GraphObjectDpKey(System.Type declaringType, string name)
			: base(declaringType, name)
		{
		}
	}

	/// <summary>
	/// Key used to identify <see cref="IEdgeLabelLayout" />-specific data in a <see cref="Graph" />.
	/// </summary>
	/// <typeparam name="TValue">The type of the data.</typeparam>
	public class IEdgeLabelLayoutDpKey<TValue> : DpKeyBase<TValue>
    {
      /// <summary>
      /// Creates a new instance of IEdgeLabelLayoutDpKey.
      /// </summary>
      /// <param name="declaringType">The implementing type of the requesting algorithm.</param>
      /// <param name="name">The name of this key. For general algorithms this should be a qualified name like 'MinCostFlowEdgeFlows'.</param>
      public IEdgeLabelLayoutDpKey(System.Type declaringType, string name)
          : base(declaringType, name)
      {
      }
    }

	/// <summary>
	/// Key used to identify <see cref="INodeLabelLayout" />-specific data in a <see cref="Graph" />.
	/// </summary>
	/// <typeparam name="TValue">The type of the data.</typeparam>
	public class INodeLabelLayoutDpKey<TValue> : DpKeyBase<TValue>
    {
      /// <summary>
      /// Creates a new instance of INodeLabelLayoutDpKey.
      /// </summary>
      /// <param name="declaringType">The implementing type of the requesting algorithm.</param>
      /// <param name="name">The name of this key. For general algorithms this should be a qualified name like 'MinCostFlowEdgeFlows'.</param>
      public INodeLabelLayoutDpKey(System.Type declaringType, string name)
          : base(declaringType, name)
      {
      }
    }

  /// <summary>
  /// Key used to identify <see cref="ILabelLayout" />-specific data in a <see cref="Graph" />.
  /// </summary>
  /// <typeparam name="TValue">The type of the data.</typeparam>
  public class ILabelLayoutDpKey<TValue> : DpKeyBase<TValue>
  {
    /// <summary>
    /// Creates a new instance of ILabelLayoutDpKey.
    /// </summary>
    /// <param name="declaringType">The implementing type of the requesting algorithm.</param>
    /// <param name="name">The name of this key. For general algorithms this should be a qualified name like 'MinCostFlowEdgeFlows'.</param>
    public ILabelLayoutDpKey(System.Type declaringType, string name)
        : base(declaringType, name)
    {
    }
  }

	/// <summary>
	/// Key used to identify <see cref="Node" />-specific data in a <see cref="Graph" />.
  ///
  /// DpKeys are lightweight immutable objects that serve as a means to identify data based on its semantic type.
	/// </summary>
	/// <example>
	/// While <see cref="Graph" /> provides an API to store simple graph-specific data with <see cref="IDataProvider" />s, more complex data can be freely added to a graph using <see cref="DpKeyBase"/>s:
	/// <code>
  /// // retrieve a data provider using a DpKey
	/// IDataProvider dataProvider = graph.GetDataProvider(key);
  /// </code>
	/// </example>
	public class NodeDpKey<TValue> : DpKeyBase<TValue>
	{
		/// <summary>
		/// Creates a new instance of NodeDpKey.
		/// </summary>
		/// <param name="declaringType">The implementing type of the requesting algorithm.</param>
		/// <param name="name">The name of this key. For general algorithms this should be a qualified name like 'MinCostFlowEdgeFlows'.</param>
		public NodeDpKey(System.Type declaringType, string name)
			: base(declaringType, name)
		{
		}
	}
}
