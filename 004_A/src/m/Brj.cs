/*
 * Computes a force-directed placement in which each graph node gets a NodeData record holding a
 * three-dimensional position, a heat value that scales its step, and group links through parent,
 * children and kind. The force methods sum spring forces along edges, repulsion from the first
 * processedNodeCount entries of tester, a pull toward the gravity point and a random shake into a
 * ForceVector. moveNode then shifts the node by its heat along that vector and adds the shift to
 * gravity, and updateHeat raises or lowers the heat from the cosine between successive moves.
 * Children of kind-3 groups hold positions relative to their parent, so every distance to them
 * adds the parent's position, and writeBackPositions makes them absolute before copying x and y
 * into the layout. GroupNodeStage wraps the core run in a mode chosen by preferredEdgeLength, and
 * restoreSubgraphs and cleanUp drop the per-run state.
 */
using System;

namespace M{ 

public class Brj : M.Iy
	{
		/// <summary>
		/// Exponent selector read by addEdgeForces and the stamp-aware addNodeRepulsion: 0, 1 and 2
		/// make the repulsion fall off with distance, distance squared and distance cubed.
		/// </summary>
		public virtual int repulsion
		{
			get
			{
				return repulsion_Renamed;
			}
			set
			{
				// The range check runs before the narrowing cast, so the stored sbyte holds only
				// 0, 1 or 2; for example 3 throws rather than being stored.
				if (value > 2 || value < 0)
				{
					throw new System.ArgumentException("Repulsion must lie within [0,2]");
				}
				this.repulsion_Renamed = (sbyte) value;
			}
		}

		/// <summary>
		/// Exponent selector for the attraction term in addEdgeForces: 0, 1 and 2 multiply
		/// edgeAttraction by distance, distance squared and distance cubed.
		/// </summary>
		public virtual int attraction
		{
			get
			{
				return attraction_Renamed;
			}
			set
			{
				if (value > 2 || value < 0)
				{
					throw new System.ArgumentException("Attraction must lie within [0,2]");
				}
				this.attraction_Renamed = (sbyte) value;
			}
		}

		/// <summary>
		/// Only GroupNodeStage reads this value, in mode 2, where it goes into the WVL it builds;
		/// the default is a new vF.
		/// </summary>
		public virtual vS configuration
		{
			get
			{
				return configuration_Renamed;
			}
			set
			{
				this.configuration_Renamed = value;
			}
		}
		
		/// <summary>
		/// Backed by minDistance, which InitBlock sets to 0.2.
		/// </summary>
		public virtual double spacing
		{
			get			
			{
				return this.minDistance;
			}
			
			set
			{
				// The negated form also rejects NaN, because every comparison with NaN is false.
				if (!(value >= 0.0 && value <= 1.0))
					throw new System.ArgumentException(value + " not in [0,1]");
				this.minDistance = value;
			}
		}

		/// <summary>
		/// Mode read by GroupNodeStage each time it runs; the values 0, 1 and 2 choose how group
		/// graphs reach the core layout.
		/// </summary>
		public virtual Bej preferredEdgeLength
		{
			get
			{
				return (Bej) preferredEdgeLength_Renamed;
			}
			set
			{
				// Accepts Bej.D, Bej.B or any value whose sbyte cast is 0, and throws
				// ArgumentException for anything else.
				if (value == Bej.D || value == Bej.B || (sbyte) value == 0)
				{
					preferredEdgeLength_Renamed = (sbyte) value;
				}
				else
				{
					throw new System.ArgumentException(MS.c((sbyte) value, '\u032D', '\u0367'));
				}
			}
		}

		/// <summary>
		/// Backed by organicDefaultCharge, which InitBlock sets to 0.65.
		/// </summary>
		public virtual double chargeConstant
		{
			get
			{
				return organicDefaultCharge;
			}
			
			set
			{
				organicDefaultCharge = value;
			}
		}

		public virtual double coolingFactor
		{
			get
			{
				return coolingFactor_Renamed;
			}
			set
			{
				coolingFactor_Renamed = value;
			}
		}

		public virtual bool fixGroupNodes
		{
			get
			{
				return fixGroupNodes_Renamed;
			}
			set
			{
				fixGroupNodes_Renamed = value;
			}
		}

		public virtual bool useRandomization
		{
			get
			{
				return organicIsUseRandomization;
			}
			set
			{
				organicIsUseRandomization = value;
			}
		}

		public virtual double fixedNodeDistance
		{
			get
			{
				return fixedNodeDistance_Renamed;
			}
			set
			{
				fixedNodeDistance_Renamed = value;
			}
		}

		/// <summary>
		/// Read-only. When the stored style is 1, updateHeat decays the heat of free nodes, and
		/// calcPreferredEdgeLength derives lengths from the current node positions.
		/// </summary>
		public virtual Bey style
		{
			get
			{
				return (Bey) organicStyle;
			}
		}

		/// <summary>
		/// Stored as an sbyte; InitBlock sets the default to 1.
		/// </summary>
		public virtual Bep nodeDisplacement
		{
			get
			{
				return (Bep) nodeDisplacementStrategy;
			}
			
			set
			{
				nodeDisplacementStrategy = (sbyte) value;
			}
		}

		/// <summary>
		/// Defaults to 30000, set both by the field initializer and by InitBlock.
		/// </summary>
		public virtual long timeLimit
		{
			get
			{
				return timeLimit_Renamed;
			}
			
			set
			{
				timeLimit_Renamed = value;
			}
		}

		/// <summary>
		/// Reads and writes organicMaxCoolingTemperature, whose default from InitBlock is 3.
		/// </summary>
		public virtual double sacredCircleDistance
		{
			get
			{
				return organicMaxCoolingTemperature;
			}
			
			set
			{
				organicMaxCoolingTemperature = value;
			}
		}

		/// <summary>
		/// The setter writes organicDefaultEdgeLength, the base length used by
		/// calcPreferredEdgeLength, calcSacredCircleDistance and updateGroupRadius; the getter
		/// returns that value passed through re.JF.
		/// </summary>
		public virtual int sacredCircleRadius
		{
			get
			{
				return re.JF(organicDefaultEdgeLength);
			}
			
			set
			{
				organicDefaultEdgeLength = value;
			}
		}

		/// <summary>
		/// Reads and writes isSacredCircleEnabled_Renamed. When it is set, the force methods
		/// measure gaps as centre distance minus both radii, and they skip or strongly repel
		/// overlapping pairs.
		/// </summary>
		public virtual bool randomizationEnabled
		{
			get
			{
				return isSacredCircleEnabled_Renamed;
			}
			
			set
			{
				isSacredCircleEnabled_Renamed = value;
			}
		}

		public Brj()
		{
			InitBlock();
			// The stage keeps a reference to this layouter and reads preferredEdgeLength and
			// configuration only when it runs, so setter calls made after construction still take
			// effect.
			base.S(new Brj.GroupNodeStage(this));
			this.a = false;
			((KS) this.K).N = (KF) 1;
		}
		
		/// <summary>
		/// Accepts every rH, null included, without inspecting it.
		/// </summary>
		public override bool oX(rH d)
		{
			return true;
		}
		
