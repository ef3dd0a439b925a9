using System;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// A label layout model providing non-discrete placements relative to the owner node.
	/// </summary>
	/// <remarks>
	/// This layout model can be configured by a parameter object of the type nested into this class,
	/// <see cref="FreeNodeLabelLayoutModel.ModelParameter"/>.
	/// </remarks>
	public class FreeNodeLabelLayoutModel : INodeLabelLayoutModel
	{
		/// <summary>
		/// Returns a model parameter that places a label at an offset of (-20, -20) from the top-left node corner.
		/// </summary>
		public virtual object DefaultParameter {
			get { return new ModelParameter(-20, -20); }
		}

		/// <summary>
		/// Determines the location of a label with the specified <see cref="INodeLabelLayout"/>
		/// based on the information encapsulated by the given model parameter.
		/// </summary>
		/// <param name="labelSize">the size of the label to be layouted</param>
		/// <param name="nodeLayout">the layout of the node the label is associated with</param>
		/// <param name="param">an opaque parameter created with <code>CreateModelParameter</code></param>
		/// <returns>a non-null <see cref="YOrientedRectangle"/> that encapsulates the actual label size as well as position and orientation</returns>
		public virtual YOrientedRectangle GetLabelPlacement(YDimension labelSize, INodeLayout nodeLayout, object param)
		{
			// The cast fails for any parameter not created by this model, so callers must pass a
			// ModelParameter.
			ModelParameter mp = (ModelParameter)param;

			double h = labelSize.Height;
			// The stored offset marks the label's upper-left corner, while the oriented rectangle
			// is anchored at its lower-left; stepping back by the height along the up vector
			// converts one to the other. With up (0, -1), offset (-20, -20) and height 10, the
			// anchor lies at node corner plus (-20, -10).
			return new YOrientedRectangle(mp.OffsetX - h * mp.UpVectorX + nodeLayout.X,
			                            mp.OffsetY - h * mp.UpVectorY + nodeLayout.Y,
			                            labelSize.Width, h, mp.UpVectorX, mp.UpVectorY);
		}

		/// <summary>
		/// Returns a single <see cref="ILabelCandidate"/> that represents the current label placement.
		/// </summary>
		public virtual zaldaNia.Algorithms.YList GetLabelCandidates(INodeLabelLayout labelLayout, INodeLayout nodeLayout)
		{
			zaldaNia.Algorithms.YList candidates = new zaldaNia.Algorithms.YList();
			// Free placement has exactly one candidate, the label's current box, so a labeling
			// step can only keep it where it is.
			candidates.Add(new NodeLabelCandidate(labelLayout.OrientedBox, labelLayout.ModelParameter,
				labelLayout, false));
			return candidates;
		}

		/// <summary>
		/// Creates a model parameter that encapsulates the information describing the given <see cref="YOrientedRectangle"/>.
		/// The resulting parameter will be used when obtaining the layout via <code>GetLabelPlacement</code>.
		/// </summary>
		public virtual object CreateModelParameter(YOrientedRectangle labelBounds, INodeLayout nodeLayout)
		{
			// NaN coordinates would spread into the stored offset and make every later placement
			// NaN, so they are rejected here.
			if (LayoutGraphUtilities.HasNaNComponent(labelBounds))
			{
				throw new ArgumentException("Invalid label bounds: " + labelBounds);
			}
			double upX = labelBounds.UpX;
			double upY = labelBounds.UpY;
			double height = labelBounds.Height;
			// This is the inverse of GetLabelPlacement: moving height units along the up vector
			// from the anchor gives the upper-left corner, which is then stored relative to the
			// node corner.
			return new ModelParameter(
				labelBounds.AnchorX + height * upX - nodeLayout.X,
				labelBounds.AnchorY + height * upY - nodeLayout.Y,
				upX, upY);
		}

		/// <summary>
		/// Encapsulates the offset and orientation of a node label.
		/// </summary>
		public class ModelParameter
		{
			internal double OffsetX;
			internal double OffsetY;
			internal double UpVectorX;
			internal double UpVectorY;

			/// <summary>Creates a parameter that places a label with a gap of 0 pixels from the top-left node corner.</summary>
			public ModelParameter() : this(0, 0, 0, -1) { }

			/// <summary>
			/// Creates a parameter that places a label at an offset of <tt>dx</tt> and <tt>dy</tt> pixels
			/// from the top-left node corner.
			/// </summary>
			public ModelParameter(double dx, double dy)
                : this(dx, dy, 0, -1) { }

			internal ModelParameter(double x_, double y, double upX_, double upY_) {
				this.OffsetX = x_; this.OffsetY = y; this.UpVectorX = upX_; this.UpVectorY = upY_;
			}

			/// <summary>
			/// Returns the location of a label relative to the top-left node corner.
			/// </summary>
			public virtual YPoint Point {
				get { return new YPoint(OffsetX, OffsetY); }
			}

			/// <summary>
			/// Sets the label location by <tt>x</tt> and <tt>y</tt> coordinates 
			/// relative to the node layout at hand, not accounting for the actual label direction. 
			/// </summary>
			public virtual void SetPoint(double _x, double _y) {
				this.OffsetX = _x; this.OffsetY = _y;
			}
		}
	}
}
