/*
 * Counts how often each port candidate of a node has been used, and keeps axis-aligned boxes that
 * a path builder is moved along one coordinate at a time. NodePortsInfo is fetched per node
 * through GetInstance, which builds it on first request from the node's candidate set. AddUsage
 * raises a port's count, and the two candidate queries split the candidate set by comparing that
 * count with each candidate's p.l. RoutingBounds keeps a list of complete RoutingBound boxes, and
 * each MoveTo call sets one coordinate of pathBuilder to an edge of a chosen box while keeping the
 * other. RoutingTarget and RoutingBlocker fill that list in their constructors.
 */
namespace b
{
	using System;
	internal sealed class NodePortsInfo
	{
		// data provider key under which the port usage information of a node is stored.
		internal static readonly object NodePortsInfoDpKey = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";
		/// <summary>
		/// Per-port counts written by AddUsage and read by both candidate queries; a port with no
		/// entry is treated as unused.
		/// </summary>
		private readonly Rx usageCounts;
		private LR candidateSet;
		private NodePortsInfo(LR c)
		{
			candidateSet = c;
			usageCounts = new Rz();
		}
		
		/// <summary>
		/// Returns the instance stored under NodePortsInfoDpKey in node.w, or builds one from the
		/// candidate set stored under LR.la, and returns null when neither yields anything. If
		/// there is no provider under the key, every call builds a new instance and keeps none, so
		/// usage added to one is not seen by later calls.
		/// </summary>
		public static NodePortsInfo GetInstance(RL node)
		{
			Rh infoProvider = (Rh) node.w.yT(NodePortsInfoDpKey);
			NodePortsInfo info = infoProvider != null ? (NodePortsInfo) ((Yx) infoProvider).j(node) : null;
			if (info == null)
			{
				// node ports info is initialized lazily
				Yx candidateSetProvider = node.w.yT(LR.la);
				if (candidateSetProvider != null)
				{
					LR nodeCandidateSet = (LR) candidateSetProvider.j(node);
					if (nodeCandidateSet != null)
					{
						info = new NodePortsInfo(nodeCandidateSet);
						// Write the new instance back through the same provider that the lookup
						// above reads from.
						if (infoProvider != null)
						{
							((bY) infoProvider).j(node, info);
						}
					}
				}
			}
			
			return info;
		}
		
		/// <summary>
		/// the port candidates that are used fewer times than their number of allowed connections.
		/// </summary>
		public RG GetAvailableCandidates()
		{
			Rt ret = new Rt();
			if (candidateSet != null)
			{
				for (Rk ob = candidateSet.C; ob.H; )
				{
					LR.SI p = (LR.SI) ob.M();
					Lb port = p.C;
					int? count = (int?)usageCounts.yv(port);
					// A port without a count is available; otherwise it stays available only while
					// p.l exceeds what RO.HI yields for its count, e.g. with p.l of 2 a result of
					// 1 keeps it available and a result of 2 does not.
					if (!count.HasValue || p.l > RO.HI(count))
					{
						ret.Add(port);
					}
				}
			}
			
			return ret;
		}
		
		/// <summary>
		/// the port candidates that are used at least as often as their number of allowed connections.
		/// </summary>
		public RG GetSaturatedCandidates()
		{
			Rt ret = new Rt();
			if (candidateSet != null)
			{
				for (Rk ob = candidateSet.C; ob.H; )
				{
					LR.SI p = (LR.SI) ob.M();
					Lb port = p.C;
					int? count = (int?)usageCounts.yv(port);
					// This is the negation of the test in GetAvailableCandidates, so a port
					// without a count is never reported here.
					if (count.HasValue && p.l <= RO.HI(count))
					{
						ret.Add(port);
					}
				}
			}
			
			return ret;
		}
		
