/*
 * Runs a sweep over a set of input lines, handling event points in the order of geometry.M(). Each
 * event collects the segments through its point, removes the ones ending there, reverses the ones
 * passing through, and inserts the ones starting there. It then queues intersections between newly
 * adjacent segments. In graph mode each event becomes a node, joined by an edge to the previous
 * node of every segment through it. In handler mode every pair of segments meeting at an event is
 * reported to an IPairHandler. The sweep status keeps segments that compare equal as one list
 * entry, chained through `next` in index order.
 */
using System;
using System.Collections;

namespace A {
   internal class SegmentArrangement {
      /// <summary>
      /// `mode` selects between building graph nodes and edges (GraphMode) and reporting segment
      /// pairs (HandlerMode) inside the shared sweep loop.
      /// </summary>
      protected const int GraphMode = 0;
      protected const int HandlerMode = 1;
      protected int mode;
      private WBS geometry;
      private SegmentArrangement.IEventListener eventListener;
      private zaldaNia.jalsaTro.Algorithms.Graph graph;
      /// <summary>
      /// During the sweep this maps each new edge to its internal Segment; the graph overloads
      /// later overwrite each entry with the segment's input line.
      /// </summary>
      private XBE edgeMap;
      /// <summary>
      /// Receives, for each node created in graph mode, the event point it stands for.
      /// </summary>
      private IEE nodePoints;
      private SegmentArrangement.IPairHandler pairHandler;

      public virtual SegmentArrangement.IEventListener EventListener
      {
         set { this.eventListener = value; }
      }

      /// <summary>
      /// Sets up handler mode: stores the handler, drops any graph, node and edge maps left from an
      /// earlier run, and switches the mode.
      /// </summary>
      public virtual void Calculate(WBS geometry, DES lines, SegmentArrangement.IPairHandler handler)
      {
         this.pairHandler = handler;
         this.graph = null;
         this.edgeMap = null;
         this.nodePoints = null;
         this.mode = HandlerMode;
      }

      /// <summary>
      /// Graph mode on a graph obtained from graphCopy.Q(). After the sweep, each edge gets a
      /// partner edge linked to it through graphCopy.L, and the edge map ends up holding input
      /// lines for both edges.
      /// </summary>
      public virtual void Calculate(WBS geometry, DES lines, EYS graphCopy, IEE nodePoints, XBE edgeMap)
      {
         this.graph = graphCopy.Q();
         this.graph.NS();
         this.nodePoints = nodePoints;
         this.edgeMap = edgeMap;
         this.mode = GraphMode;
         this.Calculate(geometry, lines);
         IES edges = new IES(this.graph.SS);
         YBE cursor = this.graph.ZS();
         while (cursor.O) {
            edges.M(cursor.PE);
            cursor.G();
         }
         // Sorting with EdgeComparer fixes the order in which partner edges are created: by
         // reversed line order first, then by descending segment index.
         TLE.Z((DBE) edges, (IComparer) new SegmentArrangement.EdgeComparer(this, edgeMap));
         for (int i = 0; i < edges.get_Count(); i++) {
            ABE edge = (ABE) edges.NS(i);
            ABE copy = this.graph.ZE(edge.G, edge.G.AE, edge.O, (ABE) null, EEE.S, EEE.S);
            graphCopy.L(edge, copy);
            // The Segment must be read before the two H calls below, because they replace the map
            // entry with the input line.
            SegmentArrangement.Segment segment = (SegmentArrangement.Segment) edgeMap.Q(edge);
            // IsForward picks which of the two edges is passed to graphCopy.H: the original edge
            // when the segment kept the input line's direction, the new copy otherwise.
            if (!segment.IsForward) {
               graphCopy.H(copy);
            } else {
               graphCopy.H(edge);
            }
            edgeMap.H(edge, segment.line);
            edgeMap.H(copy, segment.line);
         }
      }

      /// <summary>
      /// Graph mode on the given graph; after the sweep, every edge's map value is switched from
      /// its Segment to that segment's input line.
      /// </summary>
      public virtual void Calculate(WBS geometry, DES lines, zaldaNia.jalsaTro.Algorithms.Graph graph, IEE nodePoints, XBE edgeMap)
      {
         this.graph = graph;
         graph.NS();
         this.nodePoints = nodePoints;
         this.edgeMap = edgeMap;
         this.mode = GraphMode;
         this.Calculate(geometry, lines);
         YBE cursor = graph.ZS();
         while (cursor.O) {
            ABE edge = cursor.PE;
            object line = ((SegmentArrangement.Segment) edgeMap.Q(edge)).line;
            edgeMap.H(edge, line);
            cursor.G();
         }
      }

