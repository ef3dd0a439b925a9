using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Tree;

class SketchBalloonLayout : BalloonLayout {
	private const int DEFAULT_EDGE_LENGTH = 10000;
	private const int MAX_ITERATIONS = 32;
	
	// These variables are set in sketch-mode only !
	internal INodeMap SavedDistances;
	internal IEdgeMap EdgeAngles;
	
	internal bool AngleMapSet = false;

	// Skip the sorting of the child nodes ?
	private bool sketchAdjustment = false;
	
	public virtual IEdgeMap EdgeWeights { get; set; }

	public virtual bool SkipChildSorting {
		get { return sketchAdjustment; }
		set { sketchAdjustment = value; }
	}
	
	/// <summary>
	/// Sorts the children of the root node according to the edge weights
	/// if we are in sketch-mode. If we're not, this is just done as beforehand.
	/// Nothing is sorted if child sorting is skipped.
	/// </summary>
	/// <param name="root">the root of the subtree</param>
	protected override void SortChildNodes(Node root) {
		// SkipChildSorting keeps the children in their existing edge order.
		if (sketchAdjustment) {
			return;
		}
		
		if (FromSketchMode) {
			IComparer<object> comparator = 
				new EdgeAngleComparer(this);
			root.SortOutEdges(comparator);
		} else {
			base.SortChildNodes(root);
		}
	}

	/// <summary>
	/// Needed for sketch-support. This method must be called before the layout algorithm is started.
	/// It sets the edge angle map that specifies the angle each edge target should occupy
	/// and the map of saved distances.
	/// </summary>
	/// <param name="edgeAngles"/>
	/// <param name="savedDistances"/>
	internal virtual void InitializeAngles(IEdgeMap edgeAngles, INodeMap savedDistances) {
		this.SavedDistances = savedDistances;
		this.EdgeAngles = edgeAngles;
		AngleMapSet = true;
	}

	/// <summary>
	/// Find radii of children such that the edge angles can be satisfied. 
	/// 
	/// All successors of the root get the same default radius, then the angles are checked.
	/// As long as the total angle is too large, the default radius is doubled
	/// and the check is repeated, at most a fixed number of times.
	/// </summary>
	/// <param name="root">the node cluster</param>
	/// <param name="children">the list containing the children that should be ordered and layouted</param>
	/// <returns>the edge length reached by the iterations</returns>
	private int SketchRun(Node root, EdgeList children) {
		double wedge = GetPreferredChildWedge(root);

		/* maxTotalAngle is the angle such that if the wedge gets wider than that, we exit */
		double maxTotalAngle = (360 - wedge) / 2 + wedge;

		int iterations2;
		
		// It has turned out to work reasonably well setting the edge length to the default.
		int edgelength = Math.Max(DEFAULT_EDGE_LENGTH,
		                          MinimumEdgeLength * 1000);

		for (iterations2 = 0; iterations2 < MAX_ITERATIONS; iterations2++) {
			// Radii are set to the current edge length in each iteration step.
			INodeCursor nc = root.GetSuccessorCursor();
			while (nc.Ok) {
				Node node = nc.Node;
				GetInfo(node).dist = edgelength;
				nc.Next();
			}

			double totalAngle = CheckAngles(root, children, wedge);
			if (totalAngle < maxTotalAngle) {
				break; // Total angle small enough - done.
			}
			// Set up next iteration with larger default-radi.
			edgelength *= 2;
		}
		// The returned value is the last length tried, doubled once more if no pass fitted.
		return edgelength;
	}