		public void AddUsage(Lb c)
		{
			// When yn reports an entry for the port, the value RO.HI derives from it plus one is
			// written back; otherwise the count starts at 1.
			if (usageCounts.yn(c))
			{
				int? count = (int?)usageCounts.yv(c);
				usageCounts.U(c, RO.HI(count) + 1);
			}
			else
			{
				usageCounts.U(c, 1);
			}
		}
	}
	/// <summary>
	/// Boxes keep their insertion order, and the indices passed to GetBound and the Move methods
	/// refer to that order.
	/// </summary>
	internal abstract class RoutingBounds
	{
		/// <summary>
		/// the routing bounds.
		/// </summary>
		protected RG bounds;
		/// <summary>
		/// the path builder that is moved along the routing bounds.
		/// </summary>
		protected YGn pathBuilder;
		
		protected RoutingBounds(YGn c)
		{
			bounds = new Rt();
			pathBuilder = c;
		}
		
		/// <summary>
		/// A box without a first point is rejected, since every edge getter reads firstPoint.D or
		/// firstPoint.i and would throw on null.
		/// </summary>
		internal virtual void AddBound(RoutingBound c)
		{
			if (!c.IsComplete())
			{
				throw new ArgumentException("RoutingBound is not complete " + c);
			}
			bounds.Add(c);
		}
		
		internal virtual RoutingBound GetBound(int c)
		{
			return (RoutingBound) bounds.f(c);
		}
		
		/// <summary>
		/// With d set, an enlarged copy with a margin of 20 on every side is returned and the
		/// stored box is left unchanged. Enlarge replaces the margin rather than adding to it, so a
		/// box that already has a margin still ends up at 20.
		/// </summary>
		private RoutingBound GetBound(int c, bool d)
		{
			RoutingBound stejv = GetBound(c);
			if (d)
			{
				// ensure some space between the probably ongoing path determination and the just determined
				// routing boundary.
				stejv = stejv.Enlarge(20d);
			}
			return stejv;
		}
		
		internal virtual int BoundCount()
		{
			return bounds.C;
		}
		
		/// <summary>
		/// The values are the box's min Y, then the current Y and X, e.g. a box spanning Y 0 to 40
		/// with pathBuilder at (5, 30) gives 0, 30 and 5.
		/// </summary>
		public virtual YU GetSegmentFromMinY(int c)
		{
			return CreateSegmentFromMinY(GetBound(c));
		}
		
		private YU CreateSegmentFromMinY(RoutingBound c)
		{
			return new YU(c.GetMinY(), GetCurrentY(), GetCurrentX());
		}
		
		/// <summary>
		/// Runs from the current Y to the box's max Y instead; the box above gives 30, 40 and 5.
		/// </summary>
		public virtual YU GetSegmentToMaxY(int c)
		{
			return CreateSegmentToMaxY(GetBound(c));
		}
		
		private YU CreateSegmentToMaxY(RoutingBound c)
		{
			return new YU(GetCurrentY(), c.GetMaxY(), GetCurrentX());
		}
		
		internal virtual void MoveToMaxX(int c)
		{
			MoveToMaxX(GetBound(c, false));
		}
		
		internal virtual void MoveToMaxX(int c, bool d)
		{
			MoveToMaxX(GetBound(c, d));
		}
		
		internal virtual void MoveToMaxX(RoutingBound c)
		{
			MoveToX(c.GetMaxX());
		}
		
		internal virtual void MoveToMinX(int c)
		{
			MoveToMinX(GetBound(c, false));
		}
		
		internal virtual void MoveToMinX(int c, bool d)
		{
			MoveToMinX(GetBound(c, d));
		}
		
		internal virtual void MoveToMinX(RoutingBound c)
		{
			MoveToX(c.GetMinX());
		}
		
		internal virtual void MoveToMinY(int c)
		{
			MoveToMinY(GetBound(c, false));
		}
		
		internal virtual void MoveToMinY(int c, bool d)
		{
			MoveToMinY(GetBound(c, d));
		}
		
		internal virtual void MoveToMinY(RoutingBound c)
		{
			MoveToY(c.GetMinY());
		}
		
