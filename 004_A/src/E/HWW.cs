/*
 * Writes routed edges back into the layout graph. i(), also reached through the static E, first
 * resizes group nodes from their edges' points. It then builds a point list for each edge in byg
 * from the embedding's segments and stores that list on the edge.
 */
using System;

namespace E {
internal sealed partial class HWW {
	private Haj embedding;
	private Sk layoutGraph;
	private Had groupTree;

	public HWW(Haj haj, SW edges) {
		this.embedding = haj;
		this.layoutGraph = (Sk) this.embedding.d();
		this.groupTree = this.embedding.e();
		this.byg = edges;
	}

	public static void E(Haj haj, SW edges) {
		HWW router = new HWW(haj, edges);
		router.i();
	}

	public void i() {
		this.UpdateGroupNodes();
		this.ApplyEdgePaths();
	}

	private void ApplyEdgePaths() {
		SH cursor = this.byg.u();
		while (cursor.m) {
			SW chain = null;
			ai path = null;
			HZ edge = cursor.s;
			// The edge is re-added with gM when ga reports it missing, before any of its points
			// are set.
			if (!this.layoutGraph.ga(edge)) {
				this.layoutGraph.gM(edge);
			}
			// A chain from ED yields two parts, h() and B(), whose point lists are joined in that
			// order.
			chain = this.embedding.ED(edge);
			if (chain != null) {
				path = this.CreatePath(chain.h());
				path.P((Sv) this.CreatePath(chain.B()));
			} else {
				path = this.CreatePath(edge);
			}
			// P and R are passed to A and d. Then q and V are removed with HW, and the remaining
			// points are set with W.
			this.layoutGraph.A(edge, (Ha) path.P);
			this.layoutGraph.d(edge, (Ha) path.R);
			path.HW(path.q);
			path.HW(path.V);
			this.layoutGraph.W(edge, path);
			cursor.J();
		}
	}

	private ai CreatePath(HZ edge) {
		ai path = new ai();
		SW segments = null;
		// When JW yields an edge, its EE segments are used without those that Ew marks. Otherwise
		// the edge's own EE list is used, and a null list falls back to the edge alone.
		HZ original = this.embedding.JW(edge);
		if (original != null) {
			segments = this.embedding.EE(original);
			for (SH cursor = segments.u(); cursor.m; cursor.J()) {
				HZ segment = cursor.s;
				if (this.embedding.Ew(segment)) {
					segments.Remove(segment);
				}
			}
		} else {
			segments = this.embedding.EE(edge);
		}
		if (segments == null) {
			segments = new SW(edge);
		}
		SH segmentCursor = segments.u();
		segmentCursor.y();
		// The path is wg of the first segment, then each segment's wj points in order, then wM of
		// the last segment.
		path.Add(this.layoutGraph.wg(segmentCursor.s));
		for (; segmentCursor.m; segmentCursor.J()) {
			HZ segment = segmentCursor.s;
			path.P((Sv) this.layoutGraph.wj(segment));
		}
		segmentCursor.X();
		path.X(this.layoutGraph.wM(segmentCursor.s));
		return path;
	}

	private void UpdateGroupNodes() {
		HaX.D(new GroupBoundsUpdater(this), this.groupTree);
	}

	private sealed class GroupBoundsUpdater: HaI {
		private readonly HWW owner;

		public void JF(Hav group) {
			// Groups for which ix() or iw() is true keep their node unchanged.
			if (group.ix()) {
				return;
			}
			if (group.iw()) {
				return;
			}
			Hay groupItem = (Hay) group;
			SN groupNode = groupItem.a();
			this.owner.layoutGraph.gM(groupNode);
			// Points (2,5) and (8,1) give a size of 6 by 4 at location (2,1).
			double minX = Double.MaxValue;
			double maxX = Double.MinValue;
			double minY = Double.MaxValue;
			double maxY = Double.MinValue;
			for (SH edges = this.owner.embedding.Jk(groupNode).u(); edges.m; edges.J()) {
				HZ edge = edges.s;
				for (HT points = this.owner.layoutGraph.wN(edge).w(); points.m; points.J()) {
					double x = points.q.m;
					double y = points.q.t;
					if (x < minX) {
						minX = x;
					}
					if (x > maxX) {
						maxX = x;
					}
					if (y < minY) {
						minY = y;
					}
					if (y > maxY) {
						maxY = y;
					}
				}
			}
			this.owner.layoutGraph.n(groupNode, (maxX - minX), (maxY - minY));
			this.owner.layoutGraph.l(groupNode, minX, minY);
		}

		internal GroupBoundsUpdater(HWW owner) {
			this.owner = owner;
		}
	}
}
}