      /// <summary>
      /// Core sweep shared by every overload; it expects mode, and in graph mode graph, nodePoints
      /// and edgeMap, to be set beforehand.
      /// </summary>
      public virtual void Calculate(WBS geometry, DES lines)
      {
         this.geometry = geometry;

         WAC events = new WAC(geometry.M());

         SegmentArrangement.SweepStatus status = new SegmentArrangement.SweepStatus(this);
         this.InitializeEvents(lines, events, status);
         SegmentArrangement.Segment[] neighbors = new SegmentArrangement.Segment[2];
         IES segments = new IES();
         KSE node = null;
         // Each pass takes the key returned by EE, looks up its EventPoint and removes it from the
         // queue before processing, so an intersection queued later at the same point creates a
         // new event.
         while (!events.get_I()) {
            object key = events.EE();
            SegmentArrangement.EventPoint eventPoint = (SegmentArrangement.EventPoint) events.M(key);
            NES point = eventPoint.point;
            events.J(key);

            // The listener sees the event before the status is changed.
            if (this.eventListener != null) {
               this.eventListener.OnEvent(eventPoint);
            }
            // The segments collected here include every member of each bundle through the point,
            // both those ending here and those passing through. Starting segments are not in the
            // status yet.
            status.Collect(point, segments, neighbors);
            // One node per event; each collected segment gets an edge back to its lastNode and
            // then records this node as its new lastNode, so a segment crossed by k events yields
            // k - 1 consecutive edges.
            if (this.mode == GraphMode) {
               node = this.graph.IE();
               this.nodePoints.H(node, point);
               for (int i = 0; i < segments.get_Count(); i++) {
                  SegmentArrangement.Segment segment = (SegmentArrangement.Segment) segments.NS(i);
                  ABE edge = this.graph.ZE(node, node.AE, segment.lastNode, (ABE) null, EEE.S, EEE.S);
                  this.edgeMap.H(edge, segment);
                  segment.lastNode = node;
               }
            }

            for (int i = 0; i < eventPoint.Ending.get_Count(); i++) {
               SegmentArrangement.Segment ending = (SegmentArrangement.Segment) eventPoint.Ending.NS(i);
               status.Remove(ending);
            }
            // Removal has to come before Swap, otherwise ending segments would be counted among
            // the segments to reverse.
            status.Swap(point);

            for (int i = 0; i < eventPoint.Starting.get_Count(); i++) {
               SegmentArrangement.Segment starting = (SegmentArrangement.Segment) eventPoint.Starting.NS(i);
               // Starting segments begin their edge chain at this event's node; in handler mode
               // node stays null.
               starting.lastNode = node;
               status.Insert(point, starting);
            }

            // Adds the starting segments to the collected ones and reports every ordered pair,
            // including each segment with itself. For example, 3 segments give 9 OnPair calls.
            if (this.mode == HandlerMode) {
               segments.D(eventPoint.Starting);
               for (int i = 0; i < segments.get_Count(); i++) {
                  object first = segments.NS(i);
                  for (int j = 0; j < segments.get_Count(); j++) {
                     object second = segments.NS(j);
                     this.pairHandler.OnPair(first, second);
                  }
               }
            }

            // Checks the segment just above the lower neighbour and the one just below the upper
            // neighbour. When nothing passes through the point, both checks compare the two
            // neighbours with each other.
            SegmentArrangement.Segment successor = status.Successor(neighbors[0]);
            this.CheckIntersection(point, events, neighbors[0], successor);
            SegmentArrangement.Segment predecessor = status.Predecessor(neighbors[1]);
            this.CheckIntersection(point, events, predecessor, neighbors[1]);
         }
      }

