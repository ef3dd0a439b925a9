/*
 * Adjusts node heat in a force-directed layout and supplies several stages and constraints for it.
 * eBD records, per node, the last two direction vectors and scales an adjustment by the cosine
 * between them. eBL, eBO and eBJ are graph stages: eBL assigns edge lengths, eBO shrinks non-fixed
 * nodes toward an ellipse, and eBJ lays out the contents of each fixed group inside that group's
 * bounds. eBv registers eBJ and an eBn feature with the layouter, and its eUI stage later calls
 * eBn.F to release what the feature holds. eUB is a rectangular boundary constraint, and eBS is
 * the per-node loop that applies constraints like it before setting heat.
 */
using System;

namespace K
{
	/// <summary>
	/// Heat calculator whose four factors weight the cosine between a node's last two directions,
	/// with one pair for a steady sign and one pair for a sign flip.
	/// </summary>
	internal sealed class eBD:eev
	{
		internal double I;
		
		internal double e;
		
		internal double B;

		internal double C;
		
		/// <summary>
		/// Maps each node to its own eMZ history; entries are created on first use by n and stay
		/// for the life of this instance.
		/// </summary>
		private Cg states = new CU();
		
		/// <summary>
		/// Defaults give e = 0.009, I = 0.039, C = 0.01 and B = 0.04, so steady motion changes heat
		/// about four times more than a sign flip.
		/// </summary>
		internal eBD():this(0.009000000000000001, (double) 0.039, (double) 0.01, (double) 0.04)
		{
		}
		
		/// <summary>
		/// The parameter order differs from field order: oscillatingPositive goes to e,
		/// steadyPositive to I, oscillatingNegative to C and steadyNegative to B.
		/// </summary>
		internal eBD(double oscillatingPositive, double steadyPositive, double oscillatingNegative, double steadyNegative)
		{
			C = oscillatingNegative;
			I = steadyPositive;
			e = oscillatingPositive;
			B = steadyNegative;
		}
		
		public double ME(eIR node, eIU state)
		{
			// Nodes with h9() equal to 1.0 get heat 0; eBO and eBS treat the same value as marking
			// a fixed node.
			if (node.h9() == 1.0)
			{
				return 0;
			}
			// F records a new direction in the node's history, so each ME call advances that
			// history by one step.
			double adjustment = F(node);
			double heat = node.h6() + adjustment;
			// The adjusted heat and 1.0 go through eBh.s, and Max keeps the result from going
			// below zero.
			return System.Math.Max((double) 0, eBh.s(heat, 1.0, 665, '˕'));
		}

		internal double F(eIR node)
		{
			eBD.eMZ history = n(node);
			history.a(node.h7());
			double current = history.e();
			double previous = history.c();
			// A non-negative product means the newest cosine has the same sign as the one before
			// it, or one of them is zero. Example: previous 0.8 and current 0.5 give 0.039 * 0.5 =
			// 0.0195; previous -0.2 and current 0.5 give 0.009 * 0.5 = 0.0045; a current cosine of
			// 0 takes the steady branch and returns B * 0 = 0.
			if (previous * current >= 0)
			{
				if (current > 0)
				{
					return (double) I * current;
				}
				else
				{
					return (double) B * current;
				}
			}
			else
			{
				if (current > 0)
				{
					return (double) e * current;
				}
				else
				{
					return (double) C * current;
				}
			}
		}
		
		/// <summary>
		/// Looks up the history with rh and, when none exists, creates one and stores it with P so
		/// later calls for the same node reuse it.
		/// </summary>
		internal eBD.eMZ n(eIR node)
		{
			eBD.eMZ history = (eBD.eMZ) this.states.rh(node);
			if (history == null)
			{
				history = new eBD.eMZ();
				this.states.P(node, history);
			}
			return history;
		}
		
		/// <summary>
		/// Two-slot history of direction vectors plus the cosine between them and the cosine from
		/// the step before.
		/// </summary>
		internal sealed class eMZ
		{
			public eIp b()
			{
				return previous;
			}
			
