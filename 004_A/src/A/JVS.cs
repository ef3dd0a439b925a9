/*
 * Moves overlapping node and edge labels of a graph to nearby free spots, using a coarse occupancy
 * grid. S(FZE, OBE) turns each node the hierarchy does not filter out, plus its labels, each edge
 * path segment and each edge label, into a ZVS obstacle. QVS then counts how many others each
 * obstacle overlaps, and the movable labels are sorted by that count, highest first. P(ZVS) moves
 * each label in turn: it rasterizes nearby obstacles into one MVS bit grid and the label into
 * another, then searches rings of growing radius inside a corridor toward the label's node or
 * edge. The chosen spot is written back through the label's model. Overlap counts are computed
 * once, but each blocker grid is rebuilt from current bounds, so later labels see the earlier
 * moves.
 */
using System;
using System.Collections;
namespace A
{
	
	internal class JVS
	{
		
		/// <summary>
		/// Graph being processed; set at the start of S(FZE, OBE) and read by every helper,
		/// including ZVS.U and QVS.
		/// </summary>
		private FZE graph;
		/// <summary>
		/// Every obstacle gathered for the current run; labels are looked up in it again each time
		/// a neighbourhood is built.
		/// </summary>
		private MBE obstacles;
		/// <summary>
		/// Only non-null while a run is in progress and the graph carries data under GIC.L; nodes
		/// for which it answers D(node) are left out of the obstacle list.
		/// </summary>
		private OIC hierarchy;
		
		/// <summary>
		/// Edge length of one grid cell in world units; every world coordinate is divided by it
		/// before rasterizing, so larger values give coarser, faster searches.
		/// </summary>
		private double gridSize = 15;
		/// <summary>
		/// Farthest a label may travel; with the default 15-unit grid, floor(60 / 15) = 4 bounds
		/// the search radius and also sizes the corridor.
		/// </summary>
		private double maxDistance = 60;
		/// <summary>
		/// Search ring step in cells, as max(1, ceil(minDistance / gridSize)); the default 5 with
		/// grid 15 gives a step of 1.
		/// </summary>
		private double minDistance = 5;
		/// <summary>
		/// When no fully free position exists, move to the tried position with the fewest
		/// overlapping cells instead of staying put.
		/// </summary>
		private bool acceptBestCandidate = true;
		
		/// <summary>
		/// When true, only labels with a nonzero overlap count are candidates for moving.
		/// </summary>
		private bool onlyOverlapping = true;
		/// <summary>
		/// When true, edge labels with placement value 8 are never moved, and those with 16 or 32
		/// get a corridor cut short at their edge.
		/// </summary>
		private bool respectPreferences = true;
		
		public JVS()
		{
		}
		