		/// <summary>
		/// Adapts a node's step size from the cosine between the new force v and the last move that
		/// moveNode recorded. When the last and current cosines share a sign, the heat changes by
		/// 0.45 times the cosine, otherwise by 0.15 times it. For example, heat 1, lastCosine 0.5
		/// and direction 0.8 give 1.36, while direction -0.8 gives 1 - 0.12 = 0.88.
		/// </summary>
		internal virtual void  updateHeat(Brj.NodeData u, Brj.ForceVector v, double objectLength)
		{
			// A zero length on either side would divide by zero in the cosine, so the node's heat
			// and the sums are left untouched.
			if (objectLength != 0 && u.lastLength != 0)
			{
				double direction = (v.x * u.lastX + v.y * u.lastY + v.z * u.lastZ) / (objectLength * u.lastLength);
				
				// The node's old share is removed from the running sum and the sum of squares
				// before the update and added back after it, so additionForce and totalForce
				// follow all heats without a rescan.
				totalForce -= u.heat * u.heat;
				additionForce -= u.heat;
				if (u.lastCosine * direction > 0)
				{
					u.heat += direction * 0.45;
				}
				else
				{
					u.heat += direction * 0.15;
				}
				
				// Clamps the heat to [0.1, maximumHeat] before any style decay.
				if (u.heat > maximumHeat)
				{
					u.heat = maximumHeat;
				}
				else if (u.heat < 0.1)
				{
					u.heat = 0.1;
				}
				
				// Under style 1, free nodes cool by 6.6 percent per level step: level 0 multiplies
				// by 0.934 and level 2 by 0.802. This runs after the clamp, so the heat can end up
				// below 0.1.
				if (organicStyle == 1 && !u.pinned)
				{
					u.heat *= 1 - 0.066 * (u.level + 1);
				}
				
				additionForce += u.heat;
				totalForce += u.heat * u.heat;
				// Kept for the sign comparison on the next call.
				u.lastCosine = direction;
			}
		}
		
		/// <summary>
		/// Moves the node by heat units along v: each component is scaled by heat / length, with
		/// length taken as the norm of v. For example, v = (3, 4, 0), length 5 and heat 2 move the
		/// node by (1.2, 1.6, 0). A length that is not positive leaves everything unchanged.
		/// </summary>
		internal virtual void  moveNode(Brj.NodeData u, Brj.ForceVector v, double length)
		{
			if (length > 0)
			{
				double tempCool = u.heat / length;
				
				double t1 = v.x * tempCool;
				u.posX += t1;
				// The same shift goes into gravity, so the point that addGravity and
				// addVerticalGravity pull toward follows the moved node without a pass over all
				// nodes.
				gravity.x += t1;
				
				double t2 = v.y * tempCool;
				u.posY += t2;
				gravity.y += t2;
				
				double t3 = v.z * tempCool;
				u.posZ += t3;
				gravity.z += t3;
				
				// Direction and length are stored for the cosine in the next updateHeat call.
				u.lastLength = length;
				u.lastX = v.x;
				u.lastY = v.y;
				u.lastZ = v.z;
			}
		}

		/// <summary>
		/// Drops only the layout, node-data and per-edge arrays; the other per-run fields are
		/// cleared by restoreSubgraphs.
		/// </summary>
		public virtual void  cleanUp()
		{
			meOriginalLayout = null;
			tester = null;
			chargeArray = null;
			edgeRepulsion = null;
			edgeAttraction = null;
		}
		
		private double calcPreferredEdgeLength(Bz edge)
		{
			// The default is kept unless the EdgeLengthDpKey data exists and gives this edge a
			// positive value, so zero or negative entries fall back to organicDefaultEdgeLength.
			double edgeLength = this.organicDefaultEdgeLength;
			Bx intData = meOriginalLayout.gJ(Brj.EdgeLengthDpKey);
			if ((intData != null) && (intData.r(edge) > 0))
			{
				edgeLength = intData.r(edge);
			}
			// Under style 1, edges with neither endpoint in the sphere-of-action set take their
			// length from the current x and y gaps of the endpoints, scaled by 0.95 with 1 added.
			// In radius mode both radii are then subtracted before the result goes through
			// rF.ur.ux.M with 1.
			if (organicStyle == 1)
			{
				Bx sphereNodes = meOriginalLayout.gJ(Brj.SphereOfActionNodesDpKey);
				if (!sphereNodes.z(edge.R) && !sphereNodes.z(edge.m))
				{
					double x = meOriginalLayout.N(edge.R) - meOriginalLayout.N(edge.m);
					double h = meOriginalLayout.S(edge.R) - meOriginalLayout.S(edge.m);
					edgeLength = pI.B(x * x + h * h, 'Ȱ', 578) * 0.95 + 1;
					if (isSacredCircleEnabled_Renamed)
					{
						edgeLength -= (tester[edge.R.a].radius + tester[edge.m.a].radius);
						edgeLength = rF.ur.ux.M(1d, edgeLength, 815, 'ͽ');
					}
				}
			}
			
			return edgeLength;
		}
		
		/// <summary>
		/// Mutable accumulator. Force methods add into it, except addRandomShake, which assigns its
		/// components.
		/// </summary>
		internal sealed class ForceVector
		{
			internal double x;
			internal double y;
			internal double z;
		}

		/// <summary>
		/// Lookup keys for graph data: nodes placed by extendSphereOfAction and checked by
		/// calcPreferredEdgeLength, optional per-edge lengths, and the group-node map that
		/// GroupNodeStage registers in mode 1.
		/// </summary>
		public static readonly System.Object SphereOfActionNodesDpKey = "SPHERE_OF_ACTION_NODES";
		public static readonly System.Object EdgeLengthDpKey = "OrganicLayouter.EDGE_LENGTH_DATA";
		public static readonly System.Object FixedGroupNodesDpKey = "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";
		
		private sbyte nodeDisplacementStrategy;
		private sbyte organicStyle;
		private double organicDefaultCharge;
		private double coolingFactor_Renamed;
		private double forceFactor;
		private double organicDefaultEdgeLength;
		/// <summary>
		/// Running sum of all node heats, kept up to date by updateHeat.
		/// </summary>
		private double additionForce;
		/// <summary>
		/// Running sum of squared heats; addVerticalGravity divides by it.
		/// </summary>
		private double totalForce;
		/// <summary>
		/// Accumulates every shift made by moveNode; its components divided by chargeArray.Length
		/// give the point the gravity methods pull toward.
		/// </summary>
		private Brj.ForceVector gravity;
		/// <summary>
		/// Upper clamp for heat in updateHeat.
		/// </summary>
		private double maximumHeat;
		private double organicMaxCoolingTemperature;
		private bool isSacredCircleEnabled_Renamed;
		private rH meOriginalLayout;
		/// <summary>
		/// NodeData indexed by each node's a field; the repulsion methods scan only its first
		/// processedNodeCount entries.
		/// </summary>
		private Brj.NodeData[] tester;
		private int processedNodeCount;
		/// <summary>
		/// Pool that pickRandomNode reorders; its length is the node count in the gravity methods.
		/// </summary>
		private Brj.NodeData[] chargeArray;
		/// <summary>
		/// Source of the values from Mu and U used by pickRandomNode and addRandomShake.
		/// </summary>
		private KG cog;
		private bool organicIsFixedGroupNodesIntegrity;
		
		private long timeLimit_Renamed = 30000;
		
		private double fixedNodeDistance_Renamed;
		/// <summary>
		/// Strength of addGravity; zero turns that pull off.
		/// </summary>
		private double chargeX;
		private BO nodeMap;
		private double attractionConstant;
		private double repulsionConstant;
		/// <summary>
		/// Per-edge spring coefficients indexed by edge.x, read by addEdgeForces.
		/// </summary>
		private double[] edgeAttraction;
		private double[] edgeRepulsion;
		private bool organicIsUseRandomization;
		private bool fixGroupNodes_Renamed;
		private sbyte attraction_Renamed = 1;
		private sbyte repulsion_Renamed = 1;
		private int sacredCircleRadius_Renamed = 1000;
		/// <summary>
		/// Group hierarchy. Its G and K lists supply the group-internal edges of kind-3 nodes, and
		/// restoreSubgraphs calls O on it and clears it.
		/// </summary>
		private FH edgeBasedDataStructure;
		private rI nodeSubgraph;
		private rI remNodesSubgraph;
		private rx cir_Renamed;
		/// <summary>
		/// Per-edge phase code indexed by edge.x. A null array means no phases, so every edge uses
		/// the plain attraction and repulsion rules.
		/// </summary>
		private sbyte[] phaseArray;
		/// <summary>
		/// Coefficient for phase-3 edges and for edges internal to kind-3 groups.
		/// </summary>
		private double cot_Renamed;
		private double tNodeDistance = 0;
		/// <summary>
		/// Exponents for group-internal and phase-1 forces; all three start at 1.
		/// </summary>
		private int numberOfNodesInGroupSubGraph = 1;
		private int numberOfNodesSubgraph = 1;
		private int numberOfRemainingNodes = 1;
		private vS configuration_Renamed = new vF();
		private double minDistance;
		private int[] order;
		private sbyte preferredEdgeLength_Renamed;

