namespace zaldaNia.Layout.Circular
{
  /// <summary>
  /// How the nodes of one partition are arranged: on a cycle, on a disk, or on a disk with an
  /// organic prelayout. Cycle is 0 and therefore the default.
  /// </summary>
  public enum PartitionStyle : sbyte
  {
    Cycle = 0,
    Disk = 1,
    Organic = 2,
  }
}
