namespace zaldaNia.Layout.Transformer
{
  /// <summary>
  /// Uses int as the backing type; member order 0 to 4 gives the values.
  /// </summary>
  public enum OperationType
  {
    MirrorXAxis,
    MirrorYAxis,
    Rotate,
    Scale,
    Translate,
    /// <summary>The name <see cref="GraphTransformer"/> uses for <see cref="MirrorXAxis"/>: y changes.</summary>
    FlipX = MirrorXAxis,
    /// <summary>The name <see cref="GraphTransformer"/> uses for <see cref="MirrorYAxis"/>: x changes.</summary>
    FlipY = MirrorYAxis,
  }
}