		/// <summary>
		/// Reapplies the defaults after the field initializers; the constructor calls it before
		/// installing the stage.
		/// </summary>
		private void  InitBlock()
		{
			organicDefaultCharge = 0.65;
			organicDefaultEdgeLength = 80;
			organicMaxCoolingTemperature = 3;
			isSacredCircleEnabled_Renamed = true;
			organicIsFixedGroupNodesIntegrity = true;
			timeLimit_Renamed = 30000;
			nodeDisplacementStrategy = 1;
			sacredCircleRadius_Renamed = 1000;
			repulsion_Renamed = 1;
			attraction_Renamed = 1;
			numberOfNodesInGroupSubGraph = 1;
			numberOfNodesSubgraph = 1;
			numberOfRemainingNodes = 1;
			minDistance = 0.2;
			coolingFactor_Renamed = rF.ur.ux.M(0.1, 1d, 257, 'œ');
		}

		/// <summary>
		/// Computes a group's radius bottom-up. Children for which graph.j holds, whose own graph.i
		/// list is not flagged m and whose kind is not 3, get their value computed recursively and
		/// stored as both weight and radius; other children contribute their current radius.
		/// </summary>
		private double calcSacredCircleDistance(FH graph, rF groupNode)
		{
			rr children = graph.i(groupNode);
			double distance = 0;
			for (Bn y = children.I; y != null; y = y.M())
			{
				rF s = (rF) y.a;
				Brj.NodeData s0 = tester[s.a];
				double radius;
				if (graph.j(s) && !graph.i(s).m && s0.kind != 3)
				{
					radius = calcSacredCircleDistance(graph, s);
					s0.weight = radius;
					s0.radius = radius;
				}
				else
				{
					radius = tester[s.a].radius;
				}
				// Each child adds three times its radius squared. With no children the sum stays 0
				// and the final product is 0, so the result reduces to pI.B of 0 halved plus
				// organicDefaultEdgeLength.
				distance += radius * radius * 3;
			}
			
			// Dividing by the child count plus one keeps a group with no children from dividing by
			// zero.
			double average = distance / (children.l + 1);
			average = square(pI.B(average, 'e', 23) + organicDefaultEdgeLength * 0.9);
			return pI.B(average * children.l, '\u009A', 232) * 0.5 + organicDefaultEdgeLength;
		}
		
		private void  restoreSubgraphs()
		{
			if (nodeSubgraph != null)
			{
				// Every edge of nodeSubgraph for which meOriginalLayout.gy holds is passed to V.
				for (int d = 0; d < nodeSubgraph.l; ++d)
				{
					Bz l = (Bz) nodeSubgraph.B(d);
					if (meOriginalLayout.gy(l))
					{
						meOriginalLayout.V(l);
					}
				}
			}
			if (remNodesSubgraph != null)
			{
				for (int q = 0; q < remNodesSubgraph.l; ++q)
				{
					Bz y = (Bz) remNodesSubgraph.B(q);
					meOriginalLayout.gs(y);
					SK z = meOriginalLayout.gk(y);
					// Each point of a remaining edge is moved by the offset between the BS that
					// meOriginalLayout.i gives for the parent group node and the BS stored for it
					// in cir_Renamed. For example, (40, 25) against (10, 10) moves every point by
					// (30, 15).
					if (z.MM() > 0)
					{
						rF aa = tester[y.R.a].parent.node;
						BS ab = meOriginalLayout.i(aa);
						BS ac = (BS) cir_Renamed.gn(aa);
						double ad = ab.ax - ac.ax;
						double ae = ab.ay - ac.ay;
						for (int af = 0; af < z.MM(); ++af)
						{
							BS ag = z.MB(af);
							z.g(af, ag.ax + ad, ag.ay + ae);
						}
					}
				}
			}
			
			// A tS with GroupNodeConfiguration runs over the layout before the per-run subgraph,
			// order and phase state is released.
			new tS(null, new Brj.GroupNodeConfiguration()).gr(meOriginalLayout);
			nodeSubgraph = null;
			order = null;
			phaseArray = null;
			if (edgeBasedDataStructure != null)
			{
				edgeBasedDataStructure.O();
				edgeBasedDataStructure = null;
			}
			remNodesSubgraph = null;
		}
		
		/// <summary>
		/// Places the sphere-of-action nodes, starting from those that have a neighbour outside the
		/// set. A breadth-first pass moves each reached node to the average position of its
		/// neighbours that are outside the set or already placed.
		/// </summary>
		private void  extendSphereOfAction()
		{
			BM nr = new BM();
			rS edgemap = meOriginalLayout.Mr();
			
			// Two distinct sentinels mark a node in edgemap as queued (tempval) or placed
			// (fixpoints); the checks compare by reference.
			object tempval = new object();
			object fixpoints = new object();
			
			Bx nodes = meOriginalLayout.gJ(SphereOfActionNodesDpKey);
			rG ne = meOriginalLayout.Mg();
			// Seeds the queue with set members next to a node outside the set; the null check
			// keeps any node from being queued twice.
			while (ne.I)
			{
				rF s = ne.a;
				if (!nodes.z(s))
				{
					for (rG cab = s.x(); cab.I; cab.X())
					{
						rF d = cab.a;
						if (nodes.z(d) && edgemap.I(d) == null)
						{
							edgemap.E(d, tempval);
							nr.x(d);
						}
					}
				}
				ne.X();
			}
			
			while (!nr.m)
			{
				rF current = (rF) nr.m();
				// The sums are ints, so every addition truncates. For example, x positions 10.7
				// and 20.6 give 10 and then 30, and integer division by 2 places the node at 15.
				int centerX = 0;
				int centerY = 0;
				int counter = 0;
				
				for (rG vw = current.x(); vw.I; vw.X())
				{
					rF d = vw.a;
					if (edgemap.I(d) == null && nodes.z(d))
					{
						edgemap.E(d, tempval);
						nr.x(d);
					}
					// Neighbours that are only queued do not count toward the average; outside
					// nodes and nodes already marked with fixpoints do.
					if (!nodes.z(d) || edgemap.I(d) == fixpoints)
					{
						centerX = (int) (centerX + tester[d.a].posX);
						centerY = (int) (centerY + tester[d.a].posY);
						counter++;
					}
				}
				
				// A node with no counted neighbour keeps its position but is still marked as
				// placed, so later nodes can use it.
				if (counter > 0)
				{ 
					tester[current.a].posX = centerX / counter;
					tester[current.a].posY = centerY / counter;
				}
				edgemap.E(current, fixpoints);
			}
			
			meOriginalLayout.NC(edgemap);
		}
		
		/// <summary>
		/// Swaps the entry at the index returned by cog.Mu(hh + 1) into slot hh and returns it. hh
		/// walks down from the end as l rises and wraps every chargeArray.Length calls: with length
		/// 5, l = 0 gives hh 4, l = 1 gives hh 3, and l = 5 gives hh 4 again. chargeArray must be
		/// non-empty, because l % kof divides by its length.
		/// </summary>
		private Brj.NodeData pickRandomNode(int l)
		{
			int kof = chargeArray.Length;
			int hh = kof - l % kof - 1;
			int zz = cog.Mu(hh + 1);
			Brj.NodeData t = chargeArray[zz];
			chargeArray[zz] = chargeArray[hh];
			chargeArray[hh] = t;
			return t;
		}