			public eIp d()
			{
				return current;
			}
			
			public double c()
			{
				return previousCosine;
			}
			
			/// <summary>
			/// Components are copied into the vectors this instance owns, so the caller's direction
			/// object is never kept; the old current becomes previous before the new values are
			/// written.
			/// </summary>
			public void a(eIp direction)
			{
				previous.ey(current.ex());
				previous.e0(current.ez());
				previous.e2(current.e1());
				current.ey(direction.ex());
				current.e0(direction.ez());
				current.e2(direction.e1());
				Update();
			}
			
			public double f()
			{
				return previousCosine;
			}
			
			/// <summary>
			/// previousCosine must be saved before cosine is recomputed, or F would compare the new
			/// cosine with itself.
			/// </summary>
			private void Update()
			{
				previousCosine = cosine;
				double currentLength = current.MQ();
				double previousLength = previous.MQ();
				// A zero-length vector has no direction, so the cosine is forced to 0 instead of
				// dividing by zero.
				if (currentLength == 0 || previousLength == 0)
				{
					cosine = 0;
					return ;
				}
				// Dot product over the product of the MQ() lengths, giving the cosine of the angle
				// between the two vectors. Example: (1,0,0) and (0,1,0) give 0; (1,0,0) and
				// (-2,0,0) give -2 / 2 = -1.
				cosine = (current.ex() * previous.ex() + current.ez() * previous.ez() + current.e1() * previous.e1()) / (currentLength * previousLength);
			}
			
			public double e()
			{
				return cosine;
			}
			
			private eIW current;
			
			private eIW previous;
			
			private double cosine = 0;
			
			private double previousCosine = 0;

        	public eMZ()
			{
				current = new eIZ();
				previous = new eIZ();
			}
		}
	}
}
namespace K
{
	
	/// <summary>
	/// Stage that sets a length on edges whose al() value is 0 or 50, preferring a positive
	/// per-edge value from the map registered under eID.I.
	/// </summary>
	internal sealed class eBL:eIM
	{
		private eID layouter;
		
		internal eBL(eID layouter)
		{
			this.layouter = layouter;
		}
		
		public void Nr(eIU state, eIa graphData)
		{
			Bg preferredLengths = graphData.@do().hP(eID.I);
			Ba cursor = graphData.@do().vH();
			while (cursor.b)
			{
				BM edge = cursor.t;
				eIa.egD edgeData = (eIa.egD) graphData.gM(edge);
				if (edgeData.al() == 0 || edgeData.al() == 50)
				{
					// Starts from layouter.q(), which is kept when no map exists or the edge's
					// entry is 0 or negative. Example: an entry of 80 replaces it, and an entry of
					// 0 does not.
					double length = layouter.q();
					if (preferredLengths != null)
					{
						int preferred = preferredLengths.t(edge);
						if (preferred > 0)
						{
							length = preferred;
						}
					}
					edgeData.a(length);
				}
				cursor.Q();
			}
		}
	}
}
namespace K
{
	
	/// <summary>
	/// Stage that scales the positions of non-fixed nodes toward a center so their corners fit
	/// within an ellipse given by its center and two radii.
	/// </summary>
	internal sealed class eBO:eIM
	{
		private double centerX;
		
		private double centerY;
		
		private double radiusX;
		
		private double radiusY;
		
		public eBO(double centerX, double centerY, double radiusX, double radiusY)
		{
			this.centerX = centerX;
			this.centerY = centerY;
			this.radiusX = radiusX;
			this.radiusY = radiusY;
		}
		
		public void Nr(eIU state, eIa graphData)
		{
			CQ graph = graphData.@do();
			CX hider = new CX(graph);
			Bt fixedNodes = new Bt();
			Bp cursor = graph.vS();
			while (cursor.b)
			{
				BW node = cursor.m;
				// Nodes with h9() equal to 1.0 are collected so they can be hidden. While hidden
				// they neither limit the scale nor get moved.
				if (graphData.gr(node).h9() == 1.0)
				{
					fixedNodes.Add(node);
				}
				cursor.Q();
			}
			
			hider.rg(fixedNodes);
			FitIntoEllipse(state, graphData);
			// Unhides the fixed nodes; this must run after FitIntoEllipse so they return at their
			// original positions.
			hider.n();
		}
		
