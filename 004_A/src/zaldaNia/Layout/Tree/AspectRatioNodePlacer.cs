using System;
using System.Collections;
using System.Collections.Generic;
using Node = zaldaNia.Algorithms.Node;
using Edge = zaldaNia.Algorithms.Edge;
using IDataProvider = zaldaNia.Algorithms.IDataProvider;
using IDataMap = zaldaNia.Algorithms.IDataMap;
using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
using Rectangle2D = zaldaNia.Algorithms.Geometry.Rectangle2D;


namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// Places the children of a local root in rows so that the subtree
	/// approximates a given aspect ratio.
	/// </summary>
	public class AspectRatioNodePlacer : NodePlacerBase, INodePlacer, IFromSketchNodePlacer
	{
		public AspectRatioNodePlacer()
		{
		}

		internal AspectRatioNodePlacer(bool isHorizontal, double aspectRatio, FillStyle fillStyle, double horizontalDistance, double verticalDistance)
		{
			this.isHorizontal = isHorizontal;
			HorizontalDistance = horizontalDistance;
			VerticalDistance = verticalDistance;
			AspectRatio = aspectRatio;
			FillStyle = fillStyle;
		}

		/// <summary>
		/// Gets or sets the orientation of this drawing strategy.
		/// </summary>
		/// <value>
		/// true if the tree nodes should be lined up on a horizontal line and
		/// the root node is placed in the north; false if the tree nodes
		/// should be lined up on a vertical line and the root node is
		/// placed in the west.
		/// </value>
		/// <seealso cref="HorizontalDistance"/>
		/// <seealso cref="VerticalDistance"/>
		public virtual bool Horizontal
		{
			get
			{
				return isHorizontal;
			}

			set
			{
				isHorizontal = value;
				return;
			}
		}

		protected internal override ParentConnectorDirection DetermineChildConnector(Node child)
		{
			return !isHorizontal ? ParentConnectorDirection.West : ParentConnectorDirection.North;
		}
		
		/// <summary>
		/// Returns the required distance between two children nodes of the same parent node.
		/// </summary>
		/// <value>
		/// The required distance between two children nodes of the same parent node.
		/// </value>
		/// <exception cref="ArgumentException">
		/// is thrown if the given double is negative.
		/// </exception>
		/// <seealso cref="Horizontal"/>
		/// <seealso cref="HorizontalDistance"/>
		public virtual double VerticalDistance
		{
			get
			{
				return verticalDistance;
			}
			set
			{
				if (value < 0)
					throw new ArgumentException();
				verticalDistance = value;
				return;
			}
		}

		
		/// <summary>
		/// Returns the required distance between two children nodes of the same parent node.
		/// </summary>
		/// <value>
		/// The required distance between two children nodes of the same parent node.
		/// </value> 
		/// <exception cref="ArgumentException">
		/// is thrown if the given double is negative.
		/// </exception>
		/// <seealso cref="Horizontal"/>
		/// <seealso cref="VerticalDistance"/>
		public virtual double HorizontalDistance
		{
			get
			{
				return horizontalDistance;
			}
			set
			{
				if (value < 0)
					throw new ArgumentException();
				horizontalDistance = value;
				return;
			}
		}			

		
		/// <summary>
		/// Gets or sets the ratio of width/height of the drawing.
		/// </summary>
		/// <value>
		/// Must be positive.
		/// </value>
		/// <exception cref="ArgumentException">
		/// if the given aspectRatio is less than or equal to zero.
		/// </exception>
		/// <seealso cref="Horizontal"/>
		/// <seealso cref="HorizontalDistance"/>
		/// <seealso cref="VerticalDistance"/>
		public virtual double AspectRatio
		{
			get
			{
				return aspectRatio;
			}
			set
			{
				if (value <= 0) 
					throw new ArgumentException();
				aspectRatio = value;
				return;
			}
		}

		
		/// <summary>
		/// Gets or sets the fill style.
		/// </summary>
		/// <value>
		/// The fill style.
		/// </value>
		/// <exception cref="ArgumentException">
		/// is thrown if the given style is unknown.
		/// </exception>
		/// <seealso cref="Horizontal"/>
		/// <seealso cref="HorizontalDistance"/>
		/// <seealso cref="VerticalDistance"/>
		public virtual FillStyle FillStyle
		{
			get
			{
				return (FillStyle) fillStyle;
			}
			set
			{
				sbyte val = (sbyte) value;
				// Only codes 1 to 4 are accepted, and the value is cast straight to a row
				// alignment during placement.
				if (val < 1 || val > 4) throw new ArgumentException("Unknown fill style: " + ((sbyte) value));
				fillStyle = val;
				return;
			}
		}

		/// <summary>
		/// Packs each child subtree as a rectangle padded by one full spacing, then shifts the root
		/// and children so that half a spacing lies on every side of each box.
		/// </summary>
		protected override TreeLayout.SubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection)
		{
			double xOffset = horizontalDistance * 0.5;
			double yOffset = verticalDistance * 0.5;

			graph.GetNodeLayout(localRoot);

			TreeLayout.SubtreeShape s;
			if (localRoot.OutDegree == 0)
			{
				s = GetNodeShape(localRoot);
			} 
			else
			{
				Rectangle2D bBox;
				s = GetNodeShape(localRoot);
				bBox = s.Bounds;

				// One box per out edge, filled in out edge order; the second loop reads them back
				// in the same order, so both loops must walk the edges identically.
				Rectangle2D[] childrenBBoxes = new Rectangle2D[localRoot.OutDegree];
				Rectangle2D rectangle2D = new Rectangle2D();

				int i = 0;
				for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					Node child = edge.Target;
					TreeLayout.SubtreeShape childShape = GetSubtreeShape(child);
					graph.GetEdgeLayout(edge).ClearPoints();
					Rectangle2D rectangle = childShape.Bounds;
					if (isHorizontal)
					{
						// Each box is padded by one full spacing in each axis; the half spacing
						// added back later centres the subtree inside its box.
						childrenBBoxes[i++] = new Rectangle2D(0, 0, rectangle.Width + horizontalDistance, rectangle.Height + verticalDistance);
					} 
					else
					{
						// For vertical placement width and height are swapped so that the row
						// packer always works in the horizontal frame; later reads of left and top
						// are swapped back.
						childrenBBoxes[i++] = new Rectangle2D(0, 0, rectangle.Height + verticalDistance, rectangle.Width + horizontalDistance);
					}
				}
				if (isHorizontal)
				{
					LayoutGraphUtilities.ArrangeRectangleRows(childrenBBoxes, rectangle2D, aspectRatio, (RowAlignment) fillStyle);
				} 
				else
				{
					// Because the packing frame is transposed, the ratio is inverted: a wanted
					// ratio of 2 becomes 0.5 in the swapped frame.
					LayoutGraphUtilities.ArrangeRectangleRows(childrenBBoxes, rectangle2D, 1.0d / aspectRatio, (RowAlignment) fillStyle);
				}
				if (isHorizontal)
				{
					// Moves the root so its lower right corner sits half a spacing before the
					// packed area's origin, placing the children below and to the right of it.
					s.Move(- s.MaxX + rectangle2D.X - xOffset, - s.MaxY + rectangle2D.Y - yOffset);
				} 
				else
				{
					// X and Y of the packed area are swapped back here because the packing ran in
					// the transposed frame.
					s.Move(- s.MaxX + rectangle2D.Y - xOffset, - s.MaxY + rectangle2D.X - yOffset);
				}

				i = 0;
				for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					Node child = edge.Target;
					TreeLayout.SubtreeShape childShape = GetSubtreeShape(child);
					Rectangle2D childBBox = childrenBBoxes[i++];
					if (isHorizontal)
					{
						// Aligns the child subtree's minimum corner with its packed box, inset by
						// half a spacing. Example: box left 120 with horizontal distance 40 gives
						// a MinX of 140.
						childShape.Move(- childShape.MinX + childBBox.left + xOffset, - childShape.MinY + childBBox.top + yOffset);
					} 
					else
					{
						childShape.Move(- childShape.MinX + childBBox.top + xOffset, - childShape.MinY + childBBox.left + yOffset);
					}

					IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
					edgeLayout.ClearPoints();
					if (isHorizontal)
					{
						// The first bend keeps the source point's X at the top of the child's box,
						// so the edge leaves the root straight and then turns along the row gap.
						edgeLayout.AddPoint(graph.GetSourcePointAbs(edge).X, childBBox.top);
						edgeLayout.AddPoint(childShape.ConnectorX, childBBox.top);
					} 
					else
					{
						// In the vertical frame the box's top value is an X coordinate, so the
						// bends run along the column gap.
						edgeLayout.AddPoint(childBBox.top, graph.GetSourcePointAbs(edge).Y);
						edgeLayout.AddPoint(childBBox.top, childShape.ConnectorY);
					}
					// The edge's target points come from the child's shape; merging adds the
					// child's bounds to the root's shape so that the parent sees the whole
					// subtree.
					childShape.AppendTargetPoints(edgeLayout);
					childShape.AddEdgeSegments(graph, edge);
					s.MergeWith(childShape);
				}
			}

			// The connector is only added when the root has a parent. It sits half a spacing
			// outside the shape on the side the parent lies, lined up with the existing target
			// point.
			if (localRoot.InDegree > 0)
			{
				YPoint targetPoint = graph.GetTargetPointAbs(localRoot.FirstInEdge);
				switch (parentConnectorDirection) 
				{
					case ParentConnectorDirection.West : 
						s.AddTargetPoint(s.MinX - xOffset, targetPoint.Y);
						s.UpdateConnectorShape();
						break;

					case ParentConnectorDirection.North : 
						s.AddTargetPoint(targetPoint.X, s.MinY - yOffset);
						s.UpdateConnectorShape();
						break;
				}
			}
			return s;
		}
		
		private bool isHorizontal;
		private double horizontalDistance = 40.0;
		private double verticalDistance = 40.0;
		private double aspectRatio = 1.0d;
		private sbyte fillStyle = 1;

		public virtual IComparer<object> CreateFromSketchComparer()
		{
			// The sketch comparer is built with the opposite of Horizontal, so a horizontal placer
			// orders the children along the other axis.
			return new DefaultNodePlacer.SketchOrderComparer(!Horizontal);
		}
	}


	/// <summary>
	/// An abstract base class that can place descendants of an arbitrary node.
	/// A <see cref="INodePlacer"/> is used by the <see cref="TreeLayout"/> to differentiate 
	/// different placement styles.
	/// </summary>
	/// <seealso cref="DefaultNodePlacer"/>
    public abstract class NodePlacerBase : System.ICloneable, INodePlacer
	{
		internal IDataProvider subtreeShapeProvider;
		internal IDataProvider nodeShapeProvider;
		/// <summary>
		/// Gives imperative layout algorithms access to the graph's drawing attributes
		/// while the subtree is placed or the child connectors are determined.
		/// </summary>
		protected LayoutGraph graph;

		public NodePlacerBase()
		{
		}

		protected internal abstract ParentConnectorDirection DetermineChildConnector(Node child);

		/// <summary> Gets a processor that will be called while the subtree placement is working.
		/// </summary>
		/// <param name="layouter">the layouter using this placer
		/// </param>
		/// <param name="graph">the local graph to layout
		/// </param>
		/// <param name="currentRoot">the current local root to place
		/// </param>
		/// <returns> a processor
		/// </returns>
		public virtual IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot)
		{
			return null;
		}

		/// <summary> Returns the subtree shape for a given node.
		/// </summary>
		/// <param name="node">the node
		/// </param>
		/// <returns> the shape of the complete sub tree rooted at node
		/// </returns>
		protected virtual TreeLayout.SubtreeShape GetSubtreeShape(Node node)
		{
			return (TreeLayout.SubtreeShape) subtreeShapeProvider.Get(node);
		}

		/// <summary> Returns the node shape for a given node.
		/// </summary>
		/// <param name="node">the node
		/// </param>
		/// <returns> the shape of the node
		/// </returns>
		protected virtual TreeLayout.SubtreeShape GetNodeShape(Node node)
		{
			return (TreeLayout.SubtreeShape) nodeShapeProvider.Get(node);
		}


		/// <summary> Determines the child connector for each child of the root and stores the chosen constant in
		/// the <paramref name="connectorMap"/>.
		/// </summary>
		/// <param name="localRoot">the local root of the tree to be laid out.
		/// </param>
		/// <param name="connectorMap">stores the child connector constant for each child node.
		/// </param>
		/// <seealso cref="DetermineChildConnector(Node)"/>
		public virtual void DetermineChildConnectors(Node localRoot, IDataMap connectorMap)
		{
			// The graph is held only for the length of this call and is cleared in the finally
			// block, even when connector lookup throws.
			graph = (LayoutGraph) localRoot.Graph;
			try
			{
				for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					Node child = edge.Target;
					sbyte connector = (sbyte) DetermineChildConnector(child);
					connectorMap.SetInt(child, connector);
				}
			}
			finally
			{
				graph = null;
			}
		}
		
		/// <summary>
		/// Places all child nodes of the local root.
		/// </summary>
		/// <param name="nodeShapeProvider">gets pre-computed shapes for every node in the local tree.</param>
		/// <param name="subtreeShapeProvider">Provides a function for computing shapes for subtrees below nodes <b>not</b>
		/// being the local root of the tree.</param>
		/// <param name="graph">gives read/write access to the local tree.</param>
		/// <param name="localRoot">the root of the local tree.</param>
		/// <param name="parentConnectorDirection">The direction to which the parent is placed from the perspective of the local root.</param>
		/// <returns>The shape of the local subtree.</returns>
		public virtual TreeLayout.SubtreeShape PlaceSubtree(IDataProvider nodeShapeProvider, IDataProvider subtreeShapeProvider, LayoutGraph graph, Node localRoot, ParentConnectorDirection parentConnectorDirection)
		{
			// The providers and graph are held only while the abstract overload runs, because the
			// protected helpers read them from fields.
			this.subtreeShapeProvider = subtreeShapeProvider;
			this.nodeShapeProvider = nodeShapeProvider;
			this.graph = graph;
			try
			{
				return PlaceSubtree(localRoot, parentConnectorDirection);
			}
			finally
			{
				// These assignments clear the parameters, not the fields, so the fields keep their
				// references after the call returns.
				subtreeShapeProvider = null;
				nodeShapeProvider = null;
				graph = null;
			}
		}
		protected abstract TreeLayout.SubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection);
		/// <summary> 
		/// Creates a shallow copy of this placer.
		/// </summary>
		/// <returns> a shallow copy
		/// </returns>
		public virtual System.Object Clone()
		{
			// A shallow copy, so any reference held in a field is shared between the clones.
			return MemberwiseClone();
		}
	}
}