	/// <summary>
	/// Arranges the successors of root according to their tree edge angles.
	/// An outer loop processes different values for the wedge of the root
	/// and enlarges the radii of the successors until the edge angles
	/// are met closely enough.
	/// </summary>
	/// <param name="root"/>
	protected override void CalculateChildArrangement(Node root) {
		if (!HasAngleData(root)) {
			// Check if no sketch is in force.
			base.CalculateChildArrangement(root);
			return;
		}
		/*
		* Sketch like procedure to arrange successors of root
		*/

		EdgeList successors = new EdgeList(root.GetOutEdgeCursor(null));
		
		double compactness = CompactnessFactor;

		INodeMap outerDistances = Maps.CreateHashedNodeMap();
		INodeCursor nc2 = root.GetSuccessorCursor();
		while (nc2.Ok) {
			Node node = nc2.Node;
			outerDistances.SetDouble(node, GetInfo(node).dist);
			nc2.Next();
		}

		/* 
		   Checking here which radii will be needed to satisfy angular constraints and save
		   these in the infos
		*/
		int iterations = SketchRun(root, successors);
		
		// Key line: Restores the radi in the subnodes before the actual layout is computed.
		INodeCursor nc3 = root.GetSuccessorCursor();
		while (nc3.Ok) {
			Node node = nc3.Node;
			GetInfo(node).dist = outerDistances.GetDouble(node);
			nc3.Next();
		}
		
		// center holds the error of the previous fitting pass; MaxValue means there is none yet.
		double center = double.MaxValue;

		double upperEstimation = StartWedge;
		double wedge = GetPreferredChildWedge(root);
		double nodelength = MinimumEdgeLength;
		
		// The loop always ends because each reset raises upperEstimation or wedge, and wedge stops
		// rising at 360.
		while (upperEstimation <= 360) {
			double maxTotalAngle = (360 - wedge) / 2 + wedge;

			double totalAngle = CheckAngles(root, successors, wedge);

			if (totalAngle <= maxTotalAngle) {

				// Find the estimation error for the wedge.
				double lastError = 0;				
				// Replays the placement from CheckAngles to measure the largest gap between each
				// child's placed angle and its sketch angle.
				totalAngle = (360 - wedge) / 2;
				IEdgeCursor ec = root.GetOutEdgeCursor(null);
				while (ec.Ok) {
					Edge edge = ec.Edge;
					Node target = edge.Target;
					double targetAngle = EdgeAngles.GetDouble(edge);
					NodeInfo nodeInfo = GetInfo(target);
					double delta = totalAngle + nodeInfo.gapAngle + nodeInfo.lowerAngle;
					
					if (lastError < Math.Abs(delta - targetAngle)) {
						lastError = Math.Abs(delta - targetAngle);
					}
					
					totalAngle += nodeInfo.AngleSum;
					ec.Next();
				}
					
				// Finishes once the worst deviation is within the tolerance, which starts at
				// StartWedge and grows by 10 per round.
				if (lastError <= upperEstimation) {
					break;
				}
					
				// An error that stopped shrinking forces nodelength up to the SketchRun length,
				// ending the radius growth on the next step.
				if (lastError >= center) {
					nodelength = iterations;
				}
				
				center = lastError;
			}

			// Expanding the arcs just enough to let all nodes go apart.
			if (nodelength <= iterations)	{
				INodeCursor nc4 = root.GetSuccessorCursor();
				while (nc4.Ok) {
					Node node = nc4.Node;
					double d1 = GetInfo(node).dist;
					double d2 = (1 + compactness)*d1;
					nodelength = System.Math.Max(nodelength, d2);
					GetInfo(node).dist = d2;
					nc4.Next();
				}
			}
			else {
				// Radius growth gave up: radii go back to the sketch distances and either the
				// wedge or the tolerance is widened by 10.
				nodelength = MinimumEdgeLength;

				// Restore radi with distances in sketch.
				INodeCursor nc6 = root.GetSuccessorCursor();
				while (nc6.Ok) {
					Node node = nc6.Node;
					GetInfo(node).dist = outerDistances.GetDouble(node);
					nc6.Next();
				}

				/* 
				   Increment either the wedge of root or the upperEstimation.
				*/
				if (totalAngle > maxTotalAngle && wedge < 360)
				{
					wedge += 10;
				}
				else
				{
					upperEstimation += 10;
				}
				center = double.MaxValue;
			}
		}
	}

