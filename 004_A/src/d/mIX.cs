/*
 * Runs one pass of a force step over the layout graph's nodes in a cached order. XY rebuilds the
 * order when CW has cleared it or layout.de() differs from the stored version. For each node whose
 * h9() is not 1, every constraint in W is evaluated into node.d, its e value is refreshed through
 * mIX.bsd.WH and its movement goes to E.Tf. Reorder may then swap order entries. Nodes whose h9()
 * is 1 only get h() and the refreshed e value.
 */
namespace d
{
	internal sealed class mIX : mRQ
	{
		private double threshold = 0.25;
		private RX[] order;
		private int version;
		private bool selective;
		private int range;
		private mmJ movement;
		private mmJ force;
		internal mIX(): this(false)
		{
		}
		internal mIX(bool selectiveSwapping)
		{
			movement = new mmS();
			force = new mmS();
			selective = selectiveSwapping;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return threshold;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			threshold = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return selective;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			selective = value;
		}
		public override void CW()
		{
			// A null order together with version -1 forces CreateOrder on the next XY.
			order = null;
			version = - 1;
		}
		public override void XY(mmB context)
		{
			mmD layout = context.A();
			if (order == null || version != layout.de())
			{
				order = CreateOrder(layout);
			}
			for (int index = 0; index < order.Length; index++)
			{
				mmD.fNE node = layout.RG(order[index]);
				if (node.h9() != 1)
				{
					ApplyForces(node, context);
					Reorder(index, node, context);
				}
				else
				{
					node.h();
					node.e(mIX.bsd.WH(node, context));
				}
			}
		}
		private void Reorder(int index, mmV node, mmB context)
		{
			double limit = context.d().dp();
			double step = node.h6();
			if (!selective)
			{
				// When the other position lies after index, the current node is visited again
				// later in this pass, and the node moved to index waits until the next pass.
				Swap(index, context.j().Gb(index + 1));
				return;
			}
			// With threshold 0.25 and limit 10, a step above 10 * 1.75 = 17.5 swaps the node range
			// + 1 places ahead, wrapping through the modulo.
			if (step > limit * (2 - threshold))
			{
				Swap(index, (index + range + 1) % order.Length);
			}
			if (order.Length > 2 && context.j().Q(0, 2) == 1)
			{
				// The two Q calls are made separately, so their positions can differ; when they
				// match, Swap leaves the order unchanged.
				Swap(context.j().Q(index + 1, index + range) % order.Length, context.j().Q(index + 1, index + range) % order.Length);
			}
		}
		protected void ApplyForces(mmD.fNE node, mmB context)
		{
			node.h();
			for (int index = 0; index < W.R; index++)
			{
				mmU constraint = (mmU)W.D(index);
				// force is cleared before each constraint so that one constraint's output does not
				// carry into the next.
				force.Wk();
				OnBeforeForce(node);
				node.d(constraint.TT(node, context, force));
				OnAfterForce(constraint);
			}
			node.e(mIX.bsd.WH(node, context));
			movement.Wk();
			E.Tf(node, context, movement);
		}
		private RX[] CreateOrder(mmD layout)
		{
			version = layout.de();
			// range is a third of the graph's u plus one in integer arithmetic; for example, u =
			// 10 gives 3 + 1 = 4.
			range = layout.@do().u / 3 + 1;
			return layout.@do().oM();
		}
		protected void OnBeforeForce(mmD.fNE node)
		{
		}
		protected void OnAfterForce(mmU constraint)
		{
		}
		private void Swap(int first, int second)
		{
			if (first != second)
			{
				RX swapped = order[second];
				order[second] = order[first];
				order[first] = swapped;
			}
		}
	}
}
