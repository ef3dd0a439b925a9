using zaldaNia.Base;
using zaldaNia.Geometry;

namespace zaldaNia.Algorithms.Overdraw
{
	/// <summary>
	/// A stage that additionally registers a post-processing step which copies
	/// grouping information into the layout output. </summary>
	internal sealed class AYk : AYo
	{
		public override void vv(AAu em)
		{
			base.vv(em);

			// This is set before the grouping step is registered.
			em.s = false;
			// The grouping step runs as a post-processing step on the output.
			em.b(new AYk.SBA());
		}

		internal sealed class SBA : AAj
		{
			/// <summary>
			/// Marks group nodes with children and assigns each node's parent layout
			/// in the output. </summary>
			/// <param name="graph"> the graph to be laid out. </param>
			/// <param name="output"> the output to record the changes of this algorithm. </param>
			public void RJ(AAh graph, AAF output)
			{
				hY outputGraph = output.@do();

				// A graph without grouping information leaves the output unchanged.
				if (oG.o(outputGraph))
				{
					return;
				}

				oG grouping = new oG(outputGraph);
				try
				{
					Yu nodesCursor = outputGraph.SK();

					while (nodesCursor.r)
					{
						YG node = nodesCursor.y;
						AAF.SAl outputNodeLayout = output.pY(node);

						// Only group nodes that have at least one child are marked.
						if (grouping.B(node) && grouping.Q(node).m > 0)
						{
							outputNodeLayout.a(true);
						}

						// Nodes whose parent is the grouping root get no parent layout.
						if ((object)grouping.V(node) != (object)grouping.N)
						{
							outputNodeLayout.a(output.pH(grouping.V(node)));
						}

						nodesCursor.v();
					}
				}
				finally
				{
					// The grouping helper is released even when the loop throws.
					grouping.h();
				}
			}
		}
	}
}