		/// <summary>
		/// Each accessor pair below only reads or writes one of the settings fields; changes take
		/// effect on the next call of S(FZE, OBE).
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool K()
		{
			return respectPreferences;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void T(bool value)
		{
			respectPreferences = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double R()
		{
			return minDistance;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void P(double value)
		{
			minDistance = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool T()
		{
			return onlyOverlapping;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void L(bool value)
		{
			onlyOverlapping = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool P()
		{
			return acceptBestCandidate;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void P(bool value)
		{
			acceptBestCandidate = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double S()
		{
			return maxDistance;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void L(double value)
		{
			maxDistance = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double L()
		{
			return gridSize;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(double value)
		{
			gridSize = value;
		}
		
		/// <summary>
		/// Processes the whole graph; a null selection makes every label with a suitable model
		/// movable.
		/// </summary>
		public virtual void  S(FZE graph)
		{
			this.S(graph, (OBE) null);
		}
		
		/// <summary>
		/// Order matters: the hierarchy must exist before obstacles are collected because it
		/// filters nodes, and overlap counts must be computed before candidates are picked.
		/// </summary>
		public virtual void  S(FZE graph, OBE selection)
		{
			this.graph = graph;
			if (graph.RE(GIC.L) != null)
			{
				hierarchy = new OIC(graph);
			}
			this.S(selection);
			MBE candidates = this.S(onlyOverlapping);
			// Sorting by descending overlap count handles the most crowded labels first, while the
			// most free space is still around.
			candidates.XE(new IVS());
			
			QX abortHandler = QX.EE(graph);
			JU iter = candidates.JE();
			while (iter.O)
			{
				// Stopping here keeps all moves made so far; the remaining labels stay where they
				// were.
				if (abortHandler.O())
				{
					break;
				}
				ZVS ob = (ZVS) iter.SE;
				P(ob);
				iter.G();
			}
			
			// Releases the hierarchy helper so it does not outlive the run.
			if (hierarchy != null)
			{
				hierarchy.W();
				hierarchy = null;
			}
		}
		
		/// <summary>
		/// True when the node label's model is a PME; only such node labels can be moved.
		/// </summary>
		private bool S(RQE label)
		{
			QQE model = label.V;
			return model is PME;
		}
		
		private bool S(UQE label)
		{
			IQE model = label.V;
			return model is CME;
		}
		
		/// <summary>
		/// True when the label's computed bounds pass the TE test of the node's PN shape and the
		/// label's model is not a PME.
		/// </summary>
		private bool S(KSE node, RQE label)
		{
			AY rect = this.S((TQE) label, (object) node);
			return graph.PN(node).TE(rect) && !(label.V is PME);
		}
		
		/// <summary>
		/// Rebuilds the obstacle list from scratch: first nodes with their labels, then edge
		/// segments with edge labels. Nothing is sorted here.
		/// </summary>
		private void  S(OBE selection)
		{
			obstacles = new MBE();
			REE nodeIterator = graph.IS();
			while (nodeIterator.O)
			{
				KSE node = nodeIterator.RE;
				// Without a hierarchy every node counts; with one, nodes it reports through D are
				// skipped together with their labels.
				if (hierarchy == null || !hierarchy.D(node))
				{
					obstacles.M(new ZVS(this, node, node, ZVS.alm, false));
					RQE[] labels = graph.QC(node);
					for (int i = 0; i < labels.Length; ++i)
					{
						RQE label = labels[i];
						TY geometry = label.K;
						// Node labels with zero width or height occupy no space and are not
						// recorded at all, not even as fixed obstacles.
						if (geometry.HE > 0 && geometry.UE > 0)
						{
							bool movable = false;
							// A label outside the selection is still added, but as a fixed
							// obstacle that other labels must avoid.
							if ((selection == null || selection.M(label)) && this.S(label))
							{
								movable = !this.S(node, label);
							}
							// The owning node is stored with the label so QVS can skip the
							// label-versus-own-node pair.
							obstacles.M(new ZVS(this, label, node, ZVS.L, movable));
						}
					}
				}
				nodeIterator.G();
			}
			
			// Each edge path is split into straight segments between consecutive points; a path of
			// n points yields n - 1 segment obstacles.
			YBE edgeIterator = graph.ZS();
			while (edgeIterator.O)
			{
				ABE edge = edgeIterator.PE;
				VY path = graph.AN(edge);
				SY points = path.T();
				RY previous = points.NE;
				// The first point only seeds previous; segments start from the second point.
				points.G();
				while (points.O)
				{
					RY current = points.NE;
					CY segment = new CY(previous, current);
					obstacles.M(new ZVS(this, segment, edge, ZVS.P, false));
					previous = current;
					points.G();
				}
				
				// Edge labels are added without the size check used for node labels, and are
				// movable only if selected and backed by a CME model.
				UQE[] edgeLabels = graph.MC(edge);
				for (int j = 0; j < edgeLabels.Length; ++j)
				{
					UQE edgeLabel = edgeLabels[j];
					bool movable = false;
					if (selection == null || selection.M(edgeLabel))
					{
						movable = this.S(edgeLabel);
					}
					obstacles.M(new ZVS(this, edgeLabel, edge, ZVS.T, movable));
				}
				edgeIterator.G();
			}
		}
		
		/// <summary>
		/// Neighbourhood radius for an obstacle: one cell plus half the diagonal of its bounds.
		/// Example: bounds 30 by 40 give diagonal 50, so 15 + 25 = 40.
		/// </summary>
		private double T(ZVS obstacle)
		{
			LY bounds = obstacle.U;
			double diagonal = System.Math.Sqrt(bounds.HE * bounds.HE + bounds.UE * bounds.UE);
			return gridSize + diagonal * 0.5;
		}
		
		/// <summary>
		/// Collects every other obstacle lying within T(obstacle) of the search corridor. Segments
		/// are tested by their line, everything else by bounds.
		/// </summary>
		private MBE S(TY corridor, ZVS obstacle)
		{
			MBE neighbours = new MBE();
			double distance = T(obstacle);
			JU iter = obstacles.JE();
			while (iter.O)
			{
				ZVS candidate = (ZVS) iter.SE;
				if ((object) candidate != (object) obstacle)
				{
					// Segments are tested as lines because the bounding box of a diagonal segment
					// covers far more area than the segment itself.
					if (candidate.F == ZVS.P)
					{
						CY line = (CY) candidate.R;
						if (TY.LE(corridor, line, distance))
						{
							neighbours.M(candidate);
						}
					}
					else if (TY.LE(corridor, candidate.U, distance))
					{
						neighbours.M(candidate);
					}
				}
				iter.G();
			}
			return neighbours;
		}
		
		/// <summary>
		/// Fills in each obstacle's overlap count, then keeps the movable labels, optionally only
		/// those with a nonzero count.
		/// </summary>
		private MBE S(bool overlappingOnly)
		{
			// BY.P hands obstacle pairs to QVS.V, which increments V on both members; counts start
			// at zero because the obstacles were just created.
			BY.P(obstacles, new QVS(this));
			MBE candidates = new MBE();
			JU iter = obstacles.JE();
			while (iter.O)
			{
				ZVS candidate = (ZVS) iter.SE;
				if (candidate.S() && candidate.I)
				{
					if (!overlappingOnly || candidate.V > 0)
					{
						candidates.M(candidate);
					}
				}
				iter.G();
			}
			return candidates;
		}
		
		/// <summary>
		/// Point the label should stay near: for an edge label the closest point of its edge path
		/// to the label center, for a node label the node's WC point, otherwise the bounds center.
		/// </summary>
		private RY L(ZVS obstacle)
		{
			AY worldRect = obstacle.U;
			RY center = new RY(worldRect.KS + worldRect.HE * 0.5, worldRect.FS + worldRect.UE * 0.5);
			if (obstacle.F == ZVS.T)
			{
				ABE edge = (ABE) obstacle.K;
				VY path = graph.AN(edge);
				// Index 0 and 1 of the projection array hold the closest point's coordinates.
				double[] projection = JVS.DVS.S(path, center);
				return new RY(projection[0], projection[1]);
			}
			if (obstacle.F == ZVS.L)
			{
				KSE node = (KSE) obstacle.K;
				return graph.WC(node);
			}
			return center;
		}
		
		/// <summary>
		/// Builds an oriented rectangle in which the moved label's center must stay, reaching from
		/// beyond the label out toward the anchor. Returns null for labels that must not move.
		/// </summary>
		private TY S(RY center, RY target, TQE label)
		{
			// Placement value 8 means the edge label is never moved while preferences are
			// respected.
			if (respectPreferences && this.S(label))
			{
				return null;
			}
			// With no direction to follow, an axis-aligned square of side 2 * maxDistance is used
			// instead.
			if (center.Equals((object) target))
			{
				return new TY(center.T - maxDistance, center.R + maxDistance, 2d * maxDistance, 2d * maxDistance);
			}
			IY direction = new IY(target, center);
			double length = direction.I();
			// The part of maxDistance not used up by the distance to the target. Example:
			// maxDistance 60 and length 20 give overhang 40, corridor length 100 and width 120.
			double overhang = System.Math.Max(maxDistance - length, 0d);
			direction.R();
			IY normal = IY.M(direction);
			// Shifts the corridor's corner half its width sideways, so the corridor is centered on
			// the line between label and anchor.
			RY anchor = IY.F(center, new IY(-normal.L * maxDistance, -normal.T * maxDistance));
			if (overhang > 0d)
			{
				anchor = IY.F(anchor, new IY(-direction.L * overhang, -direction.T * overhang));
			}
			TY corridor = new TY(anchor, new LY(maxDistance + overhang, 2d * maxDistance), direction);
			// For placement 16 or 32 the length becomes length + overhang. In the example that is
			// 20 + 40 = 60 instead of 100, so the label cannot pass the anchor.
			if (respectPreferences && maxDistance > length && this.P(label))
			{
				corridor = new TY(anchor, new LY(length + overhang, 2d * maxDistance), direction);
			}
			return corridor;
		}
		
		/// <summary>
		/// True for edge labels whose placement value is 16 or 32; node labels always give false.
		/// </summary>
		private bool P(TQE label)
		{
			if (label is UQE)
			{
				UQE edgeLabel = (UQE) label;
				sbyte placement = (sbyte) edgeLabel.Z.O;
				if (placement == 16)
				{
					return true;
				}
				return placement == 32;
			}
			return false;
		}
		
		/// <summary>
		/// True only for edge labels whose placement value is 8.
		/// </summary>
		private bool S(TQE label)
		{
			if (label is UQE)
			{
				UQE edgeLabel = (UQE) label;
				sbyte placement = (sbyte) edgeLabel.Z.O;
				return placement == 8;
			}
			return false;
		}
		
		/// <summary>
		/// Tries to move one label; returns true only if its geometry was changed.
		/// </summary>
		private bool P(ZVS obstacle)
		{
			TQE label = (TQE) obstacle.R;
			AY worldRect = obstacle.U;
			RY center = new RY(worldRect.KS + worldRect.HE * 0.5, worldRect.FS + worldRect.UE * 0.5);
			// The anchor only shapes the corridor; the search itself starts at the label's own
			// center cell.
			RY anchor = this.L(obstacle);
			TY corridor = this.S(center, anchor, label);
			if (corridor == null)
			{
				return false;
			}
			
			// Neighbours are taken from the current bounds of all obstacles, so labels moved
			// earlier in the run block at their new places.
			MBE neighbours = this.S(corridor, obstacle);
			MVS blocker = this.S(neighbours);
			// The label's own rotated footprint, filled and padded by two cells; it is the grid
			// that gets shifted during the search.
			MVS footprint = JVS.S(this.S(obstacle), gridSize);
			// The corridor is rescaled to cell units because the search compares it against grid
			// positions in cells, not world coordinates.
			corridor = new TY(corridor.QE / gridSize, corridor.ME / gridSize, corridor.HE / gridSize, corridor.UE / gridSize, corridor.OE, corridor.GE);
			int xStart = MAC.S(System.Math.Floor(center.S / gridSize));
			int yStart = MAC.S(System.Math.Floor(center.P / gridSize));
			// Example with defaults (grid 15, min 5, max 60): step = max(1, ceil(0.33)) = 1 and
			// maxOffset = 4, so radii 0, 1, 2 and 3 are tried.
			int minOffset = MAC.S(System.Math.Max(1d, System.Math.Ceiling(minDistance / gridSize)));
			int maxOffset = MAC.S(System.Math.Floor(maxDistance / gridSize));
			// Returns false when the footprint is already free at radius 0, so a label without
			// overlap is never moved.
			bool moved = footprint.S(blocker, xStart, yStart, minOffset, maxOffset, corridor, acceptBestCandidate);
			if (moved)
			{
				// The footprint's accumulated shift, in cells, is turned back into world units; it
				// includes the small shift that centered the footprint on the start cell.
				double cx = center.T + footprint.P() * gridSize;
				double cy = center.R + footprint.S() * gridSize;
				this.S(label, cx, cy, obstacle.K);
			}
			return moved;
		}
		
		/// <summary>
		/// Sets a label's center to (x, y) and lets its model work out a valid parameter and the
		/// resulting geometry. The final position is whatever the model returns for that parameter.
		/// </summary>
		private void  S(TQE label, double x, double y, object owner)
		{
			if (label is UQE)
			{
				UQE edgeLabel = (UQE) label;
				IQE model = edgeLabel.V;
				ABE edge = (ABE) owner;
				NQE edgeLayout = graph.ZC(edge);
				FQE sourceLayout = graph.IC(edge.O);
				FQE targetLayout = graph.IC(edge.G);
				
				TY nTarget = new TY(label.K);
				nTarget.ES(x, y);
				
				// The model is given the requested geometry plus the edge and both end node
				// layouts, and returns the parameter it stores for the label.
				object parameter = model.G(nTarget, edgeLayout, sourceLayout, targetLayout);
				TY placed = model.U(nTarget.DE, edgeLayout, sourceLayout, targetLayout, parameter);
				edgeLabel.F = parameter;
				edgeLabel.K.NS(placed);
			}
			else if (label is RQE)
			{
				RQE nodeLabel = (RQE) label;
				TY nTarget = new TY(label.K);
				nTarget.ES(x, y);
				
				QQE model = nodeLabel.V;
				FQE nodeLayout = graph.IC(owner);
				object parameter = model.Q(nTarget, nodeLayout);
				TY placed = model.I(nTarget.DE, nodeLayout, parameter);
				nodeLabel.F = parameter;
				nodeLabel.K.NS(placed);
			}
		}
		
		/// <summary>
		/// Bounds of a label at its current parameter, recomputed from its model each call; null
		/// for anything that is neither an edge nor a node label.
		/// </summary>
		internal AY S(TQE label, object owner)
		{
			if (label is UQE)
			{
				UQE edgeLabel = (UQE) label;
				ABE edge = (ABE) owner;
				TY geometry = edgeLabel.V.U(edgeLabel.K.DE, graph.ZC(edge), graph.IC(edge.O), graph.IC(edge.G), edgeLabel.F);
				return geometry.U;
			}
			else if (label is RQE)
			{
				RQE nodeLabel = (RQE) label;
				KSE node = (KSE) owner;
				TY geometry = nodeLabel.V.I(nodeLabel.K.DE, graph.IC(node), nodeLabel.F);
				return geometry.U;
			}
			
			return null;
		}
		
		/// <summary>
		/// Like the bounds helper above, but returns the full, possibly rotated geometry. Returns
		/// null for nodes and segments.
		/// </summary>
		private TY S(ZVS obstacle)
		{
			if (!obstacle.S())
			{
				return null;
			}
			if (obstacle.R is UQE)
			{
				UQE edgeLabel = (UQE) obstacle.R;
				ABE edge = (ABE) obstacle.K;
				LY labelSize = edgeLabel.K.DE;
				TY geometry = edgeLabel.V.U(labelSize, graph.ZC(edge), graph.IC(edge.O), graph.IC(edge.G), edgeLabel.F);
				return geometry;
			}
			if (obstacle.R is RQE)
			{
				RQE nodeLabel = (RQE) obstacle.R;
				KSE node = (KSE) obstacle.K;
				LY labelSize = nodeLabel.K.DE;
				TY geometry = nodeLabel.V.I(labelSize, graph.IC(node), nodeLabel.F);
				return geometry;
			}
			return null;
		}
		
		/// <summary>
		/// Builds a grid around one bounding box, padded by two cells on each side, with the box's
		/// own cells marked.
		/// </summary>
		private MVS S(AY bounds)
		{
			int xMin = System.Int32.MaxValue;
			int xMax = System.Int32.MinValue;
			int yMin = System.Int32.MaxValue;
			int yMax = System.Int32.MinValue;
			
			double oWidth = bounds.HE;
			double oHeight = bounds.UE;
			double oX = bounds.KS;
			double oY = bounds.FS;
			
			// Compute bounds
			xMin = System.Math.Min(MAC.S(System.Math.Floor(oX / gridSize)), xMin);
			yMin = System.Math.Min(MAC.S(System.Math.Floor(oY / gridSize)), yMin);
			xMax = System.Math.Max(MAC.S(System.Math.Floor((oX + oWidth) / gridSize)), xMax);
			yMax = System.Math.Max(MAC.S(System.Math.Floor((oY + oHeight) / gridSize)), yMax);
			
			// Also pad by 2 tiles to prevent
			// edges directly touching the rectangle
			xMin -= 2;
			yMin -= 2;
			xMax += 2;
			yMax += 2;
			
			MVS rect = new MVS(xMin, yMin, xMax - xMin, yMax - yMin);
			// The marked block ends one cell past the floored far edge, so a box ending exactly on
			// a cell border still covers that cell.
			rect.S(MAC.S(System.Math.Floor(oX / gridSize)), MAC.S(System.Math.Floor(oY / gridSize)), 1 + MAC.S(System.Math.Floor((oX + oWidth) / gridSize)), 1 + MAC.S(System.Math.Floor((oY + oHeight) / gridSize)));
			return rect;
		}
		
		/// <summary>
		/// Builds the blocker grid for a neighbourhood. Its extent is the union of all obstacle
		/// bounds, padded by two cells, and each obstacle is then drawn in the way that fits its
		/// kind.
		/// </summary>
		private MVS S(MBE items)
		{
			int xMin = System.Int32.MaxValue;
			int xMax = System.Int32.MinValue;
			int yMin = System.Int32.MaxValue;
			int yMax = System.Int32.MinValue;
			JY.DY rEdged = new JY.DY();
			
			// Compute bounds
			JU iterS = items.JE();
			while (iterS.O)
			{
				ZVS ob = (ZVS) iterS.SE;
				AY worldRect = ob.U;
				rEdged.V(worldRect.KS, worldRect.FS, worldRect.HE, worldRect.UE);
				xMin = System.Math.Min(MAC.S(System.Math.Floor(rEdged.S / gridSize)), xMin);
				yMin = System.Math.Min(MAC.S(System.Math.Floor(rEdged.P / gridSize)), yMin);
				xMax = System.Math.Max(MAC.S(System.Math.Floor((rEdged.S + rEdged.L) / gridSize)), xMax);
				yMax = System.Math.Max(MAC.S(System.Math.Floor((rEdged.P + rEdged.T) / gridSize)), yMax);
				iterS.G();
			}
			
			// Also pad by 2 tiles to prevent
			// edges directly touching the rectangle
			xMin -= 2;
			yMin -= 2;
			xMax += 2;
			yMax += 2;
			
			MVS rect = new MVS(xMin, yMin, xMax - xMin, yMax - yMin);
			
			// Segments are traced cell by cell, nodes fill their bounding box, and labels are
			// drawn as filled, possibly rotated rectangles.
			JU iter = items.JE();
			while (iter.O)
			{
				ZVS ob = (ZVS) iter.SE;
				if (ob.F == ZVS.P)
				{
					CY gn = (CY) ob.R;
					JVS.S(rect, gn, gridSize);
				}
				else if (ob.F == ZVS.alm)
				{
					AY worldRect = ob.U;
					JVS.S(rect, worldRect, gridSize);
				}
				else
				{
					JVS.S(rect, this.S(ob), gridSize);
				}
				iter.G();
			}
			return rect;
		}
		
		/// <summary>
		/// Draws a filled, possibly rotated rectangle into an existing grid by building its own
		/// grid and merging it in.
		/// </summary>
		internal static void  S(MVS grid, TY geometry, double tileSize)
		{
			grid.L(JVS.S(geometry, tileSize));
		}
		
		/// <summary>
		/// Outlines the rectangle's four sides into a fresh grid padded by two cells, then fills
		/// each row between the outline cells.
		/// </summary>
		internal static MVS S(TY geometry, double tileSize)
		{
			AY rectS = geometry.U;
			
			// pad by 2 unit squares to prevent
			// edges directly touching the rectangle
			double rp = 2;
			
			int xMin = MAC.S(System.Math.Floor(rectS.S / tileSize) - rp);
			int yMin = MAC.S(System.Math.Floor(rectS.P / tileSize) - rp);
			int xMax = MAC.S(System.Math.Floor((rectS.S + ((LY) rectS).S) / tileSize) + rp);
			int yMax = MAC.S(System.Math.Floor((rectS.P + ((LY) rectS).P) / tileSize) + rp);
			MVS rect = new MVS(xMin, yMin, xMax - xMin, yMax - yMin);
			
			RY[] corners;
			// Corners are taken in order, so the four calls below trace a closed outline.
			corners = TY.EC(geometry);
			JVS.S(rect, corners[0], corners[1], tileSize);
			JVS.S(rect, corners[1], corners[2], tileSize);
			JVS.S(rect, corners[2], corners[3], tileSize);
			JVS.S(rect, corners[3], corners[0], tileSize);
			
			// Without this fill only the outline would be marked, and a label could be placed
			// entirely inside another label.
			rect.L();
			return rect;
		}
		
		/// <summary>
		/// Marks the cells of an axis-aligned box. Example: x 10 and width 20 with tile 15 give
		/// columns floor(0.67) = 0 up to 1 + floor(2) = 3.
		/// </summary>
		internal static void  S(MVS grid, AY bounds, double tileSize)
		{
			JY.DY rEdged = new JY.DY();
			rEdged.V(bounds.KS, bounds.FS, bounds.HE, bounds.UE);
			// The upper bounds passed here are exclusive.
			grid.S(MAC.S(System.Math.Floor(rEdged.S / tileSize)), MAC.S(System.Math.Floor(rEdged.P / tileSize)), 1 + MAC.S(System.Math.Floor((rEdged.S + rEdged.L) / tileSize)), 1 + MAC.S(System.Math.Floor((rEdged.P + rEdged.T) / tileSize)));
		}
		
		/// <summary>
		/// Traces one edge segment from its start point W to its end point BE.
		/// </summary>
		internal static void  S(MVS grid, CY line, double tileSize)
		{
			JVS.S(grid, line.W, line.BE, tileSize);
		}
		
		/* This function marks the cells which are occupied by the given line
		* segment.
		*/
		internal static void  S(MVS grid, RY start, RY end, double tileSize)
		{
			double x1 = start.S;
			double y1 = start.P;
			double x2 = end.S;
			double y2 = end.P;
			
			double Dx = x2 - x1;
			double Dy = y2 - y1;
			
			// Tolerance below which a coordinate difference counts as zero; the min below caps it
			// at 0.00001 whatever the tile size.
			double spurX = 0.1;
			if (tileSize > 1)
			{
				int digits = 1 + MAC.S(MAC.I(tileSize));
				while (digits > 0)
				{
					spurX /= 10;
					digits /= 10;
				}
			}
			spurX = System.Math.Min(spurX, 0.00001);
			
			double spurY = 0.1;
			if (tileSize > 1)
			{
				int digits = 1 + MAC.S(MAC.I(tileSize));
				while (digits > 0)
				{
					spurY /= 10;
					digits /= 10;
				}
			}
			spurY = System.Math.Min(spurY, 0.00001);
			
			// Cell indices of both endpoints; the differences decide which of the cases below is
			// used.
			int startColumn = MAC.S(System.Math.Floor(x1 / tileSize));
			int startRow = MAC.S(System.Math.Floor(y1 / tileSize));
			int endColumn = MAC.S(System.Math.Floor(x2 / tileSize));
			int endRow = MAC.S(System.Math.Floor(y2 / tileSize));
			int deltaXtiles = endColumn - startColumn;
			int deltaYtiles = endRow - startRow;
			
			// Both endpoints share a column, or the segment is practically vertical: one column is
			// filled from the lower to the higher row, inclusive.
			if (deltaXtiles == 0 || System.Math.Abs(Dx) < spurX)
			{
				// vertical cover
				grid.S(startColumn, System.Math.Min(startRow, endRow), startColumn + 1, System.Math.Max(startRow, endRow) + 1);
				return ;
			}
			if (deltaYtiles == 0 || System.Math.Abs(Dy) < spurY)
			{
				// horizontal cover
				grid.S(System.Math.Min(startColumn, endColumn), startRow, System.Math.Max(startColumn, endColumn) + 1, startRow + 1);
				return ;
			}
			
			// Walks along the longer axis, so the slope is at most 1. Each step then crosses at
			// most one border on the other axis and marks at most two cells.
			if (System.Math.Abs(Dx) > System.Math.Abs(Dy))
			{
				double tan = Dy / Dx;
				if (startColumn <= endColumn)
				{
					double ystart = y1;
					// y where the segment leaves the first column, taken as the distance to its right
					// border along the slope from the start point.
					double yend = ((System.Math.Floor(x1 / tileSize) + 1) * tileSize - x1) * tan + y1;
					// Change in y across one full column, used to move the exit point from one
					// column to the next.
					double overhang = tileSize * tan;
					// Example: tile 10, segment (0,0) to (30,10), tan 1/3. Columns 0 and 1 mark
					// row 0; column 2 spans y 6.67 to 10 and marks rows 0 and 1; the last column 3
					// marks row 1.
					for (int column = startColumn; column < endColumn; column++)
					{
						int row = MAC.S(System.Math.Floor(ystart / tileSize));
						int nextRow = MAC.S(System.Math.Floor(yend / tileSize));
						grid.S(column, row, true);
						if (row != nextRow)
						{
							grid.S(column, nextRow, true);
						}
						ystart = yend;
						yend += overhang;
					}
					// The last column is marked at the row where the walk entered it and at the
					// end point's row, which covers rounding differences.
					int lastRow = MAC.S(System.Math.Floor(ystart / tileSize));
					grid.S(endColumn, lastRow, true);
					if (lastRow != endRow)
					{
						grid.S(endColumn, endRow, true);
					}
				}
				else
				{
					// When the end lies left of the start, the same walk runs from the end point;
					// tan is the same in both directions.
					double ystart = y2;
					double yend = ((System.Math.Floor(x2 / tileSize) + 1) * tileSize - x2) * tan + y2;
					double overhang = tileSize * tan;
					for (int column = endColumn; column < startColumn; column++)
					{
						int row = MAC.S(System.Math.Floor(ystart / tileSize));
						int nextRow = MAC.S(System.Math.Floor(yend / tileSize));
						grid.S(column, row, true);
						if (row != nextRow)
						{
							grid.S(column, nextRow, true);
						}
						ystart = yend;
						yend += overhang;
					}
					int lastRow = MAC.S(System.Math.Floor(ystart / tileSize));
					grid.S(startColumn, lastRow, true);
					if (lastRow != startRow)
					{
						grid.S(startColumn, startRow, true);
					}
				}
			}
			else
			{
				double tan = Dx / Dy;
				if (startRow <= endRow)
				{
					double xstart = x1;
					double xend = ((System.Math.Floor(y1 / tileSize) + 1) * tileSize - y1) * tan + x1;
					double overhang = tileSize * tan;
					for (int row = startRow; row < endRow; row++)
					{
						int column = MAC.S(System.Math.Floor(xstart / tileSize));
						int nextColumn = MAC.S(System.Math.Floor(xend / tileSize));
						grid.S(column, row, true);
						if (column != nextColumn)
						{
							grid.S(nextColumn, row, true);
						}
						xstart = xend;
						xend += overhang;
					}
					int lastColumn = MAC.S(System.Math.Floor(xstart / tileSize));
					grid.S(lastColumn, endRow, true);
					if (lastColumn != endColumn)
					{
						grid.S(endColumn, endRow, true);
					}
				}
				else
				{
					double xstart = x2;
					double xend = ((System.Math.Floor(y2 / tileSize) + 1) * tileSize - y2) * tan + x2;
					double overhang = tileSize * tan;
					for (int row = endRow; row < startRow; row++)
					{
						int column = MAC.S(System.Math.Floor(xstart / tileSize));
						int nextColumn = MAC.S(System.Math.Floor(xend / tileSize));
						grid.S(column, row, true);
						if (column != nextColumn)
						{
							grid.S(nextColumn, row, true);
						}
						xstart = xend;
						xend += overhang;
					}
					int lastColumn = MAC.S(System.Math.Floor(xstart / tileSize));
					grid.S(lastColumn, startRow, true);
					if (lastColumn != startColumn)
					{
						grid.S(startColumn, startRow, true);
					}
				}
			}
		}
		
		/// <summary>
		/// Helper that projects a point onto a polyline path.
		/// </summary>
		internal class DVS
		{
			/// <summary>
			/// Returns null for a path with no segments, otherwise six values: closest x, closest
			/// y, distance, segment index, position within that segment from 0 to 1, and position
			/// along the whole path from 0 to 1.
			/// </summary>
			internal static double[] S(VY path, RY point)
			{
				double[] result = new double[6];
				double length = 0;
				DU lIter = path.D();
				// The first segment's start is the initial best answer, with all index and ratio
				// entries at zero.
				if (!lIter.O)
				{
					return null;
				}
				
				RY first = lIter.U.W;
				double bestDistance = RY.F(point.T, point.R, first.T, first.R);
				result[0] = first.T;
				result[1] = first.R;
				result[2] = bestDistance;
				result[3] = 0;
				result[4] = 0;
				result[5] = 0;
				int count = 0;
				double lengthBefore = 0;
				
				while (lIter.O)
				{
					CY segment = lIter.U;
					RY segmentStart = segment.W;
					RY segmentEnd = segment.BE;
					IY delta = new IY(segmentEnd, segmentStart);
					double currentLength = delta.I();
					length += currentLength;
					delta.R();
					RY npoint;
					// MU.I is given the segment's line and a line through the point along its
					// perpendicular; the result is used as the foot of the perpendicular.
					npoint = MU.I(segmentStart, delta, point, IY.M(delta));
					IY AN = new IY(npoint, segmentStart);
					IY AB = new IY(segmentEnd, segmentStart);
					// delta is a unit vector, so mu is the segment length and nom is how far the
					// foot lies along the segment. Example: segment (0,0) to (10,0) and point
					// (4,3) give nom 4, mu 10, k 0.4 and distance 3.
					double mu = IY.D(AB, delta);
					double nom = IY.D(AN, delta);
					
					double distance;
					double k;
					RY resultV;
					// Feet before the start or past the end are clamped to the nearer endpoint.
					if (nom <= 0)
					{
						distance = RY.F(point, segmentStart);
						resultV = segmentStart;
						k = 0;
					}
					else if (nom >= mu)
					{
						distance = RY.F(point, segmentEnd);
						resultV = segmentEnd;
						k = 1;
					}
					else
					{
						distance = RY.F(point, npoint);
						resultV = npoint;
						k = nom / mu;
					}
					
					// Only a strictly smaller distance replaces the best, so on ties the earlier
					// segment wins.
					if (distance < bestDistance)
					{
						bestDistance = distance;
						result[0] = resultV.T;
						result[1] = resultV.R;
						result[2] = bestDistance;
						result[3] = count;
						result[4] = k;
						result[5] = currentLength * k + lengthBefore;
					}
					count++;
					lengthBefore = length;
					
					lIter.G();
				}
				
				// Converts arc length into a fraction of the total path length; a zero-length path
				// reports 0.
				if (length > 0)
				{
					result[5] = result[5] / length;
				}
				else
				{
					result[5] = 0;
				}
				
				return result;
			}
			
			private DVS()
			{
			}
		}
		
		/// <summary>
		/// Sorts obstacles by overlap count, highest first; equal counts compare as equal.
		/// </summary>
		private sealed class IVS : System.Collections.IComparer
		{
			public IVS()
			{
			}
			public int Compare(System.Object o1, System.Object o2)
			{
				ZVS ob1 = (ZVS) o1;
				ZVS ob2 = (ZVS) o2;
				
				if (ob1.V > ob2.V)
					return - 1;
				if (ob1.V < ob2.V)
					return 1;
				return 0;
			}
		}
		
		/// <summary>
		/// One item that takes up space: a node, an edge path segment, a node label or an edge
		/// label, identified by its kind code.
		/// </summary>
		internal class ZVS : EY
		{
			// node
			internal const sbyte alm = 0;
			// edge path segment
			internal const sbyte P = 1;
			// node label
			internal const sbyte L = 2;
			// edge label
			internal const sbyte T = 3;
			/// <summary>
			/// R is the item itself (node, segment or label) and K its owner; a node is stored as
			/// its own owner.
			/// </summary>
			internal object R;
			internal object K;
			internal sbyte F;
			/// <summary>
			/// Number of overlaps counted by QVS; only meaningful after the counting step.
			/// </summary>
			internal int V;
			/// <summary>
			/// Whether the label may be moved; always false for nodes and segments.
			/// </summary>
			internal bool I;
			private readonly JVS owner;
			
			internal ZVS(JVS owner, object item, object itemOwner, sbyte kind, bool movable)
			{
				this.owner = owner;
				R = item;
				K = itemOwner;
				F = kind;
				I = movable;
			}
			
			[System.Runtime.CompilerServices.SpecialName()]
			public virtual bool S()
			{
				return F == L || F == T;
			}
			
			/// <summary>
			/// Bounds are computed on each read from the current graph and label state, so a moved
			/// label reports its new box.
			/// </summary>
			public virtual AY U
			{
				get
				{
					if (F == P)
					{
						return ((CY) R).U;
					}
					else if (F == T)
					{
						return owner.S((TQE) (UQE) R, K);
					}
					else if (F == L)
					{
						return owner.S((TQE) (RQE) R, K);
					}
					else
					{
						// For a node the layout's four values give the box; the node kind is the
						// fallback for any code not handled above.
						FQE pos;
						pos = owner.graph.IC(R);
						return new AY(pos.R, pos.K, pos.F, pos.V);
					}
				}
				
			}
		}
		
		/// <summary>
		/// Called with pairs of obstacles; increments the overlap count of both members when the
		/// pair overlaps.
		/// </summary>
		internal class QVS : BY.HU
		{
			
			private readonly QX abortHandler;
			private readonly JVS owner;
			
			internal QVS(JVS owner)
			{
				this.owner = owner;
				abortHandler = QX.EE(this.owner.graph);
			}
			
			public virtual void V(System.Object first, System.Object second)
			{
				// The handler's result is ignored here; the call is only made for its own effect.
				abortHandler.O();
				
				ZVS ob1 = (ZVS) first;
				ZVS ob2 = (ZVS) second;
				
				// Two segments count only when they actually intersect, not merely when their
				// boxes meet.
				if (ob1.F == ZVS.P && ob2.F == ZVS.P)
				{
					CY line1 = (CY) ob1.R;
					CY line2 = (CY) ob2.R;
					
					if (CY.BC(line1, line2) != null)
					{
						ob1.V++;
						ob2.V++;
					}
					return ;
				}
				
				// A segment against a box counts only if the segment itself touches the box.
				if (ob1.F == ZVS.P || ob2.F == ZVS.P)
				{
					object o;
					if (ob1.F == ZVS.P)
					{
						o = ob1.R;
					}
					else
					{
						o = ob2.R;
					}
					CY l1 = (CY) o;
					AY r1;
					if (ob1.F != ZVS.P)
					{
						r1 = ob1.U;
					}
					else
					{
						r1 = ob2.U;
					}
					if (l1.LE(r1))
					{
						ob1.V++;
						ob2.V++;
					}
					return ;
				}
				
				// A label and its own node are never counted against each other. Any other pair of
				// boxes is counted without a further test here.
				if (ob1.K == ob2.R || ob2.K == ob1.R)
				{
					return ;
				}
				ob1.V++;
				ob2.V++;
			}
		}
		
		/// <summary>
		/// Bit grid of cells in world cell coordinates. Cell (x, y) is bit (y - T) * aln + (x -
		/// alp), with alp and T the origin, aln the column count and alo the row count.
		/// </summary>
		internal sealed class MVS
		{
			// Dimensions and position of the grid
			internal int aln;
			internal int alo;
			internal int alp;
			internal int T;
			// Accumulated move
			internal int R;
			internal int K;
			// Array containing all the bits
			private HVC cells;
			/// <summary>
			/// State of the best-so-far search that S(other, ..., acceptBest) reset, used when no
			/// position is fully free.
			/// </summary>
			private int bestScore;
			private int bestOffsetX;
			private int bestOffsetY;
			
			/// <summary>
			/// The accumulated move (R, K) starts at zero; every shift through S(int, int) or a
			/// successful test adds to it.
			/// </summary>
			internal MVS(int x, int y, int width, int height)
			{
				aln = width;
				alo = height;
				alp = x;
				R = 0;
				T = y;
				K = 0;
				cells = new HVC(width * height);
			}
			
			internal int P()
			{
				return R;
			}
			
			internal int S()
			{
				return K;
			}
			
			/* marks an area as blocked! */
			internal void  S(int fromX, int fromY, int toX, int toY)
			{
				// Rows run from fromY up to but excluding toY.
				for (int i = fromY; i < toY; i++)
				{
					this.S(fromX, toX, i, true);
				}
			}
			
			/*
			* Fills the gaps between the occupied cells of each row
			*/
			internal void  L()
			{
				// Per row the leftmost and rightmost set column, and per column the top and bottom
				// set row. Rows or columns without set cells keep impossible start values, so
				// their loops below do nothing.
				int[] minOuterXArray = new int[alo];
				int[] maxOuterXArray = new int[alo];
				int[] minOuterYArray = new int[aln];
				int[] maxOuterYArray = new int[aln];
				
				for (int ctr = 0; ctr < minOuterXArray.Length; ctr++)
				{
					minOuterXArray[ctr] = aln;
					maxOuterXArray[ctr] = - 1;
				}
				
				for (int ctr = 0; ctr < minOuterYArray.Length; ctr++)
				{
					minOuterYArray[ctr] = alo;
					maxOuterYArray[ctr] = - 1;
				}
				
				// V returns the next set bit at or after the given index, or a negative value when
				// there is none.
				int index = cells.V(0);
				while (index >= 0)
				{
					int x = index % aln;
					int y = index / aln;
					minOuterXArray[y] = System.Math.Min(minOuterXArray[y], x);
					minOuterYArray[x] = System.Math.Min(minOuterYArray[x], y);
					maxOuterXArray[y] = System.Math.Max(maxOuterXArray[y], x);
					maxOuterYArray[x] = System.Math.Max(maxOuterYArray[x], y);
					index = cells.V(index + 1);
				}
				
				// Within a row, a cell is filled while the column's vertical span also covers that
				// row. This turns a closed convex outline into a solid shape.
				int rowStart = 0;
				for (int row = 0; row < alo; row++)
				{
					for (int column = minOuterXArray[row]; column < maxOuterXArray[row]; column++)
					{
						if (minOuterYArray[column] <= row && maxOuterYArray[column] >= row)
						{
							int end = column + 1;
							while (minOuterYArray[end] <= row && maxOuterYArray[end] >= row)
							{
								end++;
							}
							cells.S(rowStart + column, rowStart + end);
						}
					}
					rowStart += aln;
				}
			}
			
			/// <summary>
			/// Places this grid at the free position nearest to (centerX, centerY) and marks it in
			/// other. Rings are searched when useSpiral is set; otherwise rectangles grow with
			/// their columns-to-rows ratio kept near ratio.
			/// </summary>
			internal void  S(JVS.MVS other, int centerX, int centerY, double ratio, bool useSpiral)
			{
				// Middle cell of this grid; shifting by the difference puts that cell on the
				// requested center.
				int xStart = alp + aln / 2;
				int yStart = T + alo / 2;
				this.S(centerX - xStart, centerY - yStart);
				
				if (useSpiral)
				{
					int offset = 0;
					while (!this.S(other, 0, 0, offset))
					{
						offset++;
					}
					other.L(this);
					return ;
				}
				
				int columns = 0;
				int rows = 0;
				if (this.S(other, 0, 0))
				{
					other.L(this);
					return ;
				}
				
				// Grows whichever side keeps columns/rows closer to ratio. In the first round rows
				// is zero, both ratios turn infinite, and rows grow first.
				while (true)
				{
					double columnRatio = (double) (columns + 1) / (double) rows / ratio;
					double rowRatio = (double) columns / (double) (rows + 1) / ratio;
					if (columnRatio < 1)
					{
						columnRatio = 1 / columnRatio;
					}
					if (rowRatio < 1)
					{
						rowRatio = 1 / rowRatio;
					}
					
					bool found = false;
					if (columnRatio < rowRatio)
					{
						columns++;
						found = this.S(other, - columns, 0) || this.S(other, columns, 0);
						for (int i = 1; !found && i <= rows; i++)
						{
							found = this.S(other, - columns, - i) || this.S(other, - columns, i) || this.S(other, columns, - i) || this.S(other, columns, i);
						}
					}
					else
					{
						rows++;
						found = this.S(other, 0, - rows) || this.S(other, 0, rows);
						for (int i = 1; !found && i <= columns; i++)
						{
							found = this.S(other, i, - rows) || this.S(other, i, rows) || this.S(other, - i, - rows) || this.S(other, - i, rows);
						}
					}
					if (found)
					{
						break;
					}
				}
				other.L(this);
			}
			
			/// <summary>
			/// Centers this grid on (centerX, centerY) and tries rings of radius 0, step, 2*step
			/// and so on, up to but excluding maxOffset. Positions are limited to target, and the
			/// grid ends up shifted to the chosen place.
			/// </summary>
			internal bool S(JVS.MVS other, int centerX, int centerY, int step, int maxOffset, TY target, bool acceptBest)
			{
				// Reset for every search, because these fields are written by the per-position
				// tests.
				bestScore = System.Int32.MaxValue;
				bestOffsetX = 0;
				bestOffsetY = 0;
				
				int xStart = alp + aln / 2;
				int yStart = T + alo / 2;
				this.S(centerX - xStart, centerY - yStart);
				
				// check each candidate to see if it is free
				int offset = 0;
				// A maxOffset of zero or less tries no radius at all, leaving only the
				// best-candidate fallback, which has recorded nothing yet.
				while (offset < maxOffset)
				{
					if (this.S(other, 0, 0, offset, target, acceptBest))
					{
						// A free spot at radius 0 means no move is needed, so that case reports
						// false.
						return offset != 0;
					}
					offset += step;
				}
				
				// Falls back to the position with the fewest shared cells. An offset of (0,0)
				// counts as no move even if it overlaps.
				if (acceptBest)
				{
					if (bestOffsetX != 0 || bestOffsetY != 0)
					{
						alp += bestOffsetX;
						T += bestOffsetY;
						R += bestOffsetX;
						K += bestOffsetY;
						return true;
					}
				}
				
				return false;
			}
			
			/// <summary>
			/// Plain free-or-not test on one ring without a target corridor.
			/// </summary>
			internal bool S(JVS.MVS other, int x, int y, int radius)
			{
				return this.S(other, x, y, radius, false);
			}
			
			internal bool S(JVS.MVS other, int x, int y, int radius, bool recordBest)
			{
				return this.S(other, x, y, radius, (TY) null, recordBest);
			}
			
			// Tests the positions on a circle of the given radius around (x, y).
			internal bool S(JVS.MVS other, int x, int y, int radius, TY target, bool recordBest)
			{
				// Radius 0 is just the center itself.
				if (radius == 0)
				{
					return this.S(other, x, y, target, recordBest);
				}
				
				// Midpoint-style walk over one eighth of the circle, mirrored eight ways; points
				// with dx or dy zero are tried more than once.
				int dx = radius, dy = 0;
				int d1 = radius * radius, d2 = d1;
				
				while (dx >= dy)
				{
					if (this.S(other, x + dx, y + dy, target, recordBest))
					{
						return true;
					}
					if (this.S(other, x + dx, y - dy, target, recordBest))
					{
						return true;
					}
					if (this.S(other, x - dx, y + dy, target, recordBest))
					{
						return true;
					}
					if (this.S(other, x - dx, y - dy, target, recordBest))
					{
						return true;
					}
					if (this.S(other, x + dy, y + dx, target, recordBest))
					{
						return true;
					}
					if (this.S(other, x + dy, y - dx, target, recordBest))
					{
						return true;
					}
					if (this.S(other, x - dy, y + dx, target, recordBest))
					{
						return true;
					}
					if (this.S(other, x - dy, y - dx, target, recordBest))
					{
						return true;
					}
					
					// d2 holds dx squared plus dy squared of the current point. Example: radius 2
					// tests (2,0), then steps diagonally to (1,1), and stops once dy exceeds dx.
					if (d2 >= d1)
					{
						d2 += 2 - 2 * dx + 2 * dy;
						dx--;
						dy++;
					}
					else
					{
						d2 += 1 + 2 * dy;
						dy++;
					}
				}
				
				return false;
			}
			
			private bool S(JVS.MVS other, int dx, int dy, bool recordBest)
			{
				return this.S(other, dx, dy, (TY) null, recordBest);
			}
			
			/// <summary>
			/// Tests one shift (dx, dy). The shift is kept only if it is free, and in record mode
			/// the least overlapping shift is remembered.
			/// </summary>
			private bool S(JVS.MVS other, int dx, int dy, TY target, bool recordBest)
			{
				// Center of the shifted grid in cell units; the corridor was scaled to cell units,
				// so both compare directly.
				RY newPos = new RY(dx + alp + aln * 0.5, dy + T + alo * 0.5);
				if (target != null && !TY.TE(target, newPos, 1.0))
				{
					return false;
				}
				// Without record mode the cheaper yes-or-no test decides, with no scores kept.
				if (!recordBest)
				{
					return this.S(other, dx, dy);
				}
				
				// The grid is moved temporarily for counting and moved back unless the spot has no
				// overlap.
				alp += dx;
				T += dy;
				int score = this.S(other);
				if (score < bestScore)
				{
					bestScore = score;
					bestOffsetX = dx;
					bestOffsetY = dy;
				}
				if (score == 0)
				{
					R += dx;
					K += dy;
					return true;
				}
				alp -= dx;
				T -= dy;
				return false;
			}
			
			/// <summary>
			/// Tentatively shifts the grid; the shift stays and is added to the accumulated move
			/// only if no set cell is shared with other.
			/// </summary>
			private bool S(JVS.MVS other, int dx, int dy)
			{
				alp += dx;
				T += dy;
				if (!this.P(other))
				{
					R += dx;
					K += dy;
					return true;
				}
				alp -= dx;
				T -= dy;
				return false;
			}
			
			/// <summary>
			/// Counts cells set in both grids over the area where their extents overlap.
			/// </summary>
			private int S(JVS.MVS other)
			{
				int insertX = System.Math.Max(alp, other.alp);
				int insertXmax = System.Math.Min(alp + aln, other.alp + other.aln);
				int insertY = System.Math.Max(T, other.T);
				int insertYmax = System.Math.Min(T + alo, other.T + other.alo);
				
				int result = 0;
				for (int x = insertX; x < insertXmax; x++)
				{
					for (int y = insertY; y < insertYmax; y++)
					{
						if (P(x, y) && other.P(x, y))
						{
							result++;
						}
					}
				}
				return result;
			}
			
			/// <summary>
			/// Cells outside the grid read as free.
			/// </summary>
			public bool P(int x, int y)
			{
				if (x < alp || y < T || x >= alp + aln || y >= T + alo)
				{
					return false;
				}
				return cells.K((y - T) * aln + x - alp);
			}
			
			/// <summary>
			/// Setting or clearing a cell outside the grid throws IndexOutOfRangeException.
			/// </summary>
			public void  S(int x, int y, bool value)
			{
				if (x < alp || y < T || x >= alp + aln || y >= T + alo)
				{
					throw new System.IndexOutOfRangeException();
				}
				if (value)
				{
					cells.F((y - T) * aln + x - alp);
				}
				else
				{
					cells.R((y - T) * aln + x - alp);
				}
			}
			
			/// <summary>
			/// toX must lie strictly inside the grid, or an IndexOutOfRangeException is thrown.
			/// </summary>
			public void  S(int fromX, int toX, int y, bool value)
			{
				if (fromX < alp || toX >= alp + aln || y < T || y >= T + alo)
				{
					throw new System.IndexOutOfRangeException();
				}
				if (value)
				{
					cells.S((y - T) * aln + fromX - alp, (y - T) * aln + toX - alp);
				}
				else
				{
					cells.P((y - T) * aln + fromX - alp, (y - T) * aln + toX - alp);
				}
			}
			
			/// <summary>
			/// Moves the grid and records the move; cell contents stay unchanged relative to the
			/// origin.
			/// </summary>
			public void  S(int dx, int dy)
			{
				alp += dx;
				T += dy;
				R += dx;
				K += dy;
			}
			
			/// <summary>
			/// Adds other's set cells to this grid, first enlarging this grid to the union of both
			/// extents if other does not fit.
			/// </summary>
			public void  L(JVS.MVS other)
			{
				if (other.alp < alp || other.alp >= alp + aln || other.T < T || other.T >= T + alo || other.alp + other.aln > alp + aln || other.T + other.alo > T + alo)
				{
					P(System.Math.Min(other.alp, alp), System.Math.Min(other.T, T), System.Math.Max(other.alp + other.aln, alp + aln), System.Math.Max(other.T + other.alo, T + alo));
				}
				
				// Each set bit of other is turned into world cell coordinates and then into an
				// index of this grid.
				int index = other.cells.V(0);
				int x;
				int y;
				int iIndex;
				while (index >= 0)
				{
					x = (index % other.aln) + other.alp;
					y = (index / other.aln) + other.T;
					
					iIndex = (x - alp) + ((y - T) * aln);
					cells.F(iIndex);
					
					index = other.cells.V(index + 1);
				}
			}
			
			/// <summary>
			/// Re-bases the grid on a new extent while keeping all set cells at the same world
			/// positions; the caller must pass an extent that contains every set cell.
			/// </summary>
			internal void  P(int minX, int minY, int maxX, int maxY)
			{
				int naln = maxX - minX;
				HVC naloArray = new HVC(naln * (maxY - minY));
				
				int index = cells.V(0);
				int x;
				int y;
				int iIndex;
				while (index >= 0)
				{
					x = (index % aln) + alp;
					y = (index / aln) + T;
					iIndex = (x - minX) + ((y - minY) * naln);
					
					naloArray.F(iIndex);
					index = cells.V(index + 1);
				}
				
				cells = naloArray;
				alp = minX;
				T = minY;
				aln = naln;
				alo = maxY - minY;
			}
			
			/// <summary>
			/// True as soon as any world cell is set in both grids. Disjoint extents are rejected
			/// before any bits are read.
			/// </summary>
			public bool P(JVS.MVS other)
			{
				if (other.alp >= alp + aln || other.T >= T + alo)
				{
					return false;
				}
				if (other.alp + other.aln <= alp || other.T + other.alo <= T)
				{
					return false;
				}
				
				JVS.MVS first = this;
				JVS.MVS second = other;
				
				int minX = System.Math.Max(first.alp, second.alp);
				int maxX = System.Math.Min(first.alp + first.aln, second.alp + second.aln);
				int minY = System.Math.Max(first.T, second.T);
				int maxY = System.Math.Max(first.T + first.alo, second.T + second.alo);
				
				if (minX >= maxX)
				{
					return false;
				}
				
				if (minY >= maxY)
				{
					return false;
				}
				
				// Both grids yield their set cells in row-major order within the shared window, so
				// the scan advances whichever cursor is behind, like merging two sorted lists.
				int here = first.S(minX, minY, minX, minY, maxX, maxY);
				int there = second.S(minX, minY, minX, minY, maxX, maxY);
				while (here >= 0 && there >= 0)
				{
					int hx = (here % first.aln) + first.alp;
					int tx = (there % second.aln) + second.alp;
					
					int hy = (here / first.aln) + first.T;
					int ty = (there / second.aln) + second.T;
					
					if (hy == ty)
					{
						if (hx == tx)
						{
							return true;
						}
						if (hx >= tx)
						{
							there = second.S(hx, hy, minX, minY, maxX, maxY);
						}
						else
						{
							here = first.S(tx, ty, minX, minY, maxX, maxY);
						}
					}
					else if (hy >= ty)
					{
						there = second.S(hx, hy, minX, minY, maxX, maxY);
					}
					else
					{
						here = first.S(tx, ty, minX, minY, maxX, maxY);
					}
				}
				
				return false;
			}
			
			/// <summary>
			/// Finds the first set cell at or after (x, y), in row-major order, that lies within
			/// the window. It returns that cell's index in grid's own bits, or -1 if there is none.
			/// </summary>
			internal static int S(JVS.MVS grid, int x, int y, int minX, int minY, int maxX, int maxY)
			{
				int index = x - grid.alp + ((y - grid.T) * grid.aln);
				
				minX -= grid.alp;
				maxX -= grid.alp;
				minY -= grid.T;
				maxY -= grid.T;
				
				// A negative index is never inside; the skips below move it forward to the next
				// row or to the window's left edge before searching.
				bool inside = index >= 0 && index % grid.aln >= minX && index % grid.aln < maxX && index / grid.aln >= minY && index / grid.aln < maxY;
				while (true)
				{
					if (!inside)
					{
						// A column already at or past the window's left edge means the rest of the
						// row is out of the window, so the search continues at the start of the
						// next row.
						if (index % grid.aln >= minX)
						{
							// continue in the next row
							index += grid.aln - (index % grid.aln);
						}
						else
						{
							index += minX - (index % grid.aln);
						}
					}
					index = grid.cells.V(index);
					if (index < 0)
					{
						return - 1;
					}
					inside = index % grid.aln >= minX && index % grid.aln < maxX && index / grid.aln >= minY && index / grid.aln < maxY;
					if (inside)
					{
						return index;
					}
				}
			}
			
			/// <summary>
			/// Same search as the static version, applied to this grid.
			/// </summary>
			public int S(int x, int y, int minX, int minY, int maxX, int maxY)
			{
				int index = x - alp + ((y - T) * aln);
				
				minX -= alp;
				maxX -= alp;
				minY -= T;
				maxY -= T;
				
				bool inside = index >= 0 && index % aln >= minX && index % aln < maxX && index / aln >= minY && index / aln < maxY;
				while (true)
				{
					if (!inside)
					{
						if (index % aln >= minX)
						{
							// continue in the next row
							index += aln - (index % aln);
						}
						else
						{
							index += minX - (index % aln);
						}
					}
					index = cells.V(index);
					if (index < 0)
					{
						return - 1;
					}
					inside = index % aln >= minX && index % aln < maxX && index / aln >= minY && index / aln < maxY;
					if (inside)
					{
						return index;
					}
				}
			}
			
			/// <summary>
			/// Debug view: the origin, then one text line per row with '#' for set cells and '.'
			/// for free ones.
			/// </summary>
			public override string ToString()
			{
				System.Text.StringBuilder result;
				result = new System.Text.StringBuilder(aln * alo + alo + 1);
				
				int c = 0;
				for (int y = 0; y < alo; y++)
				{
					for (int x = 0; x < aln; x++)
					{
						if (cells.K(c))
						{
							result.Append('#');
						}
						else
						{
							result.Append('.');
						}
						c++;
					}
					result.Append('\n');
				}
				
				return "x: " + alp + " y: " + T + "\n" + result.ToString();
			}
		}
	}
}
