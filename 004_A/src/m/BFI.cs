/*
 * Processes hierarchy groups breadth-first from hierarchy.gy(): a group whose iw() is true adds
 * its a() to b, and any other group runs the base Av with the group set up, then queues
 * hierarchy.a of each returned node.
 */
namespace M
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	sealed class BFI : BFd
	{
		private Graph graph;
		private BSn hierarchy;

		public BFI(Graph b, BSn c)
		{
			graph = b;
			hierarchy = c;
		}

		public override void Av(rr b)
		{
			BSj grouping = new BSj(graph, hierarchy);
			grouping.C();
			grouping.i();

			BM queue = new BM();
			rr result = new rr();
			GI hider = new GI(graph);
			grouping.T();

			queue.D(hierarchy.gy());
			while (!queue.m)
			{
				BSF group = (BSF)queue.m();

				if (group.iw())
				{
					b.x(group.a());
				}
				else
				{
					grouping.AA(group);
					hider.h();

					// result is reused for every group, so it must be emptied before each base
					// call.
					result.Clear();
					fu(graph);
					base.Av(result);

					rG nodes = result.R();
					for (nodes.A(); nodes.I; nodes.E())
					{
						queue.D(hierarchy.a(nodes.a));
					}

					hider.C();
					grouping.G(group);
				}
			}
			grouping.Y();
			grouping.Z();
			grouping.S();
		}
	}
}
