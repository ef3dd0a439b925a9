/*
 * Arranges a local root's child subtrees left to right, lifts the root above them, and routes
 * every child edge through a shared horizontal bus between them. PlaceSubtree works in two passes
 * over the out edges: the first aligns and packs each child shape while building a running right
 * border, and the second adds the bus bends once the root position is known.
 * DetermineChildConnectors and the comparers feed TreeLayout before placement.
 */
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Tree
{
	/// <summary> 
	/// A node placer that places the subtrees of the children of a local root side by side with their tops aligned
	/// and the local root above them, in the style of a dendrogram.
	/// The edges to the children are routed orthogonally through a common horizontal segment
	/// between the local root and its children.
	/// </summary>
    public class DendrogramNodePlacer : INodePlacer, IFromSketchNodePlacer
	{
        /// <summary>
        /// Both spacing values start at 30 and can only be set to zero or more through their
        /// properties.
        /// </summary>
        private double minimumSubtreeDistance = 30d;
		private double minimumRootDistance;
		
        public DendrogramNodePlacer()
		{
			this.minimumRootDistance = 30d;
		}


        public virtual System.Collections.Generic.IComparer<object> CreateComparer()
		{
			return new EdgeTargetXComparer();
        }


        /// <summary>
        /// Every child gets connector value 0, whatever its position.
        /// </summary>
        public virtual void DetermineChildConnectors(Node localRoot, IDataMap connectorMap)
        {
			for (Edge current = localRoot.FirstOutEdge; current != null; current = current.NextOutEdge)
			{
				Node target = current.Target;
				connectorMap.SetInt(target, 0);
			}
		}


        public virtual TreeLayout.SubtreeShape PlaceSubtree(IDataProvider nodeShapeProvider, IDataProvider subtreeShapeProvider, LayoutGraph graph, Node localRoot, ParentConnectorDirection parentConnectorDirection)
        {
			// A leaf returns its own node shape unchanged, so the bus code below only runs when
			// there are children.
			TreeLayout.SubtreeShape shape = (TreeLayout.SubtreeShape)nodeShapeProvider.Get(localRoot);
			if (localRoot.OutDegree == 0)
			{
				return shape;
			}
            BorderLine topLine = new BorderLine(0);
			BorderLine rightBorder = new BorderLine(0);
			double spacing = this.minimumSubtreeDistance;
			double minY = double.MaxValue;
			double minX = double.MaxValue;
			double maxX = double.MinValue;			
            for (Edge current = localRoot.FirstOutEdge; current != null; current = current.NextOutEdge)
			{
				Node target = current.Target;
				// Existing bends are cleared first so the bus points appended later are the only
				// ones on the edge.
				graph.SetPoints(current, new YList());
				TreeLayout.SubtreeShape childShape = (TreeLayout.SubtreeShape)subtreeShapeProvider.Get(target);
				double verticalShift = childShape.GetBorderLine(2).GetDistanceTo(topLine);
				childShape.Move(0, verticalShift);
				BorderLine leftBorder = childShape.GetBorderLine(3).CreateCopy(false, false);
				leftBorder.Grow(spacing, spacing, false);
				double borderDistance = rightBorder.GetDistanceTo(leftBorder);
				double connectorDistance = childShape.ConnectorX - rightBorder.MaxValue;
				// The child moves by the smaller of the outline gap and the connector gap, less
				// the spacing; for example, gaps of 100 and 80 with spacing 30 shift it left by
				// 50.
				childShape.Move(-(System.Math.Min(borderDistance, connectorDistance) - spacing), 0);
				rightBorder.MergeWithMax(childShape.GetBorderLine(1));
				// Adding the connector X to the right border keeps the next child's connector from
				// landing left of this one.
				rightBorder.MergeWithMax(new BorderLine(double.MinValue, 20, childShape.ConnectorX));
				minY = System.Math.Min(minY, childShape.MinY);
				TreeLayout.SubtreeShape.ShapeBounds bounds = childShape.GetBounds();
				minX = System.Math.Min(minX, bounds.GetMinX());
				maxX = System.Math.Max(maxX, bounds.GetMaxX());
			}
			Edge criticalEdge = TreeLayout.GetMostCriticalOutEdge(shape.GetShapeNode(), graph);
			double rootX;
			// With a critical edge the root centres over that child; otherwise over the children's
			// extent, so minX 0 and maxX 200 give rootX 100.
			if (criticalEdge != null)
			{
				rootX = graph.GetCenterX(criticalEdge.Target);
			}
			else
			{
				rootX = (minX + maxX) * 0.5;
			}
			double centerX = graph.GetCenterX(localRoot);
			double rootMaxY = shape.MaxY;
			// The root's bottom ends up minimumRootDistance above the topmost child: minY 100,
			// rootMaxY 50 and distance 30 give a move of 20, bottom at 70.
			shape.Move(rootX - centerX, (minY - rootMaxY) - this.minimumRootDistance);
			// The bus sits halfway in that gap, here at 85.
			double busY = minY - (this.minimumRootDistance * 0.5);
            for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
            {
				Node child = edge.Target;
				TreeLayout.SubtreeShape childShape = (TreeLayout.SubtreeShape)subtreeShapeProvider.Get(child);

                // Each child edge gets a vertical run from its connector up to the bus, then a
                // horizontal run to the root's source point X.
                childShape.AddLineSegment(childShape.ConnectorX, childShape.ConnectorY, childShape.ConnectorX, busY);
				childShape.AddTargetPoint(childShape.ConnectorX, busY);
                childShape.AddLineSegment(childShape.ConnectorX, childShape.ConnectorY,
                                      graph.GetSourcePointAbs(edge).X,
                                      busY);
                childShape.AddTargetPoint(graph.GetSourcePointAbs(edge).X,
                                      busY);
				childShape.AppendTargetPoints(graph.GetEdgeLayout(edge));
				shape.MergeWith(childShape);
			}
			// Only a root with a parent gets extra connector points; any direction not listed adds
			// none.
			if (localRoot.InDegree > 0)
			{
				switch (parentConnectorDirection)
				{
					case ParentConnectorDirection.East:
						shape.AddTargetPoint(shape.ConnectorX, shape.MinY - this.MinimumSubtreeDistance);
						shape.AddTargetPoint(shape.MaxX, shape.ConnectorY);
						shape.UpdateConnectorShape();
						break;
					case ParentConnectorDirection.South:
						shape.AddTargetPoint(shape.ConnectorX, shape.MinY - this.MinimumSubtreeDistance);
						shape.AddTargetPoint(shape.MinX - this.MinimumSubtreeDistance, shape.ConnectorY);
						shape.AddTargetPoint(shape.ConnectorX, shape.MaxY);
						shape.UpdateConnectorShape();
						break;
					case ParentConnectorDirection.West:
						shape.AddTargetPoint(shape.ConnectorX, shape.MinY - this.MinimumSubtreeDistance);
						shape.AddTargetPoint(shape.MinX, shape.ConnectorY);
						shape.UpdateConnectorShape();
						break;
				}
			}
			return shape;
		}


        /// <summary>
        /// Returning null means no pre- or post-processing runs for this placer.
        /// </summary>
        public virtual IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot)
		{
			return null;
		}


		public virtual double MinimumRootDistance
		{
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				this.minimumRootDistance = value;
			}
			get
			{
				return this.minimumRootDistance;
			}
		}


		public virtual double MinimumSubtreeDistance
		{
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException();
				}
				this.minimumSubtreeDistance = value;
			}
			get
			{
				return this.minimumSubtreeDistance;
			}
		}


		/// <summary>
		/// From-sketch layouts reuse the same comparer as normal layouts.
		/// </summary>
		public virtual System.Collections.Generic.IComparer<object> CreateFromSketchComparer()
		{
			return this.CreateComparer();
        }
	}
}
