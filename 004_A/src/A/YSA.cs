/*
 * Lays out a graph's nodes on a circle, choosing which nodes form the ring and placing the others
 * inside it. YB and PB are the two entry points. Small graphs go straight to base placement with
 * every node on the ring. Larger ones first pick ring nodes, either from edge-span costs or
 * distance statistics (PlaceOnCircle) or from an organic layout fed to ISA (ComputeInitialCircle);
 * SpreadNodes then runs a force layout and collects the ring again. The onCircle flags,
 * circleNodes, orderedNodes, radiusMap and radiusForce are shared: the nested handlers read them
 * while the layouter runs, so they must be set before each run.
 */
using System;
using System.Collections;

namespace A
{
	internal class YSA : XCR
	{
		/// <summary>
		/// Upper bound on the extra radius steps SpreadNodes takes while node pairs stay too close.
		/// </summary>
		private const int MaxSpreadIterations = 5;
		/// <summary>
		/// Per-node flag, set with Z(node, true) and tested with K. It is created fresh at the
		/// start of YB and PB and handed to base.R.AL at their end.
		/// </summary>
		private KRR onCircle;
		/// <summary>
		/// Filled by RadiusRecorder with one value per node during the PlaceOnCircle run;
		/// RadiusAdjuster averages it over the inner nodes.
		/// </summary>
		private KRR radiusMap;
		/// <summary>
		/// Nodes forced onto the ring; YB replaces null with an empty list so the count in minCount
		/// is defined.
		/// </summary>
		private TAR fixedNodes;
		/// <summary>
		/// The radial force target that RadiusAdjuster raises during PlaceOnCircle; SpreadNodes
		/// replaces it with a plain BSA.
		/// </summary>
		private BSA radiusForce;
		/// <summary>
		/// Graph node count captured at entry; CompleteCircle stops inserting once the ring reaches
		/// it.
		/// </summary>
		private int nodeCount;
		/// <summary>
		/// Floor is O/(2π); SpreadNodes scales the graph back to this radius when W holds and the
		/// result came out larger.
		/// </summary>
		private double targetRadius;
		/// <summary>
		/// Input order of the nodes; SelectCircleNodes measures edge spans as index gaps in this
		/// list.
		/// </summary>
		private TAR orderedNodes;
		private bool optimizationAllowed;
		private TAR circleNodes;

		/// <summary>
		/// Basic constructor for this algorithm.
		/// </summary>
		public YSA() : base()
		{
			// Starts as an empty list so W() and CircleNodeHandler have a list to read before any
			// layout has run.
			circleNodes = new TAR();
		}

		/// <summary>
		/// Returns whether the node order on the circle may be optimized.
		/// </summary>
		public virtual bool I()
		{
			return optimizationAllowed;
		}

		/// <summary>
		/// Sets whether the node order on the circle may be optimized.
		/// </summary>
		/// <param name="allowed">
		/// the boolean val to set
		/// </param>
		public virtual void R(bool allowed)
		{
			this.optimizationAllowed = allowed;
		}

		/// <summary>
		/// Returns the nodes placed on the circle, in circle order.
		/// </summary>
		public virtual TAR W()
		{
			return circleNodes;
		}

		/// <summary>
		/// Sets the nodes that must be placed on the circle.
		/// </summary>
		/// <param name="nodes">
		/// the nodes to place on the circle
		/// </param>
		public virtual void R(TAR nodes)
		{
			this.fixedNodes = nodes;
		}

		/// <summary>
		/// Sets the maximum duration of the given layouter.
		/// </summary>
		public virtual void R(CKA layouter, long duration)
		{
			((XKA) layouter.GA()).R(duration);
		}

