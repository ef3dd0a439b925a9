namespace A
{
	/// <summary>
	/// <p>
	/// This layout stage organizes a number of internally used and mandatory
	/// layout stages to compute the layout of hierarchically structured directed graphs.
	/// </p>
	/// </summary>
	/// <seealso cref="MJS"/>
	internal class OAS : XVS
	{
		internal MJS amz;
		internal MJS ana;
		internal MJS anb;
		internal MJS anc;
		internal MJS ane;

		/// Creates the stage with its default sub stages.
		public OAS()
		{
			// The last constructor argument differs per stage (50, 50, 200, 10000, 1); the
			// remaining fields give each sub-stage its rounding policy and initial value.
			amz = new MJS(I(), MJS.auy, 0, 50);
			amz.S(MJS.ava);
			amz.P(1.0d);


			ana = new MJS(Z(), MJS.auy, 0, 50);
			ana.S(MJS.ava);
			ana.P(1.0d);


			anb = new MJS(V(), MJS.auy, 0, 200);
			anb.S(MJS.avd);
			anb.P(0.3d);


			ane = new MJS(Q(), MJS.auy, 0, 10000);
			ane.S(MJS.ava);
			// The value set here is zero, the same value that Q(double) gives for its lower
			// presets.
			ane.P(0);


			anc = new MJS(new UDS(), MJS.auy, 0, 1);
			anc.S(MJS.D);
			anc.P(0.01d);
		}

		/// Create the layout stage creator implementations.
		internal virtual UJS.HJS V()
		{
			return new UJS.HJS();
		}


		internal virtual GNS I()
		{
			return new UQS();
		}

		internal virtual GNS Z()
		{
			return new HQS();
		}

		internal virtual GNS Q()
		{
			return new BZS();
		}


		public override void K(ZIS alg)
		{
			base.K(alg);
			{
				// Registration order is amz, ana, anc, anb, ane, which is not the order of
				// construction. Changing it may change the order in which the algorithm runs the
				// stages.
				alg.S(amz);
				alg.S(ana);
				alg.S(anc);
				alg.S(anb);
				alg.S(ane);
			}
		}

		/// Gets the node distance for the hierarchy algorithm.
		/// <returns> the node distance for the hierarchy algorithm
		/// </returns>
		public virtual double M()
		{
			return ana.R();
		}


		/// <param name="d">the node distance to be set for the hierarchy algorithm</param>
		public virtual void P(double d)
		{
			ana.P(d);
		}


		/// Gets the rounding policy for HierarchicLayouter.
		/// <returns> the rounding policy for HierarchicLayouter</returns>
		public virtual MJS.EJS L()
		{
			return ana.L();
		}

		/// Sets the RoundingPolicy to be used by HierarchicLayouter.
		/// <param name="policy">the rounding policy for HierarchicLayouter</param>
		public virtual void T(MJS.EJS policy)
		{
			ana.S(policy);
		}

		/// Gets the distance between layers that is used for vertical layout.
		/// <returns> the distance between layers that is used for vertical layout
		/// </returns>
		public virtual double T()
		{
			return this.amz.R();
		}

		/// Sets the layer distance to be used when layout is vertical!
		/// <param name="dl">the layer dist used while vertical layout</param>
		public virtual void R(double dl)
		{
			this.amz.P(dl);
		}

		/// Gets the rounding policy for rounding the coordinates of the nodes.
		/// <returns> the roundingpolicy used while vertical layout</returns>
		public virtual MJS.EJS D()
		{
			return this.amz.L();
		}

		/// Sets the rounding policy for rounding the coordinates of the nodes.
		/// <param name="policy">the roundingpolicy to be used while vertical layout</param>
		public virtual void S(MJS.EJS policy)
		{
			this.amz.S(policy);
		}

		/// Gets the distance between adjacent layers, during horizontal layout.
		/// <returns> the distance between adjacent layers, during horizontal layout</returns>
		public virtual double S()
		{
			return anc.R();
		}


		/// Sets the distance between layers, during horizontal layout.
		/// <param name="d"> the distance between adjacent layers, during horizontal layout
		/// </param>
		public virtual void L(double d)
		{
			this.anc.P(d);
		}

		/// Gets the rounding policy for horizontal layout.
		/// <returns> the rounding policy for horizontal layout
		/// </returns>
		public virtual MJS.EJS R()
		{
			return this.anc.L();
		}

		/// Sets the rounding policy for horizontal layout.
		/// <param name="policy">The rounding policy for horizontal layout.</param>
		public virtual void P(MJS.EJS policy)
		{
			this.anc.S(policy);
		}

		/// Gets the distance between adjacent layers for <b> directed</b> layouts.
		/// <returns>
		///  the distance between adjacent layers, for <b> directed</b> layouts
		/// </returns>
		public virtual double J()
		{
			return this.anb.R();
		}

		/// Gets the value of the stage created by <see cref="Q()"/>.
		/// <returns> the value of that stage
		/// </returns>
		public virtual double P()
		{
			return this.ane.R();
		}

		/// Sets the value of the stage created by <see cref="Q()"/>.
		/// <param name="d">the new value</param>
		public virtual void S(double d)
		{
			ane.P(d);
		}


		/// Sets the distance between adjacent layers for <b> directed</b> layouts.
		/// <param name="d"> Sets the distance between adjacent layers for <b> directed</b> layouts.</param>
		public virtual void T(double d)
		{
			this.anb.P(d);
		}

		/// Gets the rounding policy for rounding the coordinates of the nodes.
		/// <returns> the roundingpolicy to be used while layout of a <b> directed</b> graph</returns>
		public virtual MJS.EJS H()
		{
			return this.anb.L();
		}

		/// Sets the rounding policy for rounding the coordinates of the nodes.
		/// <param name="policy">the roundingpolicy to be used while layout of a <b> directed</b> graph</param>
		public virtual void L(MJS.EJS policy)
		{
			this.anb.S(policy);
		}

		/// <summary>
		/// Gets the maximum number of iterations of the stage created by <see cref="Z()"/>.
		/// </summary>
		/// <returns> The maximum number of iterations.
		/// </returns>
		public virtual int U()
		{
			// Assumes that ana still wraps the HQS created by Z(). A subclass that overrides Z()
			// with another type makes this cast throw.
			return ((HQS) ana.T()).S();
		}

		/// <summary>
		/// Sets the maximum number of iterations for this algorithm
		/// stage.
		/// </summary>
		/// <param name="i">The maximum number of iterations.
		/// </param>
		public virtual void O(int i)
		{
			((HQS) ana.T()).S(i);
		}


		/* Crossing minimization */

		/// <summary>
		/// Gets the maximum number of evaluations of the sifting heuristic
		/// for one node.
		/// </summary>
		/// <returns> The number of evaluations of the sifting heuristic
		/// for one node
		/// </returns>
		public virtual int G()
		{
			// Assumes that amz wraps the UQS created by I(); the same rule about overriding
			// applies.
			return ((UQS) amz.T()).S();
		}


		/// <param name="i">The maximum number of evaluations of the sifting
		/// heuristic for one node.
		/// </param>
		public virtual void W(int i)
		{
			((UQS) amz.T()).S(i);
		}

		/// <summary>
		/// Set the available preset options.
		/// </summary>
		/// <param name="q">An option in the range from 0..1.
		/// </param>
		public virtual void Q(double q)
		{
			// Exactly 0 is the fastest preset. Presets then go up in steps of 0.1 from 0.2, with
			// 0.4 to 0.5 matching 0.2 to 0.4. Anything from 1.0 upward, and any negative value,
			// gets the strongest or lowest preset by range: negatives fall into the first branch.
			if (q != 0)
			{
				if (q < 0.2)
				{
					this.S(0.0d);
					this.W(2);
					this.O(1);
				}
				else if (q < 0.4)
				{
					this.S(0.0d);
					this.W(2);
					this.O(2);
				}
				else if (q < 0.5)
				{
					this.S(0.0d);
					this.W(2);
					this.O(2);
				}
				else if (q < 0.6)
				{
					this.S(0.0d);
					this.W(3);
					this.O(2);
				}
				else if (q < 0.7)
				{
					this.S(0.0d);
					this.W(3);
					this.O(3);
				}
				else if (q < 0.8)
				{
					this.S(0.1d);
					this.W(3);
					this.O(3);
				}
				else if (q < 0.9)
				{
					this.S(0.3d);
					this.W(3);
					this.O(3);
				}
				else if (q < 1.0)
				{
					this.S(0.6d);
					this.W(3);
					this.O(3);
				}
				else
				{
					// Only values of 1.0 and above set the value of the Q() stage to 2.0; every
					// other preset keeps it at 0.6 or below.
					this.S(2.0d);
					this.W(3);
					this.O(3);
				}
			}
			else
			{
				// Fast
				this.S(0.0d);
				this.W(1);
				this.O(1);
			}
		}
	}
}
