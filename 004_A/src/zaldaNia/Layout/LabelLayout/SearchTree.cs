/*
 * Walks an ordered node array on each vC call, running every handler on nodes whose h9() differs
 * from 1 and reordering the array as it goes. The array is rebuilt by m when it is absent or when
 * orderStamp differs from data.de(). gY clears it, so the next vC rebuilds it.
 */
using E;

namespace zaldaNia.Layout.LabelLayout
{
	internal sealed partial class SearchTree : AYv
	{
		private YG[] nodes;

		private int orderStamp;

		private bool respectPreferences;

		private int stride;

		private AAM finalMovement;

		private AAM handlerMovement;

		internal SearchTree() : this(false) {}

		private double threshold = 0.25;

		internal SearchTree(bool respectPreferences)
		{
			finalMovement = new AAs();
			handlerMovement = new AAs();
			this.respectPreferences = respectPreferences;
		}

		/// <summary>
		/// Gets or sets the threshold used when reordering the nodes.
		/// </summary>
		public double Threshold
		{
			get { return threshold; }
			set { threshold = value; }
		}

		/// <summary>
		/// Gets or sets whether nodes are reordered by their movement instead of randomly.
		/// </summary>
		public bool RespectPreferences
		{
			get { return respectPreferences; }
			set
			{
				respectPreferences = value;
			}
		}

		public override void gY()
		{
			nodes = null;
			orderStamp = -1;
		}

		public override void vC(AAh context)
		{
			AAF data = context.s();
			if (nodes == null || orderStamp != data.de())
			{
				nodes = m(data);
			}

			for (int i = 0; i < nodes.Length; ++i)
			{
				AAF.SAl item = data.pY(nodes[i]);
				// Nodes with h9() equal to 1 skip the handlers and the reordering. They are only
				// reset by P() and given N.gT's value.
				if (item.h9() != 1d)
				{
					applyHandlers(item, context);
					reorder(i, item, context);
				}
				else
				{
					item.P();
					item.e(N.gT(item, context));
				}
			}
		}

		/// <summary>
		/// The swaps happen while vC is still walking the array. A node moved to a later index is
		/// handled again in the same pass, and a node moved to an earlier index is not.
		/// </summary>
		private void reorder(int index, AAI item, AAh context)
		{
			double limit = context.d().dp();
			double movement = item.h6();
			if (!respectPreferences)
			{
				swap(index, context.j().bu(index + 1));
				return;
			}

			// With threshold 0.25 the cutoff is 1.75 times limit, so limit 4 gives 7. Index 3,
			// stride 2 and 5 nodes swap with (3 + 2 + 1) % 5 = 1.
			if (movement > limit * (2d - threshold))
			{
				swap(index, (index + stride + 1) % nodes.Length);
			}

			if (nodes.Length > 2 && context.j().h(0, 2) == 1)
			{
				swap(context.j().h(index + 1, index + stride) % nodes.Length,
				     context.j().h(index + 1, index + stride) % nodes.Length);
			}
		}

		protected void applyHandlers(AAF.SAl item, AAh context)
		{
			// handlerMovement is reset by gk before each handler, so every bb call starts from a
			// fresh result, with the empty pre and post hooks around the call.
			item.P();
			for (int i = 0; i < K.m; ++i)
			{
				AAk handler = (AAk)K.S(i);
				handlerMovement.gk();
				pre(item);
				item.d(handler.bb(item, context, handlerMovement));
				post(handler);
			}

			item.e(N.gT(item, context));
			finalMovement.gk();
			cba.bu(item, context, finalMovement);
		}

		protected void pre(AAF.SAl item) {}

		protected void post(AAk handler) {}

		private void swap(int first, int second)
		{
			if (first != second)
			{
				YG temp = nodes[second];
				nodes[second] = nodes[first];
				nodes[first] = temp;
			}
		}
	}
}
