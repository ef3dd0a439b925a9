using System;
using A.B;
using A.D;
using A.H;
using A.I;

namespace A
{
	/// <summary>
	/// Provides special layout information for this graph type. 
	/// This information is typically accessed from graph drawing algorithms.
	/// </summary>
	public abstract class JCR : zaldaNia.jalsaTro.Algorithms.Graph, VCR
	{
		protected abstract override IXR.XXR TR();
		public abstract JGR ZL(VAR node);
		public abstract SGR ZL(OXR edge);
		public abstract IGR[] QL(VAR node);
		public abstract YGR[] QL(OXR edge);
		public abstract VAR YL(IGR label);
		public abstract OXR YL(YGR label);

		/// <summary>
		/// Constructs an empty graph.
		/// </summary>
		public JCR() : base()
		{
		}

		/// <summary>
		/// Constructs a graph from another graph.
		/// </summary>
		/// <param name="graph">the graph to copy</param>
		public JCR(JCR graph) : this(graph, (ZY) graph.CA()) {
		}

		/// <summary>
		/// Constructs a graph from another graph.
		/// The structure of the other graph is preserved.
		/// </summary>
		/// <param name="graph">the graph to copy</param>
		/// <param name="nodes">the enumerator providing the nodes that should be copied.</param>
		public JCR(JCR graph, ZY nodes) : base(graph, nodes)
		{
		}

		/// <summary>
		/// Returns the node realizer of the given node.
		/// </summary>
		public virtual JGR KL(Object node) {
			return ZL((VAR) node);
		}

		/// <summary>
		/// Returns the edge realizer of the given edge.
		/// </summary>
		public virtual SGR CL(Object edge) {
			return ZL((OXR) edge);
		}

		/// <summary>
		/// Returns the labels of the given node.
		/// </summary>
		public virtual IGR[] GL(Object node) {
			return QL((VAR) node);
		}

		/// <summary>
		/// Returns the labels of the given edge.
		/// </summary>
		public virtual YGR[] FL(Object edge) {
			return QL((OXR) edge);
		}

		/// <summary>
		/// Convenience method for retrieving the x-coordinate of the center of a node.
		/// </summary>
		public virtual double PL(VAR node) {
			JGR realizer = ZL(node);
			// The centre is the left edge plus half the width. A node at x 10 with width 40 has
			// its centre at 30. Port offsets and edge paths are resolved against this centre.
			return realizer.W + realizer.I / 2.0;
		}

		/// <summary>
		/// Convenience method for retrieving the y-coordinate of the center of a node.
		/// </summary>
		public virtual double BL(VAR node) {
			JGR realizer = ZL(node);
			// The same rule applies on the vertical axis: top 20 and height 30 give a centre y of
			// 35.
			return realizer.M + realizer.V / 2.0;
		}

		/// <summary>
		/// Convenience method for retrieving the center position of a node.
		/// </summary>
		public virtual IP EL(VAR node) {
			return new IP(PL(node), BL(node));
		}

		/// <summary>
		/// Convenience method for retrieving the x-coordinate of a node.
		/// </summary>
		public virtual double HL(VAR node) {
			return ZL(node).W;
		}

		/// <summary>
		/// Convenience method for retrieving the y-coordinate of a node.
		/// </summary>
		public virtual double NL(VAR node) {
			return ZL(node).M;
		}

		/// <summary>
		/// Convenience method for retrieving the upper left corner position of a node.
		/// </summary>
		public virtual IP XS(VAR node) {
			JGR realizer = ZL(node);
			return new IP(realizer.W, realizer.M);
		}

		/// <summary>
		/// Convenience method for retrieving the width of a node.
		/// </summary>
		public virtual double RS(VAR node) {
			return ZL(node).I;
		}

		/// <summary>
		/// Convenience method for retrieving the height of a node.
		/// </summary>
		public virtual double AS(VAR node) {
			return ZL(node).V;
		}

		/// <summary>
		/// Convenience method for retrieving the dimensions of a node.
		/// </summary>
		public virtual WP LS(VAR node) {
			return new WP(RS(node), AS(node));
		}

		/// <summary>
		/// Convenience method for retrieving the layout of a node.
		/// </summary>
		public virtual OP SS(VAR node) {
			return new OP(XS(node), LS(node));
		}

