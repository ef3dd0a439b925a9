/*
 * Wraps the core layouter. When QL.mg accepts the graph and a core is set, each node whose FU.e
 * value matches another node's FU.I value is paired with that node through graph.V, the core runs,
 * and every object graph.V returned is then passed to graph.i. rX and rc repeat the same steps, so
 * a change to one must be copied to the other. Otherwise the call goes straight to the core, if
 * there is one.
 */
namespace K
{
	/// <summary>
	/// Temporarily connects each node to the node whose key it references while the core layouter runs.
	/// </summary>
	public class eUJ : Cy
	{
		public eUJ()
		{
		}

		/// <summary>
		/// Returns true when no core is set. Otherwise it returns the core's answer, which is
		/// computed while the pairs are in place.
		/// </summary>
		public override bool rX(CQ graph)
		{
			bool result = true;
			if (QL.mg(graph))
			{
				hW core = this.F;
				if (core != null)
				{
					Bg priority = graph.hP(FU.I);
					Bg select = graph.hP(FU.e);
					// The table maps each FU.I value to its node. It is filled before the second
					// pass, so a node may refer to a node that comes later in the order.
					Cg map = new CU();
					Bp labeler = graph.vS();
					while (labeler.b)
					{
						map.P(priority.H(labeler.m), labeler.m);
						labeler.Q();
					}

					BZ list = new BZ(((zaldaNia.jalsaTro.Algorithms.Graph)graph).A);
					Bp enumerator = graph.vS();
					while (enumerator.b)
					{
						BW node = enumerator.m;
						object itemselect = select.H(node);
						if (itemselect != null)
						{
							BW clusterRoot = (BW)map.rh(itemselect);
							if (clusterRoot != null)
							{
								list.Add(graph.V(node, clusterRoot));
							}
						}

						enumerator.Q();
					}

					// graph.i receives the objects only after the core has run, so the core works
					// with the pairs present.
					result &= core.rX(graph);
					int i = 0;
					while (i < list.get_Count())
					{
						graph.i((BM)list.v(i));
						i++;
					}
				}
			}
			else
			{
				hW f = this.F;
				if (f != null)
				{
					result = f.rX(graph);
				}
			}

			return result;
		}

		public override void rc(CQ graph)
		{
			if (QL.mg(graph))
			{
				hW core = this.F;
				if (core != null)
				{
					Bg priority = graph.hP(FU.I);
					Bg select = graph.hP(FU.e);
					Cg map = new CU();
					Bp labeler = graph.vS();
					while (labeler.b)
					{
						map.P(priority.H(labeler.m), labeler.m);
						labeler.Q();
					}

					BZ list = new BZ(((zaldaNia.jalsaTro.Algorithms.Graph)graph).A);
					Bp enumerator = graph.vS();
					while (enumerator.b)
					{
						BW node = enumerator.m;
						object itemselect = select.H(node);
						if (itemselect != null)
						{
							BW clusterRoot = (BW)map.rh(itemselect);
							if (clusterRoot != null)
							{
								list.Add(graph.V(node, clusterRoot));
							}
						}

						enumerator.Q();
					}

					core.rc(graph);
					int i = 0;
					while (i < list.get_Count())
					{
						graph.i((BM)list.v(i));
						i++;
					}
				}
			}
			else
			{
				hW f = this.F;
				if (f != null)
				{
					f.rc(graph);
				}
			}
		}
	}
}
