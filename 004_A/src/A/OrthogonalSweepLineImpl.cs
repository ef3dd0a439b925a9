/*
 * Computes orthogonal sight segments: the free strips between rectangular obstacles, found by
 * sweeping a line across the graph's bounding box. Obstacles are node bounds plus edge path
 * segments that run parallel to the sweep line, thickened by the halo. Each obstacle becomes a
 * start and an end event, and the events are handled position by position. Open scan segments live
 * in one search tree and active obstacles in another, both keyed by lower bound; when a scan
 * closes, it becomes a sight segment. The horizontal pass transposes the graph and bounding box,
 * runs the same sweep, and transposes them back. Patch objects then link nodes, scans and segments
 * that face each other.
 */
using System;
using System.Collections;

namespace A
{
	using Math = System.Math;

	internal class OrthogonalSweepLineImpl
	{
		#region Member Variables

		/** mode computing the vertical sight segments only */
		public const sbyte VERTICAL_PATCHES = 2;

		/** mode computing the horizontal sight segments only */
		public const sbyte HORIZONTAL_PATCHES = 4;

		/** mode computing the sight segments of both directions and their intersections */
		public const sbyte VISIBILITY_PATCHES = 8;

		private const sbyte NO_EVENT = (sbyte) (1);

		private const sbyte INIT_EVENT = (sbyte) (2);

		private const sbyte QUEUE_EVENT = (sbyte) (4);

		private const sbyte DELETE_EVENT = (sbyte) (8);

		/** tolerance for double/floating-point equalness */
		private const double DOUBLE_EQUALNESS_TOLERANCE = 0.01;

		/** the graph holding the obstacles */
		private FZE graph;

		/** the kind of sight segments computed */
		private sbyte comparator;

		/** the halo being added around additional obstacles */
		private double halo;

		/** flags whether neighboring sight segments are collected */
		private bool collectNeighbors;

		/** flags whether extended sight segments are created */
		private bool useExtendedSegments;

		/** the bounding box of all input items */
		private JY boundingBox;

		/** flags the use of an user set bounding box */
		private bool isBoundingBoxSet = false;

		/** holding the margin of the bounding box set by the user */
		private double haloSet;

		/** flags the use of a user set margin */
		private bool isHaloSet = false;

		/** running number given to the created scan events */
		private long time;

		/** the scan segments that are currently open */
		private SearchTree openSegments;

		/** the obstacles that currently intersect the sweep line */
		private SearchTree activeObstacles;

		/** the start events at the current sweep position */
		private MBE startEvents;

		/** the end events at the current sweep position */
		private MBE endEvents;

		/** matcher identifying scan events by their id */
		private IdMatcher idMatcher;

		/** the start and end events of all obstacles */
		private MBE obstacleEvents;

		/** the nodes taken as obstacles */
		private VSE obstacleNodes;

		/** the edges taken as additional obstacles */
		private UBE additionalObstacles;

		/** all vertical sight segments */
		private MBE verticalPatches;

		/** all horizontal sight segments */
		private MBE horizontalPatches;

		/** mapping from sight segments to their neighboring sight segments */
		private WKC map;

		/** mapping from sight segments to the patch of their scan event */
		private WKC mapping2;

		/** mapping from nodes to their patches */
		private FPC mapping;

		/** mapping from scan events to their patches */
		private IFC obstacles;

		/** the number of additional obstacles */
		private int numberOfAdditionalObstacles;

		/** the number of intersections of sight patches */
		private int numberOfPatchIntersections;

		/** true while the vertical sight segments are computed */
		private bool hv;
		#endregion Member Variables

		#region Constructors
		/**
         * Constructor using all nodes and edges of the graph as obstacles.
         */
		public OrthogonalSweepLineImpl(FZE graph)
		{
			this.graph = graph;
			// Every node is an obstacle, and the graph's own edge collection (XN) supplies the
			// additional obstacles.
			obstacleNodes = new VSE(graph.IS());
			this.additionalObstacles = graph.XN;
			initValues();
		}

		/**
         * Constructor using all nodes and the given edges as obstacles.
         */
		public OrthogonalSweepLineImpl(FZE graph, UBE additionalObstacles)
		{
			this.graph = graph;
			obstacleNodes = new VSE(graph.IS());
			this.additionalObstacles = additionalObstacles;
			
			initValues();
		}

		/**
         * Constructor using the nodes and edges marked by the data provider
         * registered with the given keys, all of them if a key is null.
         */
		public OrthogonalSweepLineImpl(FZE graph, Object nodeFilterKey, Object edgeFilterKey)
		{
			this.graph = graph;
			// A null key means no filtering, so every node becomes an obstacle.
			if (nodeFilterKey == null)
			{
				obstacleNodes = new VSE(graph.IS());
			}
			else
			{
				// Only nodes for which the registered data provider's M returns true are kept as
				// obstacles.
				OBE nodeFilter = graph.RE(nodeFilterKey);
				obstacleNodes = new VSE();
				for (REE nit = graph.IS(); nit.O; nit.G())
				{
					if (nodeFilter.M(nit.RE))
					{
						obstacleNodes.M(nit.RE);
					}
				}
			}

			if (edgeFilterKey == null)
			{
				this.additionalObstacles = graph.XN;
			}
			else
			{
				// Same filtering for edges: only edges accepted by the provider become additional
				// obstacles.
				OBE edgeFilter = graph.RE(edgeFilterKey);
				this.additionalObstacles = new UBE();
				for (YBE eit = graph.ZS(); eit.O; eit.G())
				{
					if (edgeFilter.M(eit.PE))
					{
						this.additionalObstacles.M(eit.PE);
					}
				}
			}
			
			initValues();
		}
		#endregion Constructors


		#region Private methods
		/**
        * constructor help method, some intialization take place
        */
		private void initValues()
		{
			// Event ids restart at zero. The vertical mode and a halo of 3 are the defaults until
			// the setters change them.
			time = 0;
			comparator = VERTICAL_PATCHES;
			halo = 3;
			isBoundingBoxSet = false;
			isHaloSet = false;
			collectNeighbors = false;
			useExtendedSegments = false;
		}

		/// <summary>
		/// Builds the segment class that the current flags ask for, checked in this order: KFC when
		/// extended segments are on, otherwise UKC when neighbors are collected, otherwise plain
		/// JKC. The segment is added to the list for the current sweep direction. In the horizontal
		/// pass the inputs are in transposed coordinates, so swapping them back stores every
		/// segment in the graph's real coordinates.
		/// </summary>
		private JKC createSightSegment(double x, double y, double width, double height)
		{
			JKC v;
			if (hv)
			{
				if (useExtendedSegments)
				{
					v = new KFC(x, y, x + width, y + height, true);
				}
				else if (collectNeighbors)
				{
					v = new UKC(x, y, x + width, y + height, true);
				}
				else
				{
					v = new JKC(x, y, x + width, y + height, true);
				}
				verticalPatches.M(v);
			}
			else
			{
				// the coordinates are transposed during the horizontal sweep
				if (useExtendedSegments)
				{
					v = new KFC(y, x, y + height, x + width, false);
				}
				else if (collectNeighbors)
				{
					v = new UKC(y, x, y + height, x + width, false);
				}
				else
				{
					v = new JKC(y, x, y + height, x + width, false);
				}
				horizontalPatches.M(v);
			}
			
			return v;
		}