		internal override double YB(IRR nodes, double radius)
		{
			// Example: with O = 628 and radius 50, targetRadius is max(~100, 50) ≈ 100.
			targetRadius = Math.Max(base.O / (2 * Math.PI), radius);
			if (fixedNodes == null)
			{
				fixedNodes = new TAR();
			}
			// The second term is computed from 4·(√n − 1) + 1, which is 17 for 25 nodes, so larger
			// graphs demand more ring nodes unless fixedNodes is bigger.
			int minCount = Math.Max(fixedNodes.Count, DOL.R(4d * (Math.Sqrt(base.R.XA) - 1d) + 1d));
			nodeCount = base.R.XA;
			orderedNodes = new TAR(nodes);
			// Tiny graphs skip all force work: every node goes on the ring in input order, with TB
			// = π/n (π/6 for six nodes).
			if (base.R.XA <= 8 || base.R.XA <= minCount - 1)
			{
				double angle = Math.PI / base.R.XA;
				this.TB = angle;
				circleNodes = orderedNodes;
				return base.YB(orderedNodes.EA(), radius);
			}
			onCircle = base.R.XL();
			double result;
			CKA layouter = new CKA(false);
			BOA handler = new BOA();
			layouter.R(handler);
			layouter.W(true);
			// Uses circleNodes as it stands before this run's selection; with an empty list and 16
			// nodes, 16^0.75 = 8 gives 8000, and small graphs get the 500 floor.
			long duration = Math.Max(DOL.S(1000d * Math.Pow(base.R.XA - circleNodes.Count, 0.75)), 500L);
			XKA settings = new XKA();
			settings.R(duration);
			settings.R(0.05);
			settings.L(0.03);
			layouter.R(settings);
			// Both handlers are run by the layouter; CircleNodeHandler reads owner.circleNodes
			// when invoked, so it sees whichever list the selection step assigned.
			layouter.I(new YSA.NodeSizeHandler());
			layouter.I(new YSA.CircleNodeHandler(this));
			// Without optimization the ring keeps the input order; with it, ISA derives the ring
			// from an organic layout.
			if (!optimizationAllowed)
			{
				result = this.PlaceOnCircle(layouter, radius, minCount, handler);
			}
			else
			{
				result = this.ComputeInitialCircle(layouter, handler);
			}
			result = this.SpreadNodes(layouter, result, handler, base.U);
			base.R.AL(onCircle);
			return result;
		}

		/// <summary>
		/// When K is false, runs MFL on the whole graph, passes each edge collected beforehand to
		/// base.R.DR, and, if W is false, scales so the farthest node sits at S. It then moves the
		/// bounds point (WR, MR) to the origin and lets ISA pick and order the ring. The return
		/// value is circle.M().
		/// </summary>
		private double ComputeInitialCircle(CKA layouter, BOA handler)
		{
			if (!K)
			{
				circleNodes = new TAR();
				YXR edges = new YXR();
				if (!LRR.U(base.R))
				{
					edges = URR.L(base.R);
				}
				MFL organic = new MFL();
				organic.RVR = 0.3;
				organic.EMR = true;
				organic.NMR = true;
				organic.XVR = 0.5;
				organic.JWR = base.U;
				organic.SK = base.U;
				organic.RJ();
				organic.AJ(base.R);
				if (edges.Count > 0)
				{
					for (PXR edgeCursor = edges.ZA(); edgeCursor.Q; edgeCursor.P())
					{
						OXR edge = edgeCursor.UR;
						base.R.DR(edge);
					}
				}
				if (!base.W)
				{
					// Example: farthest node at 200 with S = 100 gives a scale factor of 0.5.
					double maxRadius = GetMaxRadius();
					IBL scaler = new IBL();
					scaler.KTR = base.S / maxRadius;
					scaler.UV(base.R);
				}
			}
			ISA circle = new ISA();
			circle.R(onCircle);
			circle.R(base.W);
			ZP bounds = RZR.UR(base.R, base.R.CA());
			IP center = new IP(bounds.WR, bounds.MR);
			double centerX = center.U;
			double centerY = center.W;
			for (IRR nodes = base.R.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				base.R.IS(node, -centerX, -centerY);
			}
			// With K the ring radius is half the diagonal of the bounds: for bounds of 300 by 400
			// this is √(150² + 200²) = 250.
			if (K)
			{
				double halfWidth = bounds.XR / 2d;
				double halfHeight = bounds.H / 2d;
				double radius = Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
				circle.R(radius);
				circle.L(false);
			}
			else
			{
				circle.R(base.J);
				circle.L(false);
			}
			if (!base.W)
			{
				circle.L(base.S);
			}
			circle.AJ(base.R);
			circleNodes = circle.R();
			return circle.M();
		}

