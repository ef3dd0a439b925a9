/*
 * Places a node label at one of a fixed set of compass and inner positions around or inside a
 * node, selected by a bit mask of allowed positions. A parameter is a boxed int holding exactly
 * one position bit. GetLabelCandidates builds one candidate box per allowed bit, and
 * GetLabelPlacement turns a single bit into a box. CreateModelParameter goes the other way: it
 * picks the candidate whose centre is closest to a given box and returns that candidate's bit.
 * Distance is the gap used by the outer positions and the inset used by the inner ones.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
    public class DiscreteNodeLabelLayoutModel : INodeLabelLayoutModel
    {
        /// <summary>
        /// Gap between the label and the node's border, read through the virtual Distance property
        /// so subclasses can override it.
        /// </summary>
        private double distance;
        /// <summary>
        /// Allowed positions stored as a raw int so bit tests need no enum casts. It is fixed at
        /// construction.
        /// </summary>
        private readonly int candidateMask;

        /// <summary>
        /// By default only the inner positions are allowed, with a 4-unit inset.
        /// </summary>
        public DiscreteNodeLabelLayoutModel() : this(DiscreteNodeLabelPositions.InternalMask, 4d)
        {
        }

        public DiscreteNodeLabelLayoutModel(DiscreteNodeLabelPositions candidateMask, double inset = 4d)
        {
            distance = inset;
            this.candidateMask = (int) candidateMask;
        }

        public virtual DiscreteNodeLabelPositions CandidateMask => (DiscreteNodeLabelPositions) candidateMask;

        public virtual double Distance
        {
            get { return distance; }
            set { distance = value; }
        }

        /// <summary>
        /// Priority is Center, then Northeast, North, East. If the mask holds none of these, the
        /// result is still Center, even when Center itself is not allowed.
        /// </summary>
        public virtual object DefaultParameter
        {
            get
            {
                if ((candidateMask & (int) DiscreteNodeLabelPositions.Center) != 0)
                {
                    return CenterParameter;
                }
                if ((candidateMask & (int) DiscreteNodeLabelPositions.Northeast) != 0)
                {
                    return NortheastParameter;
                }
                if ((candidateMask & (int) DiscreteNodeLabelPositions.North) != 0)
                {
                    return NorthParameter;
                }
                if ((candidateMask & (int) DiscreteNodeLabelPositions.East) != 0)
                {
                    return EastParameter;
                }
                return CenterParameter;
            }
        }

        /// <summary>
        /// Only boxed ints are accepted, and the value passes if it shares any bit with the mask.
        /// For example, with a mask of North|South, a parameter holding North passes. A string or a
        /// double returns false.
        /// </summary>
        public virtual bool IsParameterValid(object parameter)
        {
            if (parameter is int?)
            {
                int mask = MathHelper.ConvertToInt32((IConvertible) (int?) parameter);
                return (candidateMask & mask) != 0;
            }
            return false;
        }

        public virtual YOrientedRectangle GetLabelPlacement(YDimension labelSize, INodeLayout nodeLayout, object parameter)
        {
            // Unboxes the parameter to a position bit and delegates to the protected overload.
            return GetLabelPlacement(labelSize, nodeLayout, (DiscreteNodeLabelPositions) MathHelper.ConvertToInt32((IConvertible) (int?) parameter));
        }

        /// <summary>
        /// Walks CandidateMasks in its fixed order, so the candidate list follows that order and
        /// not the bit order. Every candidate has the size of the label's bounding box. An empty
        /// list results when the mask shares no bit with the table.
        /// </summary>
        public virtual YList GetLabelCandidates(INodeLabelLayout labelLayout, INodeLayout nodeLayout)
        {
            var candidates = new YList();
            YDimension labelSize = labelLayout.BoundingBox;
            for (int i = 0; i < CandidateMasks.Length; i++)
            {
                int position = MathHelper.ConvertToInt32((IConvertible) CandidateMasks[i]);
                if ((candidateMask & position) != 0)
                {
                    // The centre position and the eight inset positions count as inside the node.
                    // All compass positions stay external.
                    bool isInternal = false;
                    switch ((DiscreteNodeLabelPositions) position)
                    {
                        case DiscreteNodeLabelPositions.Center:
                        case DiscreteNodeLabelPositions.BottomCenter:
                        case DiscreteNodeLabelPositions.TopCenter:
                        case DiscreteNodeLabelPositions.LeftCenter:
                        case DiscreteNodeLabelPositions.RightCenter:
                        case DiscreteNodeLabelPositions.TopLeft:
                        case DiscreteNodeLabelPositions.TopRight:
                        case DiscreteNodeLabelPositions.BottomLeft:
                        case DiscreteNodeLabelPositions.BottomRight:
                            isInternal = true;
                            break;
                    }
                    YOrientedRectangle box = GetLabelPlacement(labelSize, nodeLayout, (DiscreteNodeLabelPositions) position);
                    candidates.Add(new NodeLabelCandidate(box, CandidateMasks[i], labelLayout, isInternal));
                }
            }
            return candidates;
        }

        /// <summary>
        /// Computes the label's top-left corner. Outer positions sit Distance away from the node's
        /// border, and inner positions are inset by Distance. For a node at (10,20) of size 60x30
        /// and a 20x10 label with Distance 4: North gives top-left (30,6) and Center gives (30,30).
        /// The four diagonal outer positions apply Distance only horizontally, so the label's
        /// bottom or top edge lines up with the node's top or bottom edge.
        /// </summary>
        protected virtual YOrientedRectangle GetLabelPlacement(YDimension labelSize, INodeLayout nodeLayout, DiscreteNodeLabelPositions position)
        {
            // A value that is not one single known position, such as a combined mask, matches no
            // case and leaves NaN coordinates.
            double x = double.NaN;
            double y = double.NaN;
            switch (position)
            {
                case DiscreteNodeLabelPositions.West:
                    x = nodeLayout.X - labelSize.Width - Distance;
                    y = nodeLayout.Y + (nodeLayout.Height - labelSize.Height)/2d;
                    break;
                case DiscreteNodeLabelPositions.East:
                    x = nodeLayout.X + nodeLayout.Width + Distance;
                    y = nodeLayout.Y + (nodeLayout.Height - labelSize.Height)/2d;
                    break;
                case DiscreteNodeLabelPositions.North:
                    x = nodeLayout.X + (nodeLayout.Width - labelSize.Width)/2d;
                    y = nodeLayout.Y - labelSize.Height - Distance;
                    break;
                case DiscreteNodeLabelPositions.Northwest:
                    x = nodeLayout.X - labelSize.Width - Distance;
                    y = nodeLayout.Y - labelSize.Height;
                    break;
                case DiscreteNodeLabelPositions.Northeast:
                    x = nodeLayout.X + nodeLayout.Width + Distance;
                    y = nodeLayout.Y - labelSize.Height;
                    break;
                case DiscreteNodeLabelPositions.Southwest:
                    x = nodeLayout.X - labelSize.Width - Distance;
                    y = nodeLayout.Y + nodeLayout.Height;
                    break;
                case DiscreteNodeLabelPositions.South:
                    x = nodeLayout.X + (nodeLayout.Width - labelSize.Width)/2d;
                    y = nodeLayout.Y + nodeLayout.Height + Distance;
                    break;
                case DiscreteNodeLabelPositions.Center:
                    x = nodeLayout.X + (nodeLayout.Width - labelSize.Width)/2d;
                    y = nodeLayout.Y + (nodeLayout.Height - labelSize.Height)/2d;
                    break;
                case DiscreteNodeLabelPositions.Southeast:
                    x = nodeLayout.X + nodeLayout.Width + Distance;
                    y = nodeLayout.Y + nodeLayout.Height;
                    break;
                case DiscreteNodeLabelPositions.TopCenter:
                    x = nodeLayout.X + (nodeLayout.Width - labelSize.Width)/2d;
                    y = nodeLayout.Y + Distance;
                    break;
                case DiscreteNodeLabelPositions.BottomCenter:
                    x = nodeLayout.X + (nodeLayout.Width - labelSize.Width)/2d;
                    y = nodeLayout.Y + (nodeLayout.Height - labelSize.Height) - Distance;
                    break;
                case DiscreteNodeLabelPositions.RightCenter:
                    x = nodeLayout.X + (nodeLayout.Width - labelSize.Width) - Distance;
                    y = nodeLayout.Y + (nodeLayout.Height - labelSize.Height)/2d;
                    break;
                case DiscreteNodeLabelPositions.LeftCenter:
                    x = nodeLayout.X + Distance;
                    y = nodeLayout.Y + (nodeLayout.Height - labelSize.Height)/2d;
                    break;
                case DiscreteNodeLabelPositions.TopRight:
                    x = nodeLayout.X + (nodeLayout.Width - labelSize.Width) - Distance;
                    y = nodeLayout.Y + Distance;
                    break;
                case DiscreteNodeLabelPositions.TopLeft:
                    x = nodeLayout.X + Distance;
                    y = nodeLayout.Y + Distance;
                    break;
                case DiscreteNodeLabelPositions.BottomRight:
                    x = nodeLayout.X + (nodeLayout.Width - labelSize.Width) - Distance;
                    y = nodeLayout.Y + (nodeLayout.Height - labelSize.Height) - Distance;
                    break;
                case DiscreteNodeLabelPositions.BottomLeft:
                    x = nodeLayout.X + Distance;
                    y = nodeLayout.Y + (nodeLayout.Height - labelSize.Height) - Distance;
                    break;
            }
            // The rectangle's anchor is its lower-left corner, so the label height is added to the
            // top-left y. In the North example, the anchor becomes (30,16).
            return new YOrientedRectangle(new YPoint(x, y + labelSize.Height), labelSize);
        }

        /// <summary>
        /// Rejects bounds with NaN components, and the exception message includes the bounds text.
        /// Otherwise the bounds are wrapped in a temporary label layout, so candidates are
        /// generated at that layout's size. The parameter of the candidate nearest the bounds'
        /// centre is returned.
        /// </summary>
        public virtual object CreateModelParameter(YOrientedRectangle labelBounds, INodeLayout nodeLayout)
        {
            if (LayoutGraphUtilities.HasNaNComponent(labelBounds))
            {
                string prefix = "Invalid label bounds: ";
                YOrientedRectangle bounds = labelBounds;
                string text;
                if (labelBounds == null)
                {
                    text = null;
                }
                else
                {
                    text = bounds.ToString();
                }
                throw new ArgumentException(prefix + text);
            }
            var labelLayout = new NodeLabelLayout();
            labelLayout.OrientedBox = labelBounds;
            YList candidates = GetLabelCandidates(labelLayout, nodeLayout);
            // No allowed bit appears in CandidateMasks, so there is nothing to compare against.
            if (candidates.IsEmpty())
            {
                return DefaultParameter;
            }
            YPoint center = labelBounds.Center;
            return LabelCandidateSelector.FindNearestCandidate(candidates, center).ModelParameter;
        }

        /// <summary>
        /// Fixed scan order for candidate generation: outer compass positions first, then Center,
        /// then the inner positions.
        /// </summary>
        internal static readonly int?[] CandidateMasks = new int?[]{(int) DiscreteNodeLabelPositions.North, (int) DiscreteNodeLabelPositions.Northwest, (int) DiscreteNodeLabelPositions.Northeast, (int) DiscreteNodeLabelPositions.East, (int) DiscreteNodeLabelPositions.West, (int) DiscreteNodeLabelPositions.South, (int) DiscreteNodeLabelPositions.Southwest, (int) DiscreteNodeLabelPositions.Southeast, (int) DiscreteNodeLabelPositions.Center, (int) DiscreteNodeLabelPositions.BottomCenter, (int) DiscreteNodeLabelPositions.TopCenter, (int) DiscreteNodeLabelPositions.LeftCenter, (int) DiscreteNodeLabelPositions.RightCenter, (int) DiscreteNodeLabelPositions.TopLeft, (int) DiscreteNodeLabelPositions.TopRight, (int) DiscreteNodeLabelPositions.BottomLeft, (int) DiscreteNodeLabelPositions.BottomRight};
        private static readonly object CenterParameter = (int) DiscreteNodeLabelPositions.Center;
        private static readonly object NortheastParameter = (int) DiscreteNodeLabelPositions.Northeast;
        private static readonly object NorthParameter = (int) DiscreteNodeLabelPositions.North;
        private static readonly object EastParameter = (int) DiscreteNodeLabelPositions.East;
    }
}
