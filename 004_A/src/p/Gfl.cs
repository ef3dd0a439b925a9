/*
 * Lays out a graph's nodes in three coordinates by iterated local moves. qV calls lh for grouped
 * graphs, or x after optionally calling Gfj.v otherwise, and stops early if that call returns
 * false. Each step picks one node and builds one shared Force: jitter, gravity and depth
 * correction, then the contributions of t and x or of G and A. The node then moves by its own
 * temperature along that force. Temperatures rise while successive forces agree and fall
 * otherwise, and totalTemperature, squaredTemperatureSum and positionSum are running totals that
 * UpdateTemperature and MoveNode keep in step with every move.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Util;

namespace p
{
	public partial class Gfl : Xh
	{
	    /// <summary>
	    /// Accepts only 0, 1 or 2 and stores it as an sbyte; AddGroupRepulsion picks its distance
	    /// exponent from this stored value.
	    /// </summary>
	    public virtual int Repulsion
	    {
	      get
	      {
	        return this.repulsion;
	      }
	      set
	      {
	        if (value >= 0 && value <= 2)
	        {
	          this.repulsion = (sbyte) value;
	        }
	        else
	        {
	          throw new ArgumentException("Repulsion must lie within [0,2]");
	        }
	      }
	    }

        /// <summary>
        /// Same 0..2 rule as Repulsion; qV passes the stored attraction value to t when
        /// useDefaultExponents is false.
        /// </summary>
        public virtual int V
	    {
	      get
	      {
	        return this.attraction;
	      }
	      set
	      {
	        if (value >= 0 && value <= 2)
	        {
	          this.attraction = (sbyte) value;
	        }
	        else
	        {
	          throw new ArgumentException("Attraction must lie within [0,2]");
	        }
	      }
	    }

        public virtual hG u
	    {
	      get
	      {
	        return this.helper;
	      }
	      set
	      {
	        this.helper = value;
	      }
	    }

        public virtual double v
	    {
	      get
	      {
	        return this.ratio;
	      }
	      set
	      {
	        if (value < 0.0 || value > 1.0)
	          throw new ArgumentException(value + " not in [0,1]");
	        this.ratio = value;
	      }
	    }

        /// <summary>
        /// Only Gil.a, default(Gil) and Gil.G pass; any other value throws with a message built by
        /// Wc.sL.l.
        /// </summary>
        public virtual Gil D
	    {
	      get
	      {
	        return (Gil) this.mode;
	      }
	      set
	      {
	        if (value != Gil.a && value != default(Gil) && value != Gil.G)
	          throw new ArgumentException(Wc.sL.l((sbyte) value, 891, '\u0339'));
	        this.mode = (sbyte) value;
	      }
	    }

        public virtual double b
	    {
	      get
	      {
	        return this.balance;
	      }
	      set
	      {
	        this.balance = value;
	      }
	    }

        public virtual double FinalTemperature
	    {
	      get
	      {
	        return this.finalTemperature;
	      }
	      set
	      {
	        this.finalTemperature = value;
	      }
	    }

        public virtual bool d
	    {
	      get
	      {
	        return this.extraOption;
	      }
	      set
	      {
	        this.extraOption = value;
	      }
	    }

        public virtual bool q
	    {
	      get
	      {
	        return this.relativeMode;
	      }
	      set
	      {
	        this.relativeMode = value;
	      }
	    }


        public virtual double f
	    {
	      get
	      {
	        return this.secondaryFactor;
	      }
	      set
	      {
	        this.secondaryFactor = value;
	      }
	    }

        /// <summary>
        /// Read-only; stage 1 makes qV skip jitter, gravity and depth correction for unmarked nodes
        /// and makes UpdateTemperature damp them by degree.
        /// </summary>
        public virtual Gib w
	    {
	      get
	      {
	        return (Gib) this.stage;
	      }
	    }

        public virtual Gie InitialPlacement
	    {
	      get
	      {
	        return (Gie) this.initialPlacement;
	      }
	      set
	      {
	        this.initialPlacement = (sbyte) value;
	      }
	    }

        /// <summary>
        /// qV compares timer.c() against this once every abortCheckInterval + 1 steps, so the limit
        /// is only noticed at those checks.
        /// </summary>
        public virtual long MaximumDuration
	    {
	      get
	      {
	        return this.maximumDuration;
	      }
	      set
	      {
	        this.maximumDuration = value;
	      }
	    }

        public virtual double IterationFactor
	    {
	      get
	      {
	        return this.iterationFactor;
	      }
	      set
	      {
	        this.iterationFactor = value;
	      }
	    }

        /// <summary>
        /// The getter passes the stored double through We.Wj, and the setter stores the integer as
        /// a double.
        /// </summary>
        public virtual int J
	    {
	      get
	      {
	        return We.Wj(this.preferredEdgeLength);
	      }
	      set
	      {
	        this.preferredEdgeLength = (double) value;
	      }
	    }

        public virtual bool Y
	    {
	      get
	      {
	        return this.considerNodeSize;
	      }
	      set
	      {
	        this.considerNodeSize = value;
	      }
	    }

        private sbyte initialPlacement;
	    private sbyte stage;
	    private double balance;
	    private double finalTemperature;
	    private double auxiliaryValue;
	    private double preferredEdgeLength;
	    /// <summary>
	    /// Sum of all node temperatures; qV's loop runs while it exceeds finalTemperature squared
	    /// times the node count.
	    /// </summary>
	    private double totalTemperature;
	    /// <summary>
	    /// Sum of squared node temperatures, the divisor in AddDepthCorrection.
	    /// </summary>
	    private double squaredTemperatureSum;
	    /// <summary>
	    /// Running sum of node coordinates, updated by MoveNode, so dividing by nodes.Length gives
	    /// the current centroid.
	    /// </summary>
	    private Gfl.Force positionSum;
	    private double maximumTemperature;
	    private double iterationFactor;
	    private bool considerNodeSize;
	    private int auxiliaryCount;
	    private WO currentGraph;
	    private Gfl.NodeInfo[] groups;
	    private int groupCount;
	    private Gfl.NodeInfo[] nodes;
	    private kP random;
	    private bool useDefaultExponents;
	    private long maximumDuration;
	    private double secondaryFactor;
	    private double gravity;
	    private GM timer;
	    private double auxiliaryDistance;
	    private double repulsionStrength;
	    private double[] firstBuffer;
	    private double[] secondBuffer;
	    private bool relativeMode;
	    private bool extraOption;
	    private sbyte attraction;
	    private sbyte repulsion;
	    private int abortCheckInterval;
	    private fZ groupingInfo;
	    private Wi nodeMap;
	    private Wi secondNodeMap;
	    private Wt edgeMap;
	    private sbyte[] partition;
	    private double lowerBound;
	    private double upperBound;
	    private int firstCount;
	    private int secondCount;
	    private int thirdCount;
	    private hG helper;
	    private double ratio;
	    private int[] indices;
	    private sbyte mode;
	    public static readonly object k = (object) "SPHERE_OF_ACTION_NODES";
	    public static readonly object cfm = (object) "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";
	    public static readonly object cfo = (object) "OrganicLayouter.EDGE_LENGTH_DATA";

        /// <summary>
        /// Defaults: placement 1 (every node at the origin), balance 0.65, preferred edge length
        /// 80, both exponents 1, and an abort check every 1000 steps.
        /// </summary>
        public Gfl()
		{
			initialPlacement = 1;
			balance = 0.65;
			preferredEdgeLength = 80.0;
			iterationFactor = 3.0;
			considerNodeSize = true;
			useDefaultExponents = true;
			maximumDuration = 30000L;
			attraction = 1;
			repulsion = 1;
			abortCheckInterval = 1000;
			firstCount = 1;
			secondCount = 1;
			thirdCount = 1;
			ratio = 0.2;
			finalTemperature = LayoutSupport.Entry.Pick(0.1, 1.0, 547, 547);
			helper = (hG) new hW();
			base.G((uy) new Gfl.DelegatingStage(this));
			base.G = false;
			this.m.B = kM.Y;
		}

        public override bool qW(WO graph)
		{
			return true;
		}
		
		public override void qV(WO graph)
		{
			// A null graph is ignored rather than rejected.
			if (graph == null)
			{
				return;
			}
			this.currentGraph = graph;
			bool grouped = fZ.Yt(graph);
			Gfj grouping = null;
			if (grouped)
			{
				// If lh reports false, no layout happens and no cleanup runs, since the try blocks
				// start below.
				if (!this.lh(graph))
				{
					return;
				}
			}
			else
			{
				grouping = new Gfj(graph);
				if (this.q)
				{
					grouping.v();
				}
				// On failure the earlier grouping.v() is paired with grouping.Q() before
				// returning, matching the outer finally.
				if (!this.x(graph, (int[]) null))
				{
					if (this.q)
					{
						grouping.Q();
					}
					return;
				}
			}
			try
			{
				Gfl.Force force = new Gfl.Force();
				long step = 0L;
				// Step budget grows quadratically: 100 nodes with iterationFactor 3 give 3*10000 +
				// 20*100 = 32000 before We.WW and GiP.J.
				long maxSteps = We.WW(this.iterationFactor * (double) Square(this.nodes.Length) + (double) (20 * this.nodes.Length));
				maxSteps = GiP.J(maxSteps, 10000L, 158, 147);
				// Stop level scales with node count: finalTemperature 0.5 and 100 nodes give
				// 0.25*100 = 25 as the total temperature to go below.
				double threshold = this.finalTemperature * this.finalTemperature * (double) this.nodes.Length;
				int countdown = this.abortCheckInterval;
				try
				{
					try
					{
						while (this.totalTemperature > threshold && step < maxSteps)
						{
							// Masking with int.MaxValue keeps the cast to int non-negative once
							// step exceeds int range.
							Gfl.NodeInfo node = this.PickNode((int) (step & int.MaxValue));
							// Post-decrement means the check fires when countdown was already 0,
							// so it runs every abortCheckInterval + 1 steps.
							if (countdown-- == 0)
							{
								if (this.timer.c() > this.maximumDuration)
								{
									// Setting step to maxSteps ends the loop after the current
									// node is still processed.
									step = maxSteps;
								}
								zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.x();
								countdown = this.abortCheckInterval;
							}
							// AddJitter assigns rather than adds, so it must run first; the other
							// branch zeroes the Force reused from the previous step.
							if (this.stage != 1 || node.Marked)
							{
								this.AddJitter(node, force);
								this.AddGravity(node, force);
								this.AddDepthCorrection(node, force);
							}
							else
							{
								force.X = force.Y = force.Z = 0.0;
							}
							if (!this.useDefaultExponents)
							{
								this.t((int) this.attraction, node, force);
								this.x((int) this.repulsion, node, force);
							}
							else
							{
								this.G(node, force);
								this.A(node, force);
							}
							double length = bQ.v(force.X * force.X + force.Y * force.Y + force.Z * force.Z, 407, 472);
							// UpdateTemperature must run before MoveNode, because it compares
							// against the previous force that MoveNode overwrites.
							this.UpdateTemperature(node, force, length);
							this.MoveNode(node, force, length);
							if (grouped)
							{
								this.lG(node);
								this.AdjustRadius(node);
							}
							step += 1L;
						}
					}
					catch (zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException)
					{
					}
				}
				finally
				{
					this.su();
				}
			}
			finally
			{
				// Undo work matches setup: sQ for grouped graphs, grouping.Q only when grouping.v
				// was called.
				if (grouped)
				{
					this.sQ();
				}
				else if (this.q)
				{
					grouping.Q();
				}
			}
		}
		
		/// <summary>
		/// Slots above last hold nodes already picked this round; the pick is swapped into slot
		/// last. Example: 5 nodes, step 7 gives last = 5 - 2 - 1 = 2, so XS receives 3. After every
		/// 5 steps last wraps to 4 again.
		/// </summary>
		private Gfl.NodeInfo PickNode(int step)
		{
			int count = this.nodes.Length;
			int last = count - step % count - 1;
			int chosen = this.random.XS(last + 1);
			Gfl.NodeInfo picked = this.nodes[chosen];
			this.nodes[chosen] = this.nodes[last];
			this.nodes[last] = picked;
			return picked;
		}
		
		/// <summary>
		/// Sums pushes away from every other group, with the exponent taken from the repulsion
		/// field. A group whose Next is a Kind 3 member is measured at member plus group
		/// coordinates and skipped when that member is the node or node.Next. Coincident positions
		/// are skipped so no division by zero occurs.
		/// </summary>
		private void AddGroupRepulsion(Gfl.NodeInfo node, Gfl.Force force)
		{
			double sumX;
			double sumY;
			double sumZ;
			sumZ = (sumX = (sumY = 0.0));
			for (int index = this.groupCount - 1; index >= 0; index--)
			{
				Gfl.NodeInfo group = this.groups[index];
				if (group.GroupId == node.GroupId)
				{
					continue;
				}
				Gfl.NodeInfo member = group.Next;
				double dx;
				double dy;
				double dz;
				if (member != null && member.Kind == 3)
				{
					if (member == node || member == node.Next)
					{
						continue;
					}
					dx = node.X - (member.X + group.X);
					dy = node.Y - (member.Y + group.Y);
					dz = node.Z - (member.Z + group.Z);
				}
				else
				{
					dx = node.X - group.X;
					dy = node.Y - group.Y;
					dz = node.Z - group.Z;
				}
				double squared = dx * dx + dy * dy + dz * dz;
				if (squared == 0.0)
				{
					continue;
				}
				double distance = bQ.v(squared, 676, 747);
				double gap;
				if (this.considerNodeSize)
				{
					// With node sizes, the gap between radii is floored by Pick at 1E-06 so
					// overlapping nodes do not produce a zero or negative divisor.
					gap = LayoutSupport.Entry.Pick(1E-06, distance - (node.Radius + group.Radius), 185, 185);
				}
				else
				{
					gap = distance;
				}
				double strength;
				switch (this.repulsion)
				{
				case 0:
					strength = this.repulsionStrength / (gap * distance);
					break;
				case 1:
					strength = this.repulsionStrength / (gap * gap * distance);
					break;
				case 2:
					strength = this.repulsionStrength / (gap * gap * gap * distance);
					break;
				default:
					strength = this.repulsionStrength / (Wc.dL.X(gap, this.repulsion + 1, '\u0180', 505) * distance);
					break;
				}
				sumX += dx * strength;
				sumY += dy * strength;
				sumZ += dz * strength;
			}
			force.X += sumX;
			force.Y += sumY;
			force.Z += sumZ;
		}
		
		/// <summary>
		/// Like AddGroupRepulsion, but the exponent is a parameter, and same-group pairs are
		/// skipped only when partition is set.
		/// </summary>
		private void AddPartitionRepulsion(int exponent, Gfl.NodeInfo node, Gfl.Force force)
		{
			double sumX;
			double sumY;
			double sumZ;
			sumY = (sumZ = (sumX = 0.0));
			bool skipOwnGroup = !(this.partition == null);
			for (int index = this.groupCount - 1; index >= 0; index--)
			{
				Gfl.NodeInfo group = this.groups[index];
				if (skipOwnGroup && group.GroupId == node.GroupId)
				{
					continue;
				}
				Gfl.NodeInfo member = group.Next;
				double dx;
				double dy;
				double dz;
				if (member != null && member.Kind == 3)
				{
					if (member == node || member == node.Next)
					{
						continue;
					}
					dx = node.X - (member.X + group.X);
					dy = node.Y - (member.Y + group.Y);
					dz = node.Z - (member.Z + group.Z);
				}
				else
				{
					dx = node.X - group.X;
					dy = node.Y - group.Y;
					dz = node.Z - group.Z;
				}
				double squared = dx * dx + dy * dy + dz * dz;
				if (squared == 0.0)
				{
					continue;
				}
				double strength;
				if (!this.considerNodeSize)
				{
					switch (exponent)
					{
					case 0:
						// Without node sizes the push size is repulsionStrength / distance^(e+1);
						// exponent 0 gives repulsionStrength/distance, exponent 2
						// repulsionStrength/distance^3.
						strength = this.repulsionStrength / squared;
						break;
					case 1:
						strength = this.repulsionStrength / (squared * bQ.v(squared, 969, 902));
						break;
					case 2:
						strength = this.repulsionStrength / (squared * squared);
						break;
					default:
						strength = this.repulsionStrength / Wc.dL.X(squared, (exponent + 2) * 0.5, '\u021B', 610);
						break;
					}
				}
				else
				{
					double distance = bQ.v(squared, 649, 710);
					double gap = distance - (node.Radius + group.Radius);
					// Touching or overlapping circles get a fixed very large push of size
					// repulsionStrength / 1E-08 instead of a negative gap.
					if (gap <= 0.0)
					{
						strength = this.repulsionStrength / (1E-08 * distance);
					}
					else
					{
						switch (exponent)
						{
						case 0:
							strength = this.repulsionStrength / (gap * distance);
							break;
						case 1:
							strength = this.repulsionStrength / (gap * gap * distance);
							break;
						case 2:
							strength = this.repulsionStrength / (gap * gap * gap * distance);
							break;
						default:
							strength = this.repulsionStrength / (Wc.dL.X(gap, exponent + 1, '\u008A', 243) * distance);
							break;
						}
					}
				}
				sumX += dx * strength;
				sumY += dy * strength;
				sumZ += dz * strength;
			}
			force.X += sumX;
			force.Y += sumY;
			force.Z += sumZ;
		}
		
		/// <summary>
		/// Pulls Z toward the mean Z, scaled by node count over squaredTemperatureSum: 4 nodes,
		/// mean Z 2, node Z 0, sum 8 adds 2*4/8 = 1.
		/// </summary>
		private void AddDepthCorrection(Gfl.NodeInfo node, Gfl.Force force)
		{
			double offset = this.positionSum.Z / (double) this.nodes.Length - node.Z;
			force.Z += offset * (double) this.nodes.Length / this.squaredTemperatureSum;
		}
		
		private void AddGravity(Gfl.NodeInfo node, Gfl.Force force)
		{
			// Zero gravity skips the centroid pull entirely; otherwise the pull grows linearly
			// with the node's offset from the centroid.
			if (this.gravity != 0.0)
			{
				double dx = this.positionSum.X / (double) this.nodes.Length - node.X;
				double dy = this.positionSum.Y / (double) this.nodes.Length - node.Y;
				double dz = this.positionSum.Z / (double) this.nodes.Length - node.Z;
				force.X += dx * this.gravity;
				force.Y += dy * this.gravity;
				force.Z += dz * this.gravity;
			}
		}
		
		private void AddJitter(Gfl.NodeInfo node, Gfl.Force force)
		{
			// Jitter range grows with temperature: temperature 1 gives ±3E-4 per axis.
			double range = 1E-4 * ((double) node.Temperature + 2.0);
			if (range > 0.0)
			{
				force.X = this.random.s(-range, range);
				force.Y = this.random.s(-range, range);
				force.Z = this.random.s(-range, range);
			}
		}
		
		/// <summary>
		/// Dead band of ±10 around the target; outside it the radius moves a quarter of the way
		/// down or a tenth of the way up. Radius 50, target 30 gives (3*50+30)/4 = 45; radius 10
		/// gives (9*10+30)/10 = 12.
		/// </summary>
		private void AdjustRadius(Gfl.NodeInfo node)
		{
			if (node.Weight != 0.0)
			{
				double target = GsV.l(node.Length, node.Weight, 477, 434);
				if (target > 0.0)
				{
					if (node.Radius > target + 10.0)
					{
						int shrinkSteps = 4;
						node.Radius = ((double) (shrinkSteps - 1) * node.Radius + target) / (double) shrinkSteps;
						return;
					}
					if (node.Radius < target - 10.0)
					{
						int growSteps = 10;
						node.Radius = ((double) (growSteps - 1) * node.Radius + target) / (double) growSteps;
					}
				}
			}
		}
		
		/// <summary>
		/// Skipped when either force length is zero. The node's old temperature is removed from
		/// both running totals before the change and re-added after, keeping the totals exact.
		/// </summary>
		internal virtual void UpdateTemperature(Gfl.NodeInfo node, Gfl.Force force, double length)
		{
			if (length != 0.0 && node.LastForceLength != 0.0)
			{
				// Dot product of the current and previous force, normalised by the two lengths.
				double projection = (force.X * node.LastForceX + force.Y * node.LastForceY + force.Z * node.LastForceZ) / (length * node.LastForceLength);
				this.squaredTemperatureSum -= node.Temperature * node.Temperature;
				this.totalTemperature -= node.Temperature;
				// Same sign as the previous projection moves the temperature by 0.45 times the
				// projection, otherwise by 0.15 times.
				if (node.LastProjection * projection > 0.0)
				{
					node.Temperature += projection * 0.45;
				}
				else
				{
					node.Temperature += projection * 0.15;
				}
				if (node.Temperature > this.maximumTemperature)
				{
					node.Temperature = this.maximumTemperature;
				}
				else if (node.Temperature < 0.1)
				{
					node.Temperature = 0.1;
				}
				if (this.stage == 1 && !node.Marked)
				{
					// Applied after the clamp, so it can push below 0.1: degree 2 gives factor 1 -
					// 0.066*3 = 0.802.
					node.Temperature *= 1.0 - 0.066 * ((double) node.Degree + 1.0);
				}
				this.totalTemperature += node.Temperature;
				this.squaredTemperatureSum += node.Temperature * node.Temperature;
				node.LastProjection = projection;
			}
		}
		
		/// <summary>
		/// Step length is the node's temperature: with length 5 and temperature 2 each force
		/// component is scaled by 0.4. positionSum gets the same deltas, and the force is stored
		/// for the next UpdateTemperature on this node.
		/// </summary>
		internal virtual void MoveNode(Gfl.NodeInfo node, Gfl.Force force, double length)
		{
			if (length > 0.0)
			{
				double scale = node.Temperature / length;
				double moveX = force.X * scale;
				node.X += moveX;
				this.positionSum.X += moveX;
				double moveY = force.Y * scale;
				node.Y += moveY;
				this.positionSum.Y += moveY;
				double moveZ = force.Z * scale;
				node.Z += moveZ;
				this.positionSum.Z += moveZ;
				node.LastForceLength = length;
				node.LastForceX = force.X;
				node.LastForceY = force.Y;
				node.LastForceZ = force.Z;
			}
		}
		
		/// <summary>
		/// Drops references to the graph and per-run arrays so they can be collected between runs.
		/// </summary>
		public virtual void sN()
		{
			this.currentGraph = null;
			this.groups = null;
			this.nodes = null;
			this.secondBuffer = null;
			this.firstBuffer = null;
		}
		
		private static int Square(int value)
		{
			return value * value;
		}
		
		private static double Square(double value)
		{
			return value * value;
		}
		
		/// <summary>
		/// One instance is reused for every step of qV, so each step must reset it before adding.
		/// </summary>
		internal sealed class Force
		{
			public double X;
			public double Y;
			public double Z;
		}
		
		private sealed class DelegatingStage : uA
		{
			private readonly Gfl owner;
			/// <summary>
			/// With a null graph or no d, reports true; otherwise the answer of d.lU.
			/// </summary>
			public override bool lU(WO graph)
			{
				if (graph == null)
				{
					return true;
				}
				if (this.d == null)
				{
					return true;
				}
				return this.d.lU(graph);
			}
			internal DelegatingStage(Gfl owner)
			{
				this.owner = owner;
			}
		}
		
		private sealed class BoundsHelper : hW
		{
			public BoundsHelper()
			{
			}
			/// <summary>
			/// When context.M is false, the base result is returned; otherwise the result is built
			/// from the four values of graph.lH(node).
			/// </summary>
			public override Gb g(WO graph, Wc node, WW context)
			{
				if (!context.M)
				{
					return base.g(graph, node, context);
				}
				uh bounds = graph.lH(node);
				return new Gb.jH(bounds.s, bounds.W, bounds.J, bounds.w);
			}
		}
		
		/// <summary>
		/// Per-node state for one qV run: position, temperature, radius and the previous force used
		/// to detect oscillation.
		/// </summary>
		internal sealed class NodeInfo
		{
		    public readonly Wc Node;
			public double LastForceX;
			public double LastForceY;
			public double LastForceZ;
			public double LastForceLength;
			public int GroupId;
			public double Temperature;
			public double X;
			public double Y;
			public double Z;
			public double Radius;
			public double LastProjection;
			public readonly bool Marked;
			public int Degree;
			public sbyte Kind;
			public Gfl.NodeInfo Next;
			public double Length;
			public double Weight;
			internal NodeInfo(Wc node, double temperature, bool marked, double length, int count, kP random, WO graph, sbyte placement)
			{
				this.Node = node;
				// Nonzero previous length with a zero previous force makes the first projection 0,
				// leaving the temperature unchanged on the first update.
				this.LastForceLength = 0.0001;
				this.Marked = marked;
				this.Temperature = temperature;
				this.LastProjection = 1.0;
				// Radius is a quarter of graph.h(node) plus graph.u(node), used for gap checks and
				// adjusted by AdjustRadius.
				this.Radius = (graph.h(node) + graph.u(node)) / 4.0;
				this.Length = length;
				double range;
				switch (placement)
				{
				case 1:
					this.X = (this.Y = (this.Z = 0.0));
					return;
				case 0:
					// Placement 0 scatters nodes in a cube whose half-size is 0.45 times length
					// times bQ.v(count).
					range = 0.45 * length * bQ.v((double) count, 794, 853);
					this.X = random.s(-range, range);
					this.Y = random.s(-range, range);
					this.Z = random.s(-range, range);
					return;
				default:
					// Other placements keep the graph's current X and Y; only marked nodes get a
					// random Z within ±0.3 times length, which moves them off the Z = 0 plane.
					this.X = graph.x(node).t;
					this.Y = graph.x(node).x;
					if (this.Marked)
					{
						this.Z = random.s(-length * 0.3, length * 0.3);
					}
					else
					{
						this.Z = 0.0;
					}
					return;
				}
			}
		}
	}
}