		/// <summary>
		/// Selects the ring, places it with base.YB, then pulls every inner node to the origin. A
		/// layouter run with a radial force (RadiusRecorder) and RadiusAdjuster grows the ring
		/// while the inner nodes spread out. The ring is then re-collected near the new maximum
		/// radius, completed, and placed again, starting at the first node's angle.
		/// </summary>
		private double PlaceOnCircle(CKA layouter, double radius, int minCount, BOA handler)
		{
			radiusMap = base.R.XL();
			double currentRadius;
			CRR order = ZB;
			// Cost-based selection is used unless K holds and ZB is an NKR; in that case ring
			// nodes are picked by distance and the start angle comes from the first node's
			// position around the NKR's point.
			if (!K || !(order is XCR.NKR))
			{
				this.SelectCircleNodes(minCount, base.R.XA);
				this.TB = Math.PI / circleNodes.EA().LR;
				currentRadius = base.YB(circleNodes.EA(), radius);
			}
			else
			{
				this.SelectCircleNodesByDistance();
				VAR first = circleNodes.HA();
				double centerX = ((XCR.NKR) order).R().U;
				double centerY = ((XCR.NKR) order).R().W;
				double angle = Math.Atan2(base.R.BL(first) - centerY, base.R.PL(first) - centerX);
				this.TB = angle;
				currentRadius = base.YB(circleNodes.EA(), radius);
			}
			M();
			radiusForce = new YSA.RadiusRecorder(this);
			radiusForce.R(currentRadius);
			// Both the force band and the adjuster threshold are 20% of the radius, for example 20
			// for radius 100.
			radiusForce.L(0.2 * currentRadius);
			FZA radialForce = new FZA(radiusForce, FZA.avb, 0, 1);
			radialForce.L(1);
			radialForce.R(FZA.ava);
			layouter.R(radialForce);
			YSA.RadiusAdjuster adjuster = new YSA.RadiusAdjuster(this);
			layouter.S(adjuster);
			adjuster.R(currentRadius);
			adjuster.L(0.2 * currentRadius);
			layouter.L(base.U);
			layouter.S(base.U);
			handler.L(2d);
			layouter.UV(base.R);
			layouter.M(adjuster);
			layouter.L(radialForce);
			base.R.AL(radiusMap);
			currentRadius = this.GetMaxRadius();
			// Nodes within this band of the farthest node count as ring nodes; for example J = 30
			// and U = 10 give 15.
			double tolerance = Math.Max(base.J / 2d, base.U);
			this.CollectCircleNodes(currentRadius, tolerance);
			this.CompleteCircle();
			{
				VAR firstNode = circleNodes.HA();
				double startAngle = Math.Atan2(base.R.BL(firstNode), base.R.PL(firstNode));
				this.TB = startAngle;
				currentRadius = base.YB(circleNodes.EA(), currentRadius);
			}
			return currentRadius;
		}