		private void FitIntoEllipse(eIU state, eIa graphData)
		{
			// Starts at 1, meaning no scaling. Each corner of each node contributes a factor
			// through eBh.s, and the loop stops early once the scale reaches 0.
			double scale = 1.0;
			CQ graph = graphData.@do();
			Bp cursor = graph.vS();
			while (cursor.b)
			{
				eIR node = graphData.gN(cursor.m);
				double halfWidth = node.h5() * 0.5;
				double x = node.h1();
				double halfHeight = node.h4() * 0.5;
				double y = node.h2();
				scale = eBh.s(scale, B(centerX, centerY, radiusX, radiusY, x, y, halfWidth, halfHeight), 827, 'ͷ');
				scale = eBh.s(scale, B(centerX, centerY, radiusX, radiusY, x, y, - halfWidth, halfHeight), 721, 'ʝ');
				scale = eBh.s(scale, B(centerX, centerY, radiusX, radiusY, x, y, halfWidth, - halfHeight), 284, 'Ő');
				scale = eBh.s(scale, B(centerX, centerY, radiusX, radiusY, x, y, - halfWidth, - halfHeight), 272, 'Ŝ');
				if (scale == 0)
				{
					break;
				}
				cursor.Q();
			}

			// Only positions are scaled, not node sizes. Example: center (0,0) and scale 0.5 move
			// a node at (100,40) to (50,20).
			if (scale < 1)
			{
				Bp nodes = graph.vS();
				while (nodes.b)
				{
					eIa.egW nodeData = graphData.gr(nodes.m);
					double oldX = nodeData.h1();
					double oldY = nodeData.h2();
					double newX = centerX + (oldX - centerX) * scale;
					double newY = centerY + (oldY - centerY) * scale;
					nodeData.g(newX);
					nodeData.f(newY);
					nodes.Q();
				}
			}
		}
		
		/// <summary>
		/// Returns a scale factor for one node corner. Both points are first mapped into a space
		/// where the ellipse is the unit circle. Example: axes 100 and 50 with the corner at
		/// (60,30) from the center give 0.36 + 0.36 = 0.72, which is at most 1, so the result is 1.
		/// </summary>
		internal static double B(double ellipseX, double ellipseY, double axisX, double axisY, double nodeX, double nodeY, double offsetX, double offsetY)
		{
			double cornerX = nodeX + offsetX;
			double cornerY = nodeY + offsetY;
			double unitCornerX = (cornerX - ellipseX) / axisX;
			double unitCornerY = (cornerY - ellipseY) / axisY;
			if ((unitCornerX * unitCornerX + unitCornerY * unitCornerY) <= 1)
			{
				return 1;
			}
			double unitCenterX = (nodeX - ellipseX) / axisX;
			double unitCenterY = (nodeY - ellipseY) / axisY;
			double centerDistance = eCR.eaO.G(unitCenterX * unitCenterX + unitCenterY * unitCenterY, '\u0004', 108);
			double directionX = unitCornerX - unitCenterX;
			double directionY = unitCornerY - unitCenterY;
			// By construction start equals the unit-space node center and end equals the
			// unit-space corner, so the line tested runs through the node center and the corner.
			double startX = unitCornerX - directionX;
			double startY = unitCornerY - directionY;
			double endX = directionX + startX;
			double endY = directionY + startY;
			double radius = 1;
			double lengthSquared = startX * startX + startY * startY;
			double cross = directionX * endY - endX * directionY;
			// Determinant form of a line and circle intersection with radius 1. A negative
			// discriminant means no hit and the result is 0.
			double discriminant = radius * radius * lengthSquared - cross * cross;
			// Written as a negated test so a NaN discriminant also returns 0.
			if (!(discriminant >= 0))
			{
				return 0;
			}
			double root = eCR.eaO.G(discriminant, 'E', 45);
			double hitX = (cross * startY + startX * root) / lengthSquared;
			double hitY = (- cross * startX + startY * root) / lengthSquared;
			double deltaX = hitX - unitCornerX;
			// With radius 1 the -1 + radius terms cancel, leaving hitY - unitCornerY.
			double deltaY = - 1 + radius + hitY - unitCornerY;
			double distance = eCR.eaO.G(deltaX * deltaX + deltaY * deltaY, 'ť', 269);
			// The factor shrinks as the hit point gets farther from the corner, relative to the
			// node center's distance from the ellipse center. It is 0 when that distance is not
			// smaller.
			if (distance < centerDistance)
			{
				return (centerDistance - distance) / centerDistance;
			}
			else
			{
				return 0;
			}
		}
	}
	
}
namespace K
{
	