        /// <summary>
        /// Stamp counter. Each addEdgeForces or addAttractionForces call takes a fresh value and
        /// stamps the partners it visits, so the later repulsion pass for the same node can skip
        /// them.
        /// </summary>
        private int currentTreeIndexType1 = 0;

		/// <summary>
		/// Sums spring forces on d into l. For a kind-3 group it first handles the edges from the
		/// group's G and K lists, measuring from d's position plus the inner child's relative
		/// position. It then walks both incident edge chains of d.node. Every neighbour it reaches
		/// gets the current stamp, which leaves that neighbour out of addNodeRepulsion for the same
		/// node.
		/// </summary>
		private void  addEdgeForces(Brj.NodeData d, Brj.ForceVector l)
        {   
			double forceX = 0, forceY = 0, forceZ = 0;
			++currentTreeIndexType1;
			d.stamp = currentTreeIndexType1;
			double groupFactor = 0;
			// groupFactor stays 0 unless d has children and a positive weight, so phase-1 edges of
			// other nodes give no force.
			if (d.children != null && d.weight > 0)
			{
				groupFactor = BGB.v(d.extent / d.weight, 3d, 654, 646) * tNodeDistance;
			}
			bool noPhases = phaseArray == null;
			
			if (d.kind == 3)
			{
				for (Bn current = ((BM) edgeBasedDataStructure.G(d.node)).I; current != null; current = current.M())
				{
					Bz edge = (Bz) current.a;
					Brj.NodeData outer = tester[edge.R.a];
					Brj.NodeData inner = tester[edge.m.a];
					inner.stamp = currentTreeIndexType1;
					double differenceX, differenceY, differenceZ;
					if (outer.parent != null && outer.parent.kind == 3)
					{
						differenceX = outer.parent.posX + outer.posX - (d.posX + inner.posX);
						differenceY = outer.parent.posY + outer.posY - (d.posY + inner.posY);
						differenceZ = outer.parent.posZ + outer.posZ - (d.posZ + inner.posZ);
					}
					else
					{
						differenceX = outer.posX - (d.posX + inner.posX);
						differenceY = outer.posY - (d.posY + inner.posY);
						differenceZ = outer.posZ - (d.posZ + inner.posZ);
					}
					double normSquare = differenceX * differenceX + differenceY * differenceY + differenceZ * differenceZ;
					double factor;
					// Without radii the factor comes from the squared norm. With radii, pairs
					// whose gap is at most zero are skipped, and the factor is divided by the
					// centre distance so that the difference vector acts as a direction.
					if (!isSacredCircleEnabled_Renamed)
					{
						factor = cot_Renamed * BGB.v(normSquare, numberOfNodesInGroupSubGraph * 0.5, 574, 566);
					}
					else
					{
						double length = pI.B(normSquare, '\u0358', 810);
						double difference = length - (outer.radius + inner.radius);
						if (difference <= 0)
						{
							continue;
						}
						factor = cot_Renamed * BGB.v(difference, numberOfNodesInGroupSubGraph + 1, 920, 912) / length;
					}
					forceX += differenceX * factor;
					forceY += differenceY * factor;
					forceZ += differenceZ * factor;
				}
				
				for (Bn current = ((BM) edgeBasedDataStructure.K(d.node)).I; current != null; current = current.M())
				{
					Bz edge = (Bz) current.a;
					Brj.NodeData outer = tester[edge.m.a];
					Brj.NodeData inner = tester[edge.R.a];
					inner.stamp = currentTreeIndexType1;
					double differenceX, differenceY, differenceZ;
					if (outer.parent != null && outer.parent.kind == 3)
					{
						differenceX = outer.parent.posX + outer.posX - (d.posX + inner.posX);
						differenceY = outer.parent.posY + outer.posY - (d.posY + inner.posY);
						differenceZ = outer.parent.posZ + outer.posZ - (d.posZ + inner.posZ);
					}
					else
					{
						differenceX = outer.posX - (d.posX + inner.posX);
						differenceY = outer.posY - (d.posY + inner.posY);
						differenceZ = outer.posZ - (d.posZ + inner.posZ);
					}
					double normSquare = differenceX * differenceX + differenceY * differenceY + differenceZ * differenceZ;
					double factor;
					if (!isSacredCircleEnabled_Renamed)
					{
						factor = cot_Renamed * BGB.v(normSquare, numberOfNodesInGroupSubGraph * 0.5, 498, 506);
					}
					else
					{
						double length = pI.B(normSquare, 'ǲ', 384);
						double difference = length - (outer.radius + inner.radius);
						if (difference <= 0)
						{
							continue;
						}
						factor = cot_Renamed * BGB.v(difference, numberOfNodesInGroupSubGraph + 1, 952, 944) / length;
					}
					forceX += differenceX * factor;
					forceY += differenceY * factor;
					forceZ += differenceZ * factor;
				}
			}
			
			for (Bz edge = d.node.m; edge != null; edge = edge.u)
			{
				Brj.NodeData other = tester[edge.R.a];
				other.stamp = currentTreeIndexType1;
				Brj.NodeData parent = other.parent;
				double differenceX, differenceY, differenceZ;
				if (parent != null && parent.kind == 3)
				{
					differenceX = parent.posX + other.posX - d.posX;
					differenceY = parent.posY + other.posY - d.posY;
					differenceZ = parent.posZ + other.posZ - d.posZ;
				}
				else
				{
					differenceX = other.posX - d.posX;
					differenceY = other.posY - d.posY;
					differenceZ = other.posZ - d.posZ;
				}
				double normSquare = differenceX * differenceX + differenceY * differenceY + differenceZ * differenceZ;
				double force;
				double length = System.Math.Sqrt(normSquare);
				// Coincident endpoints are skipped, because the force is divided by length below.
				if (length == 0)
				{
					continue;
				}
				double distance = isSacredCircleEnabled_Renamed ? rF.ur.ux.M(1e-06, length - (d.radius + other.radius), 759, 'ʥ') : length;
				
				// Phase 1 pulls with groupFactor, 2 ignores the edge, and 3 uses cot_Renamed minus
				// the usual repulsion; any other nonzero code adds nothing. Code 0, or no phase
				// array, falls through to the configured exponents.
				if (!noPhases && phaseArray[edge.x] != 0)
				{
					switch (phaseArray[edge.x])
					{
						case 1:
							force = groupFactor * BGB.v(length, numberOfRemainingNodes + 1, 988, 980);
							break;
						case 2:
							continue;
						case 3:
							force = cot_Renamed * BGB.v(length, numberOfNodesInGroupSubGraph + 1, 968, 960);
							switch (repulsion_Renamed)
							{
								case 0:  force -= edgeRepulsion[edge.x] / distance; break;
								case 1:  force -= edgeRepulsion[edge.x] / (distance * distance); break;
								case 2:  force -= edgeRepulsion[edge.x] / (distance * distance * distance); break;
								default: force -= edgeRepulsion[edge.x] / BGB.v(distance, repulsion_Renamed + 1, 761, 753); break;
							}
							break;
						default:
							force = 0;
							break;
					}
				}
				else
				{
					// The net force is attraction minus repulsion. For example, attraction 1,
					// repulsion 1, distance 2, edgeAttraction 0.5 and edgeRepulsion 4 give 2·2·0.5
					// - 4/4 = 1, and a negative result pushes the nodes apart.
					switch (attraction_Renamed)
					{
						case 0:  force = distance * edgeAttraction[edge.x]; break;
						case 1:  force = distance * distance * edgeAttraction[edge.x]; break;
						case 2:  force = distance * distance * distance * edgeAttraction[edge.x]; break;
						default: force = BGB.v(distance, attraction_Renamed + 1, 1012, 1020) * edgeAttraction[edge.x]; break;
					}
					switch (repulsion_Renamed)
					{
						case 0:  force -= edgeRepulsion[edge.x] / distance; break;
						case 1:  force -= edgeRepulsion[edge.x] / (distance * distance); break;
						case 2:  force -= edgeRepulsion[edge.x] / (distance * distance * distance); break;
						default: force -= edgeRepulsion[edge.x] / BGB.v(distance, repulsion_Renamed + 1, 250, 242); break;
					}
				}
				// Dividing by length turns difference times force into a vector whose size is the
				// force.
				force /= length;
				forceX += differenceX * force;
				forceY += differenceY * force;
				forceZ += differenceZ * force;
			}
			
			// Mirrors the loop above for the other chain, where the neighbour is edge.m. In phase
			// 1 the factor comes from the neighbour's extent and weight rather than from
			// groupFactor.
			for (Bz edge = d.node.l; edge != null; edge = edge.p)
			{
				Brj.NodeData other = tester[edge.m.a];
				other.stamp = currentTreeIndexType1;
				Brj.NodeData parent = other.parent;
				double differenceX, differenceY, differenceZ;
				if (parent != null && parent.kind == 3)
				{
					differenceX = parent.posX + other.posX - d.posX;
					differenceY = parent.posY + other.posY - d.posY;
					differenceZ = parent.posZ + other.posZ - d.posZ;
				}
				else
				{
					differenceX = other.posX - d.posX;
					differenceY = other.posY - d.posY;
					differenceZ = other.posZ - d.posZ;
				}
				double normSquare = differenceX * differenceX + differenceY * differenceY + differenceZ * differenceZ;
				double force;
				double length = pI.B(normSquare, 'ĸ', 330);
				if (length == 0)
				{
					continue;
				}
				double distance = isSacredCircleEnabled_Renamed ? rF.ur.ux.M(1e-06, length - (d.radius + other.radius), 936, 'Ϻ') : length;
				
				if (!noPhases && phaseArray[edge.x] != 0)
				{
					switch (phaseArray[edge.x])
					{
						case 1:
							double factor = BGB.v(other.extent / other.weight, 3d, 642, 650) * tNodeDistance;
							force = factor * BGB.v(length, numberOfRemainingNodes + 1, 592, 600);
							break;
						case 3:
							force = cot_Renamed * BGB.v(length, numberOfNodesInGroupSubGraph + 1, 351, 343);
							switch (repulsion_Renamed)
							{
								case 0:  force -= edgeRepulsion[edge.x] / distance; break;
								case 1:  force -= edgeRepulsion[edge.x] / (distance * distance); break;
								case 2:  force -= edgeRepulsion[edge.x] / (distance * distance * distance); break;
								default: force -= edgeRepulsion[edge.x] / BGB.v(distance, repulsion_Renamed + 1, 416, 424); break;
							}
							break;
						case 2:
							continue;
						default:
							force = 0;
							break;
					}
				}
				else
				{
					switch (attraction_Renamed)
					{
						case 0:  force = distance * edgeAttraction[edge.x]; break;
						case 1:  force = distance * distance * edgeAttraction[edge.x]; break;
						case 2:  force = distance * distance * distance * edgeAttraction[edge.x]; break;
						default: force = BGB.v(distance, attraction_Renamed + 1, 69, 77) * edgeAttraction[edge.x]; break;
					}
					switch (repulsion_Renamed)
					{
						case 0:  force -= edgeRepulsion[edge.x] / distance; break;
						case 1:  force -= edgeRepulsion[edge.x] / (distance * distance); break;
						case 2:  force -= edgeRepulsion[edge.x] / (distance * distance * distance); break;
						default: force -= edgeRepulsion[edge.x] / BGB.v(distance, repulsion_Renamed + 1, 305, 313); break;
					}
				}
				force /= length;
				forceX += differenceX * force;
				forceY += differenceY * force;
				forceZ += differenceZ * force;
			}
			
			l.x += forceX;
			l.y += forceY;
			l.z += forceZ;
		}
		
