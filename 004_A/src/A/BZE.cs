using System;

namespace A
{  

	public class BZE : NO
	{
		/// <summary>
		/// BZE Constructor
		/// </summary>
		public BZE()
		{
			L = 200;
			T = 30;
			R = true;
			minRadius = 5;
		}

		internal FZE S;

		private ZEE customSequencer;

		internal double L;

		internal int T;

		internal bool R;

		private double usedRadius;

		private double minRadius;

		internal double I;

		private double[] nodeSpaces;

		internal double Q;

		internal bool M;

		private double orderingAngle;

		private bool hasCustomSequencer;

		private ZEE defaultSequencer;

		private double startAngle;

		/// <summary>
		/// Gets or sets the starting angle of the circle
		/// </summary>
		public virtual double VO
		{
			get {return startAngle;}
			set {startAngle = value;}
		}

		internal virtual double AO()
		{
			return orderingAngle;
		}

		internal virtual void IO(double angle)
		{
			orderingAngle = angle;
		}

		/// <summary>
		/// Gets or sets whether the nodes are ordered by their current angle.
		/// </summary>
		public virtual bool ZO
		{
			get {return M;}
			// Clears the cached default sequencer, so the next read of JO builds the kind that
			// matches the new setting.
			set{ M = value; defaultSequencer = null;}
		}

		/// <summary>
		/// Gets or sets the minimal node distance for circular nodes.
		/// </summary>
		public virtual int RI
		{
			get {return T;}
			set{ T = value;}
		}

		/// <summary>
		/// Gets or sets the layout radius for circular layouts.
		/// </summary>
		public virtual double QO
		{
			get {return L;}			
			set
			{
				if(value<0)
				{
					value = 0;
				}
				L = value;
			}			
		}

		/// <summary>
		/// Gets or sets the minimal radius used when the radius is derived from the node sizes.
		/// </summary>
		public virtual double MO
		{
			get {return minRadius;}
			set{ minRadius = value;}
		}

		/// <summary>
		/// Gets or sets whether the radius is derived from the node sizes.
		/// Otherwise the nodes are evenly distributed on a circle with the radius <see cref="QO" />.
		/// </summary>
		public virtual bool DO
		{
			get {return R;}
			set{ R = value;}
		}
    
		/// <summary>
		/// Gets or sets the node sequencer
		/// </summary>
		public virtual ZEE JO
		{
			get
			{
				if(hasCustomSequencer)
				{
					return customSequencer;					
				}
				else 
				{
					if(defaultSequencer != null) 
					{
						return  defaultSequencer;
					}
					else if(M) 
					{
						defaultSequencer = new XIE(this);
						return  defaultSequencer;
					}

					defaultSequencer = new BPS();
					return  defaultSequencer;
				}
			}
			// Once set, the custom sequencer is always returned, even if it is null. Changing ZO
			// no longer has any effect.
			set
			{
				customSequencer = value;
				hasCustomSequencer = true;
			}
		}

		/// <summary>
		/// Gets the actual radius of a circular layout.
		/// </summary>
		/// <remarks>
		/// The returned radius may be greater than the value set via <see cref="QO" />
		/// because enough space has to be reserved for the nodes.
		/// </remarks>
		/// <seealso cref="QO"/>
		public virtual double HO
		{
			get {return usedRadius;}
		}

		/// <summary>
		/// Determines whether a circular layout can be calculated for the given graph.
		/// </summary>
		/// <param name="g">The graph that should be layouted.</param>
		/// <returns>
		/// <code>true</code> if a circular layout could be calculated;
		/// <code>false</code> otherwise.
		/// </returns>
		public override bool LK(FZE g)
		{ 
			return true;
		}

		/// <summary>
		/// Performs the circular layout algorithm.
		/// </summary> 
		/// <param name="g">the graph which should be layouted</param>
		public override void TK(FZE g)
		{				
			S = g;			
			EJE.O(g);
          
			ZEE sequencer = JO;

			// Only the built-in angle sequencer is given the reference point, taken from the graph
			// bounds. A custom sequencer is used exactly as given.
			if (!hasCustomSequencer && M)
			{
				JY info = EJE.PE(g, g.IS());
				((XIE)sequencer).S = new RY(info.LE, info.TE);
			}

			REE nodes = sequencer.T(g);

			if (DO) 
			{
				GO(nodes);
				// Makes sure the radius passed on is at least MO. UO may still widen it when the
				// node spaces need more circumference.
				if (I < minRadius) 
				{
					I = minRadius;
				}
				usedRadius = UO(nodes, I);
			} 
			else 
			{
				// With a fixed radius, node sizes are ignored, so large nodes can overlap on a
				// small QO.
				usedRadius = L;
				YO(nodes, 0d);
			}
		}
   