		/// <summary>
		/// Convenience method for setting the position of a node.
		/// The node is centered at position (x,y).
		/// </summary>
		public virtual void US(VAR node, IP center) {
			US(node, center.U, center.W);
		}

		/// <summary>
		/// Convenience method for setting the position of a node.
		/// The node is centered at position (x,y).
		/// </summary>
		public virtual void US(VAR node, double x, double y) {
			JGR realizer = ZL(node);
			// The centre is converted back to the upper left corner using the current size, so any
			// size change must come first. Centring a 40 by 30 node at (30, 35) puts its corner at
			// (10, 20).
			realizer.J(x - realizer.I / 2.0, y - realizer.V / 2.0);
		}

		/// <summary>
		/// Convenience method for setting the size of a node.
		/// </summary>
		public virtual void WS(VAR node, double width, double height) {
			ZL(node).T(width, height);
		}

		/// <summary>
		/// Convenience method for setting the size of a node.
		/// </summary>
		public virtual void WS(VAR node, WP size) {
			WS(node, size.YR, size.PR);
		}

		/// <summary>
		/// Convenience method for setting the upper left position of a node.
		/// </summary>
		public virtual void MS(VAR node, double x, double y) {
			ZL(node).J(x, y);
		}

		/// <summary>
		/// Convenience method for setting the upper left position of a node.
		/// </summary>
		public virtual void MS(VAR node, IP location) {
			MS(node, location.U, location.W);
		}

		/// <summary>
		/// Convenience method for changing the position of a node.
		/// </summary>
		public virtual void IS(VAR node, double dx, double dy) {
			JGR realizer = ZL(node);
			// This moves the corner by an offset from where it is now and leaves the size
			// unchanged.
			realizer.J(realizer.W + dx, realizer.M + dy);
		}

		/// <summary>
		/// Convenience method for retrieving the bend positions of an edge.
		/// </summary>
		public virtual TP VS(OXR edge) {
			SGR realizer = ZL(edge);
			KRA points = new KRA(realizer.U());
			int index = 0;
			// Bends are copied in index order from 0 to U() - 1, so the result follows the edge
			// from the source side to the target side.
			while (index < realizer.U()) {
				points.K(realizer.W(index));
				index++;
			}
			return new TP(points);
		}

		/// <summary>
		/// Convenience method for retrieving the bend positions of an edge.
		/// </summary>
		public virtual FXR JS(OXR edge) {
			SGR realizer = ZL(edge);
			FXR points = new FXR();
			int index = 0;
			while (index < realizer.U()) {
				points.K(realizer.W(index));
				index++;
			}
			return points;
		}

		/// <summary>
		/// Convenience method for retrieving the complete list of points that comprise
		/// the path of the given edge. This list contains the start and end point of the edge
		/// in addition to its bend points.
		/// </summary>
		public virtual TP TS(OXR edge) {
			KRA points = new KRA();
			// The end points are absolute port positions rather than the stored offsets, so the
			// list can be used directly as drawing coordinates.
			points.K(YS(edge));
			ZY bends = VS(edge).U();
			while (bends.Q) {
				points.K(bends.AR);
				bends.P();
			}
			points.K(PS(edge));
			return new TP(points);
		}

		/// <summary>
		/// Convenience method for retrieving the complete list of points that comprise
		/// the path of the given edge. This list contains the start and end point of the edge
		/// in addition to its bend points.
		/// </summary>
		public virtual FXR OS(OXR edge) {
			FXR points = new FXR();
			points.K(YS(edge));
			ZY bends = VS(edge).U();
			while (bends.Q) {
				points.K(bends.AR);
				bends.P();
			}
			points.K(PS(edge));
			return points;
		}

