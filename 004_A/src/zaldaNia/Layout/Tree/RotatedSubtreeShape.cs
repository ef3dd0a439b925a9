/*
 * Lays out a parent node and its children in one row, working in an orientation-neutral model and
 * writing results back to the real shapes. RotatedSubtreeShape pairs a SubtreeShape with a copy
 * transformed by the inverse of a Matrix, so placers can always reason in one fixed orientation
 * (north is negative Y, west is negative X). All moves, border edits and merges act on that copy,
 * and UpdateOriginalShape transfers them back through the matrix; callers must invoke it before
 * reading the original. SimpleNodePlacer.PlaceSubtree lifts the root above Y 0 and pushes each
 * child against a north constraint and then against the east profile of the children before it. It
 * then aligns the root, adds routing bounds for each child edge (optionally in staggered
 * channels), merges all child shapes into the root and routes the root's own parent edge.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms.Geometry;
using SubtreeShape = zaldaNia.Layout.Tree.TreeLayout.SubtreeShape;

namespace zaldaNia.Layout.Tree
{

	/// <summary>
	/// Wraps a SubtreeShape instance into a model that is
	/// oriented specifically for a certain ModificationMatrix.
	/// </summary>
	/// <seealso cref="RotatableNodePlacerBase"/>
	public class RotatedSubtreeShape
	{
        /// <summary>
        /// The caller-supplied shape in real layout coordinates; it only receives changes when
        /// UpdateOriginalShape copies them over.
        /// </summary>
        private SubtreeShape originalShape;
        /// <summary>
        /// Maps model coordinates back to real coordinates in UpdateOriginalShape; its inverse
        /// produced modifiedShape.
        /// </summary>
        private RotatableNodePlacerBase.Matrix matrix;
        /// <summary>
        /// The working copy in model coordinates; every query, move and merge in this class reads
        /// or changes this instance.
        /// </summary>
        private SubtreeShape modifiedShape;

        /// <summary>
        /// Used to allow clean subclassing. Note that if a subclass uses this constructor, all methods must be overridden.
        /// </summary>
        protected RotatedSubtreeShape()
        {
        }

        /// <summary>
        /// Both arguments are required; a null for either throws ArgumentNullException before any
        /// field is assigned.
        /// </summary>
        internal RotatedSubtreeShape(RotatableNodePlacerBase.Matrix modificationMatrix, SubtreeShape originalShape)
        {
            if (originalShape == null)
                throw new ArgumentNullException("originalShape", "originalShape was null");
            if (modificationMatrix == null)
                throw new ArgumentNullException("modificationMatrix", "modificationMatrix was null");

            this.originalShape = originalShape;
            this.matrix = modificationMatrix;
            // Copying with the inverse matrix turns the real geometry into the model orientation,
            // and the stored matrix later reverses that transform.
            this.modifiedShape = originalShape.CreateCopy(modificationMatrix.Inverse());
        }

        /// <summary>
        /// Like the other geometry edits below, this changes only the model copy, so
        /// UpdateOriginalShape must follow for the change to reach originalShape.
        /// </summary>
        internal virtual void AddTargetPoint(double x, double y)
        {
            modifiedShape.AddTargetPoint(x, y);
        }

        internal virtual void AddLineSegment(double sourceX, double sourceY, double targetX, double targetY)
        {
            modifiedShape.AddLineSegment(sourceX, sourceY, targetX, targetY);
        }

        internal virtual void AddBoundsToShape(double x, double y, double width, double height)
        {
            modifiedShape.AddBoundsToShape(x, y, width, height);
        }

        /// <summary>
        /// Indices follow GetBorderLine(ApproachResult): 0 is north, 1 east, 2 south and 3 west.
        /// </summary>
        internal virtual BorderLine GetBorderLine(int index)
        {
            return modifiedShape.GetBorderLine(index);
        }

        internal virtual void SetBorderLine(int index, BorderLine borderLine)
        {
            modifiedShape.SetBorderLine(index, borderLine);
        }

        internal virtual Rectangle2D GetBounds()
        {
            return modifiedShape.Bounds;
        }

        internal virtual SubtreeShape.ShapeBounds GetPlainSubTreeBounds()
        {
            return modifiedShape.GetBounds();
        }

        internal virtual SubtreeShape.ShapeExtent GetNodeAlignmentBounds()
        {
            return modifiedShape.GetExtent();
        }

        internal virtual double GetConnectorX()
        {
            return modifiedShape.ConnectorX;
        }

        internal virtual double GetConnectorY()
        {
            return modifiedShape.ConnectorY;
        }

        internal virtual double GetMaxY()
        {
            return modifiedShape.MaxY;
        }

        /// <summary>
        /// Midpoint of the horizontal extent, for example MinX 10 and MaxX 50 give 30.
        /// </summary>
        internal virtual double GetCenterX()
        {
            return (modifiedShape.MaxX + modifiedShape.MinX) * 0.5;
        }

        internal virtual double GetCenterY()
        {
            return (modifiedShape.MaxY + modifiedShape.MinY) * 0.5;
        }

        internal virtual double GetMaxX()
        {
            return modifiedShape.MaxX;
        }

        internal virtual double GetMinX()
        {
            return modifiedShape.MinX;
        }

        internal virtual double GetMinY()
        {
            return modifiedShape.MinY;
        }

        internal virtual double GetOriginX()
        {
            return modifiedShape.OriginX;
        }

        internal virtual double GetOriginY()
        {
            return modifiedShape.OriginY;
        }

        internal virtual void UpdateConnectorShape()
        {
            modifiedShape.UpdateConnectorShape();
        }

        /// <summary>
        /// The extend overloads push the bound outward: GetMaxX(5) with MaxX 40 gives 45, and
        /// GetMinX(5) with MinX 10 gives 5, so a positive value widens the shape on both sides.
        /// </summary>
        internal virtual double GetMaxX(double extend)
        {
            return GetMaxX() + extend;
        }

        internal virtual double GetMaxY(double extend)
        {
            return GetMaxY() + extend;
        }

        internal virtual double GetMinX(double extend)
        {
            return GetMinX() - extend;
        }

        internal virtual double GetMinY(double extend)
        {
            return GetMinY() - extend;
        }

        /// <summary>
        /// Merges the child's model geometry into this one, then writes back both originals so each
        /// real shape reflects the merged state.
        /// </summary>
        internal virtual void MergeWith(RotatedSubtreeShape childShape)
        {
            modifiedShape.MergeWith(childShape.modifiedShape);
            UpdateOriginalShape();
            childShape.UpdateOriginalShape();
        }

        internal virtual void MoveEast(double amount)
        {
            MoveX(amount);
        }

        /// <summary>
        /// North is negative Y in the model, so a positive amount moves the shape up.
        /// </summary>
        internal virtual void MoveNorth(double amount)
        {
            MoveY(-amount);
        }

        internal virtual void MoveY(double amount)
        {
            Move(0, amount);
        }

        internal virtual void MoveSouth(double amount)
        {
            MoveY(amount);
        }

        internal virtual void MoveWest(double amount)
        {
            MoveX(-amount);
        }

        internal virtual void MoveX(double amount)
        {
            Move(amount, 0);
        }

        /// <summary>
        /// Every Move variant ends here, changing only the model copy.
        /// </summary>
        internal virtual void Move(double dx, double dy)
        {
            modifiedShape.Move(dx, dy);
        }

        /// <summary>
        /// The original, unrotated outline geometry this instance was constructed with.
        /// </summary>
        /// <returns> the original (unrotated) subtree shape instance </returns>
        internal virtual SubtreeShape GetOriginalShape()
        {
            return originalShape;
        }

        /// <summary>
        /// Copies the values of this instance's border lines to the original (unrotated) SubtreeShape.
        /// </summary>
        internal virtual void UpdateOriginalShape()
        {
            // Transforms the model geometry back through the matrix into originalShape, so it must
            // run after edits and before anything reads the original shape.
            modifiedShape.AssignValuesTo(originalShape, matrix);
        }

        // layout stuff

        internal virtual RotatableNodePlacerBase.ApproachResult ApproachSouth(BorderLine border, double spacing)
        {
            return PerformApproach(RotatableNodePlacerBase.ApproachResult.South, border, spacing, false);
        }

        internal virtual RotatableNodePlacerBase.ApproachResult ApproachEast(BorderLine border, double spacing)
        {
            return PerformApproach(RotatableNodePlacerBase.ApproachResult.East, border, spacing, false);
        }

        internal virtual RotatableNodePlacerBase.ApproachResult ApproachWest(BorderLine border, double spacing)
        {
            return PerformApproach(RotatableNodePlacerBase.ApproachResult.West, border, spacing, false);
        }

        /// <summary>
        /// The overloads without onlyPositive always move, even when the resulting distance is
        /// negative and the shape must back away.
        /// </summary>
        internal virtual RotatableNodePlacerBase.ApproachResult ApproachNorth(BorderLine border, double spacing)
        {
            return ApproachNorth(border, spacing, false);
        }

        /// <summary>
        /// The single-argument overloads use spacing 0, so the border ends up exactly touching the
        /// given line.
        /// </summary>
        internal virtual RotatableNodePlacerBase.ApproachResult ApproachSouth(BorderLine border)
        {
            return PerformApproach(RotatableNodePlacerBase.ApproachResult.South, border, 0, false);
        }

        internal virtual RotatableNodePlacerBase.ApproachResult ApproachEast(BorderLine border)
        {
            return PerformApproach(RotatableNodePlacerBase.ApproachResult.East, border, 0, false);
        }

        internal virtual RotatableNodePlacerBase.ApproachResult ApproachWest(BorderLine border)
        {
            return PerformApproach(RotatableNodePlacerBase.ApproachResult.West, border, 0, false);
        }

        internal virtual RotatableNodePlacerBase.ApproachResult ApproachNorth(BorderLine border)
        {
            return ApproachNorth(border, 0, false);
        }

        /// <summary>
        /// With onlyPositive set, a shape already closer than spacing is left where it is and None
        /// is returned.
        /// </summary>
        internal virtual RotatableNodePlacerBase.ApproachResult ApproachNorth(BorderLine border, double spacing, bool onlyPositive)
        {
            return PerformApproach(RotatableNodePlacerBase.ApproachResult.North, border, spacing, onlyPositive);
        }

        /// <summary>
        /// Computes the displacement vector along the direction and applies it, so the returned
        /// result is the offset actually used.
        /// </summary>
        private RotatableNodePlacerBase.ApproachResult PerformApproach(RotatableNodePlacerBase.ApproachResult direction, BorderLine borderLine, double spacing, bool onlyPositive)
        {
            RotatableNodePlacerBase.ApproachResult modelDirection = ToModelDirection(direction, borderLine, spacing, onlyPositive);
            Move(modelDirection.GetComponent(0), modelDirection.GetComponent(1));
            return modelDirection;
        }

        private RotatableNodePlacerBase.ApproachResult ToModelDirection(RotatableNodePlacerBase.ApproachResult direction, BorderLine borderLine, double spacing, bool onlyPositive)
        {
            // Subtracting spacing stops the move early: a gap of 25 with spacing 10 yields a move
            // of 15 and leaves 10 between the borders.
            double distance = GetDistance(direction, borderLine) - spacing;
            if (onlyPositive && distance < 0)
                return RotatableNodePlacerBase.ApproachResult.None;
            return direction.Times(distance);
        }

        /// <summary>
        /// Returns the distance between the border of this instance in the given direction
        /// and the other BorderLine instance.
        /// </summary>
        /// <param name="modelDirection"> the direction of the border of this instance </param>
        /// <param name="border"> the BorderLine instance to compute the distance to </param>
        /// <returns> the distance between the border of this instance and the given BorderLine </returns>
        /// <seealso cref="BorderLine.GetDistanceTo(BorderLine)"></seealso>
        internal virtual double GetDistance(RotatableNodePlacerBase.ApproachResult modelDirection, BorderLine border)
        {
            double distance;
            // For negative-sign directions the other line is measured against this border and
            // otherwise the reverse, so the distance is positive when this shape must travel along
            // the direction to reach the line.
            if (modelDirection.GetSign() < 0)
            {
                distance = border.GetDistanceTo(GetBorderLine(modelDirection));
            }
            else
            {
                distance = GetBorderLine(modelDirection).GetDistanceTo(border);
            }
            return distance;
        }

        internal virtual double GetDistance(int direction, BorderLine other)
        {
            return GetDistance(RotatableNodePlacerBase.ApproachResult.RelativeDirectionFromInt(direction), other);
        }

        /// <summary>
        /// Any direction other than north, east or south, including West, falls through to index 3.
        /// </summary>
        internal virtual BorderLine GetBorderLine(RotatableNodePlacerBase.ApproachResult direction)
        {
            if (direction.Equals(RotatableNodePlacerBase.ApproachResult.North))
            {
                return GetBorderLine(0);
            }
            if (direction.Equals(RotatableNodePlacerBase.ApproachResult.East))
            {
                return GetBorderLine(1);
            }
            if (direction.Equals(RotatableNodePlacerBase.ApproachResult.South))
            {
                return GetBorderLine(2);
            }
            return GetBorderLine(3);
        }

        internal virtual BorderLine MergeToEast(BorderLine borderLine)
        {
            return PerformMerge(RotatableNodePlacerBase.ApproachResult.East, borderLine);
        }

        internal virtual BorderLine MergeToSouth(BorderLine borderLine)
        {
            return PerformMerge(RotatableNodePlacerBase.ApproachResult.South, borderLine);
        }

        internal virtual BorderLine MergeToWest(BorderLine borderLine)
        {
            return PerformMerge(RotatableNodePlacerBase.ApproachResult.West, borderLine);
        }

        internal virtual BorderLine MergeToNorth(BorderLine borderLine)
        {
            return PerformMerge(RotatableNodePlacerBase.ApproachResult.North, borderLine);
        }

        /// <summary>
        /// Widens the caller's line with this shape's border in the direction, using the min side
        /// for negative-sign directions, and returns that same caller object; this shape's border
        /// stays as it is.
        /// </summary>
        private BorderLine PerformMerge(RotatableNodePlacerBase.ApproachResult modelDirection, BorderLine borderLine)
        {
            BorderLine bdrLine = GetBorderLine(modelDirection);
            if (modelDirection.GetSign() < 0)
                borderLine.MergeWithMin(bdrLine);
            else
                borderLine.MergeWithMax(bdrLine);
            return borderLine;
        }


        internal virtual void MergeWithEast(BorderLine borderLine)
        {
            PerformMergeWith(RotatableNodePlacerBase.ApproachResult.East, borderLine);
        }

        internal virtual void MergeWithSouth(BorderLine borderLine)
        {
            PerformMergeWith(RotatableNodePlacerBase.ApproachResult.South, borderLine);
        }

        internal virtual void MergeWithWest(BorderLine borderLine)
        {
            PerformMergeWith(RotatableNodePlacerBase.ApproachResult.West, borderLine);
        }

        internal virtual void MergeWithNorth(BorderLine borderLine)
        {
            PerformMergeWith(RotatableNodePlacerBase.ApproachResult.North, borderLine);
        }

        /// <summary>
        /// The reverse of PerformMerge: here this shape's own border absorbs the given line and the
        /// argument stays as it is.
        /// </summary>
        private void PerformMergeWith(RotatableNodePlacerBase.ApproachResult modelDirection, BorderLine borderLine)
        {
            BorderLine bdrLine = GetBorderLine(modelDirection);
            if (modelDirection.GetSign() < 0)
                bdrLine.MergeWithMin(borderLine);
            else
                bdrLine.MergeWithMax(borderLine);
        }

    
        /// <summary>
        /// Every element is cast to RotatedSubtreeShape, so any other object in the list throws
        /// InvalidCastException; each merge also updates both originals.
        /// </summary>
        internal virtual void MergeWith(IList<object> childShapes)
        {
            IToggleable iter = CollectionExtensions.AsIterator<object>(childShapes);
            while (iter.IsEnabled())
            {
                RotatedSubtreeShape shape = (RotatedSubtreeShape) iter.GetValue();
                MergeWith(shape);
            }
        }

        internal virtual double GetHeight()
        {
            return GetMaxY() - GetMinY();
        }

        internal virtual RotatableNodePlacerBase.Matrix GetModificationMatrix()
        {
            return matrix;
        }

        internal virtual double GetWidth()
        {
            return GetMaxX() - GetMinX();
        }

        internal virtual Rectangle2D GetCoreBounds()
        {
            return modifiedShape.CoreBounds;
        }

        /// <summary>
        /// Converts an absolute target into a relative move of the origin: origin (3, 4) and
        /// MoveTo(10, 10) give Move(7, 6).
        /// </summary>
        internal virtual void MoveTo(double x, double y)
        {
            Move(x - GetOriginX(), y - GetOriginY());
        }

    #region subtree profile related


        /// <summary>
        /// Applies the same line to both the east and west borders, so both side profiles include
        /// it.
        /// </summary>
        internal virtual void MergeWithVerticals(BorderLine line)
        {
            MergeWithEast(line);
            MergeWithWest(line);
        }

        internal virtual void MergeWithHorizontals(BorderLine line)
        {
            MergeWithSouth(line);
            MergeWithNorth(line);
        }

    #endregion
	}
	
	/// <summary>
	/// A simple node placer that places all children of the parent node next to each other in one row.
	/// </summary>
	public class SimpleNodePlacer:RotatableNodePlacerBase
	{
		/// <summary>
		/// Alignment of the root against its children; it is replaced by the critical alignment
		/// when the root has a critical out edge.
		/// </summary>
		private RotatableNodePlacerBase.RootAlignment alignment;
		/// <summary>
		/// Only values from 0 to 1 enable vertical alignment, as a fraction of each child's
		/// alignment-bounds height; anything else disables it.
		/// </summary>
		private double verticalAlignment;
		/// <summary>
		/// Vertical gap between staggered channel segments; any value above 0 creates channels only
		/// when createBus is also set.
		/// </summary>
		private double minChannelSegmentDistance = 0;
		private bool createBus;
		
		
		/// <summary>Creates a new instance of SimpleNodePlacer. </summary>
        public SimpleNodePlacer() : this(RotatableNodePlacerBase.Matrix.Default)
        {
        }
		
		/// <summary> Creates a new instance of SimpleNodePlacer.</summary>
		/// <param name="modificationMatrix">the orientation of the drawing of this placer
		/// </param>
        public SimpleNodePlacer(RotatableNodePlacerBase.Matrix modificationMatrix)
            : this(modificationMatrix, RotatableNodePlacerBase.RootAlignment.Trailing)
        {
            
		}
		
		/// <summary> Creates a new instance of SimpleNodePlacer.</summary>
		/// <param name="modificationMatrix">the orientation of the drawing of this placer
		/// </param>
		/// <param name="rootAlignment">how the children of the root node should be aligned with the root node</param>
        public SimpleNodePlacer(RotatableNodePlacerBase.Matrix modificationMatrix, RotatableNodePlacerBase.RootAlignment rootAlignment)
            : base(modificationMatrix)
        {
			this.alignment = rootAlignment;
			// -1 lies outside 0 to 1, so new instances start with vertical alignment switched off.
			this.verticalAlignment = - 1;
		}

		/// <summary>
		/// Specifies the minimum vertical distance between neighboring channel segments.
		/// Setting this to a positive value will cause the parent edge to be routed
		/// through a central channel.
		/// </summary>
		/// <returns> the minimum channel segment distance for edge routing</returns>
		/// <seealso cref="CreateBus"/>
		public virtual double MinimumChannelSegmentDistance
		{
            get
            {
                return this.minChannelSegmentDistance;
            }

			set
			{
                // Negative values are rejected and 0 is allowed, which turns channel building off.
                if (value < 0)
                  throw new ArgumentException("Minimum channel segment distance must not be negative.");
                this.minChannelSegmentDistance = value;
			}
		}
		
		public virtual RootAlignment RootAlignment
		{
            get
            {
                return alignment;
            }
            set
            {
                alignment = value;
            }
		}
		
		public virtual double VerticalAlignment
		{
            get
            {
                return verticalAlignment;
            }
			set
			{
                verticalAlignment = value;
			}
		}

		/// <summary>
		/// Every child is connected from the north side, whatever the child is.
		/// </summary>
		protected override ParentConnectorDirection DetermineChildConnector(zaldaNia.Algorithms.Node child)
		{
			return ParentConnectorDirection.North;
		}

		/// <summary>
		/// Specifies whether the edges from a parent node to its children should be
		/// routed as a bus.
		/// </summary>
		/// <returns>whether the edges from a parent node to its children should be
		/// routed as a bus</returns>
		public virtual bool CreateBus
		{
            get
            {
                return createBus;
            }
			set
			{
                this.createBus = value;
			}
		}
		
		/// <summary>
		/// Places a root and its already-shaped children in the model, where the root sits above Y
		/// 0 and children are laid out to the east below it. The root's shape is returned with the
		/// children merged in and its parent edge routed.
		/// </summary>
		protected override RotatedSubtreeShape PlaceSubtree(zaldaNia.Algorithms.Node localRoot, ParentConnectorDirection parentConnectorDirection)
		{
			RotatedSubtreeShape localRootShape = GetNodeShape(localRoot);

			// A leaf needs no child placement, only routing of its own parent edge.
			if (localRoot.OutDegree == 0)
			{
				RouteParentEdge(localRoot, parentConnectorDirection, localRootShape);
				return localRootShape;
			}
            else
            {
                // Lifts the root so its bottom lies at Y 0, or at -spacing with a bus to leave
                // room for it; a root with MaxY 30 and spacing 20 moves by -50 in bus mode.
                if (createBus)
                {
                    localRootShape.MoveY(-localRootShape.GetMaxY() - this.spacing);
                }
                else
                {
                    localRootShape.MoveY(-localRootShape.GetMaxY());
                }

                double maxAlignmentWidth;
                maxAlignmentWidth = 0;
                // First pass finds the largest distance from a child's subtree top to its
                // alignment line, so every child can later be aligned to a common line.
                if (UseVerticalAlignment())
                {
                    SubtreeShape.ShapeExtent localRootNab;
                    for (zaldaNia.Algorithms.INodeCursor nc = localRoot.GetSuccessorCursor(); nc.Ok; nc.Next())
                    {
                        zaldaNia.Algorithms.Node child = nc.Node;
                        RotatedSubtreeShape rotatedChildShape = new RotatedSubtreeShape(matrix,
                                (SubtreeShape)subtreeShapeProvider.Get(child));
                        localRootNab = rotatedChildShape.GetNodeAlignmentBounds();
                        // Alignment line minus subtree top, for example alignment bounds MinY 40,
                        // height 20, fraction 0.5 and subtree MinY 10 give |40 + 10 - 10| = 40.
                        double localRootAlignmentWidth = Math.Abs(localRootNab.GetMinY() +
                                verticalAlignment * localRootNab.GetHeight() - rotatedChildShape.GetMinY());
                        maxAlignmentWidth = Math.Max(maxAlignmentWidth, localRootAlignmentWidth);
                    }
                }

    
                BorderLine busLine = null;
                // A horizontal constraint at maxAlignmentWidth + spacing spanning every X; each
                // child's top is moved against it.
                BorderLine busConstraint = new BorderLine(double.MinValue, double.MaxValue,
                        maxAlignmentWidth + spacing);

                RotatedSubtreeShape firstChildShape = null;
                RotatedSubtreeShape lastChildShape = null;
                for (zaldaNia.Algorithms.IEdgeCursor ec = localRoot.GetOutEdgeCursor(null); ec.Ok; ec.Next())
                {
                    zaldaNia.Algorithms.Node childNode = ec.Edge.Target;
                    RotatedSubtreeShape childShape = GetSubtreeShape(childNode);
                    if (firstChildShape == null)
                    {
                        firstChildShape = childShape;
                    }
                    lastChildShape = childShape;

                    // Same measure as the first pass but without Math.Abs; it stays 0 when
                    // vertical alignment is off.
                    double currentAlignmentWidth = 0;
                    if (UseVerticalAlignment())
                    {
                        SubtreeShape.ShapeExtent childNab = childShape.GetNodeAlignmentBounds();
                        currentAlignmentWidth = childNab.GetHeight() * verticalAlignment +
                                (childNab.GetMinY() - childShape.GetMinY());
                    }
                    // The negative spacing lets the child's top pass the constraint by
                    // currentAlignmentWidth, so each child's alignment line lands on the
                    // constraint instead of its top.
                    childShape.ApproachNorth(busConstraint, -currentAlignmentWidth);

                    double childConnectorY = childShape.GetConnectorY();
                    // Extends the child's west border from Y 0 down to its connector at the
                    // connector X, so the strip of the incoming edge counts as part of the child's
                    // outline.
                    childShape.GetBorderLine(RotatableNodePlacerBase.ApproachResult.West).SetMinValue(0, childConnectorY, childShape.GetConnectorX());
    
                    // The first child's east border becomes the shared running profile, which
                    // collects each child's east side below.
                    if (busLine == null)
                    {
                        busLine = childShape.GetBorderLine(RotatableNodePlacerBase.ApproachResult.East);
                    }
                    // A copy is grown so the running profile keeps its own values; only the
                    // spacing test uses the larger line.
                    BorderLine spacedLine = busLine.CreateCopy(false, false);
                    spacedLine.Grow(spacing, this.spacing, true);
                    // Moves the child along X until its west border keeps spacing away from the
                    // grown profile of the children placed before it.
                    childShape.ApproachWest(spacedLine, this.spacing);
                    double connectorX = childShape.GetConnectorX();

                    // The connector X is read after the horizontal move, so the reserved edge
                    // strip from Y 0 to the connector uses the child's final position.
                    busLine.SetMaxValue(0, childConnectorY, connectorX);
    
                    // Adds this child's east border to the running profile, then writes its new
                    // position back to the real shape.
                    childShape.MergeToEast(busLine);
                    childShape.UpdateOriginalShape();
                }
    
    
                // A critical out edge overrides the configured RootAlignment with the critical
                // alignment.
                if (TreeLayout.HasCriticalOutEdge(localRoot, graph))
                {
                    RotatableNodePlacerBase.RootAlignment.CriticalAlignment.PerformAlignment(localRootShape, createdChildren, spacing);
                }
                else
                {
                    alignment.PerformAlignment(localRootShape, createdChildren, spacing);
                }
                // Aligning moved the root in the model, so it is written back before the routing
                // below reads real coordinates.
                localRootShape.UpdateOriginalShape();
    
                // if channel distance exceeds 0, route children via bus
                bool channelBuilding = minChannelSegmentDistance > 0 && createBus;
                // Children are split by the side of the edge's source point they lie on; every out
                // edge that does not count as positive counts as negative.
                int numPositivelyDirectedChildren = CountPositivelyDirectedChildren(localRoot);
                int numNegativelyDirectedChildren = localRoot.OutDegree - numPositivelyDirectedChildren;
    
                if (channelBuilding)
                {
                    // The bigger group decides how many staggered levels are needed: 3 positive, 2
                    // negative and distance 10 give (3 - 1) * 10 = 20, so the root rises 20 and
                    // the constraint moves to -20.
                    double lineY = (Math.Max(numNegativelyDirectedChildren, numPositivelyDirectedChildren) - 1)
                            * minChannelSegmentDistance;
                    localRootShape.MoveY(-lineY);
                    localRootShape.UpdateOriginalShape();
                    busConstraint.SetValue(double.MinValue, double.MaxValue, -lineY);
                }
                else
                {
                    busConstraint.SetValue(double.MinValue, double.MaxValue, 0);
                }
    
                RoutingBoundCollection.RoutingBound childRouter;
                // With a bus, child edges bend at the constraint itself; without one they bend at
                // its MaxValue minus half the root's core-bounds height.
                if (createBus)
                    childRouter = new RoutingBoundCollection.RoutingBound(new YPoint(0, busConstraint.MaxValue));
                else
                    childRouter = new RoutingBoundCollection.RoutingBound(new YPoint(0, busConstraint.MaxValue - localRootShape.GetCoreBounds().Height / 2));

                // Channels start at the constraint level set just above, 0 or -lineY.
                double channelStartY = busConstraint.MaxValue;
                int numPositiveChildRoutings = 0;
                int numNegativeChildRoutings = 0;

                for (zaldaNia.Algorithms.IEdgeCursor ec = localRoot.GetOutEdgeCursor(null); ec.Ok; ec.Next())
                {
                    zaldaNia.Algorithms.Edge edge = ec.Edge;
                    zaldaNia.Algorithms.Node child = edge.Target;
                    RotatedSubtreeShape childShape = GetSubtreeShape(child);
                    RoutingBoundCollection.EdgeRoutingBounds edgeRouter = CreateChildEdgeRouter(edge, childShape);
                    if (channelBuilding)
                    {
                        // Positive children take levels 0, 1, 2 and so on above channelStartY in
                        // edge order, while negative children count down. With 3 negative children
                        // and distance 10 they get offsets 20, 10 and 0, so segments on each side
                        // do not overlap.
                        if (ConnectsToPositiveDirectedChild(edge))
                        {
                            edgeRouter.AddBound(new RoutingBoundCollection.RoutingBound(new YPoint(0, channelStartY +
                                    numPositiveChildRoutings * minChannelSegmentDistance)));
                            numPositiveChildRoutings++;
                        }
                        else
                        {
                            numNegativeChildRoutings++;
                            edgeRouter.AddBound(new RoutingBoundCollection.RoutingBound(new YPoint(0, channelStartY +
                                    (numNegativelyDirectedChildren - numNegativeChildRoutings) * minChannelSegmentDistance)));
                        }
                    }
                    else
                    {
                        edgeRouter.AddBound(childRouter);
                    }
                    // Each child edge also gets a min-Y target with 1 and a min-X target with 0
                    // before its routing is finished.
                    edgeRouter.AddMinYTarget(1);
                    edgeRouter.AddMinXTarget(0);
                    edgeRouter.FinishEdgeRouting();
                }
    
                // Merges every child placed by this call into the root, writing back the real
                // shapes of the root and each child.
                localRootShape.MergeWith(createdChildren);
    
                if (firstChildShape != null)
                {
                    // A north line from the leftmost of root and first connector to the rightmost
                    // of root and last connector, at the first child's connector Y, so the
                    // connector row counts as part of the north outline.
                    BorderLine childrenConnector = new BorderLine(Math.Min(localRootShape.GetMinX(), firstChildShape.GetConnectorX()),
                            Math.Max(localRootShape.GetMaxX(), lastChildShape.GetConnectorX()), firstChildShape.GetConnectorY());
                    localRootShape.MergeWithNorth(childrenConnector);
                }

                // Runs after the children are merged, so the parent edge is routed against the
                // whole subtree outline.
                RouteParentEdge(localRoot, parentConnectorDirection, localRootShape);
            }
			return localRootShape;
		}

		private bool ConnectsToPositiveDirectedChild(zaldaNia.Algorithms.Edge edge)
		{
			zaldaNia.Algorithms.Node child = edge.Target;
			RotatedSubtreeShape childShape = GetSubtreeShape(child);
			// Compares the absolute X of the edge's source point with the child's connector X;
			// only a source strictly right of the connector counts as positive.
			return graph.GetSourcePointAbs(edge).X > childShape.GetConnectorX();
		}
		
		/// <summary>
		/// Walks every out edge of the node once, counting those ConnectsToPositiveDirectedChild
		/// accepts.
		/// </summary>
		private int CountPositivelyDirectedChildren(zaldaNia.Algorithms.Node node)
		{
			int sum = 0;
			zaldaNia.Algorithms.IEdgeCursor ec = node.GetOutEdgeCursor(null);
			while (ec.Ok)
			{
				zaldaNia.Algorithms.Edge outEdge = ec.Edge;
				if (ConnectsToPositiveDirectedChild(outEdge))
				{
					sum++;
				}
				ec.Next();
			}
			return sum;
		}
		
		private bool UseVerticalAlignment()
		{
            // Both ends are inclusive, so 0 aligns on the top of the alignment bounds and 1 on
            // their bottom.
            return verticalAlignment >= 0 && verticalAlignment <= 1;
		}
		
		
		/// <summary>
		/// Routes the parent edge of the local root according to the constraints of the local root's port constraint.
		/// </summary>
		private void RouteParentEdge(zaldaNia.Algorithms.Node node, ParentConnectorDirection direction, RotatedSubtreeShape shape)
		{
			// A node without an in edge has no parent edge to route.
			if (node.FirstInEdge == null)
			{
				// root may not have an in edge...
				return ;
			}
			PortConstraint pc = GetPortConstraint(node);
			RoutingBoundCollection.SubtreeRoutingBounds tr = CreateTargetRouter(node, shape);
			
			// The outer switch picks the side the parent edge enters from and the inner switch
			// adds detour targets for the port side. The last call in each case sets the final
			// approach: north uses MinY, east MaxX, south MaxY and west MinX.
			switch (direction)
			{
				
				case ParentConnectorDirection.North: 
					switch (pc.Side)
					{
						
						case PortSide.West: 
							tr.AddMinXTargetExpanded(0, true);
							break;
						
						case PortSide.South: 
							tr.AddMaxYTargetExpanded(0, true);
							tr.AddMinXTargetExpanded(0, true);
							break;
						
						case PortSide.East: 
							tr.AddMaxXTargetExpanded(0, true);
							break;
						
						case PortSide.North: 
							break;
					}
					tr.AddMinYTarget(1);
					break;

                case ParentConnectorDirection.East: 
					switch (pc.Side)
					{
						
						case PortSide.West: 
							tr.AddMinXTargetExpanded(0, true);
							tr.AddMinYTargetExpanded(1, true);
							break;
						
						case PortSide.South: 
							tr.AddMaxYTargetExpanded(0, true);
							tr.AddMinXTargetExpanded(0, true);
							tr.AddMinYTargetExpanded(1, true);
							break;

						case PortSide.North: 
					    // North and any unlisted side share this branch, adding only the min-Y
					    // detour.
					    default: 
							tr.AddMinYTargetExpanded(1, true);
							break;
						
						case PortSide.East: 
							tr.AddMaxXTargetExpanded(0, true);
							tr.AddMinYTargetExpanded(1, true);
							break;
					}
					tr.AddMaxXTarget(1);
					break;

                case ParentConnectorDirection.South: 
					switch (pc.Side)
					{
						
						case PortSide.North: 
							tr.AddMinYTargetExpanded(0, true);
							tr.AddMinXTargetExpanded(1, true);
							break;
						
						case PortSide.South: 
							tr.AddMaxYTargetExpanded(0, true);
							tr.AddMinXTargetExpanded(1, true);
							break;

						case PortSide.West: 
					    // West and any unlisted side share this branch, adding only the min-X
					    // detour.
					    default: 
							tr.AddMinXTargetExpanded(1, true);
							break;
						
						case PortSide.East: 
							tr.AddMaxXTargetExpanded(0, true);
							tr.AddMinYTargetExpanded(0, true);
							tr.AddMinXTargetExpanded(1, true);
							break;
					}
					tr.AddMaxYTarget(1);
					break;

                case ParentConnectorDirection.West: 
					switch (pc.Side)
					{
						
						case PortSide.North: 
							tr.AddMinYTargetExpanded(0, true);
							break;
						
						case PortSide.South: 
							tr.AddMaxYTargetExpanded(0, true);
							break;
						
						case PortSide.East: 
							tr.AddMaxXTargetExpanded(0, true);
							tr.AddMinYTargetExpanded(1, true);
							break;
						
						case PortSide.West: 
							break;
					}
					tr.AddMinXTarget(1);
					break;
				}
			// Refreshes the connector part of the shape after the routing targets are set.
			shape.UpdateConnectorShape();
		}
	}
}