      /// <summary>
      /// Builds one EventPoint per distinct endpoint, records each segment as starting at its
      /// smaller endpoint and ending at its larger one, and inserts the two sentinel segments into
      /// the status.
      /// </summary>
      private void InitializeEvents(DES lines, WAC events, SegmentArrangement.SweepStatus status)
      {
         int index = 0;
         IComparer comparer = this.geometry.M();
         double bound = 1.0;
         HG cursor = lines.HE();
         while (cursor.I) {
            LES line = (LES) cursor.Z();
            NES first = line.T();
            NES second = line.P();
            // Orients each segment so first never compares greater than second under the sweep
            // order; Segment.IsForward later tells whether the swap happened.
            if (comparer.Compare(first, second) > 0) {
               NES swap = second;
               second = first;
               first = swap;
            }
            double x1 = this.geometry.F(first);
            double y1 = this.geometry.V(first);
            double x2 = this.geometry.F(second);
            double y2 = this.geometry.V(second);
            if (x1 < 0.0) {
               x1 = -x1;
            }
            if (y1 < 0.0) {
               y1 = -y1;
            }
            if (x2 < 0.0) {
               x2 = -x2;
            }
            if (y2 < 0.0) {
               y2 = -y2;
            }
            // bound doubles until it exceeds every absolute coordinate. For example, a largest
            // coordinate of 3.5 goes 1, 2, 4, giving a bound of 4.
            while (x1 >= bound || y1 >= bound || x2 >= bound || y2 >= bound) {
               bound *= 2.0;
            }
            SegmentArrangement.EventPoint firstEvent = (SegmentArrangement.EventPoint) events.M(first);
            if (firstEvent == null) {
               firstEvent = new SegmentArrangement.EventPoint(first);
               events.D(first, firstEvent);
            }
            SegmentArrangement.EventPoint secondEvent = (SegmentArrangement.EventPoint) events.M(second);
            if (secondEvent == null) {
               secondEvent = new SegmentArrangement.EventPoint(second);
               events.D(second, secondEvent);
            }
            // A zero-length line still gets its event, so in graph mode it becomes a lone node,
            // but it gets no Segment and no index.
            if (!first.Equals(second)) {
               SegmentArrangement.Segment segment = new SegmentArrangement.Segment(this, first, second, line, index++);
               firstEvent.Starting.M(segment);
               secondEvent.Ending.M(segment);
            }
         }
         // The two horizontal sentinels at y = -bound and y = bound span x from -bound to bound.
         // Every input point lies strictly between them, so Collect finds a neighbour on each
         // side.
         NES topLeft = this.geometry.Z(-bound, bound);
         NES topRight = this.geometry.Z(bound, bound);
         NES bottomLeft = this.geometry.Z(-bound, -bound);
         NES bottomRight = this.geometry.Z(bound, -bound);
         LES topLine = this.geometry.BE(topLeft, topRight);
         LES bottomLine = this.geometry.BE(bottomLeft, bottomRight);
         SegmentArrangement.Segment top = new SegmentArrangement.Segment(this, topLeft, topRight, topLine, index++);
         SegmentArrangement.Segment bottom = new SegmentArrangement.Segment(this, bottomLeft, bottomRight, bottomLine, index++);
         status.Insert(topLeft, top);
         status.Insert(bottomLeft, bottom);
      }

      /// <summary>
      /// Queues an event at the crossing of two adjacent segments. This happens only when the
      /// crossing lies strictly ahead of the sweep point, some segment in each bundle still ends
      /// beyond it, and no event exists there yet.
      /// </summary>
      protected virtual void CheckIntersection(object sweepPoint, WAC events, SegmentArrangement.Segment first, SegmentArrangement.Segment second)
      {
         NES intersection = first.orientedLine.L(second.orientedLine);
         if (intersection == null) {
            return;
         }
         // A crossing at or behind the current point is already handled or has been passed.
         if (this.geometry.M().Compare(sweepPoint, intersection) >= 0) {
            return;
         }
         // Walks the whole bundle chain, since a longer overlapping member can continue past a
         // crossing where the head has ended.
         bool firstContinues = false;
         for (SegmentArrangement.Segment segment = first; segment != null && !firstContinues; segment = segment.next) {
            if (this.geometry.M().Compare(intersection, segment.target) < 0) {
               firstContinues = true;
            }
         }
         bool secondContinues = false;
         for (SegmentArrangement.Segment segment = second; segment != null && !secondContinues; segment = segment.next) {
            if (this.geometry.M().Compare(intersection, segment.target) < 0) {
               secondContinues = true;
            }
         }
         if (firstContinues && secondContinues && !events.Q(intersection)) {
            SegmentArrangement.EventPoint eventPoint = new SegmentArrangement.EventPoint(intersection);
            events.D(intersection, eventPoint);
         }
      }

