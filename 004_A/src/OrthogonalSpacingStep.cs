/// <summary>
/// Sets the orthogonal layout's grid spacing from the node distance and ignores the layer distance.
/// </summary>
internal class OrthogonalSpacingStep : IConfigurable {
  private readonly zaldaNia.Layout.Orthogonal.OrthogonalLayout orthogonalLayout;

  public virtual void Apply(LayoutSpacing spacing) {
    this.orthogonalLayout.GridSpacing = spacing.NodeDistance();
  }

  internal OrthogonalSpacingStep(zaldaNia.Layout.Orthogonal.OrthogonalLayout orthogonalLayout) {
    this.orthogonalLayout = orthogonalLayout;
  }
}
