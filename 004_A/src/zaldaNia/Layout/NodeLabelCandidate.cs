namespace zaldaNia.Layout
{
	using YOrientedRectangle = zaldaNia.Algorithms.Geometry.YOrientedRectangle;
	using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
	using YDimension = zaldaNia.Algorithms.Geometry.YDimension;
	
	/// <summary>
	/// Models a potential label location for a node and thus can be used to select among possible locations for specific
	/// node labels.
	/// </summary>
	public class NodeLabelCandidate : LabelCandidate
	{
		/// <summary>
		/// Creates a new candidate instance with the given corner coordinates relative to the bounding box of the node this candidate is supposed to be used for.
		/// </summary>
		/// <param name="labelBox"> the corner coordinates relative to the bounding box of the node this candidate is supposed to be used for. </param>
		/// <param name="param"> an arbitrary configuration attribute that can be used for implementation specific purposes. </param>
		/// <param name="owner"> the <seealso cref="INodeLabelLayout">label information</seealso> this candidate will belong to </param>
		public NodeLabelCandidate(YOrientedRectangle labelBox, object param, INodeLabelLayout owner, bool @internal = false) : base(labelBox, param, owner, @internal)
		{
		}

		/// <summary>
		/// Same as the rectangle overload, but the box is given by a point and a size; the owner is
		/// passed on as its base label layout.
		/// </summary>
		public NodeLabelCandidate(YPoint ypoint, YDimension size, object param, INodeLabelLayout owner, bool @internal = false) : base(ypoint, size, param, owner, @internal)
		{
		}
	}
}
