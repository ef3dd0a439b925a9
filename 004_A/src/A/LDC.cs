/*
 * Alternates horizontal and vertical compaction until an iteration's total weighted edge length is
 * no lower than the previous one's. Each one-orientation pass sweeps segment start and end events
 * in position order and keeps the active segments sorted by position. It adds a distance-1
 * constraint between each starting segment and its nearest active neighbours, unless they share a
 * position or are connected. It then hands the alignment to the solver chosen by Mode.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

using A;

namespace A{
	/// <summary>
	/// Sweeps over the segments of an assignment, separates each segment from
	/// its neighbours and compacts the assignment afterwards.
	/// </summary>
	class LDC : CDC {

		public const int MODE_SSP = 0;
		public const int MODE_FLOW = 1;
		public const int MODE_SIMPLEX = 2;
		private int type = MODE_FLOW;

		public LDC() {
		}
		
		public virtual int Mode {
			get {
				return type;
			}
			set {
				type = value;
			}
		}		

		public virtual void compact(CPC cpc, AlignmentAssignment vertical, AlignmentAssignment horizontal) {
			YDC dependencies = new YDC(vertical, horizontal);
			dependencies.CPC = cpc;
			// best holds the previous iteration's length, not the minimum; starting at
			// int.MaxValue makes the first pass count as an improvement.
			int best = int.MaxValue;
			int orientation = 0;
			int next = 1;
			int length = 0;
			bool improved = true;
			IW state = IW.create(cpc.graph());
			while (improved) {
				state.reset();
				TBZ.DEBUG(this, "New Iteration: "+next);
				improved = false;
				// next starts at 1, so the horizontal pass runs first, and each case stores the
				// other orientation, which makes the passes alternate. Example: lengths 120, 100,
				// 104 run horizontal, vertical, horizontal and stop after the third.
				switch (next) {
					case 1:
						orientation = 0;
						compact(cpc, horizontal, CompactionFlags.HORIZONTAL);
						length = YDC.getWeightedEdgeLength(cpc, vertical, horizontal);
						if (length < best) {
							improved = true;
						}
						best = length;
						break;
					case 0:
						orientation = 1;
						compact(cpc, vertical, CompactionFlags.VERTICAL);
						length = YDC.getWeightedEdgeLength(cpc, vertical, horizontal);
						if (length < best) {
							improved = true;
						}
						best = length;
						break;
				}
				next = orientation;
				TBZ.DEBUG(this, "Total Edge Length: "+length);
			}
		}

		public virtual void compact(CPC cpc, AlignmentAssignment assignment, CompactionFlags orientation) {
			assignment.reset();
			XV events = sortEdges(assignment.getEntryCursor());
			Iterator eventIterator = events.cursor();
			SDC current;
			BDC sweepLine = new BDC(assignment);
			while (eventIterator.ok) {
				current = (SDC) eventIterator.current;
				switch (current.Type) {
					case FDC.START_EDGE:
						ADC edge = current.Edge;
						ADC[] neighbours = sweepLine.getEdges(edge);
						ADC below = neighbours[0];
						ADC above = neighbours[1];
						// Neighbours at the same position get no constraint, and connected
						// neighbours need none.
						if (below != null && below.getPosition() != edge.getPosition() && !isConnected(cpc, below, edge)) {
							assignment.addConstraint(below, edge, 1);
						}
						if (above != null && edge.getPosition() != above.getPosition() && !isConnected(cpc, edge, above)) {
							assignment.addConstraint(edge, above, 1);
						}
						break;
					case FDC.END_EDGE:
						sweepLine.remove(current.Edge);
						break;
				}
				eventIterator.next();
			}
			// The simplex path sets ReWeight, so PDC starts from the positions already on the
			// segments. A Mode value other than the three constants leaves positions as this
			// method found them, with only the new constraints added.
			switch (type) {
				case MODE_SSP:
					EDC ssp = new EDC();
					ssp.compact(assignment);
					return;
				case MODE_FLOW:
					XDC flow = new XDC();
					flow.compact(assignment);
					return;
				case MODE_SIMPLEX:
					PDC simplex = new PDC();
					simplex.ReWeight = true;
					simplex.compact(assignment);
					return;
			}
		}

		protected virtual XV sortEdges(Iterator edges) {
			XV result = new XV();
			while (edges.ok) {
				ADC edge = (ADC) edges.current;
				// Each segment yields a start event at its lower end's position and an end event
				// at its upper end's position.
				SDC start = new SDC(edge.getLower().getPosition(), FDC.START_EDGE, edge);
				SDC end = new SDC(edge.getUpper().getPosition(), FDC.END_EDGE, edge);
				result.add(start);
				result.add(end);
				edges.next();
			}
			result.sort(new TDC(this));
			return result;
		}

		/// <summary>
		/// True only when one segment ends where the other begins and the graph has an edge from
		/// the first node of the segment ending there to the last node of the segment starting
		/// there.
		/// </summary>
		protected static bool isConnected(CPC cpc, ADC edge0, ADC edge1) {
			if (edge0.getUpper() == edge1.getLower()) {
				Edge connection = edge0.getFirstNode().getEdgeTo(edge1.getLastNode());
				return connection != null;
			}
			if (edge1.getUpper() == edge0.getLower()) {
				Edge connection = edge1.getFirstNode().getEdgeTo(edge0.getLastNode());
				return connection != null;
			}
			return false;
		}
		
		internal class SDC {
			private double value;
			private int type;
			private ADC edge;

			public SDC(double value, int type, ADC edge) {
				this.edge = edge;
				this.value = value;
				this.type = type;
			}

			virtual public double Value {
				get {
					return this.value;
				}
			}

			virtual public int Type {
				get {
					return type;
				}
			}

			virtual public ADC Edge {
				get {
					return edge;
				}
			}

			public override string ToString() {
				switch(type) {
					case FDC.START_EDGE:
						return "S: "+value+" "+edge;
					case FDC.END_EDGE:
						return "E: "+value+" "+edge;
					default:
						return null;
				}
			}
		}
		
		public class TDC : IComparer{
			private readonly LDC owner;

			internal TDC(LDC owner) {
				this.owner = owner;
			}

			/// <summary>
			/// Orders events by value. At equal values, starts come before ends, so a segment
			/// ending at x and one starting at x are active together. Remaining ties go by segment
			/// position.
			/// </summary>
			public virtual int Compare(Object o1, Object o2) {
				SDC first = (SDC) o1;
				SDC second = (SDC) o2;
				if (first.Value < second.Value) {
					return -1;
				}
				if (first.Value > second.Value) {
					return 1;
				}
				if (first.Type == FDC.END_EDGE && second.Type == FDC.START_EDGE) {
					return 1;
				}
				if (first.Type == FDC.START_EDGE && second.Type == FDC.END_EDGE) {
					return -1;
				}
				if (first.Edge.getPosition() < second.Edge.getPosition()) {
					return -1;
				} else if (first.Edge.getPosition() > second.Edge.getPosition()) {
					return 1;
				} else {
					return 0;
				}
			}
		}
		/// <summary>
		/// Holds the active segments of the sweep, kept in ascending position order because each
		/// insert goes before the first entry whose position is not smaller.
		/// </summary>
		internal class BDC {
			internal AlignmentAssignment assignment;
			internal XV queue;
			internal BDC(AlignmentAssignment p_assignment) {
				queue = new XV();
				assignment = p_assignment;
			}

			/// <summary>
			/// Example: active positions 2, 5, 9 and a new segment at 5. The scan stops at the 5,
			/// the new segment is inserted before it, and the result is 2 below and 5 above.
			/// </summary>
			public virtual ADC[] getEdges(ADC node) {
				//	find the neighbours below and above the node and insert it between them
				ADC[] result = { null, null};
				XR end = queue.firstPosition;
				XR cut = null;
				while (end != null) {
					if (((ADC) queue.get(end)).getPosition() < node.getPosition()) {
						cut = end;
						end = queue.getNext(end);
					} else {
						break;
					}
				}
				queue.insertBefore(node, end);
				if (cut != null) {
					result[0] = (ADC) queue.get(cut);
				}
				if (end != null) {
					result[1] = (ADC) queue.get(end);
				}
				
				return result;
			}

			public virtual void remove(ADC node) {
				queue.Remove(node);
			}
		}

		internal static class FDC {
			public const int START_EDGE = 0;
			public const int END_EDGE = 1;
		}
	}
}
