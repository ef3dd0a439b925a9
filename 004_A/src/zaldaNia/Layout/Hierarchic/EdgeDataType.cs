namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Kind of an edge record: an ordinary edge, or one of the helper edges the layout inserts.
  /// </summary>
  public enum EdgeDataType : sbyte
  {
    Normal,
    DirectSameLayerEdge,
    GroupNodeInterconnector,
    RedirectedGroupEdge,
    BorderEdge,
  }
}
