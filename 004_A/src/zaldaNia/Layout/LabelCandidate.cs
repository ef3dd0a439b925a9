/*
 * A possible position for one label, considered during labeling. It holds the box, the model
 * parameter that would produce it, the owning label and an internal flag, together with penalty
 * and profit weights in [0,1]. Its axis-parallel bounds are computed once and cached, with a fast
 * path for the four right-angle orientations. Propagate commits the candidate by writing its
 * parameter and box into the owning label.
 */
using System;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
    public class LabelCandidate : IPlaneObject
    {
        private YOrientedRectangle box;
        /// <summary>
        /// Lazily filled by BoundingBox and never recomputed after that.
        /// </summary>
        private YRectangle boundingBox;
        private object modelParameter;
        private ILabelLayout owner;
        private bool propagated;
        /// <summary>
        /// Node and edge overlap penalties both start at 1, their maximum.
        /// </summary>
        private double nodeOverlapPenalty = 1d;
        private double edgeOverlapPenalty = 1d;
        private double customProfit;
        private bool isInternal;

        public LabelCandidate(YPoint location, YDimension size, object param, ILabelLayout owner, bool @internal = false)
        {
            // The location is the top-left corner, and the rectangle is anchored at its lower-left
            // corner, hence y plus height.
            box = new YOrientedRectangle(location.X, location.Y + size.HeightValue, size.WidthValue, size.HeightValue);
            modelParameter = param;
            this.owner = owner;
            isInternal = @internal;
        }

        public LabelCandidate(YOrientedRectangle labelBox, object param, ILabelLayout owner, bool @internal = false)
        {
            box = labelBox;
            modelParameter = param;
            this.owner = owner;
            isInternal = @internal;
        }

        /// <summary>
        /// Extra weight for this candidate. Values outside [0,1] throw, and the old value is kept.
        /// </summary>
        public virtual double CustomProfit
        {
            get { return customProfit; }
            set
            {
                if (value < 0d || value > 1d)
                {
                    throw new ArgumentException("Value does not lie in interval [0,1]");
                }
                customProfit = value;
            }
        }

        public virtual object ModelParameter => modelParameter;

        /// <summary>
        /// Computed on each read, with no cache, by the same route as BoundingBox.
        /// </summary>
        public virtual YPoint Location
        {
            get
            {
                YRectangle bounds = GetAxisParallelBounds(box);
                if (bounds != null)
                {
                    return bounds.Location;
                }
                return box.BoundingBox.Location;
            }
        }

        public virtual YDimension Size => BoundingBox;

        public virtual double X => Location.X;

        public virtual double Y => Location.Y;

        public virtual double Width => Size.Width;

        public virtual double Height => Size.Height;

        /// <summary>
        /// Filled on first read. Later changes to the box object are not reflected.
        /// </summary>
        public virtual YRectangle BoundingBox
        {
            get
            {
                if (boundingBox == null)
                {
                    YRectangle bounds = GetAxisParallelBounds(box);
                    if (bounds != null)
                    {
                        boundingBox = bounds;
                    }
                    else
                    {
                        boundingBox = box.BoundingBox;
                    }
                }
                return boundingBox;
            }
        }

        public virtual YOrientedRectangle Box => box;

        /// <summary>
        /// Handles only exact up vectors of (0,-1), (0,1), (1,0) and (-1,0), and returns null for
        /// any other rotation. For up (0,-1) with anchor (5,30) and size 20x10, the result is the
        /// rectangle (5,20,20,10). For the side-facing vectors, width and height are swapped.
        /// </summary>
        private static YRectangle GetAxisParallelBounds(YOrientedRectangle rectangle)
        {
            double x, y, height, width;
            if (rectangle.UpX == 0d && rectangle.UpY == -1d)
            {
                x = rectangle.AnchorX;
                y = rectangle.AnchorY - rectangle.Height;
                height = rectangle.Height;
                width = rectangle.Width;
            }
            else if (rectangle.UpX == 0d && rectangle.UpY == 1d)
            {
                x = rectangle.AnchorX - rectangle.Width;
                y = rectangle.AnchorY;
                height = rectangle.Height;
                width = rectangle.Width;
            }
            else if (rectangle.UpX == 1d && rectangle.UpY == 0d)
            {
                x = rectangle.AnchorX;
                y = rectangle.AnchorY;
                height = rectangle.Width;
                width = rectangle.Height;
            }
            else
            {
                if (rectangle.UpX != -1d || rectangle.UpY != 0d)
                {
                    return null;
                }
                x = rectangle.AnchorX - rectangle.Height;
                y = rectangle.AnchorY - rectangle.Width;
                height = rectangle.Width;
                width = rectangle.Height;
            }
            return new YRectangle(x, y, width, height);
        }

        public virtual ILabelLayout Owner => owner;

        public virtual bool Internal => isInternal;

        /// <summary>
        /// Copies the box values into the owner's existing oriented box, instead of replacing the
        /// object, and records that this candidate was applied.
        /// </summary>
        public virtual void Propagate()
        {
            owner.ModelParameter = modelParameter;
            owner.OrientedBox.AdoptValues(box);
            propagated = true;
        }

        public virtual double NodeOverlapPenalty
        {
            get { return nodeOverlapPenalty; }
            set
            {
                if (value < 0d || value > 1d)
                {
                    // Both penalty setters reject values outside [0,1] and keep the old value.
                    throw new ArgumentException();
                }
                nodeOverlapPenalty = value;
            }
        }

        public virtual double EdgeOverlapPenalty
        {
            get { return edgeOverlapPenalty; }
            set
            {
                if (value < 0d || value > 1d)
                {
                    throw new ArgumentException();
                }
                edgeOverlapPenalty = value;
            }
        }

        /// <summary>
        /// Sum of both penalties, so it ranges from 0 to 2 and starts at 2.
        /// </summary>
        public virtual double OverlapPenalty => nodeOverlapPenalty + edgeOverlapPenalty;

        public virtual bool Propagated => propagated;

        public override string ToString()
        {
            return "Label: " + owner + " Location: " + Location;
        }
    }
}