	/// <summary>
	/// Feature setup that registers eBJ and an eBn feature with the layouter, plus a stage that
	/// later calls the feature's F.
	/// </summary>
	internal sealed class eBv:eep
	{
		/// <summary>
		/// Data-provider key for the map that marks which group nodes are fixed; eBJ and eBn both
		/// read it.
		/// </summary>
		public static readonly System.Object I = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";
		
		public override void gO(eID layouter)
		{
			base.gO(layouter);
			B(layouter, typeof(eeX));
			layouter.i(new eBJ());
			eBn feature = new eBn(layouter);
			layouter.b(feature);
			// Registered with F rather than b, so eUI runs feature.F as a separate stage from the
			// feature itself.
			layouter.F(new eBv.eUI(feature));
		}

        private sealed class eUI:eIM
		{
			private readonly eBn feature;
			
			public eUI(eBn feature)
			{
				this.feature = feature;
			}
			
			public void Nr(eIU state, eIa graphData)
			{
				feature.F(graphData);
			}
		}
	}
}
namespace K
{

    /// <summary>
    /// Holds a node map and a stage that F hands back. Each is cleared after release so a second F
    /// call does nothing.
    /// </summary>
    internal sealed class eBn : eIM
    {
		private readonly eID layouter;
		
		private BR groupNodeMap;
		
		private eBn.eUe groupStage;
		
		internal eBn(eID layouter)
		{
			this.layouter = layouter;
		}

        private Bg GetFixedGroups(CQ graph)
		{
			// Falls back to CS.xd(true) when the graph has no provider under eBv.I.
			Bg fixedGroups = (Bg) graph.hP(eBv.I);
			if (fixedGroups == null)
			{
				fixedGroups = CS.xd(true);
			}
			return fixedGroups;
		}
		
		internal void  F(eIa graphData)
		{
			while (groupNodeMap != null)
			{
				// Returns the node map to the graph with UN, the same call eBJ.rc uses for the map
				// it gets from vD.
				graphData.@do().UN(groupNodeMap);
				groupNodeMap = null;
			}
			if (groupStage == null)
			{
				return ;
			}
			layouter.b(groupStage);
			groupStage = null;
		}
		
		/// <summary>
		/// Stage whose bE ignores the graph and always returns the provider given to its
		/// constructor.
		/// </summary>
		internal sealed class eUe:eBg
		{
			private Bg groups;
			
			internal static byte[] Pr;
			
			internal eUe(Bg groups)
			{
				this.groups = groups;
			}
			
			protected override Bg bE(CQ graph)
			{
				return groups;
			}
		}
		
		/// <summary>
		/// Rectangular boundary constraint: nodes deep inside are left to move freely, nodes in the
		/// margin band are pushed toward the inner area, and nodes outside get no constraint
		/// vector.
		/// </summary>
		internal sealed class eUB:eIX
		{
			private double margin = 50;
			
			private double width;

			private double height;
			
			private double left;
			
			private double top;
			
