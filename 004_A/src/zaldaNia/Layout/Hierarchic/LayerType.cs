namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Describes the different types of node layers used in the hierarchic layout algorithm
  /// </summary>
  public enum LayerType : sbyte
  {
    /// <summary>
    /// Member order gives the numeric values 0 to 5; the backing type is sbyte.
    /// </summary>
    Normal,
    Label,
    SourceGroupNodes,
    TargetGroupNodes,
    /// <summary>
    /// Upper and lower connector layers match InsertGroupConnectorLayer's upper flag.
    /// </summary>
    UpperGroupConnectorNodes,
    LowerGroupConnectorNodes,
    /// <summary>
    /// This version keeps source and target label nodes in one Label layer type; the router's
    /// names for the two kinds stand for it.
    /// </summary>
    SourceLabels = Label,
    TargetLabels = Label,
  }
}
