namespace zaldaNia.Layout.Grouping
{
	/// <summary>
	/// How a <see cref="FixGroupLayoutStage"/> routes the edges that had to be redirected because
	/// an end node lies inside a fixed group node. The first value is the stage's default.
	/// </summary>
	public enum InterEdgeRoutingStyle : sbyte
	{
		/// <summary>The edges keep their bends; their ends without strong port constraints move to the node centers.</summary>
		ReRoute = 0,

		/// <summary>The edges are routed by the stage's inter-edge router.</summary>
		Auto = 1,

		/// <summary>The edges lose their bends and run straight between their ends.</summary>
		ReDrawFromScratch = 2,
	}
}
