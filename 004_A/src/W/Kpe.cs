using System;

namespace W
{
  /// <summary>
  /// An utility class that just offers public constants for the string keys of the DataProvider 
  /// parameters of intersection calculators.
  /// </summary>
  public static class Kpe
  {
    
    /// <summary>
    /// Key under which a data provider maps each edge to the calculator used at its source end; Kpn
    /// reads it.
    /// </summary>
    public static readonly Object G = "y.layout.IntersectionCalculator.SOURCE_INTERSECTION_CALCULATOR_DPKEY";
    
    public static readonly Object h = "y.layout.IntersectionCalculator.TARGET_INTERSECTION_CALCULATOR_DPKEY";
  }
}
