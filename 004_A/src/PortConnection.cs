/// <summary>
/// Holds the two end nodes of a connection, the index on each node and the direction of the route;
/// values are fixed once made.
/// </summary>
internal class PortConnection {
	/// <summary>
	/// Codes for which end of the connection a port belongs to: none, source or target.
	/// </summary>
	public const int PortNone = 0;

	public const int PortSource = 1;

	public const int PortTarget = 2;

	private zaldaNia.Algorithms.Node source;

	private zaldaNia.Algorithms.Node target;

	private int sourceIndex;

	private int targetIndex;

	private OrthogonalDirection direction;

	public PortConnection(zaldaNia.Algorithms.Node source, zaldaNia.Algorithms.Node target, int sourceIndex, int targetIndex, OrthogonalDirection direction) {
		this.source = source;
		this.target = target;
		this.sourceIndex = sourceIndex;
		this.targetIndex = targetIndex;
		this.direction = direction;
	}

	/// <summary>
	/// </summary>
	/// <returns>
	///         Returns the source. </returns>
	public virtual zaldaNia.Algorithms.Node SourceNode() {
		return source;
	}

	/// <summary>
	/// </summary>
	/// <returns>
	///         Returns the target. </returns>
	public virtual zaldaNia.Algorithms.Node TargetNode() {
		return target;
	}

	/// <summary>
	/// </summary>
	/// <returns>
	///         Returns the source index. </returns>
	public virtual int SourceIndex() {
		return sourceIndex;
	}

	/// <summary>
	/// </summary>
	/// <returns>
	///         Returns the target index. </returns>
	public virtual int TargetIndex() {
		return targetIndex;
	}

	/// <summary>
	/// </summary>
	/// <returns>
	///         Returns the direction of the route. </returns>
	public virtual OrthogonalDirection Direction() {
		return direction;
	}
}