        /// <summary>
        /// For a kind-3 group, each child is moved to absolute coordinates by adding the group
        /// position, takes the group's stamp, is repelled and is then restored, and finally the
        /// group itself is repelled. Each restore must follow its call, because the rest of the
        /// code reads children as relative positions.
        /// </summary>
        private void addRepulsionForces(Brj.NodeData current, Brj.ForceVector touchedNode)
        {
            Brj.NodeData selected = current;
            if (selected != null && selected.kind == 3)
            {
                Bn z = selected.children.I; 
                while (z != null)
                {
                    Brj.NodeData selectedData = tester[((rF)z.a).a];
                    double temp1 = selectedData.posX;
                    double temp2 = selectedData.posY;
                    double temp3 = selectedData.posZ;
                    selectedData.posX += selected.posX;
                    selectedData.posY += selected.posY;
                    selectedData.posZ += selected.posZ;
                    selectedData.stamp = current.stamp;
                    addNodeRepulsion(selectedData, touchedNode);
                    selectedData.posX = temp1;
                    selectedData.posY = temp2;
                    selectedData.posZ = temp3;
                    z = z.M();
                }
            }
            addNodeRepulsion(current, touchedNode);
        }

		/// <summary>
		/// Adds repulsion from the first processedNodeCount entries of tester onto l. It skips
		/// entries stamped like l (l itself and its partners from the last edge-force call),
		/// children of l, siblings in l's kind-3 group, and coincident nodes.
		/// </summary>
		private void  addNodeRepulsion(Brj.NodeData l, Brj.ForceVector q)
		{
			double forceX = 0, forceY = 0, forceZ = 0;
			for (int z = processedNodeCount - 1; z >= 0; --z)
			{
				Brj.NodeData a = tester[z];
				if (a.stamp == l.stamp)
				{
					continue;
				}
				
				Brj.NodeData parent = a.parent;
				double differenceX, differenceY, differenceZ;
				if (parent != null && parent.kind == 3)
				{
					if (parent == l || parent == l.parent)
					{
						continue;
					}
					differenceX = l.posX - (parent.posX + a.posX);
					differenceY = l.posY - (parent.posY + a.posY);
					differenceZ = l.posZ - (parent.posZ + a.posZ);
				}
				else
				{
					differenceX = l.posX - a.posX;
					differenceY = l.posY - a.posY;
					differenceZ = l.posZ - a.posZ;
				}
				double normSquare = differenceX * differenceX + differenceY * differenceY + differenceZ * differenceZ;
				
				if (normSquare == 0)
				{
					continue;
				}
				
				double length = pI.B(normSquare, 'ɷ', 517);
				double distance = length;
				if (isSacredCircleEnabled_Renamed)
				{
					distance = rF.ur.ux.M(1e-06, length - (l.radius + a.radius), 843, '\u0319');
				}
				
				double force;
				switch (repulsion_Renamed)
				{
					// The extra division by length makes the difference vector a unit direction.
					// For example, repulsion 1, repulsionConstant 8 and length and distance 2 give
					// 8/(2·2·2) = 1, a push of size 2.
					case 0:  force = repulsionConstant / (distance * length); break;

					case 1:  force = repulsionConstant / (distance * distance * length); break;

					case 2:  force = repulsionConstant / (distance * distance * distance * length); break;

                    default: force = repulsionConstant / (BGB.v(distance, repulsion_Renamed + 1, 398, 390) * length); break;
				}
				
				forceX += differenceX * force;
				forceY += differenceY * force;
				forceZ += differenceZ * force;
			}
			q.x += forceX;
			q.y += forceY;
			q.z += forceZ;
		}

