/*
 * Runs one force step over all layout nodes in blocks, using a node order that is cached and
 * reshuffled as the step proceeds. Within a block, nodes with BG() 1 are updated directly. The
 * others become tasks that sum every ama calculator's output into the node, and after the executor
 * runs them each task node has its step applied. The node array is rebuilt whenever the graph's
 * HG() stamp changes or J() clears it.
 */
namespace A
{
	using System;
	using BGM = A.BGM;
	using VMG = A.VMG;

	internal class ZKM : WQM
	{
        internal ZKM() : this(false)
        {
		}
		/// <summary>
		/// Tolerance for heat ordering: nodes hotter than average × (2 − ratio) are moved, so 0.25
		/// gives 1.75 × average.
		/// </summary>
		private double ratio = 0.25;
		private VMG[] nodes;
		private int nodesStamp;
		/// <summary>
		/// False by default through the parameterless constructor.
		/// </summary>
		private bool heatOrdering;
		private int blockSize;
		/// <summary>
		/// Shared scratch vector for ApplyStep, cleared before every use.
		/// </summary>
		private LBM force = new KKM();

		internal ZKM(bool heatOrdering)
		{
			this.heatOrdering = heatOrdering;
		}

		public virtual double G()
		{
			return this.ratio;
		}

		public virtual void S(double value)
		{
			this.ratio = value;
		}

		public virtual bool S()
		{
			return this.heatOrdering;
		}

		public virtual void S(bool value)
		{
			this.heatOrdering = value;
		}

		/// <summary>
		/// Drops the cached order so the next U rebuilds it.
		/// </summary>
		public override void J()
		{
			this.nodes = null;
			this.nodesStamp = - 1;
		}

		public override void U(OQM context)
		{
			ZOM graph = context.L();
			// The cache stays valid only while the graph's HG() value matches the stamp recorded
			// when the nodes were collected.
			if (this.nodes == null || this.nodesStamp != graph.HG())
			{
				this.nodes = this.CollectNodes(graph);
			}
			BGM tasks = new BGM(this.nodes.Length);
			int start = 0;
			while (start < this.nodes.Length)
			{
				tasks.Clear();
				// Blocks are blockSize long, with the last one cut short; 10 nodes give blockSize
				// 4 and blocks 0–3, 4–7 and 8–9.
				int end = System.Math.Min(start + this.blockSize - 1, this.nodes.Length - 1);
				int index = start;
				while (index <= end)
				{
					ZOM.COM node = graph.G(this.nodes[index]);
					if (node.BG() == 1)
					{
						node.M();
						node.I(amc.O(node, context));
					}
					else
					{
						tasks.Q(new ZKM.AKM(this, node, context));
					}
					index++;
				}
				PKT executor;
				// Fewer than 10 tasks go to the executor from MG(), and larger batches to the one
				// from TG().
				if (tasks.get_Count() < 10)
				{
					executor = context.MG();
				}
				else
				{
					executor = context.TG();
				}
				executor.G(tasks);
				AY cursor = tasks.CG();
				while (cursor.F)
				{
					ZKM.AKM task = (ZKM.AKM) cursor.V();
					ZOM.COM taskNode = task.S();
					this.ApplyStep(taskNode, context);
				}
				// With heat ordering, Reorder swaps entries into the following block before that
				// block runs.
				this.Reorder(start, end, context);
				start += this.blockSize;
			}
		}

		private void Reorder(int start, int end, OQM context)
		{
			KOM stats = context.O();
			double average = stats.WG();
			if (!this.heatOrdering)
			{
				// Without heat ordering, each position in the block is swapped with one drawn by
				// Z().M(index + 1).
				int index = start;
				while (index <= end)
				{
					this.Swap(index, context.Z().M(index + 1));
					index++;
				}
				return ;
			}
			int length = end - start + 1;
			int position = start;
			while (position <= end)
			{
				double heat = stats.K(this.nodes[position]).JG();
				// Hot nodes trade places with the node one block length ahead, wrapping at the
				// array end; with average 0.4 and ratio 0.25, the threshold is 0.7.
				if (heat > average * (2 - this.ratio))
				{
					this.Swap(position, (position + length) % this.nodes.Length);
				}
				position++;
			}
			// With two or fewer nodes, the random swaps below are skipped.
			if (this.nodes.Length <= 2)
			{
				return ;
			}
			int step = start;
			while (step <= end)
			{
				// For each position in the block, a coin from M(0, 2) decides whether two
				// positions drawn from the next block's range, taken modulo the array length, are
				// swapped.
				if (context.Z().M(0, 2) == 1)
				{
					this.Swap(context.Z().M(end + 1, end + this.blockSize) % this.nodes.Length, context.Z().M(end + 1, end + this.blockSize) % this.nodes.Length);
				}
				step++;
			}
		}

