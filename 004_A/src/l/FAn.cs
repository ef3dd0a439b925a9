using l;

namespace l
{
	/// <summary>
	/// Force calculation step that visits the nodes in a randomly changing order.
	/// </summary>
	internal sealed partial class FAn : FcO
	{
		/// <summary>
		/// Nodes in the order in which they are visited.
		/// </summary>
		private uA[] order;

		private int I;

		/// <summary>
		/// Whether setup is circular.
		/// </summary>
		private bool circular;

		private int H;

		/// <summary>
		/// Node forces.
		/// </summary>
		private FYt nodeForce;

		/// <summary>
		/// Force of a single force model.
		/// </summary>
		private FYt partialForce;

		private double factor = 0.25;

		/// <summary>
		/// Create default instance.
		/// </summary>
		internal FAn() : this(false)
		{
		}

		/// <summary>
		/// Create instance.
		/// </summary>
		/// <param name="isCircular"> circle style parameterization </param>
		internal FAn(bool isCircular)
		{
			nodeForce = new FYd();
			partialForce = new FYd();
			circular = isCircular;
		}

		/// <summary>
		/// Getter method for the factor.
		/// </summary>
		public double b()
		{
			return factor;
		}

		/// <summary>
		/// Setter method for the factor.
		/// </summary>
		public void a(double value)
		{
			factor = value;
		}

		/// <summary>
		/// Getter method for property circular.
		/// </summary>
		public bool a()
		{
			return circular;
		}

		/// <summary>
		/// Setter method for property circular.
		/// </summary>
		public void a(bool value)
		{
			circular = value;
		}

		public override void Mq()
		{
			order = null;
			I = -1;
		}

		public override void SV(FYY context)
		{
			FYc layout = context.v();
			// The order is rebuilt when missing or when layout.de() no longer matches I.
			if ((order == null) || (I != layout.de()))
			{
				order = this.l(layout);
			}
			for (int index = 0; index < order.Length; index++)
			{
				FYc.TVd info = layout.DF(order[index]);
				// Fixed nodes skip force calculation but still have their state reset and their
				// heat updated.
				if (info.h9() != 1)
				{
					w(info, context);
					// Shuffling after each visit swaps only positions at or after the current
					// index, which are not yet visited in this pass, except when the modulo wraps.
					Shuffle(index, info, context);
				}
				else
				{
					info.w();
					info.e(u.Mh(info, context));
				}
			}
		}

		/// <summary>
		/// Randomly changes the position of nodes in the visiting order.
		/// </summary>
		private void Shuffle(int index, FYJ info, FYY context)
		{
			double limit = context.d().dp();
			double heat = info.h6();
			if (!circular)
			{
				// In the non-circular mode the current node is swapped with a random index taken
				// from index + 1 upward.
				Swap(index, context.j().YW(index + 1));
				return;
			}
			// Very hot nodes, with heat above limit * (2 - factor), e.g. 1.75 * limit for factor
			// 0.25, are moved H + 1 places further on.
			if (heat > (limit * (2 - factor)))
			{
				Swap(index, (index + H + 1) % order.Length);
			}
			if (order.Length > 2 && context.j().f(0, 2) == 1)
			{
				// The two random indices are drawn separately, so this swap may join two different
				// nodes or do nothing.
				Swap(context.j().f(index + 1, index + H) % order.Length, context.j().f(index + 1, index + H) % order.Length);
			}
		}

		/// <summary>
		/// Calculates all forces of the node.
		/// </summary>
		/// <param name="info"> the node info </param>
		/// <param name="context"> the context </param>
		protected void w(FYc.TVd info, FYY context)
		{
			info.w();
			for (int index = 0; index < p.l; index++)
			{
				FYh model = (FYh)p.C(index);
				// The partial force is cleared before each model because models add to the vector
				// they are given.
				partialForce.MC();
				a(info);
				info.d(model.YY(info, context, partialForce));
				a(model);
			}
			// Heat is updated only after all force models have added their share.
			info.e(u.Mh(info, context));
			nodeForce.MC();
			j.YW(info, context, nodeForce);
		}

		/// <summary>
		/// Called before a node force is calculated.
		/// </summary>
		/// <param name="info"> the node info </param>
		protected void a(FYc.TVd info)
		{
		}

		/// <summary>
		/// Called after a node force has been calculated.
		/// </summary>
		/// <param name="model"> the force model that has been applied </param>
		protected void a(FYh model)
		{
		}

		/// <summary>
		/// Swaps order of nodes <paramref name="first" /> and <paramref name="second" />.
		/// </summary>
		/// <param name="first"> index of first node </param>
		/// <param name="second"> index of second node </param>
		private void Swap(int first, int second)
		{
			// Swapping an index with itself is skipped.
			if (first != second)
			{
				uA node = order[second];
				order[second] = order[first];
				order[first] = node;
			}
		}
	}
}
