namespace zaldaNia.Layout
{
	/// <summary>
	/// The layout of a node: the location and size of its bounding box in world coordinates.
	/// </summary>
	public interface INodeLayout
	{
		/// <summary>The x coordinate of the upper left corner.</summary>
		double X { get; }

		/// <summary>The y coordinate of the upper left corner.</summary>
		double Y { get; }

		/// <summary>The width of the node.</summary>
		double Width { get; }

		/// <summary>The height of the node.</summary>
		double Height { get; }

		/// <summary>Moves the upper left corner to (x,y); the size stays.</summary>
		void SetLocation(double x, double y);

		/// <summary>Sets the size; the upper left corner stays.</summary>
		void SetSize(double width, double height);
	}
}