      /// <summary>
      /// One oriented piece of an input line: source compares no greater than target under the
      /// sweep order, and index gives its creation order.
      /// </summary>
      public class Segment
      {
         /// <summary>
         /// Graph node where this segment's most recent edge ends; it moves forward at each event
         /// the segment passes through.
         /// </summary>
         internal KSE lastNode;
         /// <summary>
         /// Status cell holding this segment's bundle; it is shared by every segment in the chain.
         /// </summary>
         internal QEE cell;
         internal NES source;
         internal NES target;
         internal LES line;
         internal int index;
         internal LES orientedLine;
         /// <summary>
         /// Next segment in the same status entry; chains are kept in increasing index order.
         /// </summary>
         internal SegmentArrangement.Segment next;
         private readonly SegmentArrangement owner;

         public Segment(SegmentArrangement owner, NES source, NES target, LES line, int index)
         {
            this.owner = owner;
            this.source = source;
            this.target = target;
            this.index = index;
            this.line = line;
            this.orientedLine = this.owner.geometry.BE(this.source, this.target);
            this.next = null;
         }

         internal virtual void SetNext(SegmentArrangement.Segment segment)
         {
            this.next = segment;
         }

         public virtual SegmentArrangement.Segment Next
         {
            get { return this.next; }
         }

         public virtual object Source
         {
            get { return this.source; }
         }

         public virtual object Target
         {
            get { return this.target; }
         }

         public virtual bool HasNext()
         {
            return this.next != null;
         }

         internal virtual void SetCell(QEE cell)
         {
            this.cell = cell;
         }

         public override string ToString()
         {
            return string.Concat(this.source, " ", this.target);
         }

         /// <summary>
         /// True when the orientation from InitializeEvents kept the input line's own T() endpoint
         /// as source.
         /// </summary>
         public virtual bool IsForward
         {
            get { return this.source.Equals(this.line.T()); }
         }

         internal virtual int GetIndex()
         {
            return this.index;
         }
      }

      /// <summary>
      /// Sweep event at one point: Starting and Ending list the segments with that endpoint. Both
      /// lists stay empty for events created at crossings.
      /// </summary>
      public class EventPoint
      {
         public IES Starting;
         public IES Ending;
         internal NES point;

         public EventPoint(NES point)
         {
            this.point = point;
            this.Starting = new IES();
            this.Ending = new IES();
         }

         public virtual object Point
         {
            get { return this.point; }
         }

         public override string ToString()
         {
            return this.point.ToString();
         }
      }

      /// <summary>
      /// Vertical order of active segments in an MBE list. Each cell holds the head of a chain of
      /// segments that compared equal when inserted.
      /// </summary>
      private class SweepStatus
      {
         private MBE list;
         private SegmentArrangement.SweepComparer comparer;
         private readonly SegmentArrangement owner;

         public SweepStatus(SegmentArrangement owner)
         {
            this.owner = owner;
            this.list = new MBE();
            this.comparer = new SegmentArrangement.SweepComparer(this.owner);
         }

         /// <summary>
         /// Scans the whole list once. It fills result with every segment whose line contains the
         /// point, sets neighbors[0] to the last cell on the positive side and neighbors[1] to the
         /// first cell on the negative side.
         /// </summary>
         internal virtual void Collect(NES point, IES result, SegmentArrangement.Segment[] neighbors)
         {
            result.Clear();
            QEE cell = this.list.LE;
            QEE below = null;
            QEE above = null;
            bool passed = false;
            while (cell != null) {
               SegmentArrangement.Segment segment = (SegmentArrangement.Segment) this.list.AE(cell);
               int side = this.owner.geometry.U(segment.orientedLine, point);
               if (side > 0) {
                  below = cell;
               } else if (side == 0) {
                  // Finding a segment through the point after one on the negative side means the
                  // list is out of order, so this throws.
                  if (passed) {
                     throw new Exception("YStruct not correct on get !");
                  }
                  do {
                     result.M(segment);
                     segment = segment.next;
                  } while (segment != null);
               } else {
                  if (!passed) {
                     above = cell;
                  }
                  passed = true;
               }
               cell = this.list.RE(cell);
            }
            neighbors[0] = (SegmentArrangement.Segment) this.list.AE(below);
            neighbors[1] = (SegmentArrangement.Segment) this.list.AE(above);
         }

