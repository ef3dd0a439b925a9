using zaldaNia.Utils.Annotations;

namespace zaldaNia.Algorithms
{
  /// <summary> Represents a node or edge of a graph.</summary>
  ///
  /// <remarks> This class serves as a superclass for both the <code>Edge</code> class as
  /// well as the <code>Node</code> class.</remarks>
  ///
  /// <seealso cref="Graph">
  /// </seealso>
  /// <seealso cref="Node">
  /// </seealso>
  /// <seealso cref="Edge">
  /// </seealso>
  public class GraphObject
  {
    /// <summary>
    /// These links chain graph objects into the owning graph's list; changing them directly
    /// bypasses that list.
    /// </summary>
    internal GraphObject previousObject;
    internal GraphObject nextObject;
    internal object[] slots;

    internal GraphObject()
    {
    }

    internal GraphObject(int slotCount)
    {
      AllocateSlots(slotCount);
    }

    internal void AllocateSlots(int slotCount)
    {
      // Any slot contents already present are discarded.
      slots = new object[slotCount];
    }

    internal GraphObject GetPreviousObject()
    {
      return previousObject;
    }

    internal GraphObject GetNextObject()
    {
      return nextObject;
    }

    internal void SetPreviousObject(GraphObject previous)
    {
      previousObject = previous;
    }

    internal void SetNextObject(GraphObject next)
    {
      nextObject = next;
    }
  }
}