		/// <summary>
		/// Runs a final force pass with repulsion at the given distance and a radial band just
		/// inside the ring, then re-collects the ring and places it again. Inner nodes are scaled
		/// outward if the ring grew, and when W holds the whole graph is enlarged step by step
		/// while enlarged node boxes still come too close.
		/// </summary>
		private double SpreadNodes(CKA layouter, double radius, BOA handler, double
			 distance)
		{
			if (base.W && K)
			{
				// With both W and K set, the radius is never smaller than O/(2π).
				radius = Math.Max(radius, base.O / (2 * Math.PI));
			}
			if (base.W && radius > targetRadius)
			{
				// Example: radius 300 with targetRadius 200 gives factor 2/3, and the radius then
				// becomes 200.
				double factor = targetRadius / radius;
				IBL scaler = new IBL();
				scaler.KTR = factor;
				scaler.OTR = false;
				scaler.UV(base.R);
				radius = targetRadius;
			}
			handler.U(3d);
			layouter.S(distance);
			layouter.L(distance);
			FZA repulsion = new FZA(new SKA(), FZA.auy, 0, Math.Max
				(distance, base.J));
			((SKA) repulsion.U()).R(distance);
			repulsion.L(0.25);
			repulsion.R(FZA.T);
			layouter.R(repulsion);
			radiusForce = new BSA();
			// Example: distance 40 and J 20 give band 20, so radius 200 targets 180 with band 20.
			double band = Math.Max(distance / 2d, base.J / 2d);
			radiusForce.R(radius - band);
			radiusForce.L(band);
			FZA radialForce = new FZA(radiusForce, FZA.avb, 0, 1);
			layouter.R(radialForce);
			radialForce.L(1);
			long duration;
			// The duration grows with the number of inner nodes, or is taken from the layouter's
			// own setting; either way it is floored at 200.
			if (!base.W || optimizationAllowed)
			{
				duration = DOL.S(1000d * Math.Pow(base.R.XA - circleNodes.Count, 0.75));
			}
			else
			{
				duration = layouter.RR().P();
			}
			this.R(layouter, Math.Max(200L, duration));
			layouter.UV(base.R);
			if (base.W)
			{
				// The constant seed 42 is passed, so CGL is given the same generator state on each
				// call.
				FZL random = new FZL(42L);
				CGL placer = new CGL(random, distance);
				placer.AJ(base.R);
			}
			double previousRadius = radius;
			radius = this.GetMaxRadius();
			// The band here is J/2, which is narrower than in PlaceOnCircle.
			this.CollectCircleNodes(radius, base.J / 2d);
			VAR first = circleNodes.HA();
			double angle = Math.Atan2(base.R.BL(first), base.R.PL(first));
			this.TB = angle;
			if (!base.W)
			{
				base.PB(circleNodes.EA(), 0d);
			}
			else
			{
				radius = base.YB(circleNodes.EA(), radius);
			}
			// maxSize is the largest box extent of any ring node, used both to keep inner nodes
			// clear of the ring and as the step size below.
			double maxSize = 0d;
			for (IRR nodes = circleNodes.EA(); nodes.Q; nodes.P())
			{
				WP box = base.R.SS(nodes.IR);
				maxSize = Math.Max(maxSize, box.PR);
				maxSize = Math.Max(maxSize, box.YR);
			}
			// Example: new radius 250, maxSize 30 and previous radius 200 give 1.1, so inner nodes
			// move outward by 10%.
			double scale = (radius - maxSize) / previousRadius;
			if (scale > 1d)
			{
				this.ScaleInnerNodes(scale);
			}
			if (base.W)
			{
				FXR overlaps = this.FindOverlappingPairs(base.R.CA(), distance);
				this.RemoveSeparatedPairs(overlaps, distance);
				double currentRadius = radius;
				// Example: maxSize 30 gives step 6, so radius 250 becomes 256 with factor 1.024;
				// the loop ends when overlaps.P holds or after five rounds.
				double step = Math.Max(maxSize / 5d, 5d);
				int iteration = 0;
				while (!overlaps.P && iteration++ < MaxSpreadIterations)
				{
					double nextRadius = currentRadius + step;
					this.ScaleAll(nextRadius / currentRadius);
					this.RemoveSeparatedPairs(overlaps, distance);
					currentRadius = nextRadius;
				}
				radius = currentRadius;
			}
			return radius;
		}

		/// <summary>
		/// Scales every node, ring nodes included, about the origin.
		/// </summary>
		private void ScaleAll(double factor)
		{
			IRR nodes = base.R.CA();
			for (; nodes.Q;)
			{
				VAR node = nodes.IR;
				double x = base.R.PL(node);
				double y = base.R.BL(node);
				base.R.US(node, x * factor, y * factor);
				nodes.P();
			}
		}

		/// <summary>
		/// Moves the corner back by margin on both axes and widens both extents by 2·margin, so a
		/// margin of 5 turns a 20 by 30 box into 30 by 40.
		/// </summary>
		private static OP Enlarge(OP box, double margin)
		{
			return new OP(box.JA - margin, box.TA - margin, box.YR + 2d * margin, box.PR + 2d * margin);
		}

		/// <summary>
		/// Keeps only the pairs still closer than distance, so each grow step in SpreadNodes
		/// rechecks a shrinking list.
		/// </summary>
		private void RemoveSeparatedPairs(FXR pairs, double distance)
		{
			ZY cell = pairs.QR();
			for (; cell.Q;)
			{
				YSA.NodePair pair = (YSA.NodePair) cell.AR;
				if (!pair.IsTooClose(distance))
				{
					pairs.ZR(cell);
				}
				cell.P();
			}
		}

		private FXR FindOverlappingPairs(IRR nodes, double distance)
		{
			FXR boxes = new FXR();
			// Each box grows by half the distance on every side, so two boxes meet when their gap
			// is under the distance.
			double margin = distance * 0.5;
			VAR node;
			while (true)
			{
				if (!nodes.Q)
				{
					break;
				}
				node = nodes.IR;
				boxes.K(new YSA.NodeBox(node, YSA.Enlarge(base.R.SS(node), margin)));
				nodes.P();
			}
			YSA.OverlapCollector collector = new YSA.OverlapCollector(this);
			XP.L(boxes, collector);
			return collector.R();
		}