		/// <summary>
		/// Makes a two-way link between a node obstacle (sc1's owner) and a scan: the node's patch
		/// records the scan, and the scan's patch records the node. The setter used depends on o (1
		/// or 2, as passed from resolvePatches) and on which sweep is running, so four distinct
		/// slots are filled.
		/// </summary>
		private void assignSc2Pat(ZFC sc1, ZFC sc2, sbyte o)
		{
			KSE node = (KSE) sc1.L();
			TPC patch1;
			TPC patch2;
			patch1 = (TPC) obstacles.Q(sc2);
			patch2 = (TPC) mapping.Q(node);

			if (hv)
			{
				if (o == 1)
				{
					patch2.L(sc2);
					patch1.K(node);
				}
				else if (o == 2)
				{
					patch2.K(sc2);
					patch1.L(node);
				}
			}
			else
			{
				if (o == 1)
				{
					patch2.T(sc2);
					patch1.F(node);
				}
				else if (o == 2)
				{
					patch2.F(sc2);
					patch1.T(node);
				}
			}
		}

		/// <summary>
		/// Used when obstacle and scan touch exactly. It works like assignSc2Pat but uses a
		/// different set of patch accessors, and it skips the link when the scan's patch already
		/// returns this node from the getter tested for that case.
		/// </summary>
		private void assignPatch(ZFC sc1, ZFC sc2, sbyte o)
		{
			KSE node = (KSE) sc1.L();
			TPC patch2 = (TPC) obstacles.Q(sc2);
			TPC patch1 = (TPC) mapping.Q(node);

			if (hv)
			{
				if (o == 1)
				{
					if ((KSE) patch2.P() != node)
					{
						patch1.S(sc2);
						patch2.V(node);
					}
				}
				else if (o == 2)
				{
					if ((KSE) patch2.V() != node)
					{
						patch1.V(sc2);
						patch2.S(node);
					}
				}
			}
			else
			{
				if (o == 1)
				{
					if ((KSE) patch2.R() != node)
					{
						patch1.R(sc2);
						patch2.P(node);
					}
				}
				else if (o == 2)
				{
					if ((KSE) patch2.L() != node)
					{
						patch1.P(sc2);
						patch2.R(node);
					}
				}
			}
		}

		/**
        * swaps the x- and y-coordinates of all edges and nodes
        */
		private void transposeGraph()
		{
			// Each edge's source and target points and every bend point get their two coordinates
			// exchanged. Nodes are handled after this loop.
			for (YBE itNA = graph.ZS(); itNA.O; itNA.G())
			{
				ABE noa = itNA.PE;
				graph.HN(noa, RY.Q(graph.DN(noa)));
				graph.UN(noa, RY.Q(graph.JN(noa)));
				NQE cend = graph.JC(noa);
				for (int i = 0; i < cend.T(); i++)
				{
					RY lpoint = cend.R(i);
					cend.K(i, lpoint.P, lpoint.S);
				}
			}
			for (REE nit = graph.IS(); nit.O; nit.G())
			{
				KSE n = nit.RE;
				double x = graph.XC(n);
				double y = graph.BN(n);
				double w = graph.SN(n);
				double h = graph.CN(n);
				// Width and height are exchanged first, and then the location is set with the
				// swapped coordinates, so a node at (10,20) sized 30×5 becomes (20,10) sized 5×30.
				graph.TN(n, h, w);
				graph.RN(n, y, x);
			}
		}

		/**
        * swaps the x- and y-coordinates of the bounding box
        */
		private void transposeBoundingBox()
		{
			// Exchanges x with y and width with height. Applying it twice restores the box, which
			// sweepHorizontal relies on.
			boundingBox.V(boundingBox.G, boundingBox.O, boundingBox.BE, boundingBox.W);
		}
		#endregion Private methods

		#region Public methods
		/// <summary>
		/// Expects one of the three mode constants. Any value other than HORIZONTAL_PATCHES or
		/// VISIBILITY_PATCHES runs the vertical sweep.
		/// </summary>
		public sbyte Comparator
		{
			set
			{
				comparator = value;
			}
			
		}

		/// <summary>
		/// The four values are copied into the existing box or into a new one. Once this is set,
		/// initBoundingBox neither recomputes the box nor adds a margin.
		/// </summary>
		public JY BoundingBoxSet
		{
			set
			{
				if (boundingBox != null)
				{
					boundingBox.V(value.O, value.G, value.W, value.BE);
				}
				else
				{
					boundingBox = new JY.DY(value.O, value.G, value.W, value.BE);
				}
				
				isBoundingBoxSet = true;
			}
			
		}

		/// <summary>
		/// Overrides only the margin around the computed bounding box. The halo used to thicken
		/// edge obstacles is unaffected.
		/// </summary>
		public double HaloSet
		{
			set
			{
				haloSet = value;
				isHaloSet = true;
			}
			
		}

		public double Halo
		{
			set
			{
				// Negative values are made positive, so -2 gives 2. Zero becomes 0.5, so the halo
				// is never zero.
				if (System.Math.Abs(value) > 0)
				{
					halo = System.Math.Abs(value);
				}
				else
				{
					halo = 0.5;
				}
			}
			
		}

		public bool CollectNeighbors
		{
			set
			{
				collectNeighbors = value;
			}
			
		}

		public bool UseExtendedSegments
		{
			set
			{
				useExtendedSegments = value;
			}
			
		}

		/**
        * all vertical sight segments of the Orthogonal Sweepline algorithm.
        */
		public MBE VerticalPatches
		{
			get
			{
				return verticalPatches;
			}
		}

		/**
        * all horizontal sight segments of the Orthogonal Sweepline algorithm.
        */
		public MBE HorizontalPatches
		{
			get
			{
				return horizontalPatches;
			}
		}

		/**
        * the mapping between the sight segments and the patches of their scan events
        */
		public OBE SegmentPatches
		{
			get
			{
				return mapping2;
			}
		}

		/**
        * the mapping between the nodes and their patches
        */
		public OBE NodePatches
		{
			get
			{
				return mapping;
			}
		}
		
		/**
        * the mapping between the sight segments and their neighboring sight segments
        */
		public OBE Neighbors
		{
			get
			{
				return map;
			}
		}
		
		/// <summary>
		/// Reads both segment lists, so it expects both sweeps to have run.
		/// </summary>
		public string StatString
		{
			get
			{
				return "\n===Orthogonal Sweepline===\n"
					+ "Number of obstacles (nodes) = "
					+ graph.BS
					+ "\nNumber of additional obstacles (edge segments) = "
					+ numberOfAdditionalObstacles
					+ "\nBoundingBox = "
					+ boundingBox
					+ "\nHalo = "
					+ halo
					+ "\nNumber of vertical sight patches = "
					+ verticalPatches.Count
					+ "\nNumber of horizontal sight patches = "
					+ horizontalPatches.Count
					+ "\nNumber of sight patch intersections = "
					+ numberOfPatchIntersections
					+ "\n===Orthogonal Sweepline===\n";
			}
		}
		#endregion Public methods

