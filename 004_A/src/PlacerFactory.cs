/// <summary>
/// Maps integer modes 0 to 6 to segment placer strategies. CreateStrategy builds a new instance on
/// each call and throws ArgumentException for any other value. IsModeApplicable accepts any mode in
/// that range, except that mode 2 is allowed only when the leaf-child count from
/// TreeLayoutContextFactory equals the node's out-degree.
/// </summary>
internal class PlacerFactory
{
  internal const int ModeZero = 0;

  internal const int ModeOne = 1;

  internal const int ModeTwo = 2;

  internal const int ModeThree = 3;

  internal const int ModeFour = 4;

  internal const int ModeFive = 5;

  internal const int ModeSix = 6;

  private PlacerFactory()
  {
  }

  internal static bool IsModeApplicable(zaldaNia.Algorithms.Node node, int mode)
  {
    if (mode == 2)
    {
      return TreeLayoutContextFactory.CountLeafChildren(node) == node.OutDegree;
    }
    return mode >= 0 && mode <= 6;
  }

  internal static SegmentPlacer CreateStrategy(int mode)
  {
    if (mode == 0)
    {
      return new SortedStrategy();
    }

    if (mode == 1)
    {
      return new SuccessorPlacer();
    }

    if (mode == 2)
    {
      return new GridPlacer();
    }

    if (mode == 3)
    {
      return new ChildLayerPlacer();
    }

    if (mode == 4)
    {
      return new AssistantNodeStrategy();
    }

    if (mode == 5)
    {
      return new ChainNodeStrategy();
    }

    if (mode != 6)
    {
      throw new System.ArgumentException();
    }

    return new TreeLayoutStrategy();
  }
}
