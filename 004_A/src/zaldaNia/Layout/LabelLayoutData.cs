using zaldaNia.Algorithms.Geometry;
using System.Text;

namespace zaldaNia.Layout
{
	/// <summary>
	/// This class serves as layout-related data storage for a label.
	/// </summary>
	/// <seealso cref="LabelLayoutKeys"/>
	public class LabelLayoutData
	{
		/// <summary>
		/// Creates a new <code>LabelLayoutData</code> instance based on the given size.
		/// </summary>
		/// <param name="width">the label's width</param>
		/// <param name="height">the label's height</param>
		public LabelLayoutData(double width, double height) :
			this(new YOrientedRectangle(0, 0, width, height), null)
		{
		}

		/// <summary>
		/// Creates a new <code>LabelLayoutData</code> instance based on the given parameters.
		/// </summary>
		/// <param name="bounds">the label's bounds</param>
		/// <param name="preferredPlacement">the label's preferred placement</param>
        public LabelLayoutData(YOrientedRectangle bounds, PreferredPlacementDescriptor preferredPlacement = null)
		{
			// A null placement falls back to a shared Anywhere descriptor, so the property setter
			// never receives null from here.
			if (preferredPlacement == null)
			{
                preferredPlacement = PreferredPlacementDescriptor.NewSharedInstance(LabelPlacements.Anywhere);
			}
			this.Bounds = bounds;
			this.PreferredPlacementDescriptor = preferredPlacement;
		}

		/// <summary>
		/// Returns the label's bounds.
		/// </summary>
		/// <value>The label's bounds.</value>
        public virtual YOrientedRectangle Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		/// <summary>
		/// Redefines this label's bounds.
		/// </summary>
		/// <param name="width">the new label width</param>
		/// <param name="height">the new label height</param>
		public virtual void SetSize(double width, double height)
		{
			// Only width and height change; the anchor and up vector are kept, so a rotated label
			// keeps its orientation.
			bounds = new YOrientedRectangle(bounds.AnchorX, bounds.AnchorY, width, height, bounds.UpX, bounds.UpY);
		}

		/// <summary>
		/// Returns this label's width.
		/// </summary>
		/// <returns>the width of the label's bounds.</returns>
		public virtual double Width
		{
			// Width and height come from the axis-aligned bounding box, so for a rotated label
			// they differ from the oriented rectangle's own size.
			get { return bounds.BoundingBox.Width; }
		}

		/// <summary>
		/// Returns this label's height.
		/// </summary>
		/// <returns>the height of the label's bounds.</returns>
		public virtual double Height
		{
			get { return bounds.BoundingBox.Height; }
		}

		/// <summary>
		/// Redefines this label's location.
		/// </summary>
		/// <param name="x">the new x co-ordinate of the label's origin.</param>
		/// <param name="y">the new y co-ordinate of the label's origin.</param>
		public virtual void SetLocation(double x, double y)
		{
			// The location is the bounding box corner rather than the anchor, so the move is
			// computed as the difference from the current corner.
			YPoint oldLocation = bounds.BoundingBox.Location;

			// The rectangle is moved in place, which also changes any instance previously returned
			// by Bounds.
			bounds.MoveBy(x - oldLocation.X, y - oldLocation.Y);
		}

		/// <summary>
		/// Returns the x co-ordinate of this label's origin.
		/// </summary>
		/// <returns>the x co-ordinate of the label's origin.</returns>
		public virtual double X
		{
			get { return bounds.BoundingBox.X; }
		}

		/// <summary>
		/// Returns the y co-ordinate of this label's origin.
		/// </summary>
		/// <returns>the y co-ordinate of the label's origin.</returns>
		public virtual double Y
		{
			get { return bounds.BoundingBox.Y; }
		}

		/// <summary>
		/// This label's preferred placement.
		/// </summary>
		/// <exception cref="System.ArgumentException">Thrown when an argument is null.</exception>
		public virtual PreferredPlacementDescriptor PreferredPlacementDescriptor
		{
			get { return _preferredPlacementDescriptor; }
			set
			{
				// Null is rejected because the string output and the default placement logic rely
				// on a descriptor always being present.
				if (value == null)
				{
					throw new System.ArgumentException("null");
				}
				_preferredPlacementDescriptor = value;
			}
		}

        /// <summary>
        /// Returns a string consisting of the information returned by the <see cref="Bounds"/> property and the <see cref="PreferredPlacementDescriptor"/> property.
        /// </summary>
        public override string ToString()
        {
            return Bounds.ToString() + " " + GetPlaceAlongEdgeString();
        }

        /// <summary>
        /// Provides a string representation of the placeAlongEdge of the <see cref="PreferredPlacementDescriptor"/>.
        /// The string representation is either "PLACE_ANYWHERE" or a "|"-separated combination of the
        /// placements at source, source port, target, target port and center that are set.
        /// </summary>
        /// <returns>the string representation of the <code>placeAlongEdge</code> property</returns>
        private string GetPlaceAlongEdgeString() {
            // Anywhere is handled apart from the masks; a value that only partly covers it is
            // broken into the single flags that are fully set.
            sbyte placeAlongEdge = (sbyte)_preferredPlacementDescriptor.PlaceAlongEdge;
            if (placeAlongEdge == (sbyte)LabelPlacements.Anywhere)
            {
                return PlaceAlongEdgeToString(placeAlongEdge);
            }
            else
            {
                string delimiter = "";
                StringBuilder ret = new StringBuilder();
                sbyte[] masks = {(sbyte)LabelPlacements.AtSource, (sbyte)LabelPlacements.AtSourcePort,
                             (sbyte)LabelPlacements.AtTarget, (sbyte)LabelPlacements.AtTargetPort, (sbyte)LabelPlacements.AtCenter
                };

                for (int i = 0, n = masks.Length; i < n; i++)
                {
                    // A flag counts only if all its mask bits are set, so a value such as
                    // AtSource|AtTarget prints "PLACE_AT_SOURCE|PLACE_AT_TARGET".
                    if ((placeAlongEdge & masks[i]) == masks[i])
                    {
                        ret.Append(delimiter).Append(PlaceAlongEdgeToString(masks[i]));
                        delimiter = "|";
                    }
                }

                return ret.ToString();
            }
        }

        /// <summary>
        /// Converts the given placeAlongEdge option into its string representation.
        /// </summary>
        /// <param name="value">a single placeAlongEdge value</param>
        /// <returns>the name of the placement, or an illegal placement message containing the value</returns>
        private static string PlaceAlongEdgeToString(sbyte value) {
            switch (value)
            {
                case (sbyte)LabelPlacements.AtTargetPort:
                    return "PLACE_AT_TARGET_PORT";
                case (sbyte)LabelPlacements.Anywhere:
                    return "PLACE_ANYWHERE";
                case (sbyte)LabelPlacements.AtSource:
                    return "PLACE_AT_SOURCE";
                case (sbyte)LabelPlacements.AtTarget:
                    return "PLACE_AT_TARGET";
                case (sbyte)LabelPlacements.AtCenter:
                    return "PLACE_AT_CENTER";
                default:
                    return "ILLEGAL_PLACEMENT: " + value;
                case (sbyte)LabelPlacements.AtSourcePort:
                    return "PLACE_AT_SOURCE_PORT";
            }
        }

        private YOrientedRectangle bounds;
		private PreferredPlacementDescriptor _preferredPlacementDescriptor;
	}
}