		#region Sweep
		/**
        * computing the bounding box enlarged by the margin
        */
		private void initBoundingBox()
		{
			// A box set by the user is used exactly as given.
			if (isBoundingBoxSet)
			{
				return;
			}
			boundingBox = calcBoundingBox();
			// Without an explicit margin, the margin is derived from ten times the halo. The box
			// grows by the margin on every side, so with a margin of 30 the box (0,0,100,50)
			// becomes (-30,-30,160,110).
			int margin = isHaloSet ? MAC.S(haloSet) : MAC.S(10 * halo);
			boundingBox.V(boundingBox.O - margin, boundingBox.G - margin, boundingBox.W + 2 * margin, boundingBox.BE + 2 * margin);
		}

		/**
        * computing bounding box
        */
		private JY calcBoundingBox()
		{
			// When graph.CS holds, a zero box at the origin is returned.
			if (graph.CS) 
			{
			    return new JY.DY(0, 0, 0, 0);
			}
			// The box covers the obstacle nodes and the additional edges. Each of its four values
			// is passed through MAC.S before the box is rebuilt.
			JY bBox = EJE.PE(graph, obstacleNodes.OS(), additionalObstacles.DS());
			return new JY.DY((double) MAC.S(bBox.O), (double) MAC.S(bBox.G), 
				(double) MAC.S(bBox.W), (double) MAC.S(bBox.BE));
		}

		private void initSweepStructures()
		{
			idMatcher = new IdMatcher();
			obstacleEvents = new MBE();
			// Both trees share one IdMatcher, so removal finds an entry by its event id rather
			// than by object identity.
			openSegments = new SearchTree(this, idMatcher);
			activeObstacles = new SearchTree(this, idMatcher);
			startEvents = new MBE();
			endEvents = new MBE();
		}

		private void initMappings()
		{
			// These maps are built once per run, so both sweeps in the VISIBILITY_PATCHES mode add
			// to the same patches.
			obstacles = new IFC();
			mapping2 = new WKC();
			mapping = new FPC();
			for (REE nit = obstacleNodes.OS(); nit.O; nit.G())
			{
				// Every obstacle node gets an empty patch here. assignSc2Pat and assignPatch later
				// cast the lookup result without a null check.
				mapping.R((KSE) nit.SE, new TPC());
			}
		}

		private void initNeighborMap()
		{
			// Every segment of both directions starts with an empty neighbor list, which
			// IntersectionHandler then fills.
			map = new WKC();
			for (JU it = horizontalPatches.JE(); it.O; it.G())
			{
				map.R((JKC) it.SE, new MBE());
			}
			for (JU it = verticalPatches.JE(); it.O; it.G())
			{
				map.R((JKC) it.SE, new MBE());
			}
		}

		private void assignPatchesToSegments()
		{
			// Only the segments of the sweep just finished are handled, because the scan lists in
			// the node patches were filled during that sweep.
			MBE segments = hv ? verticalPatches : horizontalPatches;
			for (JU it = segments.JE(); it.O; it.G())
			{
				JKC segment = (JKC) it.SE;
				// Each segment is mapped to the patch of the scan it came from (segment.D()).
				ZFC scan = segment.D();
				TPC patch = (TPC) obstacles.Q(scan);
				mapping2.R(segment, patch);
			}

			// The vertical pass filled the four lists bsk–bsn and the horizontal pass filled
			// bso–bsr, so each pass converts only its own lists.
			if (hv)
			{
				for (REE nit = obstacleNodes.OS(); nit.O; nit.G())
				{
					TPC patch = (TPC) mapping.Q((KSE) nit.SE);
					patch.bsk = toSegmentList(patch.bsk);
					patch.bsl = toSegmentList(patch.bsl);
					patch.bsm = toSegmentList(patch.bsm);
					patch.bsn = toSegmentList(patch.bsn);
				}
			}
			else
			{
				for (REE nit = obstacleNodes.OS(); nit.O; nit.G())
				{
					TPC patch = (TPC) mapping.Q((KSE) nit.SE);
					patch.bso = toSegmentList(patch.bso);
					patch.bsp = toSegmentList(patch.bsp);
					patch.bsq = toSegmentList(patch.bsq);
					patch.bsr = toSegmentList(patch.bsr);
				}
			}
		}

		/**
        * replaces the scan events by their distinct sight segments
        */
		private MBE toSegmentList(MBE scans)
		{
			// Each scan is replaced by its segment (scan.L()), dropping nulls and consecutive
			// repeats. For scans whose segments are A, A, null, B, A the result is A, B, A: a
			// repeat that is not adjacent stays.
			MBE result = new MBE();
			JKC previous = null;
			for (JU it = scans.JE(); it.O; it.G())
			{
				ZFC scan = (ZFC) it.SE;
				JKC segment = (JKC) scan.L();
				if (segment != previous && segment != null)
				{
					result.M(segment);
				}
				previous = segment;
			}
			return result;
		}

		private void completeNeighbors()
		{
			// The cast to UKC is valid because this runs only with collectNeighbors set, when
			// createSightSegment builds UKC or KFC objects. For each neighbor in a segment's cav
			// list, neighbor.P(false, segment) is called.
			MBE segments = hv ? verticalPatches : horizontalPatches;
			for (JU it = segments.JE(); it.O; it.G())
			{
				UKC segment = (UKC) it.SE;
				for (JU nit = segment.cav.JE(); nit.O; nit.G())
				{
					UKC neighbor = (UKC) nit.SE;
					neighbor.P(false, segment);
				}
			}
		}

		private void releaseSweepStructures()
		{
			// Only the per-sweep structures are dropped. The segment lists and patch maps stay
			// available to the getters.
			idMatcher = null;
			obstacleEvents = null;
			openSegments = null;
			activeObstacles = null;
			startEvents = null;
			endEvents = null;
		}

		/**
        * computes the sight segments of the kind given by the comparator
        */
		public virtual void computeOrthogonalSweepline()
		{
			// The bounding box must exist before any sweep, because the first scan segment and the
			// gap filling span its height.
			initBoundingBox();
			initMappings();
			// Extended segments need the neighbor lists, so this forces their collection.
			if (useExtendedSegments)
			{
				collectNeighbors = true;
			}

			// The vertical sweep must run before initNeighborMap and the intersection pass,
			// because those read both segment lists.
			if (comparator == VISIBILITY_PATCHES)
			{
				sweepVertical();
				sweepHorizontal();
				initNeighborMap();
				computeSegmentIntersections();
			}
			else if (comparator == HORIZONTAL_PATCHES)
			{
				sweepHorizontal();
			}
			else
			{
				sweepVertical();
			}
		}

