namespace E {
	using zaldaNia.jalsaTro.Algorithms;
	
	using ArrayList = System.Collections.ArrayList;
	
	/// <summary> This class stores mapped integer data of objects and keeps the objects 
	/// in a comparator tree ordered by their mapped values.
	/// </summary> 
	public partial class Ack:Ic {
		/// <summary> Returns true if no object is stored.</summary> 
		public virtual bool B {
			get {
				return tree.b();
			}
			
		}
		/// <summary> Returns true, if a1 is stored.</summary> 
		public virtual bool bH(YG a1) {
			return ((AcB) tree).pk(a1);
		}
		/// <summary> Applies the value <b>a2</b> to the object <b>a1</b> and stores it.</summary> 
		public virtual void  Mp(YG a1, int a2) {
			// The value is written before insertion since the comparator reads it while placing
			// the object.
			mapper.O(a1, a2);
			tree.pv(a1);
		}
		/// <summary> Removes <b>a1</b> from this mapper.</summary> 
		public virtual void  Remove(YG a1) {
			tree.pp(a1);
		}
		/// <summary> Returns the first object in sorted order.</summary> 
		public virtual YG d {
			get {
				return (YG) tree.i();
			}
			
		}
		/// <summary> 
		/// Returns and removes the first object in sorted order.
		/// </summary> 
		public virtual YG bq() {
			// On an empty tree d is null, and Remove is then called with null.
			YG ret = d;
			Remove(ret);
			return ret;
		}
		/// <summary> Applies the value <b>a2</b> to the object <b>a1</b>.</summary> 
		public virtual void  Mv(YG a1, int a2) {
			// The object must leave the tree before its value changes, because the tree locates it
			// by comparing mapped values; changing first could leave it unfindable.
			tree.pp(a1);
			mapper.O(a1, a2);
			tree.pv(a1);
		}
		/// <summary> Removes all objects.</summary> 
		public virtual void  bx() {
			tree.I();
		}
		/// <summary> Returns the mapped data for object a1.</summary> 
		public virtual int bE(YG a1) {
			return mapper.C(a1);
		}
		/// <summary> 
		/// This method clears this mapper and unregisters the sort mapper 
		/// if it was registered by this instance.
		/// </summary> 
		public virtual void  bO() {
			tree.I();
			// Only a mapper obtained from the graph by this instance is handed back; a mapper
			// passed in by the caller is left alone.
			if (useSortArray_Renamed_Field) {
				graph.SF(mapper);
			}
		}
		//---------------------------------------------------------------------- 
		// COMPARATOR 
		//---------------------------------------------------------------------- 

		/// <summary> A custom comparator for sorting. Holds the mapper whose data 
		/// orders the objects.
		/// </summary> 
		private sealed partial class SAH:System.Collections.IComparer {
			private readonly Yv f;
			public SAH(Yv a) {
				f = a;
			}
		}
		
		private Yv mapper = null;
		private bool useSortArray_Renamed_Field = false;
		private zaldaNia.jalsaTro.Algorithms.Graph graph = null;
		private AcL tree = null;

		/// <summary> 
		/// Creates a new instance of <see cref="Ack"/> using the given mapper and 
		/// a comparator that will compare two objects by comparing their mapped values.
		/// </summary> 
		public Ack(Yv p_mapper) {
			mapper = p_mapper;
			useSortArray_Renamed_Field = false;
			init(mapper);
		}
		/// <summary> 
		/// Registers a new sort mapper in the given graph.
		/// 
		/// <p> 
		/// Don't forget to unregister it with <see cref="bO"/> when you are finished using it.</p> 
		/// </summary> 
		public Ack(zaldaNia.jalsaTro.Algorithms.Graph p_graph) {
			mapper = null;
			tree = null;
			graph = p_graph;
			mapper = graph.SP();
			init(mapper);
			// Set last, so bO unregisters only once the mapper and tree exist.
			useSortArray_Renamed_Field = true;
		}
		
		/// <summary> 
		/// Registers a new sort mapper in the given graph and stores the objects of 
		/// the graph with the given weights.
		/// Don't forget to unregister it with <see cref="bO"/> when you are finished using it.
		/// </summary> 
		public Ack(zaldaNia.jalsaTro.Algorithms.Graph p_graph, Ax edgeWeights) {
			mapper = null;
			tree = null;
			graph = p_graph;
			mapper = graph.SP();
			init(mapper);
			Yu ec = graph.SK();
			while (ec.r) {
				// Every object of the graph is stored, keyed by its weight.
				Mp(ec.y, edgeWeights.C(ec.y));
				ec.v();
			}
			useSortArray_Renamed_Field = true;
		}

		/// <summary> 
		/// Generates the comparator and the RedBlack-Tree.
		/// </summary> 
		private void  init(Yv p) {
			mapper = p;
			tree = new AcL(new Ack.SAH(p));
		}
	}
}
