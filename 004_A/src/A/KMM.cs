/*
 * Records one graph event as the graph it happened in, an event kind and an optional payload, all
 * set only by the constructor and exposed through read-only properties. The internal static
 * factories pair each JMM kind with its payload: a node, an edge, user data or nothing. ToString
 * turns the stored kind number into a readable name.
 */
namespace A
{
	/// <summary>
	/// Describes an event that occurred in a graph.
	/// </summary>
	public class KMM
	{
		private object data;
		/// <summary>
		/// The kind is stored narrowed to sbyte; T casts it back to JMM.
		/// </summary>
		private sbyte type;
		private readonly zaldaNia.jalsaTro.Algorithms.Graph graph;

        public KMM(zaldaNia.jalsaTro.Algorithms.Graph graph, JMM type, object helper)
            : base()
		{
			this.graph = graph;
			this.type = (sbyte)type;
			data = helper;
		}

		/// <summary>
		/// Returns the type of this graph event.
		/// </summary>
		public virtual JMM T
		{
			get
			{
				return (JMM)type;
			}
		}

		/// <summary>
		/// Returns additional event data.
		/// </summary>
		public virtual object S
		{
			get
			{
				return data;
			}
		}

		/// <summary>
		/// Returns the graph in which this event occured.
		/// </summary>
		public virtual zaldaNia.jalsaTro.Algorithms.Graph U
		{
			get
			{
				return graph;
			}
		}

		/// <summary>
		/// Returns a string description of the event type. </summary>
		public override string ToString()
		{
            // T is cast back to sbyte so the switch below can match on the numeric code.
            return GetTypeName((sbyte)T);
        }

        private string GetTypeName(sbyte eventType)
        {
            switch (eventType)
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
                // Codes with no case still produce a string; for example, 14 gives "UNKNOWN TYPE
                // (14)".
                default:
                    return "UNKNOWN TYPE (" + eventType + ")";
            }
        }

        /// <summary>
        /// J, O, L and M each have overloads that take a DLM or a PNM. The static type of the
        /// argument picks the overload, and so the event kind; a node and an edge passed to J give
        /// different kinds.
        /// </summary>
        internal static KMM J(zaldaNia.jalsaTro.Algorithms.Graph graph, DLM node)
		{
			return new KMM(graph, JMM.M, node);
		}

        internal static KMM Z(zaldaNia.jalsaTro.Algorithms.Graph graph, PNM edge)
        {
            return new KMM(graph, JMM.L, edge);
        }

        internal static KMM O(zaldaNia.jalsaTro.Algorithms.Graph graph, DLM node)
		{
			return new KMM(graph, JMM.O, node);
		}

        internal static KMM L(zaldaNia.jalsaTro.Algorithms.Graph graph, DLM node)
		{
			return new KMM(graph, JMM.T, node);
		}

        internal static KMM Q(zaldaNia.jalsaTro.Algorithms.Graph graph, PNM e)
		{
			return new KMM(graph, JMM.S, e);
		}

        internal static KMM J(zaldaNia.jalsaTro.Algorithms.Graph graph, PNM e)
        {
            return new KMM(graph, JMM.U, e);
        }

        internal static KMM M(zaldaNia.jalsaTro.Algorithms.Graph graph, DLM node)
        {
            return new KMM(graph, JMM.J, node);
        }

        internal static KMM O(zaldaNia.jalsaTro.Algorithms.Graph graph, PNM edge)
        {
            return new KMM(graph, JMM.Z, edge);
        }

        internal static KMM L(zaldaNia.jalsaTro.Algorithms.Graph graph, PNM edge)
        {
            return new KMM(graph, JMM.Q, edge);
        }

        internal static KMM M(zaldaNia.jalsaTro.Algorithms.Graph graph, PNM edge)
        {
            return new KMM(graph, JMM.F, edge);
        }

        /// <summary>
        /// The payload here is null, so S returns null for events made this way; the overload
        /// taking userData makes the same JMM.D kind with a payload.
        /// </summary>
        internal static KMM L(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return new KMM(graph, JMM.D, null);
		}

        /// <summary>
        /// This is the JMM.G counterpart of L(graph), also with a null payload.
        /// </summary>
        internal static KMM M(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return new KMM(graph, JMM.G, null);
		}

        internal static KMM L(zaldaNia.jalsaTro.Algorithms.Graph graph, object userData)
		{
			return new KMM(graph, JMM.D, userData);
		}

        internal static KMM M(zaldaNia.jalsaTro.Algorithms.Graph graph, object userData)
		{
			return new KMM(graph, JMM.G, userData);
		}
	}
}