		/**
        * links each vertical sight segment with the horizontal ones crossing it
        */
		internal virtual void computeSegmentIntersections()
		{
			// Segments of both directions go into one list, so the intersection routine can pair
			// any two of them.
			MBE boxes = new MBE();
			for (JU it = horizontalPatches.JE(); it.O; it.G())
			{
				boxes.M(new SegmentBox((JKC) it.SE));
			}
			for (JU it = verticalPatches.JE(); it.O; it.G())
			{
				boxes.M(new SegmentBox((JKC) it.SE));
			}
			JY.DY box1 = new JY.DY();
			JY.DY box2 = new JY.DY();
			JY.DY intersection = new JY.DY();
			double tolerance = DOUBLE_EQUALNESS_TOLERANCE;
			// BY.P drives the handler over pairs of boxes. The three scratch rectangles are reused
			// for every pair instead of being allocated each time.
			BY.P(boxes, new IntersectionHandler(this, box1, box2, intersection, tolerance));
		}

		private void sweepVertical()
		{
			// hv tells createSightSegment, the patch assignment and isAtFixedPort which direction
			// is being swept.
			hv = true;
			verticalPatches = new MBE();
			sweep();
		}

		private void sweepHorizontal()
		{
			hv = false;
			horizontalPatches = new MBE();
			// The box and the graph are transposed so that the same sweep code handles the other
			// direction. Both are transposed back afterwards, leaving the graph as it was.
			transposeBoundingBox();
			transposeGraph();
			sweep();
			transposeGraph();
			transposeBoundingBox();
		}

		private void insertInitialScanSegment()
		{
			time++;
			// The first scan starts at the left edge of the box and spans its full height. It gets
			// its own id from time.
			ZFC scan = new ZFC(boundingBox.O, boundingBox.G, boundingBox.G + boundingBox.BE, 8, time);
			openSegments.Insert(boundingBox.G, scan);
		}

		/**
        * closes all scan segments still open at the end of the sweep
        */
		private void closeScanSegments()
		{
			// Elements returns a fresh list, so removing from the tree inside this loop does not
			// disturb the iteration.
			for (JU it = openSegments.Elements.JE(); it.O; it.G())
			{
				ZFC scan = (ZFC) it.SE;
				double x = scan.T();
				double y = scan.P();
				ZFC removed = (ZFC) openSegments.Remove(y, scan);
				// The segment runs from where the scan opened to the right edge of the box. A scan
				// opened at x=40 in a box from 0 to 100 gives width 60.
				JKC segment = createSightSegment(x, y, boundingBox.O + boundingBox.W - x, scan.K() - y);
				removed.S(segment);
				scan.S(segment);
				segment.S(removed, scan);
				if (collectNeighbors)
				{
					((UKC) segment).S(true, removed.I);
				}
			}
		}

		private void sweep()
		{
			initSweepStructures();
			createObstacleEvents();
			createAdditionalObstacleEvents();
			// Events are sorted by position, then lower bound, then upper bound, so equal
			// positions end up next to each other.
			obstacleEvents.XE(new ScanEventComparer());
			MBE events = obstacleEvents;
			// The initial scan has to exist before the first batch, because start events split
			// open scans.
			insertInitialScanSegment();
			JU it = events.JE();
			// With no obstacles at all there is no first event, and the position starts at the
			// left edge of the box.
			double position = it.O ? ((ZFC) it.SE).T() : boundingBox.O;
			// abortHandler.O() is called once for every event.
			QX abortHandler = QX.EE(graph);
			while (it.O)
			{
				abortHandler.O();
				ZFC ev = (ZFC) it.SE;
				// Events that share a position are collected into one batch. The batch is
				// processed when the first event with a larger position arrives, so events at 0,
				// 0, 5 flush the two at 0 when the one at 5 is reached.
				if (ev.T() > position)
				{
					position = ev.T();
					// Ends are handled before starts. Gaps freed by departing obstacles are first
					// reopened as scans, and starting obstacles at the same position then split
					// those scans.
					processEndEvents();
					processStartEvents();
					startEvents.Clear();
					endEvents.Clear();
				}
				if (ev.S() == 8)
				{
					startEvents.M(ev);
				}
				if (ev.S() == -8)
				{
					endEvents.M(ev);
				}
				it.G();
			}
			// The last batch never meets a larger position inside the loop, so it is processed
			// here.
			processEndEvents();
			processStartEvents();
			startEvents.Clear();
			endEvents.Clear();
			// Scans still open after the last event are closed at the right edge of the box, and
			// only then are patches resolved and neighbors completed.
			closeScanSegments();
			assignPatchesToSegments();
			if (collectNeighbors)
			{
				completeNeighbors();
			}
			releaseSweepStructures();
		}

		/**
        * closes the scan segments ending at obstacles that leave the sweep line
        * and opens new scan segments in the freed gaps
        */
		private void processEndEvents()
		{
			if (endEvents.G)
			{
				return;
			}

			ZFC ev = null;
			MBE created = null;
			if (collectNeighbors)
			{
				created = new MBE();
			}

			// Open scans come in ascending order of lower bound. A scan overlaps the ending
			// obstacle when scanUpper ≥ lower and scanLower ≤ upper, and scans that merely touch
			// its bounds count as overlapping.
			for (JU it = endEvents.JE(); it.O; it.G())
			{
				ev = (ZFC) it.SE;
				double lower = ev.P();
				double upper = ev.K();
				JU sit = openSegments.Elements.JE();
				bool done = false;
				while (sit.O && !done)
				{
					ZFC scan = (ZFC) sit.SE;
					double scanLower = scan.P();
					double scanUpper = scan.K();
					if (scanUpper >= lower)
					{
						// Scans further on start even higher, so none of them can overlap and the
						// walk stops.
						if (scanLower > upper)
						{
							done = true;
						}
						else
						{
							ZFC removed = (ZFC) openSegments.Remove(scanLower, scan);
							// A scan that opened at this same position would give a zero-width
							// segment, so it is removed without producing one.
							if (ev.T() > scan.T())
							{
								JKC segment = createSightSegment(scan.T(), scanLower, ev.T() - scan.T(), scanUpper - scanLower);
								// A segment whose scan is owned by an edge obstacle (ABE) is
								// marked with segment.M().
								if (removed.L() is ABE)
								{
									segment.M();
								}
								removed.S(segment);
								scan.S(segment);
								segment.S(removed, scan);
								if (collectNeighbors)
								{
									created.M(segment);
									((UKC) segment).S(true, removed.I);
								}
							}
						}
					}
					sit.G();
				}
				// The end event carries the same id and lower bound as its start event, so
				// IdMatcher finds the start event that processStartEvents inserted.
				activeObstacles.Remove(ev.P(), ev);
			}

			double gapLower = 0;
			double gapUpper = 0;
			// Every event in the batch has the same position, so the last one gives the x at which
			// new gaps open.
			double x = ev.T();
			double covered = boundingBox.G;
			JU oit = activeObstacles.Elements.JE();
			JU sit2 = openSegments.Elements.JE();

			// No obstacle is left on the line, so a single scan covers the whole height of the
			// box.
			if (oit.CE == 0)
			{
				time++;
				ZFC scan = new ZFC(x, boundingBox.G, boundingBox.G + boundingBox.BE, 8, time);
				openSegments.Insert(boundingBox.G, scan);
				if (collectNeighbors)
				{
					for (JU cit = created.JE(); cit.O; cit.G())
					{
						scan.S(true, (JKC) cit.SE);
					}
				}
				resolvePatches();
				return;
			}

			// Open scans remain only when some are outside the removed range. If none remain,
			// every gap between the sorted active obstacles gets a new scan. With obstacles
			// [10,20] and [30,40] in a box from 0 to 100, scans open for [0,10], [20,30] and
			// [40,100].
			if (sit2.CE == 0)
			{
				for (; oit.O; oit.G())
				{
					ZFC obstacle = (ZFC) oit.SE;
					double lower = obstacle.P();
					double upper = obstacle.K();
					// Overlapping or touching obstacles merge into one covered run, so no scan
					// opens between them.
					if (lower <= covered)
					{
						if (upper > covered)
						{
							covered = upper;
						}
					}
					else
					{
						time++;
						ZFC scan = new ZFC(x, covered, lower, 8, time);
						openSegments.Insert(covered, scan);
						if (collectNeighbors)
						{
							for (JU cit = created.JE(); cit.O; cit.G())
							{
								scan.S(true, (JKC) cit.SE);
							}
						}
						covered = upper;
					}
				}
				time++;
				// covered is the largest bound seen. A gap is opened from there up to the top of
				// the box even when it is empty.
				ZFC last = new ZFC(x, covered, boundingBox.G + boundingBox.BE, 8, time);
				openSegments.Insert(covered, last);
				if (collectNeighbors)
				{
					for (JU cit = created.JE(); cit.O; cit.G())
					{
						last.S(true, (JKC) cit.SE);
					}
				}
				resolvePatches();
				return;
			}

			// General case: gaps are walked in order alongside the surviving open scans. A new
			// scan opens only for a gap that no surviving scan occupies.
			while (covered < boundingBox.G + boundingBox.BE)
			{
				bool gapFound = false;
				while (oit.O && !gapFound)
				{
					ZFC obstacle = (ZFC) oit.SE;
					double lower = obstacle.P();
					double upper = obstacle.K();
					if (lower <= covered)
					{
						if (upper > covered)
						{
							covered = upper;
						}
					}
					else
					{
						gapFound = true;
						gapLower = covered;
						gapUpper = lower;
						covered = upper;
					}
					oit.G();
				}
				if (!gapFound)
				{
					gapLower = covered;
					gapUpper = boundingBox.G + boundingBox.BE;
					covered = gapUpper;
				}

				// A surviving scan that starts at or below the gap's upper end is taken to fill
				// that gap. The walk moves past it instead of opening a duplicate.
				if (sit2.O && ((ZFC) sit2.SE).P() <= gapUpper)
				{
					sit2.G();
				}
				else
				{
					time++;
					ZFC scan = new ZFC(x, gapLower, gapUpper, 8, time);
					openSegments.Insert(gapLower, scan);
					if (collectNeighbors)
					{
						for (JU cit = created.JE(); cit.O; cit.G())
						{
							scan.S(true, (JKC) cit.SE);
						}
					}
				}
			}
			resolvePatches();
		}

