namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Edge record whose direction and port constraints the layout may change while it runs.
  /// </summary>
  public interface IMutableEdgeData : IEdgeData
  {
    void SetReversed(bool reversed);

    /// <summary>
    /// Returns the record that carries the constraint at the source (atSource) or target end: this
    /// record changed in place, or a new record that replaces it.
    /// </summary>
    IEdgeData WithPortConstraint(bool atSource, PortConstraint portConstraint);
  }
}