			private double centerX;
			
			private double centerY;
			
			/// <summary>
			/// All fields are still zero here, so the center is (0,0) and, with width 0, rr returns
			/// the result unchanged until t sets bounds.
			/// </summary>
			public eUB()
			{
				centerX = left + (double) width / 2;
				centerY = top + (double) height / 2;
			}

            public eUB(double newLeft, double newTop, double newWidth, double newHeight, double newMargin)
            {
				centerX = left + (double) width / 2;
				centerY = top + (double) height / 2;
				// t recomputes the center from the new bounds, replacing the values computed from
				// zero fields just above.
				t(newLeft, newTop, newWidth, newHeight);
				margin = newMargin;
			}
			
			public eIp rr(eIR node, eIU state, eIW result)
			{
				eIp position = node.h0();
				// A zero or negative width or height disables the constraint; the result comes
				// back as passed in.
				if (width <= 0)
				{
					return result;
				}
				
				if (!(height <= 0))
				{
					// Inner area is the rectangle shrunk by margin on every side. Example: width
					// 400 and margin 50 give innerWidth 300.
					double innerWidth = (double) (width - 2 * margin);
					double innerHeight = (double) (height - 2 * margin);
					double dx = (double) (position.ex() - centerX);
					double dy = (double) (position.ez() - centerY);
					// Positions beyond half the width or height from the center are outside the
					// rectangle; MI resets the result before it is returned.
					if (eBh.x(dx, 920, 'ϔ') > width / 2)
					{
						result.MI();
						return result;
					}
					if (eBh.x(dy, 274, 'Ş') > height / 2)
					{
						result.MI();
						return result;
					}
					if (eBh.x(dx, 676, '˨') <= innerWidth / 2 && eBh.x(dy, 1006, '\u03A2') <= innerHeight / 2)
					{
						result.rW((double) dx, dy, 0);
						result.Mf();
						return result;
					}
					double pushX = 0;
					double pushY = 0;
					// Margin band on the right. Example: width 400, margin 50 and dx 180 exceed
					// 150, so pushX is 200 - 180 = 20 and, if dy is within the inner band, the x
					// component is 20 / 50 = 0.4.
					if (dx > innerWidth / 2)
					{
						pushX = width / 2 - dx;
						if (eBh.x(dy, 999, 'Ϋ') <= innerHeight / 2)
						{
							result.rW((double) pushX / margin, 0, 0);
							return result;
						}
					}
					else if (dx < - innerWidth / 2)
					{
						pushX = - width / 2 - dx;
						if (eBh.x(dy, 41, 'e') <= innerHeight / 2)
						{
							result.rW((double) pushX / margin, 0, 0);
							return result;
						}
					}
					if (dy > innerHeight / 2)
					{
						pushY = height / 2 - dy;
						if (eBh.x(dx, 77, '\u0001') <= innerWidth / 2)
						{
							result.rW(0, pushY / margin, 0);
							return result;
						}
					}
					else if (dy < - innerHeight / 2)
					{
						pushY = - height / 2 - dy;
						if (eBh.x(dx, 477, 'Ƒ') <= innerWidth / 2)
						{
							result.rW(0, pushY / margin, 0);
							return result;
						}
					}
					// Reached only when both axes are in their margin bands. The distance measures
					// how deep the node lies into that corner region.
					double cornerX = (double) (margin - (double) eBh.x(pushX, 956, 'ϰ'));
					double cornerY = (double) (margin - eBh.x(pushY, 136, 'Ä'));
					double distance = eCR.eaO.G(cornerX * cornerX + cornerY * cornerY, '͜', 820);
					if (distance > margin)
					{
						result.MI();
						return result;
					}
					// The weight falls to 0 at distance equal to margin; the raw push, not the
					// push divided by margin, is returned with it.
					double weight = 1 - distance / margin;
					result.rW(pushX, pushY, 0);
					result.Mf();
					result.gE(weight);
					return result;
				}
				
				return result;
			}
			
