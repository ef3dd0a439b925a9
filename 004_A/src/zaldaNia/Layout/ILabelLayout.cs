using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// The layout of a label: its box and the parameter of its label model that places it.
	/// </summary>
	public interface ILabelLayout
	{
		/// <summary>The (possibly rotated) box of the label.</summary>
		YOrientedRectangle OrientedBox { get; set; }

		/// <summary>The axis-parallel bounding box of <see cref="OrientedBox"/>.</summary>
		YRectangle BoundingBox { get; }

		/// <summary>The model parameter that describes the label's position in its label model.</summary>
		object ModelParameter { get; set; }
	}
}
