/*
 * Carries one event: a graph, an SEE type stored as an sbyte, and an optional payload that is a
 * node, an edge, arbitrary data or null, read through K, T and R. Internal factories pair each SEE
 * member with its payload type. ToString turns the stored value into a name and falls back to
 * "UNKNOWN TYPE (n)" for unlisted values.
 */
namespace A {
	public class TEE {
		private object data;
		private sbyte type;
		
		private readonly zaldaNia.jalsaTro.Algorithms.Graph graph;
		
		public TEE(zaldaNia.jalsaTro.Algorithms.Graph graph, SEE type, object data) {
			this.graph = graph;
			// T casts back to SEE, so a type value survives only if it fits in an sbyte.
			this.type = (sbyte) type;
			this.data = data;
		}
		public virtual SEE T {
			get { return (SEE) type; }
		}
		
		public virtual object R {
			get { return data; }
		}
		
		public virtual zaldaNia.jalsaTro.Algorithms.Graph K {
			get { return graph; }
		}
		
		public override string ToString() {
			// Goes through the virtual T, so a subclass overriding T changes the name shown.
			return TypeName((sbyte) T);
		}
		
		private string TypeName(sbyte eventType) {
			switch (eventType) {
				case 0:
					return "NODE_CREATION";
				case 7:
					return "EDGE_REINSERTION";
				case 6:
					return "NODE_REINSERTION";
				case 5:
					return "POST_EDGE_REMOVAL";
				case 4:
					return "PRE_EDGE_REMOVAL";
				case 1:
					return "EDGE_CREATION";
				case 9:
					return "POST_EDGE_CHANGE";
				case 8:
					return "PRE_EDGE_CHANGE";
				case 2:
					return "PRE_NODE_REMOVAL";
				case 3:
					return "POST_NODE_REMOVAL";
				case 13:
					return "POST_EVENT";
				case 12:
					return "PRE_EVENT";
				case 11:
					return "SUBGRAPH_REMOVAL";
				case 10:
					return "SUBGRAPH_INSERTION";
				default:
					return "UNKNOWN TYPE (" + eventType + ")";
			}
		}
		
		/// <summary>
		/// Same-named factories differ only by argument type: F with a KSE gives SEE.S, while F
		/// with an ABE gives SEE.K.
		/// </summary>
		internal static TEE F(zaldaNia.jalsaTro.Algorithms.Graph graph, KSE node) {
			return new TEE(graph, SEE.S, node);
		}
		
		internal static TEE V(zaldaNia.jalsaTro.Algorithms.Graph graph, ABE edge) {
			return new TEE(graph, SEE.P, edge);
		}
		
		internal static TEE L(zaldaNia.jalsaTro.Algorithms.Graph graph, KSE node) {
			return new TEE(graph, SEE.L, node);
		}
		
		internal static TEE P(zaldaNia.jalsaTro.Algorithms.Graph graph, KSE node) {
			return new TEE(graph, SEE.T, node);
		}
		
		internal static TEE I(zaldaNia.jalsaTro.Algorithms.Graph graph, ABE edge) {
			return new TEE(graph, SEE.R, edge);
		}
		
		internal static TEE F(zaldaNia.jalsaTro.Algorithms.Graph graph, ABE edge) {
			return new TEE(graph, SEE.K, edge);
		}
		
		internal static TEE S(zaldaNia.jalsaTro.Algorithms.Graph graph, KSE node) {
			return new TEE(graph, SEE.F, node);
		}
		
		internal static TEE L(zaldaNia.jalsaTro.Algorithms.Graph graph, ABE edge) {
			return new TEE(graph, SEE.V, edge);
		}
		
		internal static TEE P(zaldaNia.jalsaTro.Algorithms.Graph graph, ABE edge) {
			return new TEE(graph, SEE.I, edge);
		}
		
		internal static TEE S(zaldaNia.jalsaTro.Algorithms.Graph graph, ABE edge) {
			return new TEE(graph, SEE.Z, edge);
		}
		
		internal static TEE P(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			return new TEE(graph, SEE.D, null);
		}
		
		internal static TEE S(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			return new TEE(graph, SEE.J, null);
		}
		
		/// <summary>
		/// Both P(graph) forms use SEE.D, and both S(graph) forms use SEE.J. An argument of static
		/// type KSE or ABE picks the typed overload and a different SEE member, not this one.
		/// </summary>
		internal static TEE P(zaldaNia.jalsaTro.Algorithms.Graph graph, object data) {
			return new TEE(graph, SEE.D, data);
		}
		
		internal static TEE S(zaldaNia.jalsaTro.Algorithms.Graph graph, object data) {
			return new TEE(graph, SEE.J, data);
		}
	}
}
