namespace A { 
/// <summary>
/// Holds the data provider key for the layer constraints memento.
/// </summary>
public static class LOR {
  /// <summary>
  /// The data provider key.
  /// </summary>
  public static readonly object R = "y.layout.hierarchic.incremental.LayerConstraintFactory.LAYER_CONSTRAINTS_MEMENTO_DPKEY";
}
}
