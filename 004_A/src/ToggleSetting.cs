/// <summary>
/// A two-way mode switch. <see cref="PlanarizedEmbedding.RecoverEdge"/> reads it as the kind of
/// change to record: <see cref="Disabled"/> an edge split into segments, <see cref="Enabled"/>
/// segments merged into an edge.
/// </summary>
internal enum ToggleSetting
{
	Disabled,
	Enabled
}