		/// <summary>
		/// Scores each node by the sum, over its edges, of the cyclic index gap to the neighbour
		/// minus one. Nodes already flagged score −1, and degree-one nodes score 0 when ULR.I
		/// holds. After MWR.T orders the nodes by these costs, the first minCount are taken plus
		/// any with a cost of 0 or less. The ring keeps input order and is then completed.
		/// </summary>
		private void SelectCircleNodes(int minCount, int count)
		{
			KRR costs = base.R.XL();
			int total = base.R.XA;
			if (fixedNodes != null)
			{
				for (QE fixedCursor = fixedNodes.YR(); fixedCursor.J; )
				{
					VAR fixedNode = (VAR) fixedCursor.T();
					onCircle.Z(fixedNode, true);
				}
			}
			VAR[] nodes = orderedNodes.RL();
			KRR indices = base.R.XL();
			int index = 0;
			for (IRR cursor = orderedNodes.EA(); cursor.Q; cursor.P())
			{
				VAR node = cursor.IR;
				indices.P(node, index);
				index++;
			}
			bool singleDegreeFree = ULR.I(base.R);
			for (int i = 0; i < nodes.Length; i++)
			{
				VAR node = nodes[i];
				if (onCircle.K(node))
				{
					costs.P(node, -1);
				}
				else if (singleDegreeFree && node.VR == 1)
				{
					costs.P(node, 0);
				}
				else
				{
					int cost = 0;
					for (PXR edges = node.DR(); edges.Q; edges.P())
					{
						OXR edge = edges.UR;
						int otherIndex = indices.F(edge.H(node));
						int span;
						if (i <= otherIndex)
						{
							// Example: total 10, node at index 2 and neighbour at 9 give min(7, 3)
							// − 1 = 2.
							span = Math.Min(otherIndex - i, total + i - otherIndex) - 1;
						}
						else
						{
							span = Math.Min(i - otherIndex, otherIndex + total - i) - 1;
						}
						cost += span;
					}
					costs.P(node, cost);
				}
			}
			MWR.T(nodes, MWR.W(costs));
			int selected = 0;
			for (int i = 0; i < count; i++)
			{
				VAR node = nodes[i];
				if (selected < minCount || costs.F(node) <= 0)
				{
					onCircle.Z(node, true);
					selected++;
				}
			}
			TAR circle = new TAR();
			for (IRR cursor = orderedNodes.EA(); cursor.Q; cursor.P())
			{
				VAR node = cursor.IR;
				if (onCircle.K(node))
				{
					circle.K(node);
				}
			}
			circleNodes = circle;
			if (circleNodes.Count <= count)
			{
				this.CompleteCircle();
			}
			base.R.AL(costs);
			base.R.AL(indices);
		}

		/// <summary>
		/// Repeatedly inserts an inner node whose two ring neighbours are consecutive in
		/// circleNodes (JR of one cell yields the other). Passes repeat until one inserts nothing
		/// or the ring holds every node. Example: on ring a, b, c, a node adjacent to exactly a and
		/// b joins the ring next to them.
		/// </summary>
		private void CompleteCircle()
		{
			if (circleNodes.Count >= nodeCount)
			{
				return;
			}
			TAR remaining = new TAR();
			IRR nodes = base.R.CA();
			for (; nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				if (!onCircle.K(node))
				{
					remaining.K(node);
				}
			}
			bool inserted;
			do
			{
				inserted = false;
				IRR cursor = remaining.EA();
				for (; cursor.Q; cursor.P())
				{
					VAR node = cursor.IR;
					TAR neighbors = new TAR();
					IRR adjacent = node.YR();
					for (; adjacent.Q; adjacent.P())
					{
						VAR neighbor = adjacent.IR;
						if (onCircle.K(neighbor))
						{
							neighbors.K(neighbor);
						}
					}
					// Nodes with any other number of ring neighbours stay inside for this pass.
					if (neighbors.Count == 2)
					{
						VAR first = neighbors.HA();
						VAR second = neighbors.NA();
						GRR firstCell = circleNodes.ER(first);
						GRR secondCell = circleNodes.ER(second);
						if (circleNodes.JR(firstCell) == secondCell)
						{
							circleNodes.Q(node, firstCell);
							onCircle.Z(node, true);
							remaining.Remove(node);
							inserted = true;
						}
						else if (circleNodes.JR(secondCell) == firstCell)
						{
							circleNodes.Q(node, secondCell);
							onCircle.Z(node, true);
							remaining.Remove(node);
							inserted = true;
						}
					}
					if (circleNodes.Count >= nodeCount)
					{
						return;
					}
				}
			}
			while (inserted);
		}