		/// <summary>
		/// Convenience method for setting the complete list of points that comprise
		/// the path of the given edge. This list contains the start and end point of the edge
		/// in addition to its bend points. This method is a generalization of
		/// <see cref="GS(OXR, IP, IP)"/>.
		/// The list must contain at least two points.
		/// </summary>
		public virtual void KS(OXR edge, TP path) {
			SGR realizer = ZL(edge);
			realizer.V();
			AP cursor = path.U();
			IP point = cursor.SR;
			// The source port is set from the first point before any bend is appended, and the
			// target port is set from the last point after the loop. Every point between them
			// becomes a bend, in list order. Ports are stored relative to the current end-node
			// centres, so the nodes should be placed before this call.
			BS(edge, point);
			IP last = path.I;
			cursor.P();
			// The loop ends when the cursor reaches the last point, so that point is never added
			// as a bend.
			while (cursor.AR != last) {
				point = cursor.SR;
				realizer.I(point.U, point.W);
				cursor.P();
			}
			ES(edge, last);
		}

		/// <summary>
		/// Convenience method for setting the complete list of points that comprise
		/// the path of the given edge. This list contains the start and end point of the edge
		/// in addition to its bend points. This method is a generalization of
		/// <see cref="GS(OXR, IP, IP)"/>.
		/// The list must contain at least two points.
		/// </summary>
		public virtual void KS(OXR edge, FXR path) {
			SGR realizer = ZL(edge);
			realizer.V();
			ZY cursor = path.QR();
			IP point = (IP) cursor.AR;
			BS(edge, point);
			IP last = (IP) path.LR;
			cursor.P();
			// As in the other overload, the last point ends the loop and is kept only as the
			// target port.
			while (cursor.AR != last) {
				point = (IP) cursor.AR;
				realizer.I(point.U, point.W);
				cursor.P();
			}
			ES(edge, last);
		}

		/// <summary>
		/// Convenience method for setting the complete list of bend points of an edge.
		/// This list contains only interior points.
		/// </summary>
		/// <param name="edge">the edge to modify</param>
		/// <param name="bends">the list of points specifying the interior bends of this edge.</param>
		/// <seealso cref="KS(OXR, TP)"/>
		public virtual void CS(OXR edge, TP bends) {
			SGR realizer = ZL(edge);
			realizer.V();
			AP cursor = bends.U();
			while (cursor.Q) {
				IP point = cursor.SR;
				realizer.I(point.U, point.W);
				cursor.P();
			}
		}

		/// <summary>
		/// Convenience method for setting the complete list of bend points of an edge.
		/// This list contains only interior points.
		/// </summary>
		/// <param name="edge">the edge to modify</param>
		/// <param name="bends">the list of points specifying the interior bends of this edge.</param>
		/// <seealso cref="KS(OXR, FXR)"/>
		public virtual void CS(OXR edge, FXR bends) {
			SGR realizer = ZL(edge);
			realizer.V();
			// This walks the cells directly from the first cell until the successor is null. An
			// empty list adds no bends.
			GRR cell = bends.WR;
			while (cell != null) {
				IP point = (IP) cell.M;
				realizer.I(point.U, point.W);
				cell = cell.U();
			}
		}

		/// <summary>
		/// Convenience method for setting the absolute source and target port
		/// positions of an edge.
		/// </summary>
		public virtual void GS(OXR edge, IP source, IP target) {
			BS(edge, source);
			// Both ports are computed against the current end-node centres. Moving a node
			// afterwards moves its port along with it.
			ES(edge, target);
		}

		/// <summary>
		/// Convenience method for retrieving the source port position for an edge.
		/// </summary>
		/// <param name="edge">the edge to retrieve the source port position for</param>
		/// <returns>the source port position</returns>
		public virtual IP FS(OXR edge) {
			// The stored value is an offset from the source node's centre, not an absolute point.
			// A null value means the port sits at the centre.
			return ZL(edge).J;
		}

		/// <summary>
		/// Convenience method for retrieving the target port position for an edge.
		/// </summary>
		/// <param name="edge">the edge to retrieve the target port position for</param>
		/// <returns>the target port position</returns>
		public virtual IP DS(OXR edge) {
			return ZL(edge).T;
		}

		/// <summary>
		/// Convenience method for setting the source port position for an edge.
		/// </summary>
		public virtual void ZS(OXR edge, IP offset) {
			// This takes an offset relative to the source node's centre. Use BS to set an absolute
			// point instead.
			ZL(edge).J = offset;
		}

		/// <summary>
		/// Convenience method for setting the target port position for an edge.
		/// </summary>
		public virtual void QS(OXR edge, IP offset) {
			ZL(edge).T = offset;
		}

