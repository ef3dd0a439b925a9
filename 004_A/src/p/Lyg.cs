namespace p { 
/// <summary>
/// This operation processes the nodes one after the other in a cached order
/// that is permuted at random while the nodes are processed. For each node
/// that is not marked, the registered models are applied.
/// </summary>
internal sealed class Lyg : LgL {
	private double tolerance = 0.25d;

	/// <summary>
	/// Creates a new instance of this class.
	/// </summary>
	internal Lyg() : this(false) {
	}
	private nD[] order;
	private int orderStamp;
	private bool directed;
	private int stride;
	private LLE modelResult;
	private LLE labelResult;
	
	/// <summary>
	/// Creates a new instance of this class with the specified directed
	/// flag value.
	/// </summary>
	/// <param name="directed">the specified directed flag value</param>
	/// <seealso cref="a(bool)" />
	internal Lyg(bool directed) {
		modelResult = new Lni();
		labelResult = new Lni();
		this.directed = directed;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public double b() {
		return tolerance;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public void a(double d) {
		tolerance = d;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public bool a() {
		return directed;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public void a(bool b) {
		directed = b;
	}
	public override void mB() {
		/* forget the cached node order. */
		order = null;
		// A stamp of -1 forces a new order on the next pass.
		orderStamp = -1;
	}
	public override void xG(LLM context) {
		LLF gm = context.p();
		// The order is rebuilt whenever the stamp of the layout model changes.
		if (order == null || orderStamp != gm.de()) {
			order = CreateOrder(gm);
		}

		for (int i0 = 0; i0 < order.Length; ++i0) {
			LLF.TKv can = gm.jn(order[i0]);
			// Nodes whose h9 value is 1 skip the models and are only updated in place.
			if (can.h9() != 1d) {
				ApplyModels(can , context);
				UpdateOrder(i0 , can , context);
			} else {
				can.N();
				can.e(u.GP(can , context));
			}
		}
	}

	private void UpdateOrder(int i0 , LLB a , LLM context) {
		double limit = context.d().dp();
		double value = a.h6();
		if (directed) {
			if (value > limit * (2d - tolerance)) {
				// A node whose value exceeds the limit times 2 minus the tolerance is swapped with
				// a node stride plus 1 steps ahead, wrapping around the array.
				Swap(i0 , (i0 + stride + 1) % order.Length);
			}
			if (order.Length > 2 && context.j().k(0 , 2) == 1) {
				Swap(context.j().k(i0 + 1 , i0 + stride) % order.Length , context.j().k(i0 + 1 , i0 + stride) % order.Length);
			}
		} else {
			// Without the directed flag the node is swapped with a random position taken from Br
			// with i0 plus 1.
			Swap(i0 , context.j().Br(i0 + 1));
		}
	}
	
	protected void ApplyModels(LLF.TKv node , LLM context) {
		node.N();
		for (int i0 = 0; i0 < K.A; ++i0) {
			Lny labelModel = (Lny)K.x(i0);
			/* prepare data storage. */
			labelResult.Gv();
			BeforeModel(node);
			node.d(labelModel.rr(node , context , labelResult));
			AfterModel(labelModel);
		}

		node.e(u.GP(node , context));
		modelResult.Gv();
		this.p.rt(node , context , modelResult);
	}
	
	private nD[] CreateOrder(LLF gm) {
		orderStamp = gm.de();
		// The stride is a third of the e count of the graph plus 1, so a count of 9 gives a stride
		// of 4.
		stride = ((zaldaNia.jalsaTro.Algorithms.Graph)gm.@do()).e / 3 + 1;
		return gm.@do().gH();
	}
	
	protected void BeforeModel(LLF.TKv node) {
	}
	
	protected void AfterModel(Lny labelModel) {
	}
	
	private void Swap(int i , int j) {
		// Swapping a position with itself is skipped.
		if (i != j) {
			nD dummy = order[j];
			order[j] = order[i];
			order[i] = dummy;
		}
	}
}
}