		private void ScaleInnerNodes(double factor)
		{
			IRR nodes = base.R.CA();
			for (; nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				if (!onCircle.K(node))
				{
					double x = base.R.PL(node);
					double y = base.R.BL(node);
					base.R.US(node, x * factor, y * factor);
				}
			}
		}

		/// <summary>
		/// Farthest distance of any node from the origin; 0 when the graph has no nodes.
		/// </summary>
		private double GetMaxRadius()
		{
			double maxRadius = 0;
			IRR nodes = base.R.CA();
			for (; nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				double x = base.R.PL(node);
				double y = base.R.BL(node);
				maxRadius = Math.Max(maxRadius, Math.Sqrt(x * x + y * y));
			}
			return maxRadius;
		}

		/// <summary>
		/// Flags nodes at least radius − tolerance from the origin and keeps earlier flags, then
		/// sorts the ring by Atan2 angle. Example: radius 100 and tolerance 10 admit a node at
		/// distance 92.
		/// </summary>
		private void CollectCircleNodes(double radius, double tolerance)
		{
			TAR circle = new TAR();
			IRR nodes = base.R.CA();
			for (; nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				double x = base.R.PL(node);
				double y = base.R.BL(node);
				double distance = Math.Sqrt(x * x + y * y);
				if (distance >= radius - tolerance)
				{
					onCircle.Z(node, true);
				}
				if (onCircle.K(node))
				{
					circle.K(node);
				}
			}
			MWR.T(circle, new YSA.AngleComparer(this));
			circleNodes = circle;
		}

		/// <summary>
		/// Entry point that uses a fixed minimum of 8 ring nodes and a spread distance of S/√n, for
		/// example 200/√16 = 50.
		/// </summary>
		internal override void PB(IRR R, double
			 L)
		{
			onCircle = base.R.XL();
			orderedNodes = new TAR(R);
			CKA layouter = new CKA(false);
			BOA handler = new BOA();
			layouter.R(handler);
			layouter.W(true);
			layouter.I(new YSA.NodeSizeHandler());
			layouter.I(new YSA.CircleNodeHandler(this));
			nodeCount = base.R.XA;
			if (!optimizationAllowed)
			{
				this.SelectCircleNodes(8, nodeCount);
				if (base.R.XA <= 8 || base.R.XA <= circleNodes.Count)
				{
					double angle = Math.PI / base.R.XA;
					this.TB = angle;
					base.PB(orderedNodes.EA(), 0d);
					circleNodes = orderedNodes;
					return;
				}
				double circleAngle = Math.PI / circleNodes.Count;
				this.TB = circleAngle;
				base.PB(circleNodes.EA(), 0d);
				this.M();
				this.SpreadNodes(layouter, base.S, handler, base.S / Math.Sqrt(base.R.XA));
			}
			else
			{
				this.ComputeInitialCircle(layouter, handler);
				this.SpreadNodes(layouter, base.S, handler, base.S / Math.Sqrt(base.R.XA));
			}
			base.R.AL(onCircle);
		}

		/// <summary>
		/// Pulls every inner node to the origin so the following force pass starts them at the
		/// ring's centre.
		/// </summary>
		internal virtual void M()
		{
			IRR nodes = base.R.CA();
			for (; nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				if (!onCircle.K(node))
				{
					base.R.US(node, 0d, 0d);
				}
			}
		}

