/*
 * Runs a three-dimensional force-directed layout that moves one node per step until the summed
 * temperature falls to a threshold, the step budget runs out, or the time limit passes. XD sets up
 * state through jC or through m plus a ciK arranger, depending on the graph check. Each step then
 * picks a node, builds a force from jitter, gravity, depth, attraction and repulsion, adapts the
 * node's temperature, and moves the node by exactly that temperature along the force.
 * UpdateTemperature and MoveNode keep the running totals _temperatureSum, _temperatureSquareSum
 * and _currentMovement current incrementally. The loop condition and the gravity and depth forces
 * read those totals. Cleanup in finally blocks runs on every exit, aborts included.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace k
{
	public partial class ciH : gl
	{
		public static readonly object SPHERE_OF_ACTION_NODES;
		public static readonly object FIXED_GROUP_NODES_DPKEY;
		public static readonly object EDGE_LENGTH_DATA;
		private sbyte _edgeLengthEvaluation;
		private sbyte _layoutOrientation;
		private double _minimalNodeDistance;
		private double _nodeDistanceCenterWeight;
		private double _minEdgeLength;
		private double _minNodeSphere;
		/// <summary>
		/// UpdateTemperature keeps this and _temperatureSquareSum in step with every temperature
		/// change by removing a node's old value and adding its new one, so no full pass is needed.
		/// </summary>
		private double _temperatureSum;
		private double _temperatureSquareSum;
		/// <summary>
		/// MoveNode adds every displacement to this field. The gravity and depth forces divide it
		/// by the active node count and pull nodes toward the result.
		/// </summary>
		private ciH.ForceVector _currentMovement;
		private double _maxTemperature;
		private double _nodeSize;
		private bool _localizeMovements;
		private int _sphereLevel;
		private Xa _workingGraph;
		private ciH.NodeData[] _nodes;
		private int _nodeCount;
		private ciH.NodeData[] _activeNodes;
		private yN _random;
		private bool _combinedForces;
		private long _maxDuration;
		private double _attrLength;
		private double _gravityFactor;
		private HX _runTimer;
		private double _previousTemperature;
		private double _repulsionStrength;
		private double[] _movements;
		private double[] _forces;
		private bool _preferredNodeDistanceEnabled;
		private bool _randomized;
		private sbyte _attractionCalculation;
		private sbyte _repulsionCalculation;
		private int _checkInterval;
		private ya _optimizer;
		private HQ _relStartP;
		private HQ _relDirP;
		private XV _interEdges;
		private sbyte[] _componentMarks;
		private double _maxAttraction;
		private double _maxRepulsion;
		private int _restartCount;
		private int _majorIterations;
		private int _mainIterations;
		private OF _progress;
		private double _pressure;
		private int[] _nodeRing;
		private sbyte _quality;

		/// <summary>
		/// 0, 1 and 2 select AddRepulsion's formula, in which the push falls off with the first,
		/// second or third power of the gap.
		/// </summary>
		public virtual int Repulsion
		{
			get
			{
				return this._repulsionCalculation;
			}
			set
			{
				if (value < 0 || value > 2)
				{
					throw new System.ArgumentException("Repulsion must lie within [0,2]");
				}
				this._repulsionCalculation = (sbyte)value;
			}
		}

		public virtual int Attraction
		{
			get
			{
				return this._attractionCalculation;
			}
			set
			{
				if (value < 0 || value > 2)
				{
					throw new System.ArgumentException("Attraction must lie within [0,2]");
				}
				this._attractionCalculation = (sbyte)value;
			}
		}

		public virtual OF ProgressIndicator
		{
			get
			{
				return this._progress;
			}
			set
			{
				this._progress = value;
			}
		}

		public virtual double Pressure
		{
			get
			{
				return this._pressure;
			}
			set
			{
				// The range test is negated so that NaN, which fails every comparison, is rejected
				// as well.
				if (!(value >= 0 && value <= 1))
				{
					throw new System.ArgumentException(value + " not in [0,1]");
				}
				this._pressure = value;
			}
		}

		public virtual cKH LayoutQuality
		{
			get
			{
				return (cKH)this._quality;
			}
			set
			{
				if (value != cKH.QUALITY && (sbyte)value != 0 && value != cKH.FASTEST)
				{
					throw new System.ArgumentException((sbyte)value + "is not a valid mode!");
				}
				this._quality = (sbyte)value;
			}
		}

		public virtual double NodeDistance
		{
			get
			{
				return this._minimalNodeDistance;
			}
			set
			{
				this._minimalNodeDistance = value;
			}
		}

		public virtual double NodeDistanceCenterWeight
		{
			get
			{
				return this._nodeDistanceCenterWeight;
			}
			set
			{
				this._nodeDistanceCenterWeight = value;
			}
		}

		public virtual bool RandomizationEnabled
		{
			get
			{
				return this._randomized;
			}
			set
			{
				this._randomized = value;
			}
		}

		public virtual bool PreferredNodeDistanceEnabled
		{
			get
			{
				return this._preferredNodeDistanceEnabled;
			}
			set
			{
				this._preferredNodeDistanceEnabled = value;
			}
		}

		public virtual double AttrLength
		{
			get
			{
				return this._attrLength;
			}
			set
			{
				this._attrLength = value;
			}
		}

		public virtual cKc Layout
		{
			get
			{
				return (cKc)this._layoutOrientation;
			}
			set
			{
				this._layoutOrientation = (sbyte)value;
			}
		}

		public virtual cKX Mode
		{
			get
			{
				return (cKX)this._edgeLengthEvaluation;
			}
		}

		public virtual long MaxDuration
		{
			get
			{
				return this._maxDuration;
			}
			set
			{
				this._maxDuration = value;
			}
		}

		public virtual double NodeSize
		{
			get
			{
				return this._nodeSize;
			}
			set
			{
				this._nodeSize = value;
			}
		}

		public virtual int MinNodeSphere
		{
			get
			{
				return Hr.GD(this._minNodeSphere);
			}
			set
			{
				this._minNodeSphere = value;
			}
		}

		public virtual bool LocalizeMovements
		{
			get
			{
				return this._localizeMovements;
			}
			set
			{
				this._localizeMovements = value;
			}
		}

		public override bool XG(Xa c)
		{
			return true;
		}

		public override void XD(Xa c)
		{
			if (c == null)
			{
				return;
			}
			this._workingGraph = c;
			// This flag chooses the setup path, the cleanup in the outer finally, and whether jN
			// and AdaptRadius run after each move.
			bool simpleGraph = ya.C(c);
			ciK arranger = null;
			if (!simpleGraph)
			{
				arranger = new ciK(c);
				if (this.PreferredNodeDistanceEnabled)
				{
					arranger.Arrange();
				}
				// If setup returns false, the method returns before the outer try, so the
				// arrangement is undone here.
				if (!this.m(c, (int[])null))
				{
					if (this.PreferredNodeDistanceEnabled)
					{
						arranger.n();
					}
					return;
				}
			}
			else if (!this.jC(c))
			{
				return;
			}
			try
			{
				ciH.ForceVector force = new ciH.ForceVector();
				long step = 0L;
				// The step budget starts from nodeSize·n² + 20·n for n active nodes, before Hr.Z
				// and Oi.D adjust it; nodeSize 2 with n = 10 gives 400.
				long maxSteps = Hr.Z(this._nodeSize * ciH.Square(this._activeNodes.Length) + 20 * this._activeNodes.Length);
				maxSteps = Oi.D(maxSteps, 10000L, 869, 828);
				// The loop ends once the summed temperature reaches weight²·n, that is, once the
				// average temperature falls to weight²; weight 0.5 with 20 nodes stops at a sum of
				// 5.
				double threshold = this._nodeDistanceCenterWeight * this._nodeDistanceCenterWeight * this._activeNodes.Length;
				int countdown = this._checkInterval;
				try
				{
					try
					{
						while (this._temperatureSum > threshold && step < maxSteps)
						{
							// Masking the sign bit keeps the argument non-negative, so the modulo
							// in PickRandomNode gives a valid slot.
							ciH.NodeData node = this.PickRandomNode((int)(step & 2147483647L));
							// The countdown is tested before it decrements, so the check runs
							// every _checkInterval + 1 steps. Setting step to maxSteps lets the
							// current step finish and then ends the loop.
							if (countdown-- == 0)
							{
								if (this._runTimer.c() > this._maxDuration)
								{
									step = maxSteps;
								}
								zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.H();
								countdown = this._checkInterval;
							}
							// AddJitter overwrites the force rather than adding to it, so it must
							// run first to reset the vector for each step. When it is skipped, the
							// vector is cleared to zero instead.
							if (this._edgeLengthEvaluation != 1 || node.Fixed)
							{
								this.AddJitter(node, force);
								this.AddCenterGravity(node, force);
								this.AddDepthForce(node, force);
							}
							else
							{
								force.X = force.Y = force.Z = 0.0;
							}
							if (this._combinedForces)
							{
								this.W(node, force);
								this.Q(node, force);
							}
							else
							{
								this.u((int)this._attractionCalculation, node, force);
								this.m((int)this._repulsionCalculation, node, force);
							}
							double length = Hg.FH.Fs.S(force.X * force.X + force.Y * force.Y + force.Z * force.Z, '̵', '͊');
							// Temperature must be updated before the move, because MoveNode
							// overwrites the last-force fields that UpdateTemperature compares the
							// new force against.
							this.UpdateTemperature(node, force, length);
							this.MoveNode(node, force, length);
							if (simpleGraph)
							{
								this.jN(node);
								this.AdaptRadius(node);
							}
							step++;
						}
					}
					catch (zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException)
					{
					}
				}
				finally
				{
					// The abort exception is swallowed above, so a cancelled run still passes
					// through uQ and the outer cleanup.
					this.uQ();
				}
			}
			finally
			{
				if (simpleGraph)
				{
					this.um();
				}
				else if (this.PreferredNodeDistanceEnabled)
				{
					arranger.n();
				}
			}
		}

		/// <summary>
		/// Draws without replacement in rounds of n steps. The slot last = n − 1 − (step mod n)
		/// shrinks by one each step, the drawn node is swapped into it, and later draws in the
		/// round use only the slots before it. With n = 3, step 0 draws from slots 0–2 and parks
		/// its pick in slot 2, step 1 draws from slots 0–1 into slot 1, step 2 takes slot 0, and
		/// step 3 starts a new round.
		/// </summary>
		private ciH.NodeData PickRandomNode(int step)
		{
			int n = this._activeNodes.Length;
			int last = n - step % n - 1;
			int index = this._random.Kl(last + 1);
			ciH.NodeData picked = this._activeNodes[index];
			this._activeNodes[index] = this._activeNodes[last];
			this._activeNodes[last] = picked;
			return picked;
		}

		/// <summary>
		/// Sums pushes only from nodes in other components; nodes with the same Component are
		/// skipped, so the node never repels itself. Each term is the offset times
		/// strength/(gap^k·distance) with k = _repulsionCalculation + 1, which gives a push of
		/// strength/gap^k. For example, k = 1, strength 100 and distance 10, with no localization
		/// so gap = distance, give a factor of 1 and a push of 10.
		/// </summary>
		private void AddRepulsion(ciH.NodeData node, ciH.ForceVector force)
		{
			double sumX = 0.0;
			double sumY = 0.0;
			double sumZ = 0.0;
			for (int i = this._nodeCount - 1; i >= 0; i--)
			{
				ciH.NodeData other = this._nodes[i];
				if (other.Component == node.Component)
				{
					continue;
				}
				double dx;
				double dy;
				double dz;
				// A child of a Kind 3 parent is placed at the parent's coordinates plus its own.
				// Children of the node itself, or of the node's own parent, are skipped.
				ciH.NodeData parent = other.Parent;
				if (parent != null && parent.Kind == 3)
				{
					if (parent == node || parent == node.Parent)
					{
						continue;
					}
					dx = node.X - (parent.X + other.X);
					dy = node.Y - (parent.Y + other.Y);
					dz = node.Z - (parent.Z + other.Z);
				}
				else
				{
					dx = node.X - other.X;
					dy = node.Y - other.Y;
					dz = node.Z - other.Z;
				}
				double squared = dx * dx + dy * dy + dz * dz;
				// Coincident nodes have no direction to push along and would divide by zero, so
				// they are skipped.
				if (squared == 0.0)
				{
					continue;
				}
				double factor = 1.0;
				double distance = Hg.FH.Fs.S(squared, '͋', '̴');
				double gap;
				if (this._localizeMovements)
				{
					gap = cyH.u(1e-06, distance - (node.Radius + other.Radius), 'Ϣ', 900);
				}
				else
				{
					gap = distance;
				}
				switch (this._repulsionCalculation)
				{
				case 0:
					factor = this._repulsionStrength / (gap * distance);
					break;
				case 1:
					factor = this._repulsionStrength / (gap * gap * distance);
					break;
				case 2:
					factor = this._repulsionStrength / (gap * gap * gap * distance);
					break;
				default:
					factor = this._repulsionStrength / (cyH.u(gap, this._repulsionCalculation + 1, 'Ȣ', 581) * distance);
					break;
				}
				sumX += dx * factor;
				sumY += dy * factor;
				sumZ += dz * factor;
			}
			force.X += sumX;
			force.Y += sumY;
			force.Z += sumZ;
		}

		/// <summary>
		/// Follows the same pairing rules as AddRepulsion, but the component filter applies only
		/// when _componentMarks is set. Without it the node reaches itself and is dropped by the
		/// zero-distance check. The exponent comes from the caller rather than the field.
		/// </summary>
		private void AddScaledRepulsion(int exponent, ciH.NodeData node, ciH.ForceVector force)
		{
			double sumX = 0.0;
			double sumY = 0.0;
			double sumZ = 0.0;
			bool checkComponents = this._componentMarks != null;
			for (int i = this._nodeCount - 1; i >= 0; i--)
			{
				ciH.NodeData other = this._nodes[i];
				if (checkComponents && other.Component == node.Component)
				{
					continue;
				}
				double dx;
				double dy;
				double dz;
				ciH.NodeData parent = other.Parent;
				if (parent != null && parent.Kind == 3)
				{
					if (parent == node || parent == node.Parent)
					{
						continue;
					}
					dx = node.X - (parent.X + other.X);
					dy = node.Y - (parent.Y + other.Y);
					dz = node.Z - (parent.Z + other.Z);
				}
				else
				{
					dx = node.X - other.X;
					dy = node.Y - other.Y;
					dz = node.Z - other.Z;
				}
				double squared = dx * dx + dy * dy + dz * dz;
				if (squared == 0.0)
				{
					continue;
				}
				double factor = 1.0;
				if (!this._localizeMovements)
				{
					// Without localization the factor is built from the squared distance. For
					// example, exponent 2 gives strength/d⁴, a push of strength/d³; at d = 2 and
					// strength 8 the push is 1.
					switch (exponent)
					{
					case 0:
						factor = this._repulsionStrength / squared;
						break;
					case 1:
						factor = this._repulsionStrength / (squared * Hg.FH.Fs.S(squared, 'Õ', 'ª'));
						break;
					case 2:
						factor = this._repulsionStrength / (squared * squared);
						break;
					default:
						factor = this._repulsionStrength / cyH.u(squared, (exponent + 2) * 0.5, '\'', 64);
						break;
					}
				}
				else
				{
					double distance = Hg.FH.Fs.S(squared, 'ɜ', 'ȣ');
					double gap = distance - (node.Radius + other.Radius);
					// Touching or overlapping spheres get a factor of strength/(1e-8·distance), a
					// push of strength·1e8 whatever the exponent.
					if (gap <= 0.0)
					{
						factor = this._repulsionStrength / (1e-08 * distance);
					}
					else
					{
						switch (exponent)
						{
						case 0:
							factor = this._repulsionStrength / (gap * distance);
							break;
						case 1:
							factor = this._repulsionStrength / (gap * gap * distance);
							break;
						case 2:
							factor = this._repulsionStrength / (gap * gap * gap * distance);
							break;
						default:
							factor = this._repulsionStrength / (cyH.u(gap, exponent + 1, 'ɶ', 529) * distance);
							break;
						}
					}
				}
				sumX += dx * factor;
				sumY += dy * factor;
				sumZ += dz * factor;
			}
			force.X += sumX;
			force.Y += sumY;
			force.Z += sumZ;
		}

		/// <summary>
		/// Pulls Z toward the Z share of _currentMovement, scaled by n/_temperatureSquareSum, so
		/// the pull grows as temperatures fall; an offset of 2 with n = 10 and a square sum of 5
		/// adds 4. Unlike AddCenterGravity, this runs whatever _gravityFactor is.
		/// </summary>
		private void AddDepthForce(ciH.NodeData node, ciH.ForceVector force)
		{
			double offset = this._currentMovement.Z / this._activeNodes.Length - node.Z;
			force.Z += offset * this._activeNodes.Length / this._temperatureSquareSum;
		}

		private void AddCenterGravity(ciH.NodeData node, ciH.ForceVector force)
		{
			if (this._gravityFactor != 0.0)
			{
				double offsetX = this._currentMovement.X / this._activeNodes.Length - node.X;
				double offsetY = this._currentMovement.Y / this._activeNodes.Length - node.Y;
				double offsetZ = this._currentMovement.Z / this._activeNodes.Length - node.Z;
				force.X += offsetX * this._gravityFactor;
				force.Y += offsetY * this._gravityFactor;
				force.Z += offsetZ * this._gravityFactor;
			}
		}

		/// <summary>
		/// The range widens with temperature: T = 1 gives ±0.0003, and T = 0.1 gives ±0.00021.
		/// </summary>
		private void AddJitter(ciH.NodeData node, ciH.ForceVector force)
		{
			double range = 0.0001 * (node.Temperature + 2.0);
			if (range > 0.0)
			{
				force.X = this._random.W(-range, range);
				force.Y = this._random.W(-range, range);
				force.Z = this._random.W(-range, range);
			}
		}

		/// <summary>
		/// Eases Radius toward a target derived from Size and SizeDivisor, with a dead band of 10
		/// on each side. Below target − 10 it closes a tenth of the gap (radius 20, target 50 →
		/// 23). Above target + 10 it closes a quarter (80 → 72.5). Inside the band it is left
		/// alone. A zero divisor or a non-positive target skips the update.
		/// </summary>
		private void AdaptRadius(ciH.NodeData node)
		{
			if (node.SizeDivisor == 0.0)
			{
				return;
			}
			double target = NF.xH.j(node.Size, node.SizeDivisor, 115, 'j');
			if (target > 0.0)
			{
				int slowRate = 10;
				int fastRate = 4;
				if (node.Radius < target - 10.0)
				{
					node.Radius = ((double)(slowRate - 1) * node.Radius + target) / (double)slowRate;
					return;
				}
				if (node.Radius > target + 10.0)
				{
					node.Radius = ((double)(fastRate - 1) * node.Radius + target) / (double)fastRate;
				}
			}
		}

		/// <summary>
		/// The correlation is the cosine between the new force and the previous one. When its
		/// product with the last correlation is positive, the temperature changes by
		/// 0.45·correlation, otherwise by 0.15·correlation. For example, last 0.5 and now 0.8 adds
		/// 0.36, while last 0.5 and now −0.5 subtracts 0.075.
		/// </summary>
		internal virtual void UpdateTemperature(ciH.NodeData node, ciH.ForceVector force, double length)
		{
			if (length == 0.0 || node.LastForceLength == 0.0)
			{
				return;
			}
			double correlation = (force.X * node.LastForceX + force.Y * node.LastForceY + force.Z * node.LastForceZ) / (length * node.LastForceLength);
			this._temperatureSquareSum -= node.Temperature * node.Temperature;
			this._temperatureSum -= node.Temperature;
			if (node.LastCorrelation * correlation > 0.0)
			{
				node.Temperature += correlation * 0.45;
			}
			else
			{
				node.Temperature += correlation * 0.15;
			}
			if (node.Temperature > this._maxTemperature)
			{
				node.Temperature = this._maxTemperature;
			}
			else if (node.Temperature < 0.1)
			{
				node.Temperature = 0.1;
			}
			// This damping runs after the clamp, so it can take the value below 0.1; Level 0
			// multiplies by 0.934 and Level 2 by 0.802.
			if (this._edgeLengthEvaluation == 1 && !node.Fixed)
			{
				node.Temperature *= 1.0 - 0.066 * (double)(node.Level + 1);
			}
			this._temperatureSum += node.Temperature;
			this._temperatureSquareSum += node.Temperature * node.Temperature;
			node.LastCorrelation = correlation;
		}

		/// <summary>
		/// Moves the node exactly Temperature units along the force direction; force (3, 4, 0) with
		/// length 5 and temperature 2 moves it by (1.2, 1.6, 0). A zero force leaves both the
		/// position and the last-force fields unchanged.
		/// </summary>
		internal virtual void MoveNode(ciH.NodeData node, ciH.ForceVector force, double length)
		{
			if (length > 0.0)
			{
				double scale = node.Temperature / length;
				double moveX = force.X * scale;
				node.X += moveX;
				this._currentMovement.X += moveX;
				double moveY = force.Y * scale;
				node.Y += moveY;
				this._currentMovement.Y += moveY;
				double moveZ = force.Z * scale;
				node.Z += moveZ;
				this._currentMovement.Z += moveZ;
				node.LastForceLength = length;
				node.LastForceX = force.X;
				node.LastForceY = force.Y;
				node.LastForceZ = force.Z;
			}
		}

		/// <summary>
		/// Releases the graph, node and work arrays; settings and running sums are kept as they
		/// are.
		/// </summary>
		public virtual void Clear()
		{
			this._workingGraph = null;
			this._nodes = null;
			this._activeNodes = null;
			this._movements = null;
			this._forces = null;
		}

		private static int Square(int value)
		{
			return value * value;
		}

		private static double Square(double value)
		{
			return value * value;
		}

		static ciH()
		{
			ciH.SPHERE_OF_ACTION_NODES = "SPHERE_OF_ACTION_NODES";
			ciH.FIXED_GROUP_NODES_DPKEY = "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";
			ciH.EDGE_LENGTH_DATA = "OrganicLayouter.EDGE_LENGTH_DATA";
		}
	}
}