		/**
        * splits the scan segments hit by obstacles entering the sweep line
        */
		private void processStartEvents()
		{
			// Nothing to split when no obstacle starts at this position.
			if (startEvents.G)
			{
				return;
			}

			for (JU it = startEvents.JE(); it.O; it.G())
			{
				ZFC ev = (ZFC) it.SE;
				double lower = ev.P();
				double upper = ev.K();
				JU sit = openSegments.Elements.JE();
				bool done = false;
				while (sit.O && !done)
				{
					ZFC scan = (ZFC) sit.SE;
					double scanLower = scan.P();
					double scanUpper = scan.K();
					// The overlap test matches the one in processEndEvents, so scans touching the
					// obstacle's bounds are also split.
					if (scanUpper >= lower)
					{
						if (scanLower > upper)
						{
							done = true;
						}
						else
						{
							ZFC removed = (ZFC) openSegments.Remove(scanLower, scan);
							ZFC below = null;
							// The part of the scan below the obstacle stays open as a new scan
							// starting at the obstacle's position. For example, scan [0,100] split
							// by an obstacle [30,60] at x=40 leaves [0,30] and [60,100] opened at
							// 40.
							if (scanLower < lower)
							{
								time++;
								below = new ZFC(ev.T(), scanLower, lower, 8, time);
								openSegments.Insert(scanLower, below);
							}
							ZFC above = null;
							if (scanUpper > upper)
							{
								time++;
								above = new ZFC(ev.T(), upper, scanUpper, 8, time);
								openSegments.Insert(upper, above);
							}

							// The old scan becomes a segment only when it has positive width. In
							// the example it spans x 0 to 40 over the full [0,100].
							if (ev.T() > scan.T())
							{
								JKC segment = createSightSegment(scan.T(), scanLower, ev.T() - scan.T(), scanUpper - scanLower);
								if (removed.L() is ABE)
								{
									segment.M();
								}
								removed.S(segment);
								scan.S(segment);
								segment.S(removed, scan);
								if (collectNeighbors)
								{
									if (below != null)
									{
										below.S(true, segment);
									}
									if (above != null)
									{
										above.S(true, segment);
									}
									((UKC) segment).S(true, removed.I);
								}
							}
							else if (collectNeighbors)
							{
								// With no segment created, the pieces inherit the removed scan's
								// neighbor list, so adjacency is not lost across a zero-width
								// split.
								if (below != null)
								{
									for (JU nit = scan.I.JE(); nit.O; nit.G())
									{
										below.S(true, (JKC) nit.SE);
									}
								}
								if (above != null)
								{
									for (JU nit = scan.I.JE(); nit.O; nit.G())
									{
										above.S(true, (JKC) nit.SE);
									}
								}
							}
						}
					}
					sit.G();
				}
				// The start event is inserted into the active obstacles keyed by its lower bound,
				// which is the key its end event later removes.
				activeObstacles.Insert(ev.P(), ev);
			}
			// Patches are resolved after every batch, so scans opened at this position are linked
			// to the obstacles beside them.
			resolvePatches();
		}