		/// <summary>
		/// Picks ring nodes by distance from the node centroid. Nodes more than two sample
		/// deviations from the mean distance are hidden while ISA fits a circle of the mean radius.
		/// The mean is then recomputed around the fitted ring's centroid, and nodes at or beyond
		/// mean − J are flagged, along with fixedNodes. The ring is ordered by ZB.
		/// </summary>
		private void SelectCircleNodesByDistance()
		{
			IP center = this.GetCenter(base.R.CA());
			double sum = 0d;
			double sumOfSquares = 0d;
			double count = base.R.XA;
			IRR nodes = base.R.CA();
			for (; nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				double distance = center.M(base.R.EL(node));
				sum += distance;
				sumOfSquares += distance * distance;
			}
			double mean = sum / count;
			// Sample variance with n − 1; distances 1, 2, 3 give (3·14 − 36)/(3·2) = 1. Rounding
			// can make the result slightly negative, hence the clamp.
			double variance = (count * sumOfSquares - sum * sum) / (count * (count - 1d));
			if (variance < 0d)
			{
				variance = 0d;
			}
			double deviation = Math.Sqrt(variance);
			TAR outliers = new TAR();
			// A deviation of 0.1 or less means nodes are already nearly equidistant, so no
			// outliers are removed.
			if (deviation > 0.1)
			{
				IRR cursor = base.R.CA();
				for (; cursor.Q; cursor.P())
				{
					VAR node = cursor.IR;
					double distance = center.M(base.R.EL(node));
					if (distance < mean - 2d * deviation || distance > mean + 2d * deviation)
					{
						outliers.K(node);
					}
				}
			}
			VDL hider = new VDL(base.R);
			hider.F(outliers);
			ISA circle = new ISA();
			circle.L(true);
			circle.R(center);
			circle.R(onCircle);
			circle.R(false);
			circle.L(mean);
			circle.R(mean);
			circle.L(true);
			circle.AJ(base.R);
			TAR initialCircle = circle.R();
			hider.O();
			center = this.GetCenter(initialCircle.EA());
			sum = 0d;
			count = initialCircle.Count;
			IRR circleCursor = initialCircle.EA();
			for (; circleCursor.Q; circleCursor.P())
			{
				VAR node = circleCursor.IR;
				double distance = center.M(base.R.EL(node));
				sum += distance;
			}
			mean = sum / count;
			IRR allCursor = base.R.CA();
			for (; allCursor.Q; allCursor.P())
			{
				VAR node = allCursor.IR;
				double distance = center.M(base.R.EL(node));
				if (distance >= mean - base.J)
				{
					onCircle.Z(node, true);
				}
			}
			if (fixedNodes != null)
			{
				for (QE fixedCursor = fixedNodes.YR(); fixedCursor.J; )
				{
					VAR fixedNode = (VAR) fixedCursor.T();
					onCircle.Z(fixedNode, true);
				}
			}
			circleNodes = new TAR();
			CRR order = ZB;
			if (order is XCR.NKR)
			{
				((XCR.NKR) order).R(new IP(center.U, center.W));
			}
			orderedNodes = new TAR(order.U(base.R));
			IRR orderCursor = orderedNodes.EA();
			for (; orderCursor.Q; orderCursor.P())
			{
				VAR node = orderCursor.IR;
				if (onCircle.K(node))
				{
					circleNodes.J(node);
				}
			}
		}

		private IP GetCenter(IRR nodes)
		{
			double x = 0;
			double y = 0;
			// XR is called first so a cursor that has already been walked starts again from its
			// beginning.
			nodes.XR();
			for (; nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				x = x + base.R.PL(node);
				y = y + base.R.BL(node);
			}
			x /= nodes.LR;
			y /= nodes.LR;
			return new IP(x, y);
		}

		/// <summary>
		/// Receives box pairs from XP.L and records each as a NodePair of the underlying nodes.
		/// </summary>
		internal class OverlapCollector : XP.QY
		{
			private FXR pairs;
			private readonly YSA owner;

			public OverlapCollector(YSA owner)
			{
				this.owner = owner;
				pairs = new FXR();
			}

			public virtual FXR R()
			{
				return pairs;
			}

			public virtual void V(object first, object second)
			{
				YSA.NodeBox firstBox = (YSA.NodeBox) first;
				YSA.NodeBox secondBox = (YSA.NodeBox) second;
				pairs.K(new YSA.NodePair(owner, firstBox.R(), secondBox.R()));
			}
		}

		internal class NodePair
		{
			internal VAR first;
			internal VAR second;
			private readonly YSA owner;

			internal NodePair(YSA owner, VAR first, VAR second)
			{
				this.owner = owner;
				this.first = first;
				this.second = second;
			}

			/// <summary>
			/// A positive minDistance compares the VSA.L distance of the two node boxes; zero or
			/// less only asks OP.WR of the two boxes.
			/// </summary>
			internal virtual bool IsTooClose(double minDistance)
			{
				if (minDistance > 0d)
				{
					double distance = VSA.L(((XCR) owner).R.SS(first), ((XCR) owner).R.SS(second));
					return distance < minDistance;
				}
				return OP.WR(((XCR) owner).R.SS(first), ((XCR) owner).R.SS(second));
			}
		}

		internal class NodeBox : RP
		{
			private VAR node;
			private OP box;

			internal NodeBox(VAR node, OP box)
			{
				this.node = node;
				this.box = box;
			}

			public virtual VAR R()
			{
				return node;
			}

			public virtual OP Z
			{
				get
				{
					return box;
				}
			}
		}

