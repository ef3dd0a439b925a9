/// <summary>
/// Spacing step that ignores the given spacing entirely.
/// </summary>
internal class NoOpSpacingStep : IConfigurable {
  public virtual void Apply(LayoutSpacing spacing) {
  }
}
