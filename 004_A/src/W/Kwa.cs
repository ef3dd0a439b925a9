/*
 * Runs the base setup with a weight strategy that gives each edge of F.p() weight 1 and the
 * counterpart of each edge reached from the tree weight 50000, then releases the weights.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	internal sealed partial class Kwa : KwQ
	{
		private KYp edgeLookup;
		private KYK tree;

		public void a(KYp lookup)
		{
			edgeLookup = lookup;
		}

		public void a(KYK root)
		{
			tree = root;
		}

		public override void Xk()
		{
			sp weights = F.p().Jq();
			{
				sK edges = F.p().A();
				while (edges.W)
				{
					Kz edge = edges.D;
					weights.T(edge, 1);
					edges.V();
				}
			}
			{
				sK collected = CollectEdges().d();
				while (collected.W)
				{
					Kz edge = collected.D;
					weights.T(F.ij(edge), 50000);
					collected.V();
				}
			}
			((KwQ)this).a((Kg)weights);
			base.Xk();
			// The weights are released only after base.Xk, which uses them as its strategy.
			F.p().Of(weights);
		}

		private se CollectEdges()
		{
			OhO visitor = new OhO(this);
			KYs.M(visitor, tree);
			return visitor.W;
		}

		private sealed partial class OhO : Kwv
		{
			private readonly Kwa owner;

			public void iU(Kwg item)
			{
				// Items where ix or iw holds are skipped; any other item is read as Kwz, and all
				// edges that edgeLookup gives for its node are collected.
				if (item.ix())
				{
					return;
				}
				if (item.iw())
				{
					return;
				}
				Kwz treeNode = (Kwz)(object)item;
				sH node = treeNode.a();
				{
					sK edges = owner.edgeLookup.kj(node).d();
					while (edges.W)
					{
						Kz edge = edges.D;
						W.Add(edge);
						edges.V();
					}
				}
			}

			public OhO(Kwa owner)
			{
				this.owner = owner;
				W = new se();
			}
		}
	}
}
