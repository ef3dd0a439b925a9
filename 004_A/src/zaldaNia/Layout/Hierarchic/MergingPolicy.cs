namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Describes the different modes for merging layouts of components.
  /// </summary>
  public enum MergingPolicy : sbyte
  {
    /// <summary>
    /// Left values are the right values plus 1, and alignment adds 16, 32 or 64. For example,
    /// AddRightTopAligned is 16 + 2 = 18 and AddLeftTopAligned is 19.
    /// </summary>
    AddBelow = 0,
    AddAbove = 1,
    AddRightTopAligned = 18,
    AddRightBottomAligned = 34,
    AddRightCenterAligned = 66,
    AddLeftTopAligned = 19,
    AddLeftBottomAligned = 35,
    AddLeftCenterAligned = 67,
    /// <summary>
    /// The names under which DefaultLayeredComponentsMerger reads the values above.
    /// </summary>
    AlignTopAddRight = AddRightTopAligned,
    AlignBottomAddRight = AddRightBottomAligned,
    AlignCenterAddRight = AddRightCenterAligned,
    AlignTopAddLeft = AddLeftTopAligned,
    AlignBottomAddLeft = AddLeftBottomAligned,
    AlignCenterAddLeft = AddLeftCenterAligned,
  }
}