		internal virtual void MoveToMaxY(int c)
		{
			MoveToMaxY(GetBound(c, false));
		}
		
		internal virtual void MoveToMaxY(int c, bool d)
		{
			MoveToMaxY(GetBound(c, d));
		}
		
		internal virtual void MoveToMaxY(RoutingBound c)
		{
			MoveToY(c.GetMaxY());
		}
		
		/// <summary>
		/// Only Y changes; X is reread from pathBuilder, so a move along Y keeps the current X.
		/// </summary>
		private void MoveToY(double c)
		{
			pathBuilder.m(GetCurrentX(), c);
		}
		
		private void MoveToX(double c)
		{
			pathBuilder.m(c, GetCurrentY());
		}
		
		protected virtual double GetCurrentX()
		{
			return pathBuilder.H();
		}
		
		protected virtual double GetCurrentY()
		{
			return pathBuilder.Q();
		}
		//~ Inner Classes ------------------------------------------------------
		
		/// <summary>
		/// the bounding box of up to two points, optionally enlarged by a margin.
		/// </summary>
		internal sealed class RoutingBound
		{
			/// <summary>
			/// The two points are opposite corners in either order; the getters take the min and
			/// max per axis.
			/// </summary>
			private Yb firstPoint;
			private Yb secondPoint;
			private double margin;
			
			internal RoutingBound() : base()
			{
			}
			
			/// <summary>
			/// Copies the points of c and sets the margin to d, dropping any margin c had.
			/// </summary>
			internal RoutingBound(RoutingBound c, double d) : base()
			{
				margin = d;
				firstPoint = c.firstPoint;
				secondPoint = c.secondPoint;
			}
			
			internal RoutingBound(Yb c)
			{
				firstPoint = c;
			}
			
			/// <summary>
			/// Fills the first empty slot. A point equal to the first is ignored, but a third
			/// point, even one equal to the second, throws.
			/// </summary>
			internal void AddPoint(Yb c)
			{
				if (firstPoint == null)
				{
					firstPoint = c;
				}
				else if (firstPoint.Equals(c))
				{
				return ;
				}
				else if (secondPoint != null)
				{
					throw new System.InvalidOperationException("RoutingBound still has two points assigned");
				}
				else
				{
					secondPoint = c;
				}
			}
			
			internal RoutingBound Enlarge(double c)
			{
				return new RoutingBound(this, c);
			}
			
			internal bool IsComplete()
			{
				return firstPoint != null;
			}
			
			internal double GetMargin()
			{
				return margin;
			}
			
			internal double GetWidth()
			{
				return GetMaxX() - GetMinX();
			}
			
			/// <summary>
			/// With one point the box shrinks to that point plus margin, e.g. x 10 with margin 20
			/// gives 30 here, -10 from GetMinX and a width of 40. Points at x 10 and x 30 with
			/// margin 20 give 50, -10 and a width of 60.
			/// </summary>
			internal double GetMaxX()
			{
				if (secondPoint == null)
				{
					return firstPoint.D + margin;
				}
				else
				{
					return Math.Max(firstPoint.D + margin, secondPoint.D + margin);
				}
			}
			
			internal double GetMinX()
			{
				if (secondPoint == null)
				{
					return firstPoint.D - margin;
				}
				else
				{
					return Math.Min(firstPoint.D - margin, secondPoint.D - margin);
				}
			}
			
			internal double GetHeight()
			{
				return GetMaxY() - GetMinY();
			}
			
			internal double GetMaxY()
			{
				if (secondPoint == null)
				{
					return firstPoint.i + margin;
				}
				else
				{
					return Math.Max(firstPoint.i + margin, secondPoint.i + margin);
				}
			}
			
			internal double GetMinY()
			{
				if (secondPoint == null)
				{
					return firstPoint.i - margin;
				}
				else
				{
					return Math.Min(firstPoint.i - margin, secondPoint.i - margin);
				}
			}
			
