namespace i {
	/// <summary>
	/// Layout step that moves the nodes in an order which is reshuffled during the iterations.
	/// </summary>
	internal sealed class LOI : LBe {
		private NF[] permutation;
		private int permutationStamp;

		/// <summary>
		/// Tolerance that decides when a node is moved far ahead in the order.
		/// </summary>
		private double balance = 0.25;
		private bool randomized;
		private int stride;
		private LNM globalForce;
		private LNM localForce;

		/// <summary>
		/// Creates a new instance of <tt>LOI</tt> without heat ordering, so the order is shuffled at random.
		/// </summary>
		internal LOI() : this(false) {
		} 

		internal LOI(bool randomized) {
			globalForce = new LNv();
			localForce = new LNv();
			this.randomized = randomized;
		}

		[System.Runtime.CompilerServices.SpecialName] public double b() { return balance; }

		[System.Runtime.CompilerServices.SpecialName] public void a(double value) { balance = value; }

		[System.Runtime.CompilerServices.SpecialName] public bool a() { return randomized; }

		[System.Runtime.CompilerServices.SpecialName] public void a(bool value) { randomized = value; }

		public override void II() { permutation = null; permutationStamp = -1;  }

		public override void jP(LNg data) {
			LNL context = data.s();

			// The order is rebuilt whenever the context's stamp de() changes, so it always matches
			// the current node set.
			if (permutation == null || permutationStamp != context.de()) {
				permutation = CreatePermutation(context);
			}

			int index = 0;
			while (index < permutation.Length) {
				LNL.Ykr node = context.YF(permutation[index]);
				// Fixed nodes (h9() equal to 1) are not moved; only their state is reset and their
				// factor recomputed.
				if (node.h9() == 1.0) {
					node.w();
					node.e(bwn.QD(node, data));
					index++;
					continue;
				}
				w(node, data);
				// Reordering swaps entries at or after index, so nodes later in the array may run
				// earlier than planned.
				Reorder(index, node, data);
				index++;
			}
		}

		/// <summary>
		/// Shuffles an element to another place in the permutation according to the
		/// given configuration.
		/// </summary>
		private void Reorder(int index, LNO node, LNg data) {
			double average = data.d().dp();
			double heat = node.h6();
			if(!randomized) {
				// Without heat ordering, the node swaps with a random position below index + 1.
				Swap(index, data.j().VI(index + 1));
				return;
			}
			// A node whose h6() exceeds (2 - balance) times the average jumps stride + 1 places
			// ahead. For example, length 10, stride 4 and index 7 give position 2.
			if(heat > average * (2 - balance)) {
				Swap(index, (index + stride + 1) % permutation.Length);
			}
			// Arrays of two or fewer entries skip the extra random swap.
			if(permutation.Length <= 2) {
				return;
			}
			if(data.j().A(0, 2) == 1) {
				// The two positions are drawn separately, so they may be equal, and Swap then does
				// nothing.
				Swap(data.j().A(index + 1, index + stride) % permutation.Length, data.j().A(index + 1, index + stride) % permutation.Length);
			}
		}

		protected void w(LNL.Ykr g, LNg h) {
			g.w();
			int j = 0;
			while(j < y.B) {
				LNU m = (LNU)y.O(j);
				// The buffer is reset for each model, so forces from different models never mix.
				localForce.QT();
				a(g);
				g.d(m.kk(g, h, localForce));
				a(m);
				j++;
			}
			// The factor is updated only after all forces of this step are summed.
			g.e(bwn.QD(g, h));
			globalForce.QT();
			S.kW(g, h, globalForce);
		}

		private NF[] CreatePermutation(LNL context) {
			permutationStamp = context.de();
			// stride is a third of the value a plus 1, so it is always at least 1.
			stride = ((zaldaNia.jalsaTro.Algorithms.Graph)context.@do()).a / 3 + 1;
			
			return context.@do().xL();
		}

		protected void a(LNL.Ykr g) {}

		protected void a(LNU g) {}

		private void Swap(int first, int second) {
			if (first != second) {
				NF temp = permutation[second];
				permutation[second] = permutation[first];
				permutation[first] = temp;
			}
		}
	}
}