		/// <summary>
		/// Places the given nodes on a circle whose radius is at least the given
		/// radius and returns the radius used.
		/// </summary>
		internal virtual double UO(REE nodes, double minimumRadius)
		{
			// Divides by the node count, so an empty node list gives an infinite step and a
			// division by zero below; callers are expected to pass at least one node.
			int count = nodes.CE;
			double deltaAlpha = MU.F(360.0/count);
			GO(nodes);

			// Each node gets an arc in proportion to its space. For example, spaces of 40, 40 and
			// 100 with Q = 180 give average 60, so the last node gets 100/60 of the even step.
			double averageSpace = Q/count;
			// This is the circumference divided by 2π, so the summed node spaces just fit around
			// the circle. For example, Q = 628.3 gives a radius of about 100.
			double r_min = Q/6.283185307179586;
			if(r_min<minimumRadius)
				r_min = minimumRadius;

			nodes.BE();
			double alpha = startAngle;
			// Moves the start back by half of the first node's arc, so the first node's centre
			// lands exactly on the start angle.
			if(nodeSpaces.Length > 0)
				alpha -= deltaAlpha/averageSpace*nodeSpaces[0]/2;

			for (int i = 0; i<count; i++) 
			{
				double r = deltaAlpha/averageSpace*nodeSpaces[i];

				// Half of the arc is added before placing the node and half after, so each node
				// sits in the middle of its own share.
				alpha += r/2;

				double x = Math.Cos(alpha)*r_min;
				double y = Math.Sin(alpha)*r_min;
					
				alpha += r/2;
					
				S.LN(nodes.RE, x, y);
				
				nodes.G();
			}
			return r_min;
		}
	
		/// <summary>
		/// Evenly distributes the given nodes on the circle with the given radius.
		/// </summary>
		internal virtual void YO(REE nodes, double offset)
		{
			// Steps are evenly spaced by count. With no nodes this divides by zero, but the loop
			// then never runs.
			double deltaAlpha = MU.F(360.0/nodes.CE);
			double alpha = startAngle;
						
			nodes.BE();
		
			while (nodes.O) 
			{
				double x = Math.Cos(alpha)*L;
				double y = Math.Sin(alpha)*L;

				// S is set only by TK, so a direct call to YO takes the graph from the first node
				// instead.
				if (S == null)
				{
					S = (FZE)nodes.RE.H;
				}
				
				S.LN(nodes.RE, x, y);
				alpha += deltaAlpha;
				
				nodes.G();
			}
		}

		/// <summary>
		/// Return the distance of the node to the center (0,0).
		/// </summary>
		/// <param name="node">the node for which to calculate the distance</param>
		/// <returns>the distance of the node to the center of the layout</returns>
		internal virtual double OO(KSE node)
		{
			double x = S.SN(node);
			double y = S.CN(node);
    
			return Math.Sqrt(x*x + y*y);
		}
    
		/// <summary>
		/// Calculates the sizes of the nodes and the space the nodes need on the
		/// circle layout.
		/// </summary>
		/// <param name="nodes">the nodes for which to perform the calculation</param>
		internal virtual void GO(REE nodes)
		{
			Q = 0;
			nodeSpaces = new double[nodes.CE];
			I = 0;
			nodes.BE();    
			for (int i = 0; i < nodeSpaces.Length; i++)
			{
				double ld = OO(nodes.RE);
				nodeSpaces[i] = ld + T;
				I = Math.Max(I, ld);
				Q += nodeSpaces[i];
				nodes.G();
			}
		}

		/// <summary>
		/// Sequencer that orders the nodes by their angle around a reference point.
		/// </summary>
		internal class XIE : ZEE
		{
			public XIE(BZE owner)
			{
				this.owner = owner;
				origin = new RY();
			}

			private RY origin;

			readonly BZE owner;

			public virtual RY S
			{
				get {return origin;}
				set {origin = value;}
			}

			public virtual REE T(zaldaNia.jalsaTro.Algorithms.Graph g)
			{			
				if(g is FZE) 
				{				
					FZE graph = ((FZE) g);
					VSE newNodeCycle	= new VSE(graph.IS());
					IEE nodeOrder = graph.XS();
					
					double minX = origin.T;
					double minY = origin.R;

					REE nodes = graph.IS();
					
					while(nodes.O) 
					{                  
						KSE node	   = nodes.RE;
					
						// Measures the angle around the origin and subtracts the ordering angle,
						// so nodes are sorted starting from that direction.
						double angle = Math.Atan2(graph.OC(node) - minY, graph.YC(node) - minX) - owner.orderingAngle;

						angle = OIE.S(angle);

						nodeOrder.O(node, angle);
						nodes.G();
						
					}

					newNodeCycle.XE(TLE.K(nodeOrder));				
					// The per-node angle map is released once the order has been read from it.
					graph.EC(nodeOrder);

					return newNodeCycle.OS();
				} 
				throw new System.ArgumentException("This sequencer only works for LayoutGraphs");
			}
		}
      
    }
}