			internal Yb GetSecondPoint()
			{
				return secondPoint;
			}
			
			internal Yb GetFirstPoint()
			{
				return firstPoint;
			}
			
			/// <summary>
			/// Only the two points are compared and margin is ignored, so an enlarged copy equals
			/// the box it came from. GetHashCode also leaves margin out, which keeps the two
			/// consistent.
			/// </summary>
			public override bool Equals(System.Object c)
			{
				if (this == c)
					return true;
				if (c == null || GetType() != c.GetType())
					return false;
				
				RoutingBound d = (RoutingBound) c;
				
				if (firstPoint != null?!firstPoint.Equals(d.firstPoint):d.firstPoint != null)
					return false;
				if (secondPoint != null?!secondPoint.Equals(d.secondPoint):d.secondPoint != null)
					return false;
				
				return true;
			}
			
			public override int GetHashCode()
			{
				int c = firstPoint != null?firstPoint.GetHashCode():0;
				c = 29 * c + (secondPoint != null?secondPoint.GetHashCode():0);
				return c;
			}
			
			public override System.String ToString()
			{
				return "RoutingBound{" + "point0=" + firstPoint + ", point1=" + secondPoint + " | width=" + GetWidth() + ", height=" + GetHeight() + '}';
			}
		}
		
		/// <summary>
		/// represents the routing target of a path.
		/// </summary>
		internal sealed class RoutingTarget:RoutingBounds
		{
			private Yb target;
			private LV portCandidate;
			private bool appended;
			
			/// <summary>
			/// The single bound is a zero-margin box at a copy of target, so its width and height
			/// are 0.
			/// </summary>
			internal RoutingTarget(YGC.Fbk c, RW d, Yh e, YGn h) : base(h)
			{
				portCandidate = d.yh(e);
				portCandidate.bW();
				target = YGC.H(c, d.lY(e));
				RoutingBound stej = new RoutingBound();
				stej.AddPoint(new Yb(target.D, target.i));
				AddBound(stej);
			}
			
			internal Yb GetTarget()
			{
				return target;
			}
			
			/// <summary>
			/// assigns the port candidate of the target to the path builder.
			/// </summary>
			internal void AppendTargetCandidate()
			{
				// The flag lets the candidate be assigned only once per target; a second call
				// throws.
				if (appended)
				{
					throw new System.InvalidOperationException("TargetPoints already have beend appended");
				}
				
				pathBuilder.RV();
				pathBuilder.RQ().H(portCandidate);
				appended = true;
			}
			public void MoveToTarget()
			{
				pathBuilder.m(target.D, target.i);
			}
			/// <summary>
			/// The move comes before the candidate is assigned, so a second call still moves
			/// pathBuilder before AppendTargetCandidate throws.
			/// </summary>
			public void AppendTarget()
			{
				MoveToTarget();
				AppendTargetCandidate();
				pathBuilder.Rd();
				pathBuilder.RV();
			}
		}
		
		/// <summary>
		/// represents a blocker.
		/// </summary>
		internal sealed class RoutingBlocker:RoutingBounds
		{
			internal RoutingBlocker() : base(null)
			{
			}
			
			/// <summary>
			/// Bound 0 comes from c and bound 1 from d, each spanned by the points (Rg, Rw) and
			/// (Ri, t); only d becomes pathBuilder.
			/// </summary>
			internal RoutingBlocker(YGn c, YGn d) : base(d)
			{
				RoutingBound stej = new RoutingBound();
				stej.AddPoint(new Yb(c.Rg(), c.Rw()));
				stej.AddPoint(new Yb(c.Ri(), c.t()));
				AddBound(stej);
				
				stej = new RoutingBound();
				stej.AddPoint(new Yb(d.Rg(), d.Rw()));
				stej.AddPoint(new Yb(d.Ri(), d.t()));
				AddBound(stej);
			}
		}
	}
}