		/**
        * assigns the open scan segments to the patches of the active obstacles
        * lying directly below or above them
        */
		private void resolvePatches()
		{
			JU oit = activeObstacles.Elements.JE();
			JU sit = openSegments.Elements.JE();
			// Patch assignment needs at least one obstacle and one scan.
			if (oit.CE == 0 || sit.CE == 0)
			{
				return;
			}

			// Edge obstacles are gathered first. They take no patches themselves, but they can
			// hide a node from a scan in assignPatchIfVisible.
			MBE blockers = new MBE();
			for (oit.BE(); oit.O; oit.G())
			{
				ZFC obstacle = (ZFC) oit.SE;
				if (obstacle.L() is ABE)
				{
					blockers.M(obstacle);
				}
			}
			// The iterator is reset because the blocker pass consumed it.
			oit.BE();

			ZFC previous = (ZFC) sit.SE;
			double previousLower = previous.P();
			double previousUpper = previous.K();
			// Every open scan gets a patch the first time it is seen here, before any assignment
			// writes into it.
			if (obstacles.Q(previous) == null)
			{
				obstacles.R(previous, new TPC());
			}

			for (sit.G(); sit.O; sit.G())
			{
				ZFC scan = (ZFC) sit.SE;
				double scanLower = scan.P();
				double scanUpper = scan.K();
				if (obstacles.Q(scan) == null)
				{
					obstacles.R(scan, new TPC());
				}

				bool passed = false;
				while (oit.O && !passed)
				{
					ZFC obstacle = (ZFC) oit.SE;
					double lower = obstacle.P();
					double upper = obstacle.K();
					// Edge obstacles are stepped over. Only node obstacles get patch links.
					if (obstacle.L() is ABE)
					{
						oit.G();
					}
					else if (upper <= previousLower)
					{
						// A node obstacle lying below the previous scan is linked with kind 2. An
						// exact touch is linked directly; when there is a gap, the link is made
						// only if no blocker lies between them.
						if (upper != previousLower)
						{
							assignPatchIfVisible(blockers, obstacle, previous, 2);
						}
						else
						{
							assignPatch(obstacle, previous, 2);
						}
						oit.G();
					}
					else if (lower >= previousUpper && upper <= scanLower)
					{
						// A node obstacle between the previous scan and the current one faces both
						// of them: kind 1 toward the scan below it and kind 2 toward the scan
						// above it.
						if (lower == previousUpper)
						{
							assignPatch(obstacle, previous, 1);
						}
						if (lower > previousUpper)
						{
							assignPatchIfVisible(blockers, obstacle, previous, 1);
						}
						if (upper == scanLower)
						{
							assignPatch(obstacle, scan, 2);
						}
						if (upper < scanLower)
						{
							assignPatchIfVisible(blockers, obstacle, scan, 2);
						}
						oit.G();
					}
					else
					{
						passed = true;
					}
				}

				previous = scan;
				previousLower = scanLower;
				previousUpper = scanUpper;
			}

			// Obstacles left after the last scan are compared only with that scan, on either side
			// of it.
			for (; oit.O; oit.G())
			{
				ZFC obstacle = (ZFC) oit.SE;
				double lower = obstacle.P();
				double upper = obstacle.K();
				if (obstacle.L() is ABE)
				{
					continue;
				}
				if (lower >= previousUpper)
				{
					if (lower != previousUpper)
					{
						assignPatchIfVisible(blockers, obstacle, previous, 1);
					}
					else
					{
						assignPatch(obstacle, previous, 1);
					}
				}
				if (upper <= previousLower)
				{
					if (upper != previousLower)
					{
						assignPatchIfVisible(blockers, obstacle, previous, 2);
					}
					else
					{
						assignPatch(obstacle, previous, 2);
					}
				}
			}
		}

		/**
        * assigns the scan segment to the patch of the obstacle unless an
        * additional obstacle lies in between
        */
		private void assignPatchIfVisible(MBE blockers, ZFC obstacle, ZFC scan, sbyte kind)
		{
			bool blocked = false;
			double obstacleLower = obstacle.P();
			double obstacleUpper = obstacle.K();
			double scanLower = scan.P();
			double scanUpper = scan.K();
			// For kind 2 the scan is above the obstacle. A blocker whose upper bound lies within
			// [obstacle upper, scan lower] sits between them and stops the link.
			if (kind == 2)
			{
				for (JU it = blockers.JE(); it.O && !blocked; it.G())
				{
					double upper = ((ZFC) it.SE).K();
					if (upper >= obstacleUpper && upper <= scanLower)
					{
						blocked = true;
					}
				}
			}
			else
			{
				// For kind 1 the scan is below the obstacle. A blocker whose lower bound lies
				// within [scan upper, obstacle lower] blocks it.
				for (JU it = blockers.JE(); it.O && !blocked; it.G())
				{
					double lower = ((ZFC) it.SE).P();
					if (lower <= obstacleLower && lower >= scanUpper)
					{
						blocked = true;
					}
				}
			}

			if (!blocked)
			{
				assignSc2Pat(obstacle, scan, kind);
			}
		}

		/**
        * creates the start and end events of all node obstacles
        */
		private void createObstacleEvents()
		{
			OBE pointNodes = graph.RE(FOE.P);
			for (REE nit = obstacleNodes.OS(); nit.O; nit.G())
			{
				KSE node = nit.RE;
				AY bounds = graph.PN(node);
				// Nodes marked in the FOE.P data provider are treated as a 1×1 box around the
				// point given by YC and OC, instead of their full bounds.
				if (pointNodes != null && pointNodes.M(node))
				{
					bounds = new AY(graph.YC(node) - 0.5, graph.OC(node) - 0.5, 1.0, 1.0);
				}
				double x0 = bounds.KS;
				double x1 = x0 + bounds.HE;
				double y0 = bounds.FS;
				double y1 = y0 + bounds.UE;
				// The start and end events share one id, which lets the end event remove its start
				// event from the active obstacle tree.
				time++;
				ZFC start = createStartEvent(obstacleEvents, x0, y0, y1, time, node);
				// Only the start event gets a patch in the obstacles map.
				obstacles.R(start, new TPC());
				createEndEvent(obstacleEvents, x1, y0, y1, time, node);
			}
		}

		/**
        * checks whether the segment from p to q at the given node ends at a
        * fixed port of one of the node's edges
        */
		internal virtual bool isAtFixedPort(KSE node, RY p, RY q, OBE ignoredEdges)
		{
			sbyte direction = 0;
			// p→q must be axis-parallel to get a non-zero direction code. The codes are swapped
			// between the two passes because the horizontal pass works in transposed coordinates.
			// A diagonal or zero-length p→q leaves the code at 0.
			if (hv)
			{
				if (p.S == q.S && p.P < q.P)
				{
					direction = 2;
				}
				else if (p.S == q.S && p.P > q.P)
				{
					direction = 1;
				}
				else if (p.P == q.P && p.S < q.S)
				{
					direction = 4;
				}
				else if (p.P == q.P && p.S > q.S)
				{
					direction = 8;
				}
			}
			else
			{
				if (p.S == q.S && p.P < q.P)
				{
					direction = 4;
				}
				else if (p.S == q.S && p.P > q.P)
				{
					direction = 8;
				}
				else if (p.P == q.P && p.S < q.S)
				{
					direction = 2;
				}
				else if (p.P == q.P && p.S > q.S)
				{
					direction = 1;
				}
			}

			// The direction code is turned into a side value (EHE.NE of RHE.PE, field J), which
			// matchesPortCandidate passes to each candidate's D test.
			int side = (int) EHE.NE(RHE.PE((DME) direction)).J;
			for (YBE eit = node.ME(); eit.O; eit.G())
			{
				ABE edge = eit.PE;
				// Edges in the ignored set are skipped.
				if (ignoredEdges.M(edge))
				{
					continue;
				}

				// At the source end, the source port constraint (RHE.CE) counts when its D flag
				// holds and either W holds or its direction J equals the segment's direction code.
				if (edge.O == node)
				{
					RHE constraint = RHE.CE(graph, edge);
					if (constraint != null && constraint.D && (constraint.W || (sbyte) constraint.J == direction))
					{
						RY port = graph.YN(edge);
						// A segment matches a port when it runs along the port's coordinate within
						// one unit. For example, a segment at x=50.4 matches a port at x=50.
						if (p.S == q.S && Math.Abs(p.S - port.S) < 1)
						{
							return true;
						}
						if (p.P == q.P && Math.Abs(p.P - port.P) < 1)
						{
							return true;
						}
					}
				}

				if (edge.G == node)
				{
					RHE constraint = RHE.NE(graph, edge);
					if (constraint != null && constraint.D && (constraint.W || (sbyte) constraint.J == direction))
					{
						RY port = graph.ON(edge);
						if (p.S == q.S && Math.Abs(p.S - port.S) < 1)
						{
							return true;
						}
						if (p.P == q.P && Math.Abs(p.P - port.P) < 1)
						{
							return true;
						}
					}
				}

				// Port candidates of both edge ends are also checked against the segment,
				// regardless of whether the node is this edge's source or target.
				if (matchesPortCandidate(edge, true, side, node, p, q))
				{
					return true;
				}
				if (matchesPortCandidate(edge, false, side, node, p, q))
				{
					return true;
				}
			}
			return false;
		}