		/// <summary>
		/// Variant with an explicit exponent l. It stamps inner children of group edges and
		/// neighbours over phase-1 and phase-2 edges, but not ordinary neighbours, so those are
		/// repelled as well as attracted unless they were stamped earlier.
		/// </summary>
		private void  addAttractionForces(int l, Brj.NodeData otherData, Brj.ForceVector touchedNode)
		{
			double forceX = 0, forceY = 0, forceZ = 0;
			++currentTreeIndexType1;
			otherData.stamp = currentTreeIndexType1;
			double factor = 0;
			// factor is set only for kind-1 nodes; for any other kind, phase-1 edges get weight 0.
			if (otherData.kind == 1)
			{
				factor = BGB.v(otherData.extent / otherData.weight, 3d, 199, 207) * tNodeDistance;
			}
			bool hasPhases = phaseArray != null;
			
			if (otherData.kind == 3)
			{
				for (Bn current = ((BM) edgeBasedDataStructure.G(otherData.node)).I; current != null; current = current.M())
				{
					Bz edge = (Bz) current.a;
					Brj.NodeData outer = tester[edge.R.a];
					Brj.NodeData inner = tester[edge.m.a];
					inner.stamp = currentTreeIndexType1;
					double differenceX, differenceY, differenceZ;
					if (outer.parent != null && outer.parent.kind == 3)
					{
						differenceX = outer.parent.posX + outer.posX - (otherData.posX + inner.posX);
						differenceY = outer.parent.posY + outer.posY - (otherData.posY + inner.posY);
						differenceZ = outer.parent.posZ + outer.posZ - (otherData.posZ + inner.posZ);
					}
					else
					{
						differenceX = outer.posX - (otherData.posX + inner.posX);
						differenceY = outer.posY - (otherData.posY + inner.posY);
						differenceZ = outer.posZ - (otherData.posZ + inner.posZ);
					}
					double normSquare = differenceX * differenceX + differenceY * differenceY + differenceZ * differenceZ;
					double weight;
					if (!isSacredCircleEnabled_Renamed)
					{
						weight = cot_Renamed * BGB.v(normSquare, numberOfNodesInGroupSubGraph * 0.5, 976, 984);
					}
					else
					{
						double length = pI.B(normSquare, 'ʃ', 753);
						double difference = length - (outer.radius + inner.radius);
						if (difference <= 0)
						{
							continue;
						}
						weight = cot_Renamed * System.Math.Pow(difference, numberOfNodesInGroupSubGraph + 1) / length;
					}
					forceX += differenceX * weight;
					forceY += differenceY * weight;
					forceZ += differenceZ * weight;
				}
				
				for (Bn current = ((BM) edgeBasedDataStructure.K(otherData.node)).I; current != null; current = current.M())
				{
					Bz edge = (Bz) current.a;
					Brj.NodeData outer = tester[edge.m.a];
					Brj.NodeData inner = tester[edge.R.a];
					inner.stamp = currentTreeIndexType1;
					double differenceX, differenceY, differenceZ;
					if (outer.parent != null && outer.parent.kind == 3)
					{
						differenceX = outer.parent.posX + outer.posX - (otherData.posX + inner.posX);
						differenceY = outer.parent.posY + outer.posY - (otherData.posY + inner.posY);
						differenceZ = outer.parent.posZ + outer.posZ - (otherData.posZ + inner.posZ);
					}
					else
					{
						differenceX = outer.posX - (otherData.posX + inner.posX);
						differenceY = outer.posY - (otherData.posY + inner.posY);
						differenceZ = outer.posZ - (otherData.posZ + inner.posZ);
					}
					double normSquare = differenceX * differenceX + differenceY * differenceY + differenceZ * differenceZ;
					double weight;
					if (!isSacredCircleEnabled_Renamed)
					{
						weight = cot_Renamed * BGB.v(normSquare, numberOfNodesInGroupSubGraph * 0.5, 320, 328);
					}
					else
					{
						double length = pI.B(normSquare, 'ȫ', 601);
						double difference = length - (outer.radius + inner.radius);
						if (difference <= 0)
						{
							continue;
						}
						weight = cot_Renamed * BGB.v(difference, numberOfNodesInGroupSubGraph + 1, 627, 635) / length;
					}
					forceX += differenceX * weight;
					forceY += differenceY * weight;
					forceZ += differenceZ * weight;
				}
			}
			
			for (Bz edge = otherData.node.m; edge != null; edge = edge.u)
			{
				Brj.NodeData goalNode = tester[edge.R.a];
				Brj.NodeData parent = goalNode.parent;
				double differenceX, differenceY, differenceZ;
				if (parent != null && parent.kind == 3)
				{
					differenceX = parent.posX + goalNode.posX - otherData.posX;
					differenceY = parent.posY + goalNode.posY - otherData.posY;
					differenceZ = parent.posZ + goalNode.posZ - otherData.posZ;
				}
				else
				{
					differenceX = goalNode.posX - otherData.posX;
					differenceY = goalNode.posY - otherData.posY;
					differenceZ = goalNode.posZ - otherData.posZ;
				}
				double normSquare = differenceX * differenceX + differenceY * differenceY + differenceZ * differenceZ;
				double weight;
				
				if (hasPhases && phaseArray[edge.x] != 0)
				{
					switch (phaseArray[edge.x])
					{
						case 1:
							goalNode.stamp = currentTreeIndexType1;
							weight = factor * BGB.v(normSquare, numberOfRemainingNodes * 0.5, 540, 532);
							break;
						case 3:
							if (!isSacredCircleEnabled_Renamed)
							{
								weight = cot_Renamed * BGB.v(normSquare, numberOfNodesInGroupSubGraph * 0.5, 743, 751);
							}
							else
							{
								double length = pI.B(normSquare, 'Α', 995);
								double difference = length - (goalNode.radius + otherData.radius);
								if (!(difference > 0))
								{
									continue;
								}
								weight = cot_Renamed * BGB.v(difference, numberOfNodesInGroupSubGraph + 1, 441, 433) / length;
							}
							break;
						case 2:
							goalNode.stamp = currentTreeIndexType1;
							continue;
						default:
							continue;
					}
				}
				else if (!isSacredCircleEnabled_Renamed)
				{
					// weight scales the raw difference vector, so l = 0 gives a force of
					// attractionConstant times the distance, and l = 2 gives attractionConstant
					// times the distance cubed.
					switch (l)
					{
						case 0:  weight = attractionConstant; break;
						case 1:  weight = attractionConstant * pI.B(normSquare, '\u036F', 797); break;
						case 2:  weight = attractionConstant * normSquare; break;
						default: weight = attractionConstant * BGB.v(normSquare, l * 0.5, 34, 42); break;
					}
				}
				else
				{
					// Only positive gaps attract. For example, with l = 1, difference 5, constant
					// 0.5 and length 10 the weight is 5·5·0.5/10 = 1.25.
					double length = pI.B(normSquare, 'ė', 357);
					double difference = length - (goalNode.radius + otherData.radius);
					if (difference <= 0)
					{
						continue;
					}
					switch (l)
					{
						case 0:  weight = difference * attractionConstant / length; break;
						case 1:  weight = difference * difference * attractionConstant / length; break;
						case 2:  weight = difference * difference * difference * attractionConstant / length; break;
						default: weight = attractionConstant * BGB.v(difference, l + 1, 33, 41) / length; break;
					}
				}
				forceX += differenceX * weight;
				forceY += differenceY * weight;
				forceZ += differenceZ * weight;
			}
			
			// Mirrors the loop above for the other chain, where the neighbour is edge.m. Here the
			// phase-1 weight is built from that neighbour's extent and weight.
			for (Bz edge = otherData.node.l; edge != null; edge = edge.p)
			{
				Brj.NodeData goalNode = tester[edge.m.a];
				Brj.NodeData parent = goalNode.parent;
				double differenceX, differenceY, differenceZ;
				if (parent != null && parent.kind == 3)
				{
					differenceX = parent.posX + goalNode.posX - otherData.posX;
					differenceY = parent.posY + goalNode.posY - otherData.posY;
					differenceZ = parent.posZ + goalNode.posZ - otherData.posZ;
				}
				else
				{
					differenceX = goalNode.posX - otherData.posX;
					differenceY = goalNode.posY - otherData.posY;
					differenceZ = goalNode.posZ - otherData.posZ;
				}
				double normSquare = differenceX * differenceX + differenceY * differenceY + differenceZ * differenceZ;
				double weight;
				
				if (hasPhases && phaseArray[edge.x] != 0)
				{
					switch (phaseArray[edge.x])
					{
						case 1:
							goalNode.stamp = currentTreeIndexType1;
							weight = BGB.v(goalNode.extent / goalNode.weight, 3d, 629, 637) * tNodeDistance * BGB.v(normSquare, numberOfRemainingNodes * 0.5, 953, 945);
							break;
						case 2:
							goalNode.stamp = currentTreeIndexType1;
							continue;
						case 3:
							if (!isSacredCircleEnabled_Renamed)
							{
								weight = cot_Renamed * BGB.v(normSquare, numberOfNodesInGroupSubGraph * 0.5, 485, 493);
							}
							else
							{
								double length = pI.B(normSquare, 'Œ', 288);
								double difference = length - (goalNode.radius + otherData.radius);
								if (!(difference > 0))
								{
									continue;
								}
								weight = cot_Renamed * BGB.v(difference, numberOfNodesInGroupSubGraph + 1, 92, 84) / length;
							}
							break;
						default:
							continue;
					}
				}
				else if (!isSacredCircleEnabled_Renamed)
				{
					switch (l)
					{
						case 0:  weight = attractionConstant; break;
						case 1:  weight = attractionConstant * pI.B(normSquare, 'ŭ', 287); break;
						case 2:  weight = attractionConstant * normSquare; break;
						default: weight = attractionConstant * System.Math.Pow(normSquare, l * 0.5); break;
					}
				}
				else
				{
					double length = pI.B(normSquare, 'P', 34);
					double difference = length - (goalNode.radius + otherData.radius);
					if (difference <= 0)
					{
						continue;
					}
					switch (l)
					{
						case 0:  weight = difference * attractionConstant / length; break;
						case 1:  weight = difference * difference * attractionConstant / length; break;
						case 2:  weight = difference * difference * difference * attractionConstant / length; break;
						default: weight = attractionConstant * BGB.v(difference, l + 1, 301, 293) / length; break;
					}
				}
				forceX += differenceX * weight;
				forceY += differenceY * weight;
				forceZ += differenceZ * weight;
			}
			
			touchedNode.x += forceX;
			touchedNode.y += forceY;
			touchedNode.z += forceZ;
		}
		
