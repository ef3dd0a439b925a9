/*
 * Reports pairs of plane objects whose axis-aligned bounding boxes overlap, using a sweep along x.
 * Each box with nonnegative width and height yields a start event at its left side and an end
 * event at its right side, both holding its y interval. The events are sorted so that at equal x
 * starts come before ends, which makes boxes that only touch count as overlapping. At a start, the
 * y interval is queried against the intervals still active in a fixed-size IntervalTree and then
 * inserted; at an end, it is removed. The handler therefore gets the new object first and the
 * earlier active one second.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Algorithms.Geometry {
	public static class IntersectionAlgorithm {
		internal static class EventKind {
			public const int Start = 0;

			public const int End = 1;
		}

		internal class SweepEvent {
			internal readonly double position;

			internal readonly int kind;

			internal readonly SweepInterval interval;

			public SweepEvent(double eventPosition, int eventKind, SweepInterval eventInterval) {
				interval = eventInterval;
				position = eventPosition;
				kind = eventKind;
			}

			public virtual double GetPosition() {
				return position;
			}

			public virtual int GetKind() {
				return kind;
			}

			public virtual SweepInterval GetInterval() {
				return interval;
			}
		}

		/// <summary>
		/// Orders by position, then starts before ends at the same position; two events of the same
		/// kind at the same position compare equal.
		/// </summary>
		internal class SweepEventComparer : IComparer<object> {
			public virtual int Compare(object edge1, object edge2) {
				SweepEvent first = (SweepEvent)edge1;
				SweepEvent second = (SweepEvent)edge2;
				if (first.position < second.position) {
					return -1;
				}
				if (first.position > second.position) {
					return 1;
				}
				if (first.kind == EventKind.End && second.kind == EventKind.Start) {
					return 1;
				}
				if (first.kind == EventKind.Start && second.kind == EventKind.End) {
					return -1;
				}
				return 0;
			}

			public override bool Equals(object other) {
				return false;
			}
		}

		/// <summary>
		/// Closed y range of one box. Owner is the plane object passed to the handler, and cell is
		/// the list cell that holds the interval while it is in the tree.
		/// </summary>
		internal class SweepInterval {
			internal readonly double start;

			internal readonly double end;

			internal readonly int tag;

			internal object owner;

			internal ListCell cell;

			public SweepInterval(double intervalStart, double intervalEnd, object intervalOwner) {
				start = intervalStart;
				end = intervalEnd;
				tag = 0;
				owner = intervalOwner;
			}

			public SweepInterval(double intervalStart, double intervalEnd, object intervalOwner, int intervalTag) {
				start = intervalStart;
				end = intervalEnd;
				tag = intervalTag;
				owner = intervalOwner;
			}
		}

		/// <summary>
		/// A complete binary tree stored in an array of buckets: node i has children 2i+1 and 2i+2,
		/// and nodes from leafStart on are leaves. With 15 buckets, nodes 0 to 6 are inner and 7 to
		/// 14 are leaves.
		/// </summary>
		internal class IntervalTree : IIntervalTree {
			internal YList[] buckets;

			/// <summary>
			/// Head of a list of recycled cells chained through their Info fields; Remove pushes
			/// cells onto it and Insert takes them from it.
			/// </summary>
			internal ListCell freeCell;

			internal readonly double rangeStart;

			internal readonly double rangeEnd;

			internal readonly double rangeLength;

			internal readonly int leafStart;

			internal IntervalTree(double start, double end, int size) {
				buckets = new YList[size];
				for (int i = 0; i < buckets.Length; i++) {
					buckets[i] = new YList();
				}
				rangeStart = start;
				rangeEnd = end;
				rangeLength = end - start + 1d;
				leafStart = buckets.Length / 2;
			}

			public virtual void Insert(SweepInterval interval) {
				int index = 0;
				double low = rangeStart;
				double high = rangeEnd;
				// Goes left when the interval ends below mid and right when it starts above mid,
				// and stops at the first node whose mid it contains, or at a leaf.
				while (index < leafStart) {
					double mid = 0.5 * (high - low);
					if (interval.end < mid) {
						index = (index << 1) + 1;
						high = mid;
					}
					else {
						if (!(interval.start > mid)) {
							break;
						}
						index = (index << 1) + 2;
						low = mid;
					}
				}
				// Reuses a freed cell when one exists; its Info holds the next free cell, so that
				// value is saved before Info is overwritten.
				if (freeCell != null) {
					ListCell nextFree = (ListCell)freeCell.Info;
					freeCell.Info = interval;
					buckets[index].AddLastCell(freeCell);
					interval.cell = freeCell;
					freeCell = nextFree;
				}
				else {
					interval.cell = buckets[index].AddLast(interval);
				}
			}

			/// <summary>
			/// Retraces the path Insert took; the interval's bounds are readonly, so the same
			/// bucket is found, and the stored cell is removed and pushed onto the free list.
			/// </summary>
			public virtual void Remove(SweepInterval interval) {
				int index = 0;
				double low = rangeStart;
				double high = rangeEnd;
				while (index < leafStart) {
					double mid = 0.5 * (high - low);
					if (interval.end < mid) {
						index = (index << 1) + 1;
						high = mid;
					}
					else {
						if (!(interval.start > mid)) {
							break;
						}
						index = (index << 1) + 2;
						low = mid;
					}
				}
				buckets[index].RemoveCell(interval.cell);
				interval.cell.Info = freeCell;
				freeCell = interval.cell;
			}

			/// <summary>
			/// Intervals stored at an inner node contain that node's mid, because Insert stopped
			/// there. When the query also contains mid, all of them are reported without a test and
			/// both children are searched. Otherwise each stored interval is tested and only the
			/// side holding the query is searched. At a leaf, every stored interval is tested.
			/// </summary>
			internal virtual void QueryNode(SweepInterval interval, IIntersectionHandler handler, int index, double low, double high) {
				double mid = 0.5 * (high - low);
				object owner = interval.owner;
				if (index >= leafStart) {
					for (ListCell cell = buckets[index].FirstCell; cell != null; cell = cell.Succ()) {
						SweepInterval stored = (SweepInterval)cell.Info;
						if (stored.end >= interval.start && stored.start <= interval.end) {
							handler.CheckIntersection(owner, stored.owner);
						}
					}
					return;
				}
				if (interval.end < mid) {
					for (ListCell cell = buckets[index].FirstCell; cell != null; cell = cell.Succ()) {
						SweepInterval stored = (SweepInterval)cell.Info;
						if (stored.end >= interval.start && stored.start <= interval.end) {
							handler.CheckIntersection(owner, stored.owner);
						}
					}
					QueryNode(interval, handler, (index << 1) + 1, low, mid);
				}
				else if (interval.start > mid) {
					for (ListCell cell = buckets[index].FirstCell; cell != null; cell = cell.Succ()) {
						SweepInterval stored = (SweepInterval)cell.Info;
						if (stored.end >= interval.start && stored.start <= interval.end) {
							handler.CheckIntersection(owner, stored.owner);
						}
					}
					QueryNode(interval, handler, (index << 1) + 2, mid, high);
				}
				else {
					for (ListCell cell = buckets[index].FirstCell; cell != null; cell = cell.Succ()) {
						SweepInterval stored = (SweepInterval)cell.Info;
						handler.CheckIntersection(owner, stored.owner);
					}
					QueryNode(interval, handler, (index << 1) + 1, low, mid);
					QueryNode(interval, handler, (index << 1) + 2, mid, high);
				}
			}

			public virtual void Query(SweepInterval interval, IIntersectionHandler handler) {
				QueryNode(interval, handler, 0, rangeStart, rangeEnd);
			}
		}

		internal interface IIntervalTree {
			void Insert(SweepInterval interval);

			void Remove(SweepInterval interval);

			void Query(SweepInterval interval, IIntersectionHandler handler);
		}

		public interface IIntersectionHandler {
			void CheckIntersection(object first, object second);
		}

		/// <summary>
		/// This is the number of buckets in the tree, not its depth: 15 buckets form four levels.
		/// </summary>
		internal const int LevelCount = 15;

		public static void Intersect(YList objects, IIntersectionHandler iHandler) {
			SweepEvent[] events = CreateSweepEvents(objects);
			// The tree covers the y range of all boxes with nonnegative height.
			double minY = double.MaxValue;
			double maxY = double.MinValue;
			for (ListCell cell = objects.FirstCell; cell != null; cell = cell.Succ()) {
				YRectangle box = ((IPlaneObject)cell.Info).BoundingBox;
				double height = box.HeightValue;
				if (height >= 0d) {
					minY = Math.Min(minY, box.OriginY);
					maxY = Math.Max(maxY, box.OriginY + height);
				}
			}
			IIntervalTree tree = new IntervalTree(minY, maxY, LevelCount);
			for (int i = 0; i < events.Length; i++) {
				SweepEvent sweepEvent = events[i];
				switch (sweepEvent.GetKind()) {
				case EventKind.End:
					tree.Remove(sweepEvent.GetInterval());
					continue;
				// Query runs before Insert, so an object is never reported with itself.
				case EventKind.Start:
					break;
				default:
					continue;
				}
				tree.Query(sweepEvent.GetInterval(), iHandler);
				tree.Insert(sweepEvent.GetInterval());
			}
		}

		internal static SweepEvent[] CreateSweepEvents(YList objects) {
			YList events = new YList();
			ICursor cursor = objects.Cursor();
			while (cursor.Ok) {
				IPlaneObject planeObject = (IPlaneObject)cursor.Current;
				YRectangle box = planeObject.BoundingBox;
				double height = box.HeightValue;
				double width = box.WidthValue;
				// Boxes with negative width or height produce no events and are never reported.
				if (!(height < 0d) && !(width < 0d)) {
					SweepInterval interval = new SweepInterval(box.OriginY, box.OriginY + height, planeObject);
					SweepEvent startEvent = new SweepEvent(box.OriginX, EventKind.Start, interval);
					SweepEvent endEvent = new SweepEvent(box.OriginX + width, EventKind.End, interval);
					events.Add(startEvent);
					events.Add(endEvent);
				}
				cursor.Next();
			}
			SweepEvent[] array = new SweepEvent[events.Count];
			events.ToArray(array);
			// Example: a horizontal line from x=0 to 10 starts first and is still active when a
			// vertical line at x=5 starts, so the pair is reported if their y ranges meet.
			ArrayUtilities.SortArrayWithComparer(array, new SweepEventComparer());
			return array;
		}
	}
}