		private bool matchesPortCandidate(ABE edge, bool atSource, int side, KSE node, RY p, RY q)
		{
			// The graph is cast to the algorithms graph type that MKC.S needs. A null or empty
			// candidate set never matches.
			DES candidates = MKC.S((zaldaNia.jalsaTro.Algorithms.Graph) graph, edge, atSource);
			if (candidates == null || candidates.G)
			{
				return false;
			}
			HG it = candidates.HE();
			while (it.I)
			{
				EHE candidate = (EHE) it.Z();
				// Candidates are skipped unless their H flag holds and D accepts the side.
				if (!candidate.H || !candidate.D((MME) side))
				{
					continue;
				}
				// The candidate's position comes from RY.V applied to graph.WC(node) and the
				// candidate's U and O values. It is then compared with the same one-unit rule as
				// for fixed ports.
				RY location = RY.V(graph.WC(node), new RY(candidate.U, candidate.O));
				if (p.S == q.S && Math.Abs(p.S - location.S) < 1)
				{
					return true;
				}
				if (p.P == q.P && Math.Abs(p.P - location.P) < 1)
				{
					return true;
				}
			}
			return false;
		}

		/**
        * creates the start and end events of the horizontal edge segments
        */
		private void createAdditionalObstacleEvents()
		{
			// The mask holds every additional obstacle edge. isAtFixedPort skips these edges when
			// it looks for fixed ports.
			XBE edgeMask = TJC.P(new bool[graph.ES]);
			for (YBE eit = additionalObstacles.DS(); eit.O; eit.G())
			{
				edgeMask.U(eit.PE, true);
			}

			OBE pointNodes = graph.RE(FOE.P);
			for (YBE eit = additionalObstacles.DS(); eit.O; eit.G())
			{
				ABE edge = eit.PE;
				double extension = halo;
				double thickness = halo;
				// When the edge's source is a point node, its segments get extension and thickness
				// 1 instead of the halo.
				if (pointNodes != null && pointNodes.M(edge.O))
				{
					extension = thickness = 1;
				}

				MBE path = graph.IN(edge);
				// An edge with no path points gives no obstacles.
				if (path.G)
				{
					continue;
				}

				QEE cell = path.LE;
				RY start = (RY) cell.K;
				int index = 0;
				for (cell = cell.T(); cell != null; cell = cell.T(), index++)
				{
					RY end = (RY) cell.K;
					// A path segment is an obstacle only when its two points share the sweep
					// coordinate within 0.01. The segment leaving the source and the segment
					// reaching the target are skipped when they meet a fixed port there.
					if (Math.Abs(start.S - end.S) < DOUBLE_EQUALNESS_TOLERANCE
						&& !(index == 0 && isAtFixedPort(edge.O, start, end, (OBE) edgeMask))
						&& !(index == path.Count - 2 && isAtFixedPort(edge.G, end, start, (OBE) edgeMask)))
					{
						double min = Math.Min(start.P, end.P);
						double max = Math.Max(start.P, end.P);
						// On the second-to-last segment, a fixed port at the target makes the
						// extension negative, so the obstacle shrinks instead of growing. The
						// shrink is limited to half its length: with halo 3, a segment from 10 to
						// 30 becomes [13,27], while one from 10 to 14 collapses to [12,12].
						if (index == path.Count - 3)
						{
							RY next = (RY) cell.T().K;
							if (isAtFixedPort(edge.G, next, end, (OBE) edgeMask))
							{
								extension = -extension;
								extension = Math.Max(extension, 0.5 * (min - max));
							}
						}
						// The obstacle spans from thickness before to thickness after the segment,
						// and the two events share one id.
						time++;
						createStartEvent(obstacleEvents, start.S - thickness, min - extension, max + extension, time, edge);
						createEndEvent(obstacleEvents, start.S + thickness, min - extension, max + extension, time, edge);
						numberOfAdditionalObstacles++;
					}
					start = end;
				}
			}
		}

		/// <summary>
		/// The owner is stored on the event. resolvePatches and processEndEvents test it to tell
		/// node obstacles from edge obstacles.
		/// </summary>
		private ZFC createStartEvent(MBE events, double x, double lower, double upper, long id, object owner)
		{
			ZFC ev = new ZFC(x, lower, upper, 8, id);
			ev.S(owner);
			events.M(ev);
			return ev;
		}

		private ZFC createEndEvent(MBE events, double x, double lower, double upper, long id, object owner)
		{
			ZFC ev = new ZFC(x, lower, upper, -8, id);
			ev.S(owner);
			events.M(ev);
			return ev;
		}
		#endregion Sweep
		
		#region Inner classes
		/**
        * rectangle spanned by a sight segment
        */
		internal class SegmentBox : AY
		{
			internal JKC Segment;

			/// <summary>
			/// The box reaches from the segment's start point (car) to its end point (P). The S
			/// values give x and width, and the P values give y and height.
			/// </summary>
			internal SegmentBox(JKC segment) : base(segment.car.S, segment.car.P, segment.P.S - segment.car.S, segment.P.P - segment.car.P)
			{
				this.Segment = segment;
			}

			public override AY U
			{
				get
				{
					return this;
				}
				
			}
		}
		
		/**
        * links crossing sight segments of different directions as neighbors
        */
		private sealed class IntersectionHandler : BY.HU
		{
			private readonly JY.DY bounds1;
			private readonly JY.DY bounds2;
			private readonly JY.DY intersection;
			private readonly double tolerance;
			private readonly OrthogonalSweepLineImpl sweepline;

			public IntersectionHandler(OrthogonalSweepLineImpl sweepline, JY.DY bounds1, JY.DY bounds2, JY.DY intersection, double tolerance)
			{
				this.sweepline = sweepline;
				this.bounds1 = bounds1;
				this.bounds2 = bounds2;
				this.intersection = intersection;
				this.tolerance = tolerance;
			}