		/// <summary>
		/// Same child handling as the other overload, passing the exponent through to the matching
		/// addNodeRepulsion.
		/// </summary>
		private void  addRepulsionForces(int l, Brj.NodeData q, Brj.ForceVector d)
		{
			Brj.NodeData inter = q;
			if (inter != null && inter.kind == 3)
			{
				Bn ar = inter.children.I;
				while (ar != null)
				{
					Brj.NodeData interNode = tester[((rF) ar.a).a];
					double tempX = interNode.posX;
					double tempY = interNode.posY;
					double tempZ = interNode.posZ;
					interNode.posX += inter.posX;
					interNode.posY += inter.posY;
					interNode.posZ += inter.posZ;
					interNode.stamp = q.stamp;
					addNodeRepulsion(l, interNode, d);
					interNode.posX = tempX;
					interNode.posY = tempY;
					interNode.posZ = tempZ;
					ar = ar.M();
				}
			}
			addNodeRepulsion(l, q, d);
		}
		
		private void  addNodeRepulsion(int l, Brj.NodeData a, Brj.ForceVector b)
		{
			double cmp1 = 0, cmp2 = 0, cmp3 = 0;
			// Stamps are compared only when phases exist. Without phases, edge partners are
			// repelled too, and a itself drops out only through the zero-distance test.
			bool checkStamps = phaseArray != null;
			for (int ac1 = processedNodeCount - 1; ac1 >= 0; --ac1)
			{
				Brj.NodeData tempA = tester[ac1];
				if (checkStamps && tempA.stamp == a.stamp)
				{
					continue;
				}
				
				Brj.NodeData parent = tempA.parent;
				double differenceX, differenceY, differenceZ;
				if (parent != null && parent.kind == 3)
				{
					if (parent == a || parent == a.parent)
					{
						continue;
					}
					differenceX = a.posX - (parent.posX + tempA.posX);
					differenceY = a.posY - (parent.posY + tempA.posY);
					differenceZ = a.posZ - (parent.posZ + tempA.posZ);
				}
				else
				{
					differenceX = a.posX - tempA.posX;
					differenceY = a.posY - tempA.posY;
					differenceZ = a.posZ - tempA.posZ;
				}
				
				double normSquare = differenceX * differenceX + differenceY * differenceY + differenceZ * differenceZ;
				
				if (normSquare == 0)
				{
					continue;
				}
				
				double force;
				if (!isSacredCircleEnabled_Renamed)
				{
					switch (l)
					{
						// Without radii, l = 0 divides by normSquare, giving a push of constant
						// over distance, and l = 2 divides by normSquare squared, giving constant
						// over distance cubed.
						case 0:  force = repulsionConstant / normSquare; break;
						case 1:  force = repulsionConstant / (normSquare * pI.B(normSquare, '\u0338', 842)); break;
						case 2:  force = repulsionConstant / (normSquare * normSquare); break;
						default: force = repulsionConstant / BGB.v(normSquare, (l + 2) * 0.5, 961, 969); break;
					}
				}
				else
				{
					double length = pI.B(normSquare, 'λ', 969);
					double difference = length - (a.radius + tempA.radius);
					// Overlapping pairs get a very large fixed push. For example, constant 1 and
					// length 4 give 1/(1e-08·4) = 2.5e7 per unit of difference.
					if (difference <= 0)
					{
						force = repulsionConstant / (1e-08 * length);
					}
					else
					{
						switch (l)
						{
							case 0:  force = repulsionConstant / (difference * length); break;
							case 1:  force = repulsionConstant / (difference * difference * length); break;
							case 2:  force = repulsionConstant / (difference * difference * difference * length); break;
							default: force = repulsionConstant / (BGB.v(difference, l + 1, 89, 81) * length); break;
						}
					}
				}
				
				cmp1 += differenceX * force;
				cmp2 += differenceY * force;
				cmp3 += differenceZ * force;
			}
			b.x += cmp1;
			b.y += cmp2;
			b.z += cmp3;
		}
		
		/// <summary>
		/// Pulls only along z, toward gravity.z averaged over the node count, scaled by that count
		/// over totalForce. For example, gravity.z 50, 10 nodes, posZ 2 and totalForce 20 add (5 -
		/// 2)·10/20 = 1.5; the result depends on totalForce being nonzero.
		/// </summary>
		private void  addVerticalGravity(Brj.NodeData d, Brj.ForceVector l)
		{
		    double z = gravity.z / chargeArray.Length - d.posZ;
			l.z += z * chargeArray.Length / totalForce;
		}
		
		/// <summary>
		/// Linear pull toward the averaged gravity point. For example, gravity.x 100, 4 nodes, posX
		/// 5 and chargeX 0.1 add (25 - 5)·0.1 = 2 to x.
		/// </summary>
		private void  addGravity(Brj.NodeData d, Brj.ForceVector l)
		{
			if (chargeX != 0)
			{
				double dh = gravity.x / chargeArray.Length - d.posX;
				double y = gravity.y / chargeArray.Length - d.posY;
				double q = gravity.z / chargeArray.Length - d.posZ;
				l.x += dh * chargeX;
				l.y += y * chargeX;
				l.z += q * chargeX;
			}
		}
		
		/// <summary>
		/// Assigns rather than adds, so anything already in l is discarded, and other contributions
		/// count only if they are added after this call. The offset grows with heat (heat 1 gives
		/// 0.0003) and is positive for any heat above -2.
		/// </summary>
		private void  addRandomShake(Brj.NodeData d, Brj.ForceVector l)
		{
			double offset = 0.0001 * (d.heat + 2);
			if (offset > 0)
			{
				l.x = cog.U(-offset, offset);
				l.y = cog.U(-offset, offset);
				l.z = cog.U(-offset, offset);
			}
		}
		