		/// <summary>
		/// Orders nodes by Atan2 angle around the origin, from −π up to π; equal angles compare as
		/// 0.
		/// </summary>
		private sealed class AngleComparer : IComparer
		{
			public AngleComparer(YSA owner)
			{
				this.owner = owner;
			}

			public int Compare(object o1, object o2)
			{
				VAR first = (VAR) o1;
				VAR second = (VAR) o2;
				double firstAngle = Math.Atan2(((XCR) owner).R.BL(first), ((XCR) owner).R.PL(first));
				double
					 secondAngle = Math.Atan2(((XCR) owner).R.BL(second), ((XCR) owner).R.PL(second));
				if (firstAngle < secondAngle)
				{
					return -1;
				}
				if (firstAngle > secondAngle)
				{
					return 1;
				}
				return 0;
			}

			private readonly YSA owner;
		}

		internal class NodeSizeHandler : PSA
		{
			public NodeSizeHandler()
			{
			}

			/// <summary>
			/// Gives every node in the layout data the larger of its two extents from RS and AS.
			/// </summary>
			public virtual void LR(TOA context, ZKA data)
			{
				JCR graph = data.VR();
				IRR nodes = graph.CA();
				for (; nodes.Q; nodes.P())
				{
					VAR node = nodes.IR;
					data.L(node).R(Math.Max(graph.RS(node), graph.AS(node)));
				}
			}
		}

		internal class CircleNodeHandler : PSA
		{
			internal CircleNodeHandler(YSA owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Calls U(1) on the layout data of every current ring node.
			/// </summary>
			public virtual void LR(TOA context, ZKA data)
			{
				IRR nodes = this.owner.circleNodes.EA();
				for (; nodes.Q; nodes.P())
				{
					VAR node = nodes.IR;
					data.L(node).U(1d);
				}
			}

			private readonly YSA owner;
		}

		internal class RadiusRecorder : BSA
		{
			internal RadiusRecorder(YSA owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Lets the base force act first, then stores S.M() for the node in radiusMap for
			/// RadiusAdjuster to read.
			/// </summary>
			public override BCA SR(YKA R, TOA L, ECA S)
			{
				base.SR(R, L, S);
				this.owner.radiusMap.Q(R.KR(), S.M());
				return S;
			}

			private readonly YSA owner;
		}

		internal class RadiusAdjuster : PSA
		{
			private double threshold;
			private double radius;
			private readonly YSA owner;

			internal RadiusAdjuster(YSA owner)
			{
				this.owner = owner;
			}

			public virtual double R()
			{
				return threshold;
			}

			public virtual void L(double value)
			{
				threshold = value;
			}

			public virtual double L()
			{
				return radius;
			}

			public virtual void R(double value)
			{
				radius = value;
			}

			/// <summary>
			/// Averages the recorded values of the inner nodes, weighted by data.Z(node).TR() /
			/// data.UR(). It grows the ring by threshold · average · (1 − context.O()) when that
			/// growth reaches the threshold, and scales ring node positions by the same ratio.
			/// Example: threshold 20, average 1.5 and damping 0.8 give 24, so radius 100 becomes
			/// 124 and ring nodes move out by 1.24.
			/// </summary>
			public virtual void LR(TOA context, ZKA data)
			{
				zaldaNia.jalsaTro.Algorithms.Graph graph = data.VR();
				// With no inner nodes there is nothing to average, and the divisor further down
				// would be zero.
				if (graph.XA - owner.circleNodes.Count <= 0)
				{
					return;
				}
				double average = 0;
				double scale = 1d / data.UR();
				for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
				{
					VAR node = nodes.IR;
					if (owner.onCircle.K(node))
					{
						continue;
					}
					double weight = data.Z(node).TR() * scale;
					average += owner.radiusMap.G(node) * weight;
				}
				average /= graph.XA - owner.circleNodes.Count;
				double limit = threshold;
				double damping = 1d - context.O();
				double growth = threshold * average * damping;
				if (average != 0d && growth >= limit)
				{
					double oldRadius = radius;
					radius += growth;
					owner.radiusForce.R(radius);
					double ratio = radius / oldRadius;
					for (IRR cursor = owner.circleNodes.EA(); cursor.Q; cursor.P())
					{
						VAR node = cursor.IR;
						ZKA.DKA nodeData = data.L(node);
						double x = nodeData.WR() * ratio;
						double y = nodeData.MR() * ratio;
						nodeData.R(x, y, 0d);
					}
				}
			}
		}
	}
}