		/// <summary>
		/// Convenience method for retrieving the absolute source port position for an edge.
		/// </summary>
		/// <param name="edge">the edge to retrieve the absolute source port position for</param>
		/// <returns>the absolute source port position</returns>
		public virtual IP YS(OXR edge) {
			IP offset = ZL(edge).J;
			// A missing offset places the port exactly at the node centre.
			if (offset == null) {
				return EL(edge.Q);
			}
			// The absolute position is the centre plus the offset. Centre (30, 35) with offset (5,
			// -10) gives (35, 25).
			IP result = new IP(PL(edge.Q) + offset.U, BL(edge.Q) + offset.W);
			return result;
		}

		/// <summary>
		/// Convenience method for retrieving the absolute target port position for an edge.
		/// </summary>
		/// <param name="edge">the edge to retrieve the absolute target port position for</param>
		/// <returns>the absolute target port position</returns>
		public virtual IP PS(OXR edge) {
			IP offset = ZL(edge).T;
			if (offset == null) {
				return EL(edge.P);
			}
			IP result = new IP(PL(edge.P) + offset.U, BL(edge.P) + offset.W);
			return result;
		}

		/// <summary>
		/// Convenience method for setting the absolute source port position
		/// for an edge.
		/// </summary>
		public virtual void BS(OXR edge, IP point) {
			// This is the inverse of YS: point (35, 25) against centre (30, 35) stores offset (5,
			// -10). Because the offset is taken from the current centre, node positions must be
			// final before ports are set.
			IP offset = new IP(point.U - PL(edge.Q), point.W - BL(edge.Q));
			ZL(edge).J = offset;
		}

		/// <summary>
		/// Convenience method for setting the absolute target port position
		/// for an edge.
		/// </summary>
		public virtual void ES(OXR edge, IP point) {
			IP offset = new IP(point.U - PL(edge.P), point.W - BL(edge.P));
			ZL(edge).T = offset;
		}

		/// <summary>
		/// Returns a list of the edges of this graph.
		/// </summary>
		public virtual YXR HS {
			get {
				return new YXR(GA());
			}
		}

		/// <summary>
		/// Returns the bounding box of all nodes and bends, rounded outward to
		/// integer coordinates. An empty graph yields a box with negative size.
		/// </summary>
		public virtual QP DL() {
			double minX, minY;
			// Starting at the extreme values lets the first node or bend set every bound.
			minX = minY = double.MaxValue;
			double maxX, maxY;
			maxX = maxY = double.MinValue;
			for (IRR nodes = CA(); nodes.Q; nodes.P()) {
				IP location = XS(nodes.IR);
				WP size = LS(nodes.IR);
				minX = System.Math.Min(location.U, minX);
				minY = System.Math.Min(location.W, minY);
				// Nodes contribute their whole rectangle, but bends contribute only their point.
				// Edge end points are not included.
				maxX = System.Math.Max(location.U + size.YR, maxX);
				maxY = System.Math.Max(location.W + size.PR, maxY);
			}
			for (PXR edges = GA(); edges.Q; edges.P()) {
				for (ZY bends = VS(edges.UR).S(); bends.Q; bends.P()) {
					IP point = (IP) bends.AR;
					minX = System.Math.Min(point.U, minX);
					minY = System.Math.Min(point.W, minY);
					maxX = System.Math.Max(point.U, maxX);
					maxY = System.Math.Max(point.W, maxY);
				}
			}
			// If the minimum still holds its start value, nothing was visited, and a box of size
			// -1 marks the empty drawing.
			if (minX == double.MaxValue && minY == double.MaxValue) {
				return new QP(0, 0, -1, -1);
			}
			// Rounding outward keeps every fractional coordinate inside the box. A node at (10.4,
			// 20.7) sized 30 by 10 gives x from 10 to 41 and y from 20 to 31, so the width is 31
			// and the height is 11.
			minX = System.Math.Floor(minX);
			minY = System.Math.Floor(minY);
			maxX = System.Math.Ceiling(maxX);
			maxY = System.Math.Ceiling(maxY);
			return new QP(DOL.R(minX), DOL.R(minY), DOL.R(maxX - minX), DOL.R(maxY - minY));
		}
	}
}