		/// <summary>
		/// Eases radius toward the target x from BGB.v(extent, weight). If the radius is more than
		/// 10 below, it moves a tenth of the way; if more than 10 above, a quarter; within ±10 it
		/// stays. For example, radius 20 with x 50 becomes 23, and radius 80 with x 50 becomes
		/// 72.5.
		/// </summary>
		private void  adaptRadius(Brj.NodeData d)
		{
			if (d.weight != 0)
			{
				double x = BGB.v(d.extent, d.weight, 428, 427);
				if (x > 0)
				{
					if (d.radius < x - 10)
					{
						d.radius = ((10 - 1) * d.radius + x) / 10;
					}
					else if (d.radius > x + 10)
					{
						d.radius = ((4 - 1) * d.radius + x) / 4;
					}
				}
			}
		}
		
		/// <summary>
		/// For a node whose parent is kind 1, resets the parent's extent to the largest child
		/// distance plus radius, with a floor of organicDefaultEdgeLength + 1. Children are
		/// compared with the parent's position directly, with no offset, unlike kind-3 groups.
		/// </summary>
		private void  updateGroupRadius(Brj.NodeData d)
		{
			Brj.NodeData par = d.parent;
			if (par != null)
			{
				if (par.kind == 1)
				{
					BM nr = par.children;
					double defaultDistance = (organicDefaultEdgeLength + 1);
					Bn ar = nr.I;
					while (ar != null)
					{
						Brj.NodeData node = tester[((rF) ar.a).a];
						double differenceX = par.posX - node.posX;
						double differenceY = par.posY - node.posY;
						double specialDifference = par.posZ - node.posZ;
						double normSquare = (differenceX * differenceX + differenceY * differenceY + specialDifference * specialDifference);
						double distance = pI.B(normSquare, 'Ø', 170) + node.radius;
						if (distance > defaultDistance)
						{
							defaultDistance = distance;
						}
						ar = ar.M();
					}
					par.extent = defaultDistance;
				}
			}
		}
		
		/// <summary>
		/// Adds each kind-3 parent's position into its children in place, so the children hold
		/// absolute positions afterward. Then x and y of every tester entry go to
		/// meOriginalLayout.x, and z is dropped.
		/// </summary>
		private void  writeBackPositions()
		{
			if (edgeBasedDataStructure != null)
			{
				for (Bn d = edgeBasedDataStructure.x(edgeBasedDataStructure.k).I; d != null; d = d.M())
				{
					Brj.NodeData data = tester[((rF) d.a).a];
					Brj.NodeData parent = data.parent;
					if (parent != null && parent.kind == 3)
					{
						data.posX += parent.posX;
						data.posY += parent.posY;
						data.posZ += parent.posZ;
					}
				}
			}
			for (int y = tester.Length - 1; y >= 0; y--)
			{
				Brj.NodeData temp = tester[y];
				meOriginalLayout.x(temp.node, temp.posX, temp.posY);
			}
		}
		
		private static int square(int d)
		{
			return d * d;
		}
		
		private static double square(double d)
		{
			return d * d;
		}
		
		/// <summary>
		/// Gt stage that holds the core layout in B and decides how group graphs are passed to it.
		/// </summary>
		private sealed class GroupNodeStage : Gt
		{
			private readonly Brj layouter;
			
			internal GroupNodeStage(Brj d)
			{
				layouter = d;
			}
			
			public override bool gc(rH d)
			{
				// Returns true for null input or a missing core; otherwise defers to the core.
				return d == null || this.B == null || this.B.gc(d);
			}

			public override void gr(rH d)
			{
				if (this.B == null)
				{
					return;
				}
				// Graphs for which FH.N is false go straight to the core, whatever the mode.
				if (!FH.N(d))
				{
					this.B.gr(d);
					return;
				}
				switch ((sbyte) this.layouter.preferredEdgeLength)
				{
					
					case 0:  
						this.B.gr(d);
						break;
					
					
					case 2:  
						// Mode 2 runs the core inside a tM whose p is a WVL built from the
						// layouter's configuration.
						new tM(this.B) {p = new BaL.WVL(this.layouter.configuration)}.gr(d);
						break;
					
					
					case 1:  
						rS origGroupNodes = null;

						// The map of FH.j for each entry of FH.i(k) is built and registered only
						// when no data exists under the key, and it is removed after the core run.
						// Data supplied by the caller is left in place.
						if (d.gJ(Brj.FixedGroupNodesDpKey) == null)
						{
							origGroupNodes = d.Mr();
							d.D(Brj.FixedGroupNodesDpKey, origGroupNodes);
							FH e = new FH(d);
							for (Bn kA = e.i(e.k).I; kA != null; kA = kA.M())
							{
								rF s = (rF) kA.a;
								origGroupNodes.k(s, e.j(s));
							}
							e.O();
						}
						
						this.B.gr(d);

						if (origGroupNodes != null)
						{
							d.Nd(Brj.FixedGroupNodesDpKey);
							d.NC(origGroupNodes);
							origGroupNodes = null;
						}
						
						break;
					
					default:
						this.B.gr(d);
						break;
					
				}
			}
		}
		
		/// <summary>
		/// When the rr argument is flagged m, returns a Bd.Ws built from the four fields of d.gq(q)
		/// instead of deferring to vF.
		/// </summary>
		private sealed class GroupNodeConfiguration : vF
		{
			public override Bd I(rH d, rF q, rr z)
			{
				if (!z.m)
				{
					return base.I(d, q, z);
				}
				GL aa = d.gq(q);
				return new Bd.Ws(aa.c, aa.f, aa.B, aa.h);
			}
		}
		
		/// <summary>
		/// Per-node layout state. For children of kind-3 groups the position is relative to the
		/// parent; kind 1 marks groups whose children keep absolute positions.
		/// </summary>
		internal sealed class NodeData
		{
			internal readonly rF node;
			/// <summary>
			/// Direction and size of the last move, stored by moveNode for updateHeat's cosine.
			/// </summary>
			internal double lastX;
			internal double lastY;
			internal double lastZ;
			internal double lastLength;
			/// <summary>
			/// Compared with the layouter's counter to skip partners during repulsion.
			/// </summary>
			internal int stamp;
			internal double heat;
			internal double posX;
			internal double posY;
			internal double posZ;
			internal double radius;
			internal double lastCosine;
			internal readonly bool pinned;
			internal int level;
			internal sbyte kind;
			internal Brj.NodeData parent;
			internal double extent;
			internal double weight;
			internal BM children;

			/// <summary>
			/// l is the initial heat, q marks the node as pinned, and y is the extent, which also
			/// scales the start spread. ac selects the start position: 1 places the node at the
			/// origin, 0 passes ±0.45·y·pI.B(z) to aa.U for each coordinate, and any other value
			/// keeps the layout's x and y. The radius is a quarter of ab.Y(d) + ab.K(d).
			/// </summary>
			internal NodeData(rF d, double l, bool q, double y, int z, KG aa, rH ab, sbyte ac)
			{
				node = d;
				// Starts at 0.0001 rather than 0, so the first updateHeat call passes its zero
				// check. With lastX to lastZ still 0 that call sees cosine 0, so the heat changes
				// only through clamping and style decay.
				lastLength = 0.0001;
				pinned = q;
				heat = l;
				lastCosine = 1;
				radius = (ab.Y(d) + ab.K(d))/4;
				extent = y;
				
				switch (ac)
				{
					
					case 1: 
						posX = posY = posZ = 0;
						break;
					
					case 0: 
						double hl = 0.45 * y * pI.B(z, '«', 217);
						posX = aa.U(- hl, hl);
						posY = aa.U(- hl, hl);
						posZ = aa.U(- hl, hl);
						break;
					
					// Pinned nodes get z from aa.U within ±0.3·y, and free nodes start flat at z =
					// 0.
					default: 
						posX = ab.L(d).c;
						posY = ab.L(d).D;
						if (!pinned)
						{
							posZ = 0;
						}
						else
						{
							posZ = aa.U(- y * 0.3, y * 0.3);
						}
						break;
					
				}
			}
		}
	}
}