         /// <summary>
         /// Inserts at the first cell whose segment compares lower than the new segment, or appends
         /// at the end. On a tie the segment joins that cell's chain by index, becoming the head if
         /// its index is smallest.
         /// </summary>
         internal virtual void Insert(NES point, SegmentArrangement.Segment segment)
         {
            QEE cell = this.list.LE;
            // The comparer measures against the sweep point, so it must be set before any
            // comparison.
            this.comparer.SetSweepPoint(point);
            while (cell != null) {
               SegmentArrangement.Segment current = (SegmentArrangement.Segment) this.list.AE(cell);
               int order = this.comparer.Compare(segment, current);
               if (order > 0) {
                  QEE inserted = this.list.J(segment, cell);
                  segment.SetCell(inserted);
                  return;
               }
               if (order == 0) {
                  SegmentArrangement.Segment previous = null;
                  while (current != null && current.GetIndex() < segment.GetIndex()) {
                     previous = current;
                     current = current.next;
                  }
                  if (previous == null) {
                     current = (SegmentArrangement.Segment) this.list.AE(cell);
                     segment.SetNext(current);
                     // The new head replaces the old one as the cell's value and links to it, so
                     // the chain stays ordered.
                     this.list.IE(cell, segment);
                  } else {
                     segment.SetNext(previous.next);
                     previous.SetNext(segment);
                  }
                  segment.SetCell(cell);
                  return;
               }
               cell = this.list.RE(cell);
            }
            QEE appended = this.list.O(segment, null);
            segment.SetCell(appended);
         }

         /// <summary>
         /// Unlinks the segment from its chain. A removed head hands the cell to its successor, and
         /// a cell whose only segment is removed is deleted.
         /// </summary>
         internal virtual void Remove(SegmentArrangement.Segment segment)
         {
            SegmentArrangement.Segment head = (SegmentArrangement.Segment) this.list.AE(segment.cell);
            if ((object) head != segment) {
               while ((object) head.next != segment) {
                  head = head.next;
               }
               head.next = segment.next;
            } else if (segment.next != null) {
               this.list.IE(segment.cell, segment.next);
            } else {
               this.list.ME(head.cell);
            }
         }

         /// <summary>
         /// Collects the contiguous run of heads whose lines contain the point and reverses their
         /// order, as their relative order flips when they pass through a common point.
         /// </summary>
         internal virtual void Swap(NES point)
         {
            IES passing = new IES();
            QEE cell = this.list.LE;
            QEE last = null;
            bool gap = false;
            while (cell != null) {
               SegmentArrangement.Segment segment = (SegmentArrangement.Segment) this.list.AE(cell);
               if (segment.orientedLine.S(point)) {
                  // A segment through the point after a gap means the list is out of order.
                  if (gap) {
                     throw new Exception("YStruct not correct on swap !");
                  }
                  last = cell;
                  passing.M(segment);
               } else if (last != null) {
                  gap = true;
               }

               cell = this.list.RE(cell);
            }
            this.Reverse(passing);
         }

         /// <summary>
         /// Writes the segments back in reverse order over their own cells, checking each cell
         /// holds the expected segment first. For example, cells holding a, b, c end up holding c,
         /// b, a. Every chain member's cell is then updated.
         /// </summary>
         internal virtual void Reverse(IES segments)
         {
            if (segments.get_Count() != 0) {
               QEE cell = this.list.LE;
               object first = segments.NS(0);
               while (this.list.AE(cell) != first) {
                  cell = this.list.RE(cell);
               }
               for (int i = segments.get_Count() - 1; i >= 0; i--) {
                  if (!this.list.AE(cell).Equals(segments.NS(segments.get_Count() - 1 - i))) {
                     throw new Exception("Cannot swap segments");
                  }
                  SegmentArrangement.Segment segment = (SegmentArrangement.Segment) segments.NS(i);
                  this.list.IE(cell, segment);
                  do {
                     segment.SetCell(cell);
                     segment = segment.next;
                  } while (segment != null);
                  cell = this.list.RE(cell);
               }
            }
         }

         /// <summary>
         /// Head of the next cell, or null at the end of the list; Predecessor does the same toward
         /// the front.
         /// </summary>
         internal virtual SegmentArrangement.Segment Successor(SegmentArrangement.Segment segment)
         {
            QEE cell = this.list.RE(segment.cell);
            if (cell == null) {
               return null;
            }
            return (SegmentArrangement.Segment) this.list.AE(cell);
         }

         internal virtual SegmentArrangement.Segment Predecessor(SegmentArrangement.Segment segment)
         {
            QEE cell = this.list.KE(segment.cell);
            if (cell == null) {
               return null;
            }
            return (SegmentArrangement.Segment) this.list.AE(cell);
         }
      }

