/*
 * Builds each node's shape by merging in each child's shape through wf, with one connector per
 * child edge, and then adds a connector toward the parent chosen by direction and constraint.P. ng
 * returns a PlacerAssigner, which walks down from the root and records this placer for every
 * descendant, not for the root itself.
 */
namespace zaldaNia.Layout.Layered
{
	public class nUj : neM
	{
		public nUj() : base(neM.AEX.I)
		{
		}

		protected override VC gR(DH node)
		{
			return VC.m;
		}

		protected override neC Oj(DH node, VC direction)
		{
			neC shape = Y(node);
			// Nodes with H of zero skip the loop and get only the parent connector.
			if (node.H != 0)
			{
				Di edges = node.WM();
				while (edges.r)
				{
					Dp edge = edges.T;
					DH child = edge.A;
					neC childShape = L(child);
					shape.wf(childShape);
					neO.AEj connector = m(edge, childShape);
					// Each child connector gets gB(0), then the child's shape is updated with W
					// and the connector is finished with h.
					connector.gB(0);
					childShape.W();
					connector.h();
					edges.e();
				}
			}
			AddParentConnector(node, (sbyte) direction, shape);
			return shape;
		}

		/// <summary>Adds the connector towards the parent of the given node to its shape.</summary>
		private void AddParentConnector(DH node, sbyte direction, neC shape)
		{
			// Unlike the layered placer's version, there is no routing-style check; only a null
			// node.a skips the connector.
			if (node.a == null)
			{
				return;
			}
			sj constraint = m(node);
			neO.AEf connector = q(node, shape);
			// Direction 2 here has no default case, so P values other than 4, 1 and 8 get only the
			// closing W(1).
			switch (direction)
			{
				case 0:
					switch ((sbyte) constraint.P)
					{
						case 4:
							connector.k(0, true);
							break;
						case 2:
							connector.G(0, true);
							connector.o(0, true);
							break;
						case 8:
							connector.o(0, true);
							break;
					}
					connector.gB(1);
					break;
				case 1:
					switch ((sbyte) constraint.P)
					{
						case 1:
							connector.N(1, true);
							break;
						case 2:
							connector.G(0, true);
							break;
						case 8:
							connector.o(0, true);
							connector.N(1, true);
							break;
					}
					connector.gV(1);
					break;
				case 2:
					switch ((sbyte) constraint.P)
					{
						case 4:
							connector.k(0, true);
							break;
						case 1:
							connector.N(0, true);
							connector.o(1, true);
							break;
						case 8:
							connector.o(1, true);
							break;
					}
					connector.W(1);
					break;
				case 3:
					switch ((sbyte) constraint.P)
					{
						case 4:
							connector.k(0, true);
							connector.N(1, true);
							break;
						case 1:
							connector.N(0, true);
							break;
						case 2:
							connector.G(0, true);
							break;
					}
					connector.gy(1);
					break;
			}
			shape.W();
		}

		public override Ve ng(VM layout, pn graph, DH root)
		{
			return new PlacerAssigner(this, root);
		}

		/// <summary>Assigns the owning placer to all descendants of the root.</summary>
		private sealed class PlacerAssigner : Ve
		{
			/// <summary>
			/// root is where the walk starts; placer is the value stored for each node reached.
			/// </summary>
			private readonly DH root;
			private readonly nUj placer;

			public PlacerAssigner(nUj placer, DH root)
			{
				this.placer = placer;
				this.root = root;
			}

			public void nw(pp placers, pp assignments, pp comparators)
			{
				Assign(root, placers);
			}

			/// <summary>
			/// Depth-first over node.b and each edge's Q. Each child is recorded before its own
			/// children, and recursion depth grows with tree depth.
			/// </summary>
			internal void Assign(DH node, pp placers)
			{
				Dp edge = node.b;
				while (edge != null)
				{
					placers.U(edge.A, placer);
					Assign(edge.A, placers);
					edge = edge.Q;
				}
			}

			public void si()
			{
			}
		}
	}
}
