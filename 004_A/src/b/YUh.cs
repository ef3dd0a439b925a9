namespace b
{
	/// <summary>
	/// Calculates the forces of the nodes one after another.
	/// The order of the nodes is changed by swapping nodes, either at random or,
	/// if swapping is enabled, when a node moved too far in one step.
	/// </summary>
	internal sealed class YUh : YLW
	{
		internal YUh() : this(false)
		{
		}

		internal YUh(bool activateSwapping)
		{
			moveVector = new YLR();
			forceVector = new YLR();
			swappingEnabled = activateSwapping;
		}

		/// <summary>
		/// Returns the percentage of the node's movement in one iteration which indicates a possible swap.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return swapRatio;
		}
		/// <summary>
		/// Sets the percentage of the node's movement in one iteration which should indicate a possible swap.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			swapRatio = value;
		}
		/// <summary>
		/// Returns whether nodes that moved a significant amount may be swapped.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return swappingEnabled;
		}
		/// <summary>
		/// Sets whether nodes that moved a significant amount may be swapped.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			swappingEnabled = value;
		}

		/// <summary>
		/// Invalidates the list of nodes to check for any changes in topology.
		/// </summary>
		public override void Py()
		{
			nodes = null;
			layoutStamp = -1;
		}


		public override void Tb(YbG context) 
		{
			Ybk g = context.t();
			// The node order is kept between steps and collected again only after a reset or when
			// the layout stamp changes.
			if (nodes == null || layoutStamp != g.de()) 
			{
				nodes = CollectNodes(g);
			}
			for (int i = 0; i < nodes.Length; i++) 
			{
				Ybk.FxP np = g.kI(nodes[i]);
				// Nodes with a value of 1 are not moved and never take part in a swap, but their
				// damping is still updated.
				if (np.h9() == 1)
				{
					np.PP();
					np.e(this.L.RE(np, context));
					continue;
				}
				p(np, context);
				CheckSwap(i, np, context);
			}
			
		}

    
		/// <summary>
		/// Swaps the node with another node of the order, at random or if the node moved too far.
		/// </summary>
		private void CheckSwap(int idx, Ybd nodeState, YbG parameters)
		{
			double radius = parameters.d().dp();
			double remolding = nodeState.h6();

			if (!swappingEnabled) 
			{
				// Without swapping enabled, each node trades places with a random position drawn
				// from the random source, so the order is shuffled on every step.
				Swap(idx, parameters.j().bZ(idx + 1));
				return;
			}

			// A node whose last move was larger than radius * (2 - ratio) is sent about a third of
			// the node count ahead, for example 10 nodes give a distance of 4.
			if (remolding > radius * (2.0 - swapRatio)) 
			{
				Swap(idx, (idx + swapDistance + 1) % nodes.Length);
			}

			// The other random swap needs more than two nodes.
			if (nodes.Length > 2 && parameters.j().B(0, 2) == 1) 
			{
				Swap(parameters.j().B(idx + 1, idx + swapDistance) % nodes.Length, parameters.j().B(idx + 1, idx + swapDistance) % nodes.Length);
			}
		}
       
		protected void p(Ybk.FxP np, YbG context) 
		{
			np.PP();
			for (int i = 0; i < q.C; i++) 
			{
				Ybz cand = (Ybz) q.f(i);
				forceVector.Rh();
				// The callbacks on both sides of each force are empty here and only mark the order
				// of the steps.
				a(np);
				// The shared force vector is reset before every force, because each force writes
				// into it and its result is passed on for that force alone.
				np.d(cand.bb(np, context, forceVector));
				a(cand);
			}
			// The damping is set only after all forces are applied, because it reads the movement
			// state of the node.
			np.e(this.L.RE(np, context));
			moveVector.Rh();
			j.bU(np, context, moveVector);
		}

		private RL[] CollectNodes(Ybk layout) 
		{
			layoutStamp = layout.de();
			RW g = layout.@do();
			// Integer division gives a distance of at least 1, for example 10 nodes give 10 / 3 +
			// 1 = 4.
			swapDistance = g.I / 3 + 1;
			return g.fq();
		}

		private RL[] nodes;
		private int layoutStamp;
		private bool swappingEnabled;
		private int swapDistance;
		private double swapRatio = 0.25;
		private Ybs moveVector;
		private Ybs forceVector;

    
		/// <summary>
		/// Callback method to perform node specific operations,
		/// called before a force is calculated for the node.
		/// </summary>
		protected void a(Ybk.FxP np) 
		{
		}
    
		/// <summary>
		/// Callback method to perform force specific operations,
		/// called after a force is calculated for the node.
		/// </summary>
		protected void a(Ybz force) 
		{
		}  
    
		private void Swap(int first, int second) 
		{
			// Swapping a position with itself does nothing.
			if (first != second) 
			{
				RL temp = nodes[second];
				nodes[second] = nodes[first];
				nodes[first] = temp;
			}
		}
  
	}
}
