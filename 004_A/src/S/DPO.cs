using zaldaNia.jalsaTro.Algorithms;
using S;

namespace S{
	/// <summary>
	/// Represents a pre-order on the children of all intermediate nodes of a normal SPQR-tree.
	/// </summary>
	/// <seealso cref="DPM"/>
	/// <remarks>
	/// Implementation notes: uses an array as data store.
	/// </remarks>

	internal sealed class DPO : DPM{
		internal eP[] N;
		/// <summary>
		/// The array remains <c>null</c> throughout the run of the object.
		/// </summary>
		public DPO(){
			N = null;
		}

		/// <summary>
		/// Creates a new pre-order with all children of all intermediate nodes.<p>
		/// Changes in the tree are <b>not</b> reflected by this object. It will always
		/// remain a copy of the original.
		/// </summary>
		/// <param name="tree">The SPQR-tree to initialise this structure from.</param>
		public DPO(DuC tree):base(tree.k()){
			// Calculate the array
			N = null;
			// One slot per node, indexed by node.K, holding the level value derived from child
			// sizes.
			int[] levels = new int[L.H];
			DRa children = tree.K();
			while (children.L){
				DRG child = children.hd();
				// Each child's Q().D is combined into the level of the source node of every edge
				// in Q().
				int size = child.Q().D;

				eD edges = child.Q();
				while (edges.L){
					Dz edge = edges.h;
					levels[edge.c.K] = Tv.Nqr.s(levels[edge.c.K],size,'ɽ',538);
					((Df)edges).h();
				}
				children.h();
			}

			//array of nodes
			N = L.ph();

			// collect the nodes by level
			DX[] parts = new DX[L.M * 2];

			int i;
			for(i = 0; i < levels.Length;i++){
				if (parts[levels[i]]==null){
					parts[levels[i]]= new DX();
				}
				parts[levels[i]].Add(N[i]);
			}

			// sequence retrieval
			int position = N.Length - 1;
			int k;
			for(k = 0; k < parts.Length; k++){
				// Are there any parts with this level?
				if (parts[k] != null){
					// write them down, backwards
					ez enumerator = parts[k].O();
					while (enumerator.L){
						N[position] = (eP) enumerator.e();
						position--;
					}
				}
			}
		}

	    /// <summary>
	    /// Nothing to initialise; the array is built in full by the constructor.
	    /// </summary>
	    protected override void dy(){
		}

	    /// <summary>
		/// If no array is available (<code>N == null </code>) it will return the standard enumerator,
		/// otherwise an enumerator that iterates over all elements of the array.
		/// </summary>
		internal override ez dG(){
			// The parameterless constructor leaves N null, so that instance falls back to the base
			// node order.
			if (N == null)
			    return base.dG();
			else
				return new ArrayEnumerator(this);
		}

	    private sealed class ArrayEnumerator:ez {
		internal int index;

                private readonly DPO ordering;

		public ArrayEnumerator(DPO owner) {
                      ordering = owner;
                      index = 0;
		}

		public bool L {
			get { return HasNext; }
		}

		public bool HasNext {
					get {
						return index < ordering.N.Length;
					}
		}

		public object e(){
		  index++;
		  return ordering.N[index-1];
		}

		/// <summary>
		/// Removal is ignored rather than rejected here.
		/// </summary>
		public void w(){

		}

	    }
	}
}