	/* 
	   Goes through all the successors and checks whether angles are about correct.
	   Returns the final total angle after this.
	*/
	private double CheckAngles(Node root, EdgeList edgelist, double wedge) {
		// Children are placed inside a wedge centred opposite its start; for a wedge of 180 the
		// range runs from 90 to 270.
		double minangle = (360 - wedge) / 2;
		double maxTotalAngle = minangle + wedge;
		double angle = minangle;

		// Angles are recomputed first because the radii set by the caller change each child's
		// lowerAngle, upperAngle and AngleSum.
		CalculateAngles(root, 1);
		ListCell last = null;
		NodeInfo lastInfo = null;

		for (ListCell lc = edgelist.FirstCell; lc != null; lc = lc.Succ()) {
			
			// Edge angle computed from edge angle map of this iteration.
			Edge info = (Edge) lc.Info;
			Node childnode = info.Target;
			NodeInfo node_info = GetInfo(childnode);
			double edgeAngle = EdgeAngles.GetDouble(info);
			
			double diff = edgeAngle - (angle + node_info.lowerAngle);
			
			// A child whose target angle is at or past its lower bound but whose upper extent
			// would cross the wedge end gets a gap that either fills the wedge exactly or pulls it
			// back by twice the overshoot.
			if (diff >= 0 && edgeAngle + node_info.upperAngle >= maxTotalAngle) {
				// angle positive - OK, and inner angle set has a value greater maxTotalAngle 
				// and sum of angle and angleSum is smaller than maxTotalAngle: greedy wins...
				if (angle + node_info.AngleSum <= maxTotalAngle) {
					diff = maxTotalAngle - angle - node_info.AngleSum;
				}
				else {
					diff = 2 * (maxTotalAngle - (edgeAngle + node_info.upperAngle));
				}
			}
			
			node_info.gapAngle = 0;
			if (diff >= 0) {
				node_info.gapAngle = diff;
				last = lc;
				lastInfo = node_info;
			} else {
				// Rebalance between predecessor neighbors so that
				// the node being processed gets tilted towards pre-layout.
				if (-diff > node_info.upperAngle + node_info.lowerAngle) {
					diff = (node_info.upperAngle + node_info.lowerAngle) / 2;
				} else {
					diff = diff / -2;
				}
				angle -= diff;	// Compensate for change we are about to do in following loop.
				
				// If backing up would leave this child straddling the wedge end, the whole
				// overshoot becomes the amount to reclaim instead.
				if (angle <= maxTotalAngle && angle + node_info.AngleSum > maxTotalAngle) {
					angle += diff; // Restore.
					diff = angle + node_info.AngleSum - maxTotalAngle;
					angle -= diff;		// Compensate... we have deficit here.
				}
				
				// Reclaims the deficit from the gaps of earlier children, newest first, emptying
				// each gap before moving to its predecessor.
				while (last != null) {
					if (diff <= lastInfo.gapAngle) {
						lastInfo.gapAngle -= diff;
						break;
					}
					diff -= lastInfo.gapAngle;
					lastInfo.gapAngle = 0;
					last = last.Pred();
					if (last != null) {
						lastInfo = GetInfo(((Edge) last.Info).Target);
					}
					else
						lastInfo = null;
				}
				
				// If last != null our work here is done - we pushed the angle
				// as needed. Otherwise we just need to increase the angle
				// to avoid overlaps.
				if (last == null) {
					angle += diff;
				}
			}
			
			// Move angle ahead for next round. Note that angleSum incorporates contribution from received angular pushing.
			angle += node_info.AngleSum;
		}
	  
		return angle;
	}


	/*
	  returns the wedge that the successors spread out over
	*/
	protected override double GetPreferredChildWedge(Node root) {
		if (!HasAngleData(root)) {
			return base.GetPreferredChildWedge(root);
		}
		
		if (root.InDegree == 0) {
			return PreferredRootWedge;
		}
		
		return PreferredChildWedge;
	}
	
	internal virtual bool HasAngleData(Node node) {
		// Angle data is assumed present for all out-edges when the first one has an entry.
		return AngleMapSet
			&& node.OutDegree > 0
			&& EdgeAngles.Get(node.FirstOutEdge) != null;
	}
	
	/// <summary>
	/// Used for sketch support, i.e., to produce a layout similar to the
	/// original drawing. Sets a specific start angle for the root node.
	/// </summary>
	internal double StartWedge = 90;

	private sealed class EdgeAngleComparer : IComparer<object>
	{
		private readonly SketchBalloonLayout layout;

		public EdgeAngleComparer(SketchBalloonLayout layout)
		{
			this.layout = layout;
		}

		/// <summary>
		/// Sorts by descending EdgeWeights value; equal weights compare as 0.
		/// </summary>
		public int Compare(object edge1, object edge2)
		{
			double angle1 = layout.EdgeWeights.GetDouble(edge1);
			double angle2 = layout.EdgeWeights.GetDouble(edge2);
			if (angle1 > angle2)
			{
				return -1;
			}
			return (angle1 < angle2) ? 1 : 0;
		}
	}
}
