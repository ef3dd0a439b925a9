using System;

namespace A
{
	
	/// <summary>
	/// A graph change event holding its source graph, a type code and optional data.
	/// </summary>
	public class MRR
	{
		/// <summary>
		/// The data associated with this event.
		/// </summary>
		private object data;
		/// <summary>
		/// The type of this event.
		/// </summary>
		private sbyte type;
		/// <summary>
		/// The graph in which the event took place.
		/// </summary>
		private readonly zaldaNia.jalsaTro.Algorithms.Graph source;
		
		/// <summary>
		/// Get the type of this event.
		/// </summary>
		/// <returns>the type of the event</returns>
		public virtual ARR U
		{
			get
			{
				return (ARR)type;
			}
		}
		/// <summary>
		/// Get the data for this event.
		/// </summary>
		/// <returns>the data associated with this event</returns>
		public virtual object W
		{
			get
			{
				return data;
			}
			
		}
		/// <summary>
		/// Get the graph which the event refers to.
		/// </summary>
		/// <returns>the graph structure of the event</returns>
		public virtual zaldaNia.jalsaTro.Algorithms.Graph M
		{
			get
			{
				return source;
			}
			
		}
		
		/// <summary>
		/// Converts this instance to a readable string.
		/// </summary>
		/// <returns>a human-readable string describing this event</returns>
		public override System.String ToString()
		{
			// Converts the type back to its code so the name lookup below works on the stored
			// value.
			return EventTypeAsString((sbyte) U);
		}
		/// <summary>
		/// Creates human-readable name from sbyte type.
		/// </summary>
		/// <param name="type">the event type</param>
		/// <returns>the human-readable string of this event type.</returns>
		private System.String EventTypeAsString(sbyte type)
		{
			switch (type)
			{
				
				case 9: 
					return "POST_EDGE_CHANGE";
				
				case 7: 
					return "EDGE_REINSERTION";
				
				case 1: 
					return "EDGE_CREATION";
				
				case 11: 
					return "SUBGRAPH_REMOVAL";
				
				case 0: 
					return "NODE_CREATION";
				
				case 8: 
					return "PRE_EDGE_CHANGE";
				
				case 13: 
					return "POST_EVENT";
				
				case 5: 
					return "POST_EDGE_REMOVAL";
				
				case 2: 
					return "PRE_NODE_REMOVAL";
				
				case 12: 
					return "PRE_EVENT";
				
				case 10: 
					return "SUBGRAPH_INSERTION";
				
				case 3: 
					return "POST_NODE_REMOVAL";
				
				case 4: 
					return "PRE_EDGE_REMOVAL";
				
				case 6: 
					return "NODE_REINSERTION";
				
				// Codes outside the known set still give a readable name that includes the raw
				// number.
				default: 
					return "UNKNOWN TYPE (" + type + ")";
				
			}
		}
		/// <summary>
		/// Creates a new event for the given node.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <param name="node">the node involved in the event</param>
		/// <returns>a new event with the given source and node data</returns>
		internal static MRR I(zaldaNia.jalsaTro.Algorithms.Graph graph, VAR node)
		{
			return new MRR(graph, ARR.R, node);
		}
		/// <summary>
		/// Creates a new event for the given edge.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <param name="edge">the edge involved in the event</param>
		/// <returns>a new event with the given source and edge data</returns>
		internal static MRR V(zaldaNia.jalsaTro.Algorithms.Graph graph, OXR edge)
		{
			return new MRR(graph, ARR.L, edge);
		}
		/// <summary>
		/// Creates a new event for the given node.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <param name="node">the node involved in the event</param>
		/// <returns>a new event with the given source and node data</returns>
		internal static MRR S(zaldaNia.jalsaTro.Algorithms.Graph graph, VAR node)
		{
			return new MRR(graph, ARR.S, node);
		}
		/// <summary>
		/// Creates a new event for the given node.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <param name="node">the node involved in the event</param>
		/// <returns>a new event with the given source and node data</returns>
		internal static MRR L(zaldaNia.jalsaTro.Algorithms.Graph graph, VAR node)
		{
			return new MRR(graph, ARR.U, node);
		}
		/// <summary>
		/// Creates a new event for the given edge.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <param name="edge">the edge involved in the event</param>
		/// <returns>a new event with the given source and edge data</returns>
		internal static MRR J(zaldaNia.jalsaTro.Algorithms.Graph graph, OXR edge)
		{
			return new MRR(graph, ARR.W, edge);
		}
		/// <summary>
		/// Creates a new event for the given edge.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <param name="edge">the edge involved in the event</param>
		/// <returns>a new event with the given source and edge data</returns>
		internal static MRR I(zaldaNia.jalsaTro.Algorithms.Graph graph, OXR edge)
		{
			return new MRR(graph, ARR.M, edge);
		}
		/// <summary>
		/// Creates a new event for the given node.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <param name="node">the node involved in the event</param>
		/// <returns>a new event with the given source and node data</returns>
		internal static MRR R(zaldaNia.jalsaTro.Algorithms.Graph graph, VAR node)
		{
			return new MRR(graph, ARR.I, node);
		}
		/// <summary>
		/// Creates a new event for the given edge.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <param name="edge">the edge involved in the event</param>
		/// <returns>a new event with the given source and edge data</returns>
		internal static MRR S(zaldaNia.jalsaTro.Algorithms.Graph graph, OXR edge)
		{
			return new MRR(graph, ARR.V, edge);
		}
		/// <summary>
		/// Creates a new event for the given edge.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <param name="edge">the edge involved in the event</param>
		/// <returns>a new event with the given source and edge data</returns>
		internal static MRR L(zaldaNia.jalsaTro.Algorithms.Graph graph, OXR edge)
		{
			return new MRR(graph, ARR.J, edge);
		}
		/// <summary>
		/// Creates a new event for the given edge.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <param name="edge">the edge involved in the event</param>
		/// <returns>a new event with the given source and edge data</returns>
		internal static MRR R(zaldaNia.jalsaTro.Algorithms.Graph graph, OXR edge)
		{
			return new MRR(graph, ARR.T, edge);
		}
		/// <summary>
		/// Creates a new event without data.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <returns>a new event with the given source</returns>
		internal static MRR L(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return new MRR(graph, ARR.G, null);
		}
		/// <summary>
		/// Creates a new event without data.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <returns>a new event with the given source</returns>
		internal static MRR R(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return new MRR(graph, ARR.F, null);
		}
		/// <summary>
		/// Creates a new event with the given data.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <param name="data">the event data</param>
		/// <returns>a new event with the given source and data</returns>
		internal static MRR L(zaldaNia.jalsaTro.Algorithms.Graph graph, object data)
		{
			return new MRR(graph, ARR.G, data);
		}
		/// <summary>
		/// Creates a new event with the given data.
		/// </summary>
		/// <param name="graph">the graph where this event took place</param>
		/// <param name="data">the event data</param>
		/// <returns>a new event with the given source and data</returns>
		internal static MRR R(zaldaNia.jalsaTro.Algorithms.Graph graph, object data)
		{
			return new MRR(graph, ARR.F, data);
		}
		
		/// <summary>
		/// Constructs a new event with the given source, type and data.
		/// </summary>
		/// <param name="source">the graph where this event took place</param>
		/// <param name="type">the event type of this event</param>
		/// <param name="data">the event data of this event</param>
		public MRR(zaldaNia.jalsaTro.Algorithms.Graph source, ARR type, object data)
		{
			this.source = source;
			this.type = (sbyte) type;
			this.data = data;
		}
	}

}
