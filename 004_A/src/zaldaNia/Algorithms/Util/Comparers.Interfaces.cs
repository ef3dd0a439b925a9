namespace zaldaNia.Algorithms.Util {
  public static partial class Comparers  {
    /// <summary>
    /// Marks a comparer that defines a consistent order: it is transitive, and it returns 0
    /// exactly for the pairs that the order deems equal, so sorts and ordered sets may rely on it.
    /// </summary>
    public interface IOrderedComparer {
    }

    /// <summary>
    /// Marks a comparer that sorts by the natural order of the compared objects.
    /// </summary>
    public interface ISortComparer {
    }
  }
}
