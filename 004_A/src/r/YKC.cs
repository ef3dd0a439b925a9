using zaldaNia.jalsaTro.Algorithms;

namespace r
{
	/// <summary>
	/// adds the interface function : isAdded
	/// </summary>
	internal sealed class YKC : YKd {
		/// <summary>
		/// Result graph model that also records which nodes and edges were added.
		/// </summary>
		public YKC(Graph b) : base(b) {
		}
		
		/// <summary>
		/// Returns true when an edge is marked as added, false otherwise.
		/// </summary>
		public bool a(Yz b) {
			// Relies on every edge's data being a qPI, which LO creates; if not, the cast throws.
			return ((qPI)(object)CM(b)).a();
		}
		
		/// <summary>
		/// Sets the added state of an edge to true.
		/// </summary>
		public void vQ(Yz b) {
			((qPI)(object)CM(b)).a(true);
		}
		
		protected override qPK LO() {
			return new qPI(this);
		}
		
		/// <summary>
		/// Returns true if the node is marked as added.
		/// </summary>
		/// <param name="b"> a node </param>
		public bool a(tK b) {
			// Value 3 marks a node as added, and any other value means not added; vQ below stores
			// it.
			return CX(b) == 3;
		}
		
		/// <summary>
		/// Marks the node as added.
		/// </summary>
		/// <param name="b"> the node </param>
		public void vQ(tK b) {
			hF(b, 3);
		}
		
		/// <summary>
		/// Data structure that stores whether the element
		/// has already been added.
		/// </summary>
		public sealed class qPI : qPK {
			private bool m_added;
			private readonly YKC m_owner;
			
			internal qPI(YKC f) : base(f) {
				m_owner = f;
			}
			
			public bool a() {
				return m_added;
			}
			
			public void a(bool f) {
				m_added = f;
			}
		}
	}
}