			/// <summary>
			/// Sets all four bounds and recomputes both center coordinates, unlike the single-value
			/// setters below, each of which updates one center coordinate.
			/// </summary>
			public void t(double newLeft, double newTop, double newWidth, double newHeight)
			{
				left = newLeft;
				top = newTop;
				width = newWidth;
				height = newHeight;
				centerX = left + (double) width / 2;
				centerY = top + (double) height / 2;
			}
			
			public double e()
			{
				return margin;
			}
			
			public void d(double value)
			{
				margin = value;
			}
			
			public double b()
			{
				return height;
			}
			
			public void b(double value)
			{
				height = value;
				centerY = top + (double) value / 2;
			}
			
			public double c()
			{
				return width;
			}
			
			public void e(double value)
			{
				width = value;
				centerX = left + (double) value / 2;
			}
			
			public double a()
			{
				return left;
			}
			
			public void a(double value)
			{
				left = value;
				centerX = value + (double) width / 2;
			}
			
			public double d()
			{
				return top;
			}
			
			public void c(double value)
			{
				top = value;
				centerY = value + (double) height / 2;
			}
		}
	}
	
}
namespace K
{
	
	/// <summary>
	/// Stage that lays out the contents of each fixed group inside that group's own bounds, minus
	/// insets.
	/// </summary>
	internal sealed class eBJ:Cy
	{
		override public bool rX(CQ graph)
		{
			return true;
		}
		override public void rc(CQ graph)
		{
			// Runs the wrapped stage F first, when one is set, before the grouped work.
			if (F != null)
			{
				F.rc(graph);
			}
			Bg insetsProvider = (Bg) graph.hP(FU.C);
			Bg fixedGroups = (Bg) graph.hP(eBv.I);
			bool grouped = !QL.mN(graph);
			// Nothing is done for a graph without grouping or without a fixed-group provider.
			if (!grouped || fixedGroups == null)
			{
				return ;
			}
			BJ defaultInsets = new BJ((double) 5, (double) 5, (double) 5, (double) 5);
			QL grouping = new QL(graph);
			BR nodeToGroup = graph.vD();
			CR groupSet = new CR();
			Bt groupList = new Bt();
			for (Bp cursor = graph.vS(); cursor.b; cursor.Q())
			{
				BW node = cursor.m;
				// Fixed group nodes go into groupList once; groupSet.Add returns false for a
				// repeat.
				if (grouping.Z(node) && fixedGroups.u(node))
				{
					if (groupSet.Add(node))
					{
						groupList.Add(node);
					}
				}
				else
				{
					// Every other node, including non-fixed groups, is mapped to its nearest fixed
					// ancestor, or to grouping.b when the climb reaches it.
					BW ancestor = grouping.w(node);
					while ((object) ancestor != (object) grouping.b && !fixedGroups.u(ancestor))
					{
						ancestor = grouping.w(ancestor);
					}
					nodeToGroup.H(node, ancestor);
				}
			}
			
			gR subgraph = new gR(graph, nodeToGroup);
			for (Bp groups = groupList.p(); groups.b; groups.Q())
			{
				BW group = groups.m;
				subgraph.K(group);
				// Each side defaults to 5. Example: a group at (100,200) of size 300x150 gives
				// left 105, top 205, width 290 and height 140.
				BJ insets = defaultInsets;
				if (insetsProvider != null)
				{
					BJ customInsets = Bv.Hv(insetsProvider.H(group));
					if (customInsets != null)
					{
						insets = customInsets;
					}
				}
				double left = (double) graph.K(group) + insets.r;
				double top = (double) graph.i(group) + insets.c;
				double width = (double) graph.EV(group) - insets.r - insets.h;
				double height = graph.EE(group) - insets.c - insets.X;
				CX hider = new CX(graph);
				Bg selectedNodes = (Bg) graph.hP(eBX.bxd);
				// When a selection provider exists, every unselected node is hidden before Jh.S,
				// so only selected nodes are placed.
				if (selectedNodes != null)
				{
					for (Bp nodes = graph.vS(); nodes.b; nodes.Q())
					{
						BW other = nodes.m;
						if (!selectedNodes.u(other))
						{
							hider.rg(other);
						}
					}
				}
				Jh.S(graph, left, top, width, height);
				if (selectedNodes != null)
				{
					hider.n();
				}
			}
			
			// Restores the graph and releases the node map and grouping, in that order, after all
			// groups have been placed.
			subgraph.G();
			graph.UN(nodeToGroup);
			grouping.j();
		}