			public void V(object first, object second)
			{
				SegmentBox box1 = (SegmentBox) first;
				SegmentBox box2 = (SegmentBox) second;
				// Pairs whose segments return the same CE() value are ignored, so the two segments
				// of a counted pair always differ in CE().
				if (box1.Segment.CE() != box2.Segment.CE())
				{
					bounds1.V(box1.S, box1.P, ((LY) box1).S, ((LY) box1).P);
					bounds2.V(box2.S, box2.P, ((LY) box2).S, ((LY) box2).P);
					JY.DE(bounds1, bounds2, intersection);
					// The overlap must exceed the 0.01 tolerance in both dimensions. Segments that
					// only touch are not linked, and each linked pair is counted once.
					if (intersection.L > tolerance && intersection.T > tolerance)
					{
						MBE neighbors = (MBE) sweepline.map.Q(box1.Segment);
						neighbors.M(box2.Segment);
						neighbors = (MBE) sweepline.map.Q(box2.Segment);
						neighbors.M(box1.Segment);
						sweepline.numberOfPatchIntersections++;
					}
				}
			}
		}
		
		/**
        * Binary search tree
        */
		internal class SearchTree
		{
			private TreeNode root;
			private int numElements;
			private ItemMatcher keyComparator;
			private readonly OrthogonalSweepLineImpl sweepline;

			public SearchTree(OrthogonalSweepLineImpl sweepline, ItemMatcher key)
			{
				this.sweepline = sweepline;
				keyComparator = key;
				root = null;
				numElements = 0;
			}

			/// <summary>
			/// Equal keys go to the right subtree. Remove relies on this when it keeps searching to
			/// the right after a key match whose value differs.
			/// </summary>
			public virtual bool Insert(double x, object ok)
			{
				if (numElements == 0)
				{
					root = new TreeNode(sweepline, x, ok);
					numElements++;
					return true;
				}

				TreeNode parent = root;
				TreeNode p = root;
				// find the parent of the node to insert
				while (p != null)
				{
					parent = p;
					if (x < p.key)
					{
						p = p.left;
					}
					else
					{
						p = p.right;
					}
				}

				TreeNode node = new TreeNode(sweepline, x, ok);
				if (x < parent.key)
				{
					parent.left = node;
				}
				else
				{
					parent.right = node;
				}
				numElements++;
				return true;
			}

			/**
            * Searches the subtree for the node with the given key and returns
            * its parent and the node itself, or two nulls if there is none.
            */
			private TreeNode[] FindBounds(TreeNode start, double key)
			{
				// When the key sits at start itself, both entries are start. Remove then keeps the
				// parent it already tracked.
				TreeNode[] r = new TreeNode[2];
				TreeNode parent = start;
				TreeNode node = start;
				bool found = false;

				while (node != null && !found)
				{
					if (key == node.key)
					{
						found = true;
					}
					else
					{
						parent = node;
						if (key < node.key)
						{
							node = node.left;
						}
						else
						{
							node = node.right;
						}
					}
				}

				if (found)
				{
					r[0] = parent;
					r[1] = node;
				}
				else
				{
					r[0] = null;
					r[1] = null;
				}
				return r;
			}

			/**
            * Removes the node with the given key whose value matches the given
            * item and returns its value, or null if there is none.
            */
			public virtual object Remove(double key, object item)
			{
				if (numElements == 0)
				{
					return null;
				}

				// Entries can share a key, so after a key match with the wrong value the search
				// continues in that node's right subtree.
				bool found = false;
				TreeNode parent = root;
				TreeNode node = root;
				while (node != null && !found)
				{
					TreeNode[] bounds = FindBounds(node, key);
					if (bounds[0] == null && bounds[1] == null)
					{
						break;
					}
					// Only a parent found below the search start replaces the tracked parent.
					if (bounds[0] != bounds[1])
					{
						parent = bounds[0];
					}
					node = bounds[1];
					if (keyComparator.Matches(item, node.value))
					{
						found = true;
					}
					else
					{
						parent = node;
						node = node.right;
					}
				}

				if (!found)
				{
					return null;
				}

				// A node with two children where the right child has a left child is replaced by
				// the leftmost node of its right subtree (its in-order successor). That node is
				// first cut out, and its right child takes its old place.
				TreeNode removed = node;
				if (removed.right != null)
				{
					if (removed.right.left != null)
					{
						TreeNode cursor = node.right;
						while (cursor.left.left != null)
						{
							cursor = cursor.left;
						}
						node = cursor.left;
						cursor.left = node.right;
						node.left = removed.left;
						node.right = removed.right;
					}
					else
					{
						// The right child has no left subtree, so it moves up directly and adopts
						// the removed node's left subtree.
						node = node.right;
						node.left = removed.left;
					}
				}
				else
				{
					// With no right child, the left child (possibly null) moves up.
					node = node.left;
				}

				// The parent still equal to the removed node means the root was removed.
				if (parent == removed)
				{
					root = node;
				}
				else if (removed.key < parent.key)
				{
					parent.left = node;
				}
				else
				{
					parent.right = node;
				}
				numElements--;
				return removed.value;
			}

			/**
            * the stored values in the order of their keys
            */
			public virtual MBE Elements
			{
				get
				{
					// An in-order walk with an explicit stack returns values in ascending key
					// order. A new list is built on every call, so callers may change the tree
					// while iterating over the result.
					MBE elist = new MBE();
					HCS stack = new HCS(numElements);
					TreeNode cursor = root;
					while (true)
					{
						while (cursor != null)
						{
							stack.S(cursor);
							cursor = cursor.left;
						}
						if (stack.P())
						{
							break;
						}
						cursor = (TreeNode) stack.L();
						elist.M(cursor.value);
						cursor = cursor.right;
					}
					return elist;
				}
			}
		}

		internal class TreeNode
		{
			/** left child */
			internal TreeNode left;

			/** right child */
			internal TreeNode right;

			/** key value */
			internal double key;

			/** stored object */
			internal object value;

			private readonly OrthogonalSweepLineImpl sweepline;

			public TreeNode(OrthogonalSweepLineImpl sweepline, double k, object o)
			{
				this.sweepline = sweepline;
				left = null;
				right = null;
				key = k;
				value = o;
			}
		}

		/**
        * Abstract class deciding whether two stored items match.
        */
		internal abstract class ItemMatcher
		{
			public abstract bool Matches(object first, object second);

			protected ItemMatcher()
			{
			}
		}

		/**
        * Matches scan events by their id.
        */
		internal class IdMatcher : ItemMatcher
		{
			public IdMatcher()
			{
			}

			public override bool Matches(object first, object second)
			{
				// Two events match when their ids are equal, which is how an end event finds the
				// start event of the same obstacle.
				bool equal = ((ZFC) first).R() == ((ZFC) second).R();
				return equal;
			}
		}

		/**
        * Orders scan events by position, then by lower and upper bound.
        */
		internal class ScanEventComparer : System.Collections.IComparer
		{
			public ScanEventComparer()
			{
			}

			public virtual int Compare(Object o1, Object o2)
			{
				// Compares by position, then lower bound, then upper bound, and returns 0 only
				// when all three are equal.
				int c = TLE.I(((ZFC) o1).T(), ((ZFC) o2).T());
				if (c != 0)
					return c;
				c = TLE.I(((ZFC) o1).P(), ((ZFC) o2).P());
				if (c != 0)
					return c;
				c = TLE.I(((ZFC) o1).K(), ((ZFC) o2).K());
				return c;
			}
		}
		#endregion Inner classes
	}
}