      /// <summary>
      /// Orders a segment being inserted against an existing one by the side of the existing
      /// segment the sweep point lies on, negated. Ties fall back to ReverseLineComparer.
      /// </summary>
      internal class SweepComparer : IComparer, TLE.GPE
      {
         internal NES sweepPoint;
         internal IComparer tieBreaker;
         private readonly SegmentArrangement owner;

         internal SweepComparer(SegmentArrangement owner)
         {
            this.owner = owner;
            this.tieBreaker = new SegmentArrangement.ReverseLineComparer(this.owner);
         }

         internal virtual void SetSweepPoint(NES point)
         {
            this.sweepPoint = point;
         }

         public virtual int Compare(object o1, object o2)
         {
            SegmentArrangement.Segment first = (SegmentArrangement.Segment) o1;
            SegmentArrangement.Segment second = (SegmentArrangement.Segment) o2;
            // Only second's geometry and the sweep point matter here; first is assumed to start at
            // the sweep point.
            int side = this.owner.geometry.H(second.source, second.target, this.sweepPoint);
            if (side != 0) {
               return -side;
            }
            // A 0 from here makes Insert put both segments in the same chain.
            return this.tieBreaker.Compare(first, second);
         }
      }

      /// <summary>
      /// Sorts graph edges by their mapped Segments: reversed line order first, then by descending
      /// segment index.
      /// </summary>
      internal class EdgeComparer : IComparer, TLE.GPE
      {
         private XBE edgeMap;
         private SegmentArrangement.ReverseLineComparer lineComparer;
         private readonly SegmentArrangement owner;

         public EdgeComparer(SegmentArrangement owner, XBE edgeMap)
         {
            this.owner = owner;
            this.edgeMap = edgeMap;
            this.lineComparer = new SegmentArrangement.ReverseLineComparer(this.owner);
         }

         public virtual int Compare(object o1, object o2)
         {
            if (o1 == o2) {
               return 0;
            }
            int result = this.lineComparer.Compare(this.edgeMap.Q(o1), this.edgeMap.Q(o2));
            if (result != 0) {
               return result;
            }
            SegmentArrangement.Segment first = (SegmentArrangement.Segment) this.edgeMap.Q(o1);
            SegmentArrangement.Segment second = (SegmentArrangement.Segment) this.edgeMap.Q(o2);
            return TLE.I(second.GetIndex(), first.GetIndex());
         }
      }

      /// <summary>
      /// Orders segments by their oriented lines using geometry.EE(); ReverseLineComparer is the
      /// same with the arguments swapped.
      /// </summary>
      internal class LineComparer : IComparer, TLE.GPE
      {
         internal IComparer comparer;
         private readonly SegmentArrangement owner;

         public LineComparer(SegmentArrangement owner)
         {
            this.owner = owner;
            this.comparer = this.owner.geometry.EE();
         }

         public virtual int Compare(object o1, object o2)
         {
            if (o1 == o2) {
               return 0;
            }
            SegmentArrangement.Segment first = (SegmentArrangement.Segment) o1;
            SegmentArrangement.Segment second = (SegmentArrangement.Segment) o2;
            return this.comparer.Compare(first.orientedLine, second.orientedLine);
         }
      }

      internal class ReverseLineComparer : IComparer, TLE.GPE
      {
         internal IComparer comparer;
         private readonly SegmentArrangement owner;

         public ReverseLineComparer(SegmentArrangement owner)
         {
            this.owner = owner;
            this.comparer = this.owner.geometry.EE();
         }

         public virtual int Compare(object o1, object o2)
         {
            if (o1 == o2) {
               return 0;
            }
            SegmentArrangement.Segment first = (SegmentArrangement.Segment) o1;
            SegmentArrangement.Segment second = (SegmentArrangement.Segment) o2;
            return this.comparer.Compare(second.orientedLine, first.orientedLine);
         }
      }

      /// <summary>
      /// Called once per event, before the sweep status changes.
      /// </summary>
      public interface IEventListener
      {
         void OnEvent(SegmentArrangement.EventPoint eventPoint);
      }

      /// <summary>
      /// Receives every ordered pair of segments meeting at an event, including each segment paired
      /// with itself.
      /// </summary>
      public interface IPairHandler
      {
         void OnPair(object first, object second);
      }
   }
}
