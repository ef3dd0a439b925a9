/*
 * Sets the edge costs for the base orthogonalizer run. Each edge of awg.O() gets cost 1. Then the
 * hierarchy is walked, and each item where neither M() nor I() holds adds the edges edgeSource.U
 * yields for its node. The edge awg.G returns for each collected edge is then raised to cost
 * 50000.
 */
namespace A
{
	internal class HierarchyKandinskyOrthogonalizer : KandinskyOrthogonalizer
	{
		private EYA edgeSource;
		private EPA hierarchy;

		public HierarchyKandinskyOrthogonalizer()
		{
		}

		public virtual EYA EdgeSource
		{
			set { edgeSource = value; }
		}

		public virtual EPA Hierarchy
		{
			set { hierarchy = value; }
		}

		public override void SR()
		{
			NXR costs = awg.O().RL();
			for (PXR edges = awg.O().GA(); edges.Q; edges.P())
			{
				costs.P(edges.UR, 1);
			}
			for (PXR collected = CollectEdges().ZA(); collected.Q; collected.P())
			{
				costs.P(awg.G(collected.UR), 50000);
			}
			EdgeCosts = (BXR)costs;
			// EdgeCosts is set first so that the base run uses these costs instead of the
			// unit-cost default. The map is released only after the base run returns.
			base.SR();
			awg.O().LL(costs);
		}

		private YXR CollectEdges()
		{
			EdgeCollector collector = new EdgeCollector(this);
			WBA.R(collector, (EQA)hierarchy);
			return collector.Edges;
		}

		private class EdgeCollector : JQA
		{
			internal YXR Edges;
			private readonly HierarchyKandinskyOrthogonalizer owner;

			public EdgeCollector(HierarchyKandinskyOrthogonalizer owner)
			{
				this.owner = owner;
				Edges = new YXR();
			}

			public virtual void U(KQA item)
			{
				if (item.M() || item.I())
				{
					return;
				}
				XBA element = (XBA)(object)item;
				VAR node = element.R();
				for (PXR edges = owner.edgeSource.U(node).ZA(); edges.Q; edges.P())
				{
					Edges.K(edges.UR);
				}
			}
		}
	}
}
