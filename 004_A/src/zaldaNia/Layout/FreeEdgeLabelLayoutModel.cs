/*
 * Lets an edge label be placed anywhere, storing its position in polar form relative to the edge's
 * first segment. The pole is the absolute source port, and the reference direction points to the
 * first bend, or to the target port if there are no bends. CreateModelParameter turns a label box
 * into radius, relative angle and rotation, and GetLabelPlacement turns such a parameter back into
 * a box centred at that polar point. The only candidate offered is the label's current placement.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
    public class FreeEdgeLabelLayoutModel : IEdgeLabelLayoutModel
    {
        public FreeEdgeLabelLayoutModel()
        {
        }

        /// <summary>
        /// Returns a new instance on each read, so callers can change it without affecting others.
        /// It is also the fallback when a null parameter is passed to GetLabelPlacement.
        /// </summary>
        public virtual object DefaultParameter => new ModelParameter(20d, 20d, 0d);

        public virtual object CreateModelParameter(YOrientedRectangle labelBounds, IEdgeLayout edgeLayout, INodeLayout sourceLayout, INodeLayout targetLayout)
        {
            // Bounds with NaN components are rejected, and the exception message includes the
            // bounds text.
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
            // Source and target points are relative to node centres, so the node centre is added
            // to make them absolute.
            YPoint sourcePoint = edgeLayout.SourcePoint;
            sourcePoint = new YPoint(sourcePoint.X + sourceLayout.X + sourceLayout.Width/2d,
                sourcePoint.Y + sourceLayout.Y + sourceLayout.Height/2d);
            YPoint nextPoint;
            // With no bends, the first segment runs to the target port. Otherwise it runs to the
            // first bend point, which is used as stored.
            if (edgeLayout.PointCount() == 0)
            {
                nextPoint = edgeLayout.TargetPoint;
                nextPoint = new YPoint(nextPoint.X + targetLayout.X + targetLayout.Width/2d,
                    nextPoint.Y + targetLayout.Y + targetLayout.Height/2d);
            }
            else
            {
                nextPoint = edgeLayout.GetPoint(0);
            }
            double edgeAngle = GetAngle(sourcePoint, nextPoint);
            YRectangle boundingBox = labelBounds.BoundingBox;
            var center = new YPoint(boundingBox.X + boundingBox.Width/2d, boundingBox.Y + boundingBox.Height/2d);
            // The angle is relative to the first segment's direction. For example, with the source
            // at (0,0), the next point at (10,0) and the label centre at (0,10), the edge angle is
            // 0, theta is π/2 and the radius is 10.
            double theta = GetAngle(sourcePoint, center) - edgeAngle;
            double dx = center.X - sourcePoint.X;
            double dy = center.Y - sourcePoint.Y;
            // A label centred exactly on the source port gets radius 0.
            double radius = dx != 0d || dy != 0d ? Math.Sqrt(dx*dx + dy*dy) : 0d;
            return CreateParameter(radius, theta, labelBounds.Angle);
        }

        private object CreateParameter(double radius, double theta, double angle)
        {
            return new ModelParameter(radius, theta, angle);
        }

        /// <summary>
        /// Returns the direction in radians from Atan2. Coincident points give 0, and are not
        /// treated as an error.
        /// </summary>
        private double GetAngle(YPoint from, YPoint to)
        {
            double dx = to.X - from.X;
            double dy = to.Y - from.Y;
            if (dx == 0d && dy == 0d)
            {
                return 0d;
            }
            return Math.Atan2(dy, dx);
        }

        public virtual YOrientedRectangle GetLabelPlacement(YDimension labelSize, IEdgeLayout edgeLayout, INodeLayout sourceNode, INodeLayout targetNode, object param)
        {
            YPoint sourcePoint = edgeLayout.SourcePoint;
            sourcePoint = new YPoint(sourcePoint.X + sourceNode.X + sourceNode.Width/2d,
                sourcePoint.Y + sourceNode.Y + sourceNode.Height/2d);
            YPoint nextPoint;
            if (edgeLayout.PointCount() == 0)
            {
                nextPoint = edgeLayout.TargetPoint;
                nextPoint = new YPoint(nextPoint.X + targetNode.X + targetNode.Width/2d,
                    nextPoint.Y + targetNode.Y + targetNode.Height/2d);
            }
            else
            {
                nextPoint = edgeLayout.GetPoint(0);
            }
            double edgeAngle = GetAngle(sourcePoint, nextPoint);
            // A non-null parameter of another type throws on this cast.
            ModelParameter parameter = param != null ? (ModelParameter) param : (ModelParameter) DefaultParameter;
            double angle = edgeAngle + parameter.Theta;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            // The label is rotated first, so the offsets below use the rotated box's axis-parallel
            // bounding box.
            var box = new YOrientedRectangle(0d, 0d, labelSize.Width, labelSize.Height){Angle = parameter.Angle};
            YRectangle boundingBox = box.BoundingBox;
            // Computes the top-left corner of the bounding box that centres it on source +
            // radius·(cos, sin) along the edge direction plus theta.
            var topLeft = new YPoint(sourcePoint.X + cos*parameter.Radius - boundingBox.Width/2d,
                sourcePoint.Y + sin*parameter.Radius - boundingBox.Height/2d);
            // Moves the rotated box so its centre lands on the polar point.
            box.SetCenter(topLeft.X + boundingBox.Width*0.5, topLeft.Y + boundingBox.Height*0.5);
            return box;
        }

        /// <summary>
        /// Offers only the label's current box and parameter, so a labeling step can keep it but
        /// never move it. It is marked internal when the label prefers to lie on the edge.
        /// </summary>
        public virtual YList GetLabelCandidates(IEdgeLabelLayout labelLayout, IEdgeLayout edgeLayout, INodeLayout sourceLayout, INodeLayout targetLayout)
        {
            var candidates = new YList();
            bool isOnEdge = labelLayout.PreferredPlacementDescriptor.IsOnEdge;
            candidates.Add(new EdgeLabelCandidate(labelLayout.OrientedBox, labelLayout.ModelParameter, labelLayout, isOnEdge));
            return candidates;
        }

        /// <summary>
        /// Polar label position: Radius is the distance from the source port, Theta is the angle in
        /// radians relative to the first segment, and Rotation is the label's own rotation.
        /// </summary>
        public class ModelParameter
        {
            internal double Radius;
            internal double Theta;
            internal double Rotation;

            public ModelParameter() : this(50d, 0d, 0d)
            {
            }

            public ModelParameter(double radius, double theta, double angle = 0d)
            {
                Radius = radius;
                Theta = theta;
                Rotation = angle;
            }


            public virtual double Angle
            {
                get { return Rotation; }
                set { Rotation = value; }
            }

            /// <summary>
            /// Packs the radius into X and theta into Y. It is not a location.
            /// </summary>
            public virtual YPoint Point => new YPoint(Radius, Theta);

            public virtual void SetPoint(double radius, double theta)
            {
                Radius = radius;
                Theta = theta;
            }

            public override string ToString()
            {
                // Shows theta in degrees, while the stored value stays in radians.
                return GetType() + " radius=" + Radius + "  theta(deg)=" + Geom.ToDegrees(Theta);
            }
        }
    }
}
