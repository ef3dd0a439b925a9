namespace A
{
	using System;
	using System.Collections;

	/// <summary>
	/// Circular layout stage that places a selected set of nodes on an outer circle and arranges
	/// the remaining nodes inside that circle by a force-directed refinement.
	/// </summary>
	internal class UNS : BZE
	{
		private const int MaxEnlargementSteps = 5;
		private IEE onCircleMap;
		private IEE radialForceMap;
		private VSE presetCircleNodes;
		private ONS ringPotential;
		private int nodeCount;
		private double minimumRadius;
		private VSE allNodes;
		private bool radialStart;
		private VSE circleNodes;

		public UNS()
		{
			circleNodes = new VSE();
		}

		/// <summary>
		/// Gets whether the initial placement is computed by a radial arrangement of all nodes.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool F()
		{
			return radialStart;
		}

		/// <summary>
		/// Sets whether the initial placement is computed by a radial arrangement of all nodes.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(bool radial)
		{
			this.radialStart = radial;
		}

		/// <summary>
		/// Gets the nodes that were placed on the circle.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual VSE R()
		{
			return circleNodes;
		}

		/// <summary>
		/// Sets the nodes that must be placed on the circle.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(VSE nodes)
		{
			presetCircleNodes = nodes;
		}

		/// <summary>
		/// Sets the maximum number of iterations of the given force-directed stage.
		/// </summary>
		public virtual void S(ZIS organic, long iterations)
		{
			((BIS) organic.ZS()).S(iterations);
		}

		/// <summary>
		/// Places small graphs directly on a circle. Otherwise the circle nodes are chosen, the remaining
		/// nodes are arranged inside the circle and the resulting circle radius is returned.
		/// </summary>
		internal override double UO(REE nodes, double radius)
		{
			// The first term turns a circumference into a radius (Q / 2π), so the result is never
			// smaller than the requested radius. For Q = 628.3 and radius 50 it gives 100.
			minimumRadius = Math.Max(base.Q / 6.283185307179586, radius);
			if (presetCircleNodes == null)
			{
				presetCircleNodes = new VSE();
			}
			// For 25 nodes the expression 4 * (sqrt(25) - 1) + 1 is 17. Preset circle nodes can
			// raise this count but never lower it.
			int initialCircleSize = Math.Max(presetCircleNodes.Count, MAC.S(4 * (Math.Sqrt(base.S.XE) - 1) + 1));
			nodeCount = base.S.XE;
			allNodes = new VSE(nodes);
			// Graphs with at most 8 nodes, or too few nodes to fill the initial circle, put every
			// node on the circle and skip the simulation.
			if (base.S.XE <= 8 || base.S.XE <= initialCircleSize - 1)
			{
				// With n nodes the start offset is half of one segment of 2π / n. For 8 nodes it
				// is π / 8.
				double circleSegment = Math.PI / base.S.XE;
				this.VO = circleSegment;
				circleNodes = allNodes;
				return base.UO(allNodes.OS(), radius);
			}
			onCircleMap = base.S.XS();
			ZIS graph = new ZIS(false);
			OAS clusterTree = new OAS();
			graph.S(clusterTree);
			graph.R(true);
			// The node count of circleNodes is taken before any circle nodes are chosen in this
			// call. With 16 nodes and an empty circle, 16^0.75 is 8, giving 8000 iterations. The
			// result is never below 500.
			long maximumIterations = Math.Max(MAC.L(1000 * Math.Pow(base.S.XE - circleNodes.Count, 0.75)), 500L);
			BIS potential = new BIS();
			potential.S(maximumIterations);
			potential.S(0.05);
			potential.P(0.03);
			graph.S(potential);
			graph.F(new NodeSizeHandler());
			// The handler reads owner.circleNodes each time it runs, so later reassignments of
			// that field are seen by the simulation.
			graph.F(new CircleNodeHandler(this));
			double result;
			if (!radialStart)
			{
				result = PlaceOnSelectedCircle(graph, radius, initialCircleSize, clusterTree);
			}
			else
			{
				result = PlaceRadially(graph, clusterTree);
			}
			result = Refine(graph, result, clusterTree, base.T);
			// The map is released only after Refine, because Refine and the handlers still read
			// it.
			base.S.EC(onCircleMap);
			return result;
		}

		/// <summary>
		/// Computes a radial placement of all nodes around the center of the current drawing and
		/// takes the nodes it puts on the outer circle as circle nodes.
		/// </summary>
		/// <returns>the radius of the radial placement</returns>
		private double PlaceRadially(ZIS organic, OAS clusters)
		{
			if (!M)
			{
				circleNodes = new VSE();
				UBE addedEdges = new UBE();
				if (!CEE.T(base.S))
				{
					addedEdges = PEE.P(base.S);
				}
				LMC organicLayout = new LMC();
				organicLayout.EKE = 0.3;
				organicLayout.GTE = true;
				organicLayout.XTE = true;
				organicLayout.BKE = 0.5;
				organicLayout.FLE = base.T;
				organicLayout.RI = base.T;
				organicLayout.NF();
				organicLayout.PF(base.S);
				if (addedEdges.Count > 0)
				{
					for (YBE edges = addedEdges.DS(); edges.O; edges.G())
					{
						ABE edge = edges.PE;
						base.S.ME(edge);
					}
				}
				// Without this scaling, the outermost node is not at distance base.L from the
				// origin.
				if (!base.R)
				{
					double outerRadius = OuterRadius();
					FOC scale = new FOC();
					scale.IVE = base.L / outerRadius;
					scale.TK(base.S);
				}
			}
			RNS radialLayouter = new RNS();
			radialLayouter.S(onCircleMap);
			radialLayouter.S(base.R);
			JY bounds = EJE.PE(base.S, base.S.IS());
			RY center = new RY(bounds.LE, bounds.TE);
			double centerX = center.T;
			double centerY = center.R;
			for (REE nodes = base.S.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				// This moves the bounding-box center to the origin. OuterRadius, CollectOuterNodes
				// and the angle sorting all measure from the origin.
				base.S.KN(node, -centerX, -centerY);
			}
			if (M)
			{
				double halfWidth = bounds.BE / 2d;
				double halfHeight = bounds.W / 2d;
				double halfDiagonal = Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
				radialLayouter.S(halfDiagonal);
				radialLayouter.P(false);
			}
			else
			{
				radialLayouter.S(base.I);
				radialLayouter.P(false);
			}
			if (!base.R)
			{
				radialLayouter.P(base.L);
			}
			radialLayouter.PF(base.S);
			circleNodes = radialLayouter.S();
			return radialLayouter.K();
		}

		/// <summary>
		/// Chooses the circle nodes, places them on a circle and arranges the remaining nodes inside
		/// the circle while a ring potential keeps them away from it.
		/// </summary>
		/// <returns>the radius of the final circle</returns>
		private double PlaceOnSelectedCircle(ZIS organic, double radius, int initialCircleSize, OAS clusters)
		{
			radialForceMap = base.S.XS();
			double newMinDistance;
			ZEE current = JO;
			if (M && current is BZE.XIE)
			{
				ArrangeAroundCenter();
				KSE nextNode = circleNodes.GS();
				double currentNodeX = ((BZE.XIE) current).S().T;
				double currentNodeY = ((BZE.XIE) current).S().R;
				// This angle points from the stored circular position towards the first circle
				// node, so the circle starts where that node already lies.
				double arcAngle = Math.Atan2(base.S.OC(nextNode) - currentNodeY, base.S.YC(nextNode) - currentNodeX);
				this.VO = arcAngle;
				newMinDistance = base.UO(circleNodes.OS(), radius);
			}
			else
			{
				SelectCircleNodes(initialCircleSize, base.S.XE);
				double circleSegment = Math.PI / circleNodes.OS().CE;
				this.VO = circleSegment;
				newMinDistance = base.UO(circleNodes.OS(), radius);
			}
			// Inner nodes start at the origin, so the ring potential pushes them outwards evenly.
			K();
			ringPotential = new RecordingRingPotential(this);
			ringPotential.S(newMinDistance);
			// The ring's width is 0.2 of its radius. For a radius of 100 that is 20, which is also
			// the smallest growth the expansion handler accepts.
			ringPotential.P(0.2 * newMinDistance);
			MJS gradientRepulsion = new MJS(ringPotential, MJS.avb, 0, 1);
			gradientRepulsion.P(1);
			gradientRepulsion.S(MJS.ava);
			organic.S(gradientRepulsion);
			RingExpansionHandler ringExpansion = new RingExpansionHandler(this);
			organic.L(ringExpansion);
			ringExpansion.S(newMinDistance);
			ringExpansion.P(0.2 * newMinDistance);
			organic.P((double) base.T);
			organic.L((double) base.T);
			clusters.P(2d);
			organic.TK(base.S);
			// The handler and the potential are removed after this run, so the later run in Refine
			// uses only its own potentials.
			organic.K(ringExpansion);
			organic.P(gradientRepulsion);
			// The force map is released only after the run, because RecordingRingPotential writes
			// into it during the simulation.
			base.S.EC(radialForceMap);
			newMinDistance = OuterRadius();
			double neededRadius = Math.Max(base.I / 2d, base.T);
			// Every node within the tolerance of the outermost distance joins the circle. Nodes
			// already on the circle stay on it.
			CollectOuterNodes(newMinDistance, neededRadius);
			ExtendCircle();
			KSE firstNodeInQueue = circleNodes.GS();
			// The circle is started at the current angle of its first node, so the ring is not
			// rotated away from the simulated positions.
			double firstNodeAngle = Math.Atan2(base.S.OC(firstNodeInQueue), base.S.YC(firstNodeInQueue));
			this.VO = firstNodeAngle;
			newMinDistance = base.UO(circleNodes.OS(), newMinDistance);
			return newMinDistance;
		}

		/// <summary>
		/// Runs a force-directed refinement that pulls the inner nodes towards the center and keeps them
		/// off the circle, places the circle nodes again and enlarges the drawing until no node overlaps remain.
		/// </summary>
		/// <param name="organic">the force-directed stage</param>
		/// <param name="radius">the current circle radius</param>
		/// <param name="clusters">the cluster tree of the stage</param>
		/// <param name="nodeSize">the node size used for distances</param>
		/// <returns>the radius of the circle</returns>
		private double Refine(ZIS organic, double radius, OAS clusters, double nodeSize)
		{
			if (base.R && M)
			{
				// As at the start of UO, the radius is kept at least Q / 2π.
				radius = Math.Max(radius, base.Q / 6.283185307179586);
			}
			if (base.R && radius > minimumRadius)
			{
				// This shrinks the drawing to the minimum radius. With a radius of 200 and a
				// minimum of 100, the factor is 0.5.
				double scaleFactor = minimumRadius / radius;
				FOC scale = new FOC();
				scale.IVE = scaleFactor;
				scale.AVE = false;
				scale.TK(base.S);
				radius = minimumRadius;
			}
			clusters.T(3d);
			organic.L(nodeSize);
			organic.P(nodeSize);
			MJS middlePull = new MJS(new NIS(), MJS.auy, 0, Math.Max(nodeSize, base.I));
			((NIS) middlePull.T()).S(nodeSize);
			middlePull.P(0.25);
			middlePull.S(MJS.Z);
			organic.S(middlePull);
			ringPotential = new ONS();
			// The ring's inner edge lies one ring width inside the circle, so inner nodes are kept
			// that far away from the circle nodes.
			double ringWidth = Math.Max(nodeSize / 2d, base.I / 2d);
			ringPotential.S(radius - ringWidth);
			ringPotential.P(ringWidth);
			MJS peripheralPull = new MJS(ringPotential, MJS.avb, 0, 1);
			organic.S(peripheralPull);
			peripheralPull.P(1);
			long iterations;
			if (!base.R || radialStart)
			{
				// This uses the same formula as UO, but now with the circle nodes chosen.
				iterations = MAC.L(1000 * Math.Pow(base.S.XE - circleNodes.Count, 0.75));
			}
			else
			{
				iterations = organic.EE().G();
			}
			// At least 200 iterations always run.
			this.S(organic, Math.Max(200L, iterations));
			organic.TK(base.S);
			if (base.R)
			{
				// The fixed seed makes repeated runs on the same input give the same result.
				JJC random = new JJC(42L);
				IQC overlapRemover = new IQC(random, nodeSize);
				overlapRemover.PF(base.S);
			}
			double previousRadius = radius;
			// previousRadius is kept so the inner nodes can later be scaled to fill the new
			// circle.
			radius = OuterRadius();
			CollectOuterNodes(radius, base.I / 2d);
			KSE firstNode = circleNodes.GS();
			double firstNodeAngle = Math.Atan2(base.S.OC(firstNode), base.S.YC(firstNode));
			if (base.R)
			{
				this.VO = firstNodeAngle;
				radius = base.UO(circleNodes.OS(), radius);
			}
			else
			{
				this.VO = firstNodeAngle;
				base.YO(circleNodes.OS(), 0d);
			}
			double maximumNodeExtent = 0;
			for (REE nodes = circleNodes.OS(); nodes.O; nodes.G())
			{
				LY box = base.S.PN(nodes.RE);
				maximumNodeExtent = Math.Max(maximumNodeExtent, box.UE);
				maximumNodeExtent = Math.Max(maximumNodeExtent, box.HE);
			}
			// The inner nodes fill the circle minus the largest circle-node extent. With radius
			// 120, extent 20 and previous radius 80, the factor is 1.25. Factors of 1 or less
			// leave the nodes unchanged.
			double innerScale = (radius - maximumNodeExtent) / previousRadius;
			if (innerScale > 1)
			{
				ScaleInnerNodes(innerScale);
			}
			if (!base.R)
			{
				return radius;
			}
			MBE overlappingPairs = FindOverlappingPairs(base.S.IS(), nodeSize);
			RemoveSeparatedPairs(overlappingPairs, nodeSize);
			double currentRadius = radius;
			// Each step adds at least 5 units to the radius, and there are at most
			// MaxEnlargementSteps steps. Pairs that still overlap after these steps stay as they
			// are.
			double epsilon = Math.Max(maximumNodeExtent / 5, 5);
			int steps = 0;
			while (!overlappingPairs.G && steps++ < MaxEnlargementSteps)
			{
				double enlargedRadius = currentRadius + epsilon;
				// All nodes are scaled, circle nodes included, so the circle grows together with
				// the inner nodes.
				ScaleAllNodes(enlargedRadius / currentRadius);
				RemoveSeparatedPairs(overlappingPairs, nodeSize);
				currentRadius = enlargedRadius;
			}
			return currentRadius;
		}

		/// <summary>
		/// Scales the positions of all nodes by the given factor.
		/// </summary>
		private void ScaleAllNodes(double factor)
		{
			REE nodes = base.S.IS();
			while (true)
			{
				if (nodes.O == false)
					break;
				KSE item = nodes.RE;
				double oldXPos = base.S.YC(item);
				double oldYPos = base.S.OC(item);
				base.S.LN(item, oldXPos * factor, oldYPos * factor);
				nodes.G();
			}
		}

		/// <summary>
		/// Enlarges the given rectangle by the given margin on each side.
		/// </summary>
		/// <param name="box">the rectangle to enlarge</param>
		/// <param name="margin">the margin added on each side</param>
		/// <returns>the enlarged rectangle</returns>
		private static AY Enlarge(AY box, double margin)
		{
			// Each side moves out by the margin, so the width and height grow by twice the margin.
			return new AY(box.KS - margin, box.FS - margin, box.HE + 2 * margin, box.UE + 2 * margin);
		}

		/// <summary>
		/// Removes the pairs whose nodes no longer overlap.
		/// </summary>
		private void RemoveSeparatedPairs(MBE pairs, double distance)
		{
			JU cursor = pairs.JE();
			for (; cursor.O; cursor.G())
			{
				NodePair pair = (NodePair) cursor.SE;
				if (pair.Overlaps(distance) == false)
				{
					// Removal goes through the cursor, so the loop keeps iterating over the
					// remaining pairs.
					pairs.DE(cursor);
				}
			}
		}

		/// <summary>
		/// Finds the pairs of nodes whose boxes, enlarged by half the given distance, overlap.
		/// </summary>
		private MBE FindOverlappingPairs(REE nodes, double distance)
		{
			MBE nodeBoxes = new MBE();
			// Each box grows by half the distance, so two boxes intersect when their gap is less
			// than the full distance.
			double margin = distance * 0.5;
			KSE vertex;
			while (true)
			{
				if (nodes.O == false)
					break;
				vertex = nodes.RE;
				nodeBoxes.M(new NodeBox(vertex, Enlarge(base.S.PN(vertex), margin)));
				nodes.G();
			}
			OverlapCollector collector = new OverlapCollector(this);
			BY.P(nodeBoxes, collector);
			return collector.S();
		}

		/// <summary>
		/// Chooses the circle nodes. Preset nodes are always chosen; the other nodes are ordered by the
		/// circular distance of their neighbours and chosen in that order.
		/// </summary>
		/// <param name="minimumCount">the number of nodes that are chosen regardless of their cost</param>
		/// <param name="candidateCount">the number of candidates that are considered</param>
		private void SelectCircleNodes(int minimumCount, int candidateCount)
		{
			IEE costs = base.S.XS();
			int oldNumberOfNodes = base.S.XE;
			if (presetCircleNodes != null)
			{
				HG presetCursor = presetCircleNodes.HE();
				while (presetCursor.I)
				{
					KSE presetNode = (KSE) presetCursor.Z();
					onCircleMap.U(presetNode, true);
				}
			}
			KSE[] sortedNodes = allNodes.BC();
			IEE positions = base.S.XS();
			int position = 0;
			for (REE nodes = allNodes.OS(); nodes.O; nodes.G())
			{
				KSE nodeInList = nodes.RE;
				positions.G(nodeInList, position);
				position++;
			}
			bool skipLeaves = PCE.F(base.S);
			for (int index = 0; index < sortedNodes.Length; index++)
			{
				KSE node = sortedNodes[index];
				if (onCircleMap.M(node))
				{
					// Preset nodes get the lowest cost, so they are placed among the first
					// candidates after sorting.
					costs.G(node, -1);
				}
				else if (skipLeaves && node.KE == 1)
				{
					// When PCE.F is set, leaves cost 0 and can always be chosen.
					costs.G(node, 0);
				}
				else
				{
					int cost = 0;
					for (YBE edges = node.ME(); edges.O; edges.G())
					{
						ABE edge = edges.PE;
						int neighbourPosition = positions.J(edge.W(node));
						if (index <= neighbourPosition)
						{
							// The cost is the circular distance between list positions minus 1, so
							// neighbours that sit next to each other cost 0. With 10 nodes, index
							// 1 and a neighbour at 9, it is min(8, 2) - 1 = 1.
							cost += Math.Min(neighbourPosition - index, oldNumberOfNodes + index - neighbourPosition) - 1;
						}
						else
						{
							cost += Math.Min(index - neighbourPosition, neighbourPosition + oldNumberOfNodes - index) - 1;
						}
					}
					costs.G(node, cost);
				}
			}
			// After sorting, the indices no longer match the positions map, but the costs stay
			// tied to the nodes.
			TLE.Z(sortedNodes, TLE.R(costs));
			int selected = 0;
			for (int index = 0; index < candidateCount; index++)
			{
				KSE candidate = sortedNodes[index];
				// The first minimumCount candidates are always taken. After that, only candidates
				// with a cost of 0 or less are taken.
				if (selected < minimumCount || costs.J(candidate) <= 0)
				{
					onCircleMap.U(candidate, true);
					selected++;
				}
			}
			VSE selection = new VSE();
			// The selection keeps the original node order, not the cost order, so the order on the
			// circle follows allNodes.
			for (REE nodes = allNodes.OS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				if (onCircleMap.M(node))
				{
					selection.M(node);
				}
			}
			circleNodes = selection;
			if (circleNodes.Count <= candidateCount)
			{
				ExtendCircle();
			}
			base.S.EC(costs);
			base.S.EC(positions);
		}

		/// <summary>
		/// Adds each node that is adjacent to two consecutive circle nodes to the circle between them,
		/// until no more nodes can be added or all nodes lie on the circle.
		/// </summary>
		private void ExtendCircle()
		{
			if (circleNodes.Count >= nodeCount)
			{
				return;
			}
			VSE remainingNodes = new VSE();
			for (REE nodes = base.S.IS(); nodes.O; nodes.G())
			{
				KSE currentNode = nodes.RE;
				if (!onCircleMap.M(currentNode))
				{
					remainingNodes.M(currentNode);
				}
			}
			bool inserted;
			do
			{
				inserted = false;
				for (REE candidates = remainingNodes.OS(); candidates.O; candidates.G())
				{
					KSE candidate = candidates.RE;
					VSE circleNeighbours = new VSE();
					for (REE neighbours = candidate.HE(); neighbours.O; neighbours.G())
					{
						KSE neighbour = neighbours.RE;
						if (onCircleMap.M(neighbour))
						{
							circleNeighbours.M(neighbour);
						}
					}
					if (circleNeighbours.Count == 2)
					{
						QEE firstCell = circleNodes.OE(circleNeighbours.GS());
						QEE lastCell = circleNodes.OE(circleNeighbours.WS());
						// A node is inserted only between two circle nodes that are consecutive in
						// the list, in either direction.
						if (circleNodes.FE(firstCell) == lastCell)
						{
							circleNodes.O(candidate, firstCell);
							onCircleMap.U(candidate, true);
							remainingNodes.Remove(candidate);
							inserted = true;
						}
						else if (circleNodes.FE(lastCell) == firstCell)
						{
							circleNodes.O(candidate, lastCell);
							onCircleMap.U(candidate, true);
							remainingNodes.Remove(candidate);
							inserted = true;
						}
					}
					// Insertion stops as soon as every node is on the circle.
					if (circleNodes.Count >= nodeCount)
					{
						return;
					}
				}
			}
			while (inserted);
		}

		/// <summary>
		/// Scales the positions of all nodes that are not on the circle by the given factor.
		/// </summary>
		private void ScaleInnerNodes(double factor)
		{
			for (REE nodes = base.S.IS(); nodes.O; nodes.G())
			{
				KSE item = nodes.RE;
				if (onCircleMap.M(item))
					continue;
				double oldXPos = base.S.YC(item);
				double oldYPos = base.S.OC(item);
				base.S.LN(item, oldXPos * factor, oldYPos * factor);
			}
		}

		/// <summary>
		/// Returns the largest distance of a node center from the origin.
		/// </summary>
		private double OuterRadius()
		{
			double mostOuterRadius = 0;
			REE nodes = base.S.IS();
			while (true)
			{
				if (nodes.O == false)
					break;
				KSE item = nodes.RE;
				double xpos = base.S.YC(item);
				double ypos = base.S.OC(item);
				mostOuterRadius = Math.Max(mostOuterRadius, Math.Sqrt(xpos * xpos + ypos * ypos));
				nodes.G();
			}
			return mostOuterRadius;
		}

		/// <summary>
		/// Marks the nodes whose distance from the origin is at least the outer radius minus the tolerance
		/// as circle nodes and stores all circle nodes sorted by their angle.
		/// </summary>
		private void CollectOuterNodes(double outerRadius, double tolerance)
		{
			VSE clockWiseSortedNodes = new VSE();
			for (REE nodes = base.S.IS(); nodes.O; nodes.G())
			{
				KSE item = nodes.RE;
				double xpos = base.S.YC(item);
				double ypos = base.S.OC(item);
				double actualRadius = Math.Sqrt(xpos * xpos + ypos * ypos);
				if (actualRadius >= outerRadius - tolerance)
				{
					onCircleMap.U(item, true);
				}
				if (onCircleMap.M(item))
				{
					clockWiseSortedNodes.M(item);
				}
			}
			TLE.Z(clockWiseSortedNodes, new AngleComparer(this));
			circleNodes = clockWiseSortedNodes;
		}

		/// <summary>
		/// Places the nodes on the circle without computing a new layout of the inner nodes first,
		/// or chooses the circle nodes and arranges the remaining nodes inside.
		/// </summary>
		internal override void YO(REE nodes, double radius)
		{
			onCircleMap = base.S.XS();
			allNodes = new VSE(nodes);
			ZIS graph = new ZIS(false);
			OAS clusterTree = new OAS();
			graph.S(clusterTree);
			graph.R(true);
			graph.F(new NodeSizeHandler());
			graph.F(new CircleNodeHandler(this));
			nodeCount = base.S.XE;
			if (radialStart)
			{
				PlaceRadially(graph, clusterTree);
				Refine(graph, base.L, clusterTree, base.L / Math.Sqrt(base.S.XE));
			}
			else
			{
				SelectCircleNodes(8, nodeCount);
				if (base.S.XE <= 8 || base.S.XE <= circleNodes.Count)
				{
					double circleSegment = Math.PI / base.S.XE;
					this.VO = circleSegment;
					base.YO(allNodes.OS(), 0d);
					circleNodes = allNodes;
					return;
				}
				double segment = Math.PI / circleNodes.Count;
				this.VO = segment;
				base.YO(circleNodes.OS(), 0d);
				K();
				Refine(graph, base.L, clusterTree, base.L / Math.Sqrt(base.S.XE));
			}
			base.S.EC(onCircleMap);
		}

		/// <summary>
		/// Moves all nodes that are not on the circle to the origin.
		/// </summary>
		internal virtual void K()
		{
			for (REE nodes = base.S.IS(); nodes.O; nodes.G())
			{
				KSE vertex = nodes.RE;
				if (onCircleMap.M(vertex))
					continue;
				base.S.LN(vertex, 0d, 0d);
			}
		}

		/// <summary>
		/// Arranges the nodes radially around their common center, leaving out nodes whose distance
		/// from the center differs strongly from the mean, and takes the nodes near the outer rim
		/// together with the preset nodes as circle nodes.
		/// </summary>
		private void ArrangeAroundCenter()
		{
			RY center = AverageCenter(base.S.IS());
			double distanceTotal = 0;
			double distanceSquaresTotal = 0;
			double count = base.S.XE;
			for (REE nodes = base.S.IS(); nodes.O; nodes.G())
			{
				KSE vertex = nodes.RE;
				double distanceToCenter = center.K(base.S.WC(vertex));
				distanceTotal += distanceToCenter;
				distanceSquaresTotal += distanceToCenter * distanceToCenter;
			}
			double meanDistance = distanceTotal / count;
			// This is the sample variance computed from the sums. Rounding can make it slightly
			// negative, which the next check clamps to 0.
			double variance = (count * distanceSquaresTotal - distanceTotal * distanceTotal) / (count * (count - 1d));
			if (variance < 0)
			{
				variance = 0;
			}
			double standardDeviation = Math.Sqrt(variance);
			VSE outliers = new VSE();
			// Nodes are treated as outliers only when the spread of distances is noticeable.
			if (standardDeviation > 0.1)
			{
				for (REE nodes = base.S.IS(); nodes.O; nodes.G())
				{
					KSE vertex = nodes.RE;
					double distanceToCenter = center.K(base.S.WC(vertex));
					// Nodes more than two standard deviations from the mean distance are hidden
					// during the radial layout.
					if (distanceToCenter < meanDistance - 2 * standardDeviation || distanceToCenter > meanDistance + 2 * standardDeviation)
					{
						outliers.M(vertex);
					}
				}
			}
			KDC hider = new KDC(base.S);
			hider.J(outliers);
			RNS primitiveLayouter = new RNS();
			primitiveLayouter.P(true);
			primitiveLayouter.S(center);
			primitiveLayouter.S(onCircleMap);
			primitiveLayouter.S(false);
			primitiveLayouter.P(meanDistance);
			primitiveLayouter.S(meanDistance);
			primitiveLayouter.P(true);
			primitiveLayouter.PF(base.S);
			VSE placedNodes = primitiveLayouter.S();
			// The hidden nodes are restored before the circle is chosen, so they can still become
			// circle nodes.
			hider.Q();
			center = AverageCenter(placedNodes.OS());
			distanceTotal = 0;
			count = placedNodes.Count;
			for (REE nodes = placedNodes.OS(); nodes.O; nodes.G())
			{
				KSE vertex = nodes.RE;
				double distanceToCenter = center.K(base.S.WC(vertex));
				distanceTotal += distanceToCenter;
			}
			meanDistance = distanceTotal / count;
			for (REE nodes = base.S.IS(); nodes.O; nodes.G())
			{
				KSE vertex = nodes.RE;
				double currentDistance = center.K(base.S.WC(vertex));
				// Every node within base.I of the mean distance of the placed nodes becomes a
				// circle node.
				if (currentDistance >= meanDistance - base.I)
				{
					onCircleMap.U(vertex, true);
				}
			}
			if (presetCircleNodes != null)
			{
				HG presetCursor = presetCircleNodes.HE();
				while (presetCursor.I)
				{
					KSE presetNode = (KSE) presetCursor.Z();
					onCircleMap.U(presetNode, true);
				}
			}
			circleNodes = new VSE();
			ZEE positions = JO;
			if (positions is BZE.XIE)
			{
				BZE.XIE circularPosition = (BZE.XIE) positions;
				circularPosition.S(new RY(center.T, center.R));
			}
			// The circle order comes from the position strategy after its center has been set.
			allNodes = new VSE(positions.T(base.S));
			for (REE nodes = allNodes.OS(); nodes.O; nodes.G())
			{
				KSE vertex = nodes.RE;
				if (onCircleMap.M(vertex))
				{
					circleNodes.I(vertex);
				}
			}
		}

		/// <summary>
		/// Returns the center of the bounding box of all nodes.
		/// </summary>
		private RY BoundsCenter()
		{
			JY bounds = EJE.PE(base.S, base.S.IS());
			return new RY(bounds.LE, bounds.TE);
		}

		/// <summary>
		/// Returns the average position of the given nodes.
		/// </summary>
		private RY AverageCenter(REE nodes)
		{
			double averageXPosition = 0;
			double averageYPosition = 0;
			nodes.BE();
			while (true)
			{
				if (nodes.O == false)
					break;
				KSE vertex = nodes.RE;
				averageXPosition += base.S.YC(vertex);
				averageYPosition += base.S.OC(vertex);
				nodes.G();
			}
			averageXPosition = averageXPosition / nodes.CE;
			averageYPosition = averageYPosition / nodes.CE;
			return new RY(averageXPosition, averageYPosition);
		}

		/// <summary>
		/// Collects the pairs of nodes whose boxes intersect.
		/// </summary>
		internal class OverlapCollector : BY.HU
		{
			private MBE pairs;
			private readonly UNS owner;

			public OverlapCollector(UNS owner)
			{
				this.owner = owner;
				pairs = new MBE();
			}

			/// <summary>
			/// Returns the collected pairs.
			/// </summary>
			/// <returns>the list of pairs</returns>
			[System.Runtime.CompilerServices.SpecialName]
			public virtual MBE S()
			{
				return pairs;
			}

			/// <summary>
			/// Adds the pair of nodes of the two intersecting boxes.
			/// </summary>
			/// <param name="first">a node box</param>
			/// <param name="second">another node box</param>
			public virtual void V(object first, object second)
			{
				NodeBox firstBox = (NodeBox) first;
				NodeBox secondBox = (NodeBox) second;
				pairs.M(new NodePair(owner, firstBox.S(), secondBox.S()));
			}
		}

		/// <summary>
		/// A pair of nodes that may overlap.
		/// </summary>
		internal class NodePair
		{
			internal KSE first;
			internal KSE second;
			private readonly UNS owner;

			internal NodePair(UNS owner, KSE first, KSE second)
			{
				this.owner = owner;
				this.first = first;
				this.second = second;
			}

			/// <summary>
			/// Tests whether the nodes are closer than the given distance or, for a distance of zero or less,
			/// whether their boxes intersect.
			/// </summary>
			/// <param name="distance">the minimum distance</param>
			/// <returns><code>true</code> if the nodes still overlap</returns>
			internal virtual bool Overlaps(double distance)
			{
				if (distance > 0)
				{
					double nodeDistance = KNS.P(((BZE) owner).S.PN(first), ((BZE) owner).S.PN(second));
					return nodeDistance < distance;
				}
				return AY.LE(((BZE) owner).S.PN(first), ((BZE) owner).S.PN(second));
			}
		}

		/// <summary>
		/// A node together with its enlarged box.
		/// </summary>
		internal class NodeBox : EY
		{
			private KSE node;
			private AY box;

			internal NodeBox(KSE node, AY box)
			{
				this.node = node;
				this.box = box;
			}

			/// <summary>The node.</summary>
			[System.Runtime.CompilerServices.SpecialName]
			public virtual KSE S()
			{
				return node;
			}

			/// <summary>The enlarged box of the node.</summary>
			public virtual AY U
			{
				get { return box; }
			}
		}

		/// <summary>
		/// Orders nodes by the angle of their position around the origin.
		/// </summary>
		private sealed class AngleComparer : IComparer
		{
			private readonly UNS owner;

			public AngleComparer(UNS owner)
			{
				this.owner = owner;
			}

			public int Compare(object o1, object o2)
			{
				KSE nodeA = (KSE) o1;
				KSE nodeB = (KSE) o2;
				// Atan2 returns values from -π to π, so the order starts at the negative x-axis.
				double angleA = Math.Atan2(((BZE) owner).S.OC(nodeA), ((BZE) owner).S.YC(nodeA));
				double angleB = Math.Atan2(((BZE) owner).S.OC(nodeB), ((BZE) owner).S.YC(nodeB));
				if (angleA < angleB)
				{
					return -1;
				}
				if (angleA > angleB)
				{
					return 1;
				}
				return 0;
			}
		}

		internal class NodeSizeHandler : YNS
		{
			public NodeSizeHandler()
			{
			}

			public virtual void CE(VAS context, JIS data)
			{
				FZE hierarchy = data.KE();
				REE nodes = hierarchy.IS();
				while (true)
				{
					if (nodes.O == false)
						break;
					KSE node = nodes.RE;
					// Each node's size for the simulation is the larger of the two values.
					data.P(node).S(Math.Max(hierarchy.SN(node), hierarchy.CN(node)));
					nodes.G();
				}
			}
		}

		internal class CircleNodeHandler : YNS
		{
			private readonly UNS owner;

			internal CircleNodeHandler(UNS owner)
			{
				this.owner = owner;
			}

			public virtual void CE(VAS context, JIS data)
			{
				REE nodes = owner.circleNodes.OS();
				while (true)
				{
					if (nodes.O == false)
						break;
					KSE node = nodes.RE;
					data.P(node).T(1d);
					nodes.G();
				}
			}
		}

		/// <summary>
		/// Ring potential that records the force computed for each node.
		/// </summary>
		internal class RecordingRingPotential : ONS
		{
			private readonly UNS owner;

			internal RecordingRingPotential(UNS owner)
			{
				this.owner = owner;
			}

			public override OZS NE(UIS item, VAS context, GZS force)
			{
				base.NE(item, context, force);
				// The recorded force is what RingExpansionHandler averages to decide whether the
				// ring grows.
				owner.radialForceMap.O(item.IE(), force.K());
				return force;
			}
		}

		/// <summary>
		/// Widens the ring and moves the circle nodes outwards when the inner nodes push against the ring.
		/// </summary>
		internal class RingExpansionHandler : YNS
		{
			private double minimumGrowth;
			private double radius;
			private readonly UNS owner;

			internal RingExpansionHandler(UNS owner)
			{
				this.owner = owner;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double S()
			{
				return minimumGrowth;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void P(double value)
			{
				minimumGrowth = value;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual double P()
			{
				return radius;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual void S(double value)
			{
				radius = value;
			}

			public virtual void CE(VAS context, JIS data)
			{
				zaldaNia.jalsaTro.Algorithms.Graph subgraph = data.KE();
				// Without inner nodes there is no pressure on the ring, and the division below
				// would be by zero.
				if (subgraph.XE - owner.circleNodes.Count <= 0)
				{
					return;
				}
				double averageForce = 0;
				double weightScale = 1 / data.PE();
				for (REE nodes = subgraph.IS(); nodes.O; nodes.G())
				{
					KSE node = nodes.RE;
					if (owner.onCircleMap.M(node))
						continue;
					double weight = data.U(node).VE() * weightScale;
					averageForce += owner.radialForceMap.D(node) * weight;
				}
				// The sum is averaged over the inner nodes only.
				averageForce /= subgraph.XE - owner.circleNodes.Count;
				double threshold = minimumGrowth;
				double damping = 1 - context.Q();
				// The growth shrinks as context.Q() approaches 1. Growth below the minimum is
				// ignored, so the ring does not creep outwards in small steps.
				double growth = minimumGrowth * averageForce * damping;
				if (averageForce == 0)
					return;
				if (growth < threshold)
					return;
				double oldRadius = radius;
				radius += growth;
				owner.ringPotential.S(radius);
				// Circle node positions are scaled by the same ratio, so they stay on the widened
				// ring. For a ring growing from 100 to 120, the factor is 1.2.
				double factor = radius / oldRadius;
				for (REE nodes = owner.circleNodes.OS(); nodes.O; nodes.G())
				{
					KSE vertex = nodes.RE;
					JIS.DIS position = data.P(vertex);
					double xPosition = position.LE() * factor;
					double yPosition = position.TE() * factor;
					position.S(xPosition, yPosition, 0d);
				}
			}
		}
	}
}