        /// <summary>
        /// The result can only be type.MakeArrayType(), typeof(QC.aX) or null. Which one it is
        /// depends on first, second, a round counter and entries of shared arrays.
        /// </summary>
        internal static System.Type I<T0>(T0 type, char first, int second) where T0 : System.Type
		{
            System.Reflection.IReflect result = default(System.Reflection.IReflect);
			int round, left, right, state;
			char[] primary = WQ.PG;
			char[] secondary = eav.rd;
			byte[] bytes = Wv.Pq;
			round = 0;
			state = primary[141] - 34383;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 5:
						state = 1;
						continue;
					
					case 1:
						int next;
						switch ((second ^ first) - 28 ^ round)
						{
							case 0:
								next = 3;
								break;
							
							default:
								next = secondary[293] - 43542;
								break;
						}
						state = next;
						continue;
					
					case 2:
					case 10:
						return (System.Type) result;
					
					case 3:
					case 9:
						result = type.MakeArrayType();
						state = bytes[99] - 77;
						continue;
					
					case 4:
						result = typeof(QC.aX);
						state = 8;
						continue;
					
					case 6:
						round = 0;
						state = primary[141] - 34383;
						continue;
					
					case 8:
						round++;
						left = 3412;
						right = 637;
						// 3412 / 4 - 637 is 216, so this test is false and case 8 always moves to
						// state 10, which returns.
						if (853 < left / 4 - right)
						{
							state = 1;
						}
						else
						{
							state = 10;
						}
						continue;
					
					default:
						state = 6;
						continue;
				}
			}
		}

        /// <summary>
        /// The result can only be node.InnerText or null, the two values cases 6 and 5 assign.
        /// Which one, and when the loop ends, depends on first, second, the round counter and
        /// entries of shared arrays.
        /// </summary>
        internal static string H<T0>(T0 node, char first, short second) where T0 : System.Xml.XmlNode
		{
            System.IComparable result = default(System.IComparable);
			int left = 0, right = 0;
			int round, state;
			byte[] bytes = Xe.PC;
			char[] primary = eQy.PM;
			char[] secondary = eav.rd;
			round = 0;
			state = 0;
			while (true)
			{
				switch (state)
				{
					case 0:
						int next;
						switch ((second ^ first) - 73 ^ round)
						{
							case 0:
								next = 6;
								break;
							
							default:
								next = 5;
								break;
						}
						state = next;
						continue;
					
					case 1:
					case 7:
						round = 0;
						state = 0;
						continue;
					
					case 2:
					case 6:
						result = node.InnerText;
						state = 10;
						continue;
					
					case 4:
						state = secondary[415] - 22499;
						continue;
					
					case 5:
						result = null;
						state = 10;
						continue;
					
					case 8:
						return (string) result;
					
					case 9:
						if (827 < left / 4 - right)
						{
							state = 0;
						}
						else
						{
							state = primary[453] - 65338;
						}
						continue;
					
					case 10:
						round++;
						left = 3308;
						right = 162;
						if (827 < left / 4 - right)
						{
							state = 0;
						}
						else
						{
							state = primary[453] - 65338;
						}
						continue;
					
					default:
						state = bytes[17] - 235;
						continue;
				}
			}
        }
    }
}
namespace K
{
    /// <summary>
    /// Per-pass node loop: constraints, heat and force for each non-fixed node, plus a shuffle of
    /// the visiting order.
    /// </summary>
    internal sealed class eBS : een
    {
        private BW[] nodes;

