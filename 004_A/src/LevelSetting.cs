/// <summary>
/// How strongly the orthogonal edge router spreads the ports of the edges at one node side
/// (<see cref="OrthogonalEdgeRouter.PortAssignmentStyle"/>); each level switches one of the
/// router's port styles on, <see cref="None"/> none of them.
/// </summary>
internal enum LevelSetting : sbyte {
	None,
	Low,
	Medium,
	High,
}
