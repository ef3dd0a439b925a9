/*
 * Installs grouping support on a layouter: after the shared duplicate check it sets the layouter's
 * C flag to false and registers a GroupNodeMarker, which sets data on each node's layout entry
 * from a hierarchy built over the graph.
 */
namespace O
{
	internal sealed class GroupingFeature : AbstractLayouterFeature
	{
		public override void Install(hA layouter)
		{
			base.Install(layouter);
			((yy)layouter).C = false;
			layouter.b(new GroupNodeMarker());
		}

		public GroupingFeature()
		{
		}

		internal sealed class GroupNodeMarker : ox
		{
			public void TQ(oc context, oQ layoutData)
			{
				yW graph = layoutData.it();
				// Returns before any hierarchy is built when yk.Y reports true for the graph.
				if (yk.Y(graph))
				{
					return;
				}
				yk hierarchy = new yk(graph);
				try
				{
					Do cursor = graph.po();
					while (cursor.S)
					{
						ag node = cursor.C;
						oQ.VH nodeData = layoutData.MI(node);
						if (hierarchy.o(node) && hierarchy.e(node).S > 0)
						{
							nodeData.a(true);
						}
						if (hierarchy.q(node) != hierarchy.S)
						{
							nodeData.a(layoutData.My(hierarchy.q(node)));
						}
						cursor.R();
					}
				}
				finally
				{
					// Runs even if the loop throws, so hierarchy.e() is reached whenever the
					// hierarchy was created.
					hierarchy.e();
				}
			}

			public GroupNodeMarker()
			{
			}
		}
	}
}
