/*
 * Visits nodes in a stored order, runs each through every stage, and reorders the visit sequence
 * as it goes. UR rebuilds the order only when it is null or the layout's de() stamp has changed,
 * which iB forces by clearing it. Nodes whose h9() is 1 are only reset and given m.iw; every other
 * node runs through J and then Permute.
 */
namespace l
{
	internal sealed class npR : nDB
	{
		private DH[] nodes;

		private int graphStamp;

		private bool randomize;

		private int jump;

		private nng totalResult;

		private nng stageResult;

		internal npR() : this(false)
		{
		}

		/// <summary>
		/// Heat margin for random mode. A node whose h6() exceeds limit × (2 − threshold), which is
		/// 1.75 × limit at the default 0.25, is swapped forward by jump + 1.
		/// </summary>
		private double threshold = 0.25;

		internal npR(bool randomize)
		{
			this.totalResult = new nDf();
			this.stageResult = new nDf();
			this.randomize = randomize;
		}

		public double b()
		{
			return this.threshold;
		}

		public void a(double value)
		{
			this.threshold = value;
		}

		public bool a()
		{
			return this.randomize;
		}

		public void a(bool value)
		{
			this.randomize = value;
		}

		/// <summary>
		/// Nulls the order and sets the stamp to -1, so the next UR rebuilds it.
		/// </summary>
		public override void iB()
		{
			this.nodes = null;
			this.graphStamp = -1;
		}

		public override void UR(nne context)
		{
			nnU layout = context.I();
			if (this.nodes == null || this.graphStamp != layout.de())
			{
				this.nodes = this.CreateOrder(layout);
			}
			for (int index = 0; index < this.nodes.Length; index++)
			{
				nnU.AYY nodeData = layout.eV(this.nodes[index]);
				if (nodeData.h9() != 1)
				{
					this.J(nodeData, context);
					this.Permute(index, nodeData, context);
				}
				else
				{
					nodeData.F();
					nodeData.e(this.m.iw(nodeData, context));
				}
			}
		}

		private void Permute(int index, nna node, nne context)
		{
			double limit = context.d().dp();
			double heat = node.h6();
			if (!this.randomize)
			{
				this.Swap(index, context.j().Dy(index + 1));
				return;
			}
			if (heat > limit * (2 - this.threshold))
			{
				this.Swap(index, (index + this.jump + 1) % this.nodes.Length);
			}
			if (this.nodes.Length <= 2)
			{
				return;
			}
			if (context.j().o(0, 2) == 1)
			{
				// With more than two nodes, a coin flip from o(0, 2) swaps two positions, each
				// drawn separately from index + 1 to index + jump, modulo the length. Equal draws
				// leave the order as it is.
				this.Swap(context.j().o(index + 1, index + this.jump) % this.nodes.Length, context.j().o(index + 1, index + this.jump) % this.nodes.Length);
			}
		}

		/// <summary>
		/// Clears stageResult before each stage and feeds the stage's output to d. After all stages
		/// it sets e from m.iw and runs l.Dy into a cleared totalResult. The empty a overloads are
		/// called around every stage.
		/// </summary>
		protected void J(nnU.AYY node, nne context)
		{
			node.F();
			for (int index = 0; index < bzh.i; index++)
			{
				nnj stage = (nnj)bzh.M(index);
				this.stageResult.iH();
				this.a(node);
				node.d(stage.DD(node, context, this.stageResult));
				this.a(stage);
			}
			node.e(this.m.iw(node, context));
			this.totalResult.iH();
			this.l.Dy(node, context, this.totalResult);
		}

		private DH[] CreateOrder(nnU layout)
		{
			this.graphStamp = layout.de();
			// jump is graph.Q / 3 + 1. With Q of 10 it is 4, so index 7 of 10 swaps with (7 + 5) %
			// 10 = 2.
			this.jump = layout.@do().Q / 3 + 1;
			return layout.@do().EE();
		}

		protected void a(nnU.AYY node)
		{
		}

		protected void a(nnj stage)
		{
		}

		private void Swap(int first, int second)
		{
			if (first != second)
			{
				DH node = this.nodes[second];
				this.nodes[second] = this.nodes[first];
				this.nodes[first] = node;
			}
		}
	}
}