		/// <summary>
		/// Zeroes the node via M(). Then, for each calculator, it clears the shared result, calls
		/// hook S(node), passes the calculator's force to node.T and calls hook S(calculator). The
		/// result is cleared per calculator because a calculator may return it as its force.
		/// </summary>
		protected internal virtual void G(ZOM.COM node, OQM context)
		{
			node.M();

			LBM result = new KKM();
			int index = 0;
			while (index < this.ama.Count)
			{
				LIM calculator = (LIM) this.ama.IM(index);
				result.P();

				this.S(node);
				RBM force = calculator.IG(node, context, result);

				node.T(force);
				this.S(calculator);
				index++;
			}
		}

		/// <summary>
		/// Runs after the executor for every task node, reusing the single force vector.
		/// </summary>
		private void ApplyStep(ZOM.COM node, OQM context)
		{
			node.I(amc.O(node, context));
			this.force.P();
			amb.G(node, context, this.force);
		}

		private VMG[] CollectNodes(ZOM graph)
		{
			this.nodesStamp = graph.HG();
			// One third of the node count plus one, so there are never more than three blocks.
			this.blockSize = graph.FG().LG / 3 + 1;
			return graph.FG().JM();
		}

		/// <summary>
		/// Empty hooks called around each calculator in G, for subclasses to override.
		/// </summary>
		protected virtual void S(ZOM.COM node)
		{
		}

		protected virtual void S(LIM calculator)
		{
		}

		private void Swap(int first, int second)
		{
			if (first == second)
			{
				return ;
			}
			VMG temp = this.nodes[second];
			this.nodes[second] = this.nodes[first];
			this.nodes[first] = temp;
		}

		/// <summary>
		/// Task that computes one node's forces through ZKM.G, carrying its own CKM context.
		/// </summary>
		internal class AKM : JPM
		{
			private readonly ZKM owner;
			private ZOM.COM node;
			private OQM context;

			internal AKM(ZKM owner, ZOM.COM node, OQM context)
			{
				this.owner = owner;
				this.node = node;
				// Wraps the context so the task gets its own random source.
				this.context = new CKM(context);
			}

			public virtual ZOM.COM S()
			{
				return this.node;
			}

			public virtual void I()
			{
                this.owner.G(this.node, this.context);
			}
		}

		/// <summary>
		/// Delegates every member to the inner context except Z(), which returns a KAT seeded once
		/// from a draw of the inner random source, so random draws inside a task do not advance the
		/// shared one.
		/// </summary>
		internal class CKM : OQM
		{
			private readonly OQM inner;

			private KAT random;

			internal CKM(OQM inner)
			{
				this.inner = inner;
				this.random = new KAT((long) inner.Z().M());
			}

			internal override DOM F()
			{
				return this.inner.F();
			}

			public override long V()
			{
				return this.inner.V();
			}

			public override double J()
			{
				return this.inner.J();
			}

			internal override void Q(double value)
			{
				this.inner.Q(value);
			}

			public override KOM O()
			{
				return this.inner.O();
			}

			internal override void P(ZOM graph)
			{
				this.inner.P(graph);
			}

			public override int D()
			{
				return this.inner.D();
			}

			internal override void K(int value)
			{
				this.inner.K(value);
			}

			public override KAT Z()
			{
				return this.random;
			}

			public override long R()
			{
				return this.inner.R();
			}

			internal override ZOM L()
			{
				return this.inner.L();
			}

			public override double SG()
			{
				return this.inner.SG();
			}

			public override double GG()
			{
				return this.inner.GG();
			}

			internal override PKT MG()
			{
				return this.inner.MG();
			}

			internal override PKT TG()
			{
				return this.inner.TG();
			}

			internal override void IG()
			{
				this.inner.IG();
			}
		}
	}
}