        /// <summary>
        /// Value of graphData.de() when the node array was collected; a different value makes bL
        /// collect the array again.
        /// </summary>
        private int stamp;

        private int stride;

        private eIW force;

        private eIW constraintForce;

        /// <summary>
        /// Used in the randomized rule only: a swap happens when heat exceeds limit * (2 -
        /// threshold), for example 1.75 with limit 1 and the default 0.25.
        /// </summary>
        private double threshold = 0.25;

        private bool randomized;

        internal eBS() : this(false)
        {
        }

        internal eBS(bool randomized)
        {
            force = new eIZ();
            constraintForce = new eIZ();
            this.randomized = randomized;
        }

        public double b()
        {
            return threshold;
        }

        public void a(double value)
        {
            threshold = value;
        }

        public bool a()
        {
            return randomized;
        }

        public void a(bool value)
        {
            randomized = value;
        }

        /// <summary>
        /// Setting stamp to -1 and nodes to null forces bL to collect the nodes again on its next
        /// call.
        /// </summary>
        public override void XN()
        {
            nodes = null;
            stamp = - 1;
        }

        public override void bL(eIU state)
        {
            eIa graphData = state.w();
            if (nodes == null || stamp != graphData.de())
            {
                nodes = CollectNodes(graphData);
            }
            for (int i = 0; i < nodes.Length; i++)
            {
                eIa.egW nodeData = graphData.gr(nodes[i]);
                if (nodeData.h9() == 1.0)
                {
                    // Fixed nodes still get t() and a heat value but skip constraints, force and
                    // reordering.
                    nodeData.t();
                    nodeData.e(bwm.ME(nodeData, state));
                }
                else
                {
                    w(nodeData, state);
                    Reorder(i, nodeData, state);
                }
            }
        }

        private void  Reorder(int index, eIR  node, eIU state)
		{
			double limit = state.d().dp();
			double heat = node.h6();
			if (randomized)
			{
				if (heat > limit * (2 - threshold))
				{
					// Example: stride 11 and 20 nodes move the node at index 5 to slot 17.
					Swap(index, (index + stride + 1) % nodes.Length);
				}
				if (nodes.Length > 2 && state.j().y(0, 2) == 1)
				{
					// Each slot comes from its own y call; Swap ignores the case where both draws
					// land on the same slot.
					Swap(state.j().y(index + 1, index + stride) % nodes.Length, state.j().y(index + 1, index + stride) % nodes.Length);
				}
			}
			else
			{
				// Without randomization the slot to swap with comes from state.j().YY(index + 1).
				Swap(index, state.j().YY(index + 1));
			}
		}
		
		protected void  w(eIa.egW nodeData, eIU state)
		{
			nodeData.t();
			for (int i = 0; i < g.w; i++)
			{
				eIX constraint = (eIX) g.v(i);
                // Each constraint gets a freshly reset vector, so one constraint's output cannot
                // leak into the next.
                constraintForce.MI();
				a(nodeData);
				nodeData.d(constraint.rr(nodeData, state, constraintForce));
				a(constraint);
			}
			// Heat is set after all constraints have been applied, then the force vector is reset
			// and filled by bwl.rv.
			nodeData.e(bwm.ME(nodeData, state));
			force.MI();
			bwl.rv(nodeData, state, force);
		}

        protected void a(eIa.egW nodeData)
        {
        }

        protected void a(eIX constraint)
        {
        }

        private BW[] CollectNodes(eIa graphData)
        {
            stamp = graphData.de();
            // stride is one third of the graph's A plus one, so it is at least 1.
            stride = ((zaldaNia.jalsaTro.Algorithms.Graph) graphData.@do()).A / 3 + 1;
            return graphData.@do().vW();
        }

        private void Swap(int first, int second)
        {
            if (first != second)
            {
                BW swapped = nodes[second];
                nodes[second] = nodes[first];
                nodes[first] = swapped;
            }
        }
    }
}
