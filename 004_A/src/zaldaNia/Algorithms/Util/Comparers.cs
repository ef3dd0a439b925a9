using System;
using System.Collections;
using System.Collections.Generic;
using IComparer_ = System.Collections.Generic.IComparer<object>;
using IComparable = System.IComparable;

namespace zaldaNia.Algorithms.Util {
	using Math = System.Math;
  /// <summary>
  /// Class that provides factory methods to create instances of
  /// common types of comparers.
  /// </summary>
  public static partial class Comparers  {
   /// <summary>
    /// Creates a comparer for edges that compares the edges according to the
    /// int value that the given <see cref="IDataProvider"/>
    /// returns for their source nodes.
    /// </summary>
    public static IComparer_ CreateIntDataSourceComparer(IDataProvider dataProvider) {
      // Each factory call returns a new comparer that holds the given provider. The provider is
      // read at every comparison, so changing its values changes the order of later sorts.
      return new IntDataSourceComparer(dataProvider );
    }


    /// <summary>
    /// Creates a comparer for edges that compares the edges according to the
    /// int value that the given <see cref="IDataProvider"/>
    /// returns for their target nodes.
    /// </summary>
    public static IComparer_ CreateIntDataTargetComparer(IDataProvider dataProvider) {
      return new IntDataTargetComparer(dataProvider );
    }


    /// <summary>
    /// Creates a comparer for edges that compares the edges according to the
    /// double value that the given <see cref="IDataProvider"/>
    /// returns for their source nodes.
    /// </summary>
    public static IComparer_ CreateDoubleDataSourceComparer(IDataProvider dataProvider) {
      return new DoubleDataSourceComparer(dataProvider );
    }


    /// <summary>
    /// Creates a comparer for edges that compares the edges according to the
    /// double value that the given <see cref="IDataProvider"/>
    /// returns for their target nodes.
    /// </summary>
    public static IComparer_ CreateDoubleDataTargetComparer(IDataProvider dataProvider) {
      return new DoubleDataTargetComparer(dataProvider );
    }


    /// <summary>
    /// Creates a comparer for objects that compares them according to the
    /// int value that the given <see cref="IDataProvider"/>
    /// returns for them.
    /// </summary>
    public static IComparer_ CreateIntDataComparer(IDataProvider dataProvider) {
      return new IntDataComparer(dataProvider );
    }


    /// <summary>
    /// Creates a comparer for objects that compares them according to the
    /// double value that the given <see cref="IDataProvider"/>
    /// returns for them.
    /// </summary>
    public static IComparer_ CreateDoubleDataComparer(IDataProvider dataProvider) {
      return new DoubleDataComparer(dataProvider );
    }



    /// <summary>
    /// Creates a comparer for objects (eg nodes, edges, strings, etc) that
    /// implement <see cref="IComparable"/>.
    /// </summary>
    public static IComparer_ CreateComparableComparer() {
      return new ComparableComparer();
    }

    private sealed class  ComparableComparer  : IComparer_, IOrderedComparer, ISortComparer  {
      public  ComparableComparer ()  {
      }
      public int Compare(object edge1, object edge2) {
        // The first argument is cast to IComparable and the second is passed unchanged, so the
        // first argument's own CompareTo defines the order. A first argument that does not
        // implement IComparable throws InvalidCastException.
        return ((IComparable) edge1).CompareTo(edge2);
      }
    }

    private class  IntDataSourceComparer  : IComparer_  {
      internal IDataProvider dataProvider;
      public  IntDataSourceComparer (IDataProvider dataProvider)  {
        this.dataProvider = dataProvider;
      }
      public virtual int Compare(object edge1, object edge2) {
        // Both arguments must be Edge instances, or the cast throws. Only the source nodes are
        // passed to the provider.
        Node node1 = ((Edge) edge1).Source;
        Node node2 = ((Edge) edge2).Source;

        int value1 = this.dataProvider.GetInt(node1);
        int value2 = this.dataProvider.GetInt(node2);

        // Edges whose source nodes have equal values compare as zero, so their relative order is
        // left to the sorting algorithm.
        return Comparers.CompareInts(value1, value2);
      }
    }

    private class  IntDataTargetComparer  : IComparer_  {
      internal IDataProvider dataProvider;
      public  IntDataTargetComparer (IDataProvider dataProvider)  {
        this.dataProvider = dataProvider;
      }
      public virtual int Compare(object edge1, object edge2) {
        // Same as the source variant, but the provider is asked about the target nodes.
        Node node1 = ((Edge) edge1).Target;
        Node node2 = ((Edge) edge2).Target;

        int value1 = this.dataProvider.GetInt(node1);
        int value2 = this.dataProvider.GetInt(node2);

        return Comparers.CompareInts(value1, value2);
      }
    }

    private class  DoubleDataSourceComparer  : IComparer_  {
      internal IDataProvider dataProvider;
      public  DoubleDataSourceComparer (IDataProvider dataProvider)  {
        this.dataProvider = dataProvider;
      }
      public virtual int Compare(object edge1, object edge2) {
        Node node1 = ((Edge) edge1).Source;
        Node node2 = ((Edge) edge2).Source;

        double value1 = this.dataProvider.GetDouble(node1);
        double value2 = this.dataProvider.GetDouble(node2);

        // When either value is NaN, both checks in Compare fail and the edges count as equal.
        return Comparers.Compare(value1, value2);
      }
    }

    private class  DoubleDataTargetComparer  : IComparer_  {
      internal IDataProvider dataProvider;
      public  DoubleDataTargetComparer (IDataProvider dataProvider)  {
        this.dataProvider = dataProvider;
      }
      public virtual int Compare(object edge1, object edge2) {
        Node node1 = ((Edge) edge1).Target;
        Node node2 = ((Edge) edge2).Target;

        double value1 = this.dataProvider.GetDouble(node1);
        double value2 = this.dataProvider.GetDouble(node2);

        return Comparers.Compare(value1, value2);
      }
    }

    private class  DoubleDataComparer  : IComparer_  {
      internal IDataProvider dataProvider;
      public  DoubleDataComparer (IDataProvider dataProvider)  {
        this.dataProvider = dataProvider;
      }
      public virtual int Compare(object edge1, object edge2) {
        // The provider is queried with the compared objects themselves, not with the ends of an
        // edge.
        double value1 = this.dataProvider.GetDouble(edge1);
        double value2 = this.dataProvider.GetDouble(edge2);

        return Comparers.Compare(value1, value2);
      }
    }

    private class  IntDataComparer  : IComparer_  {
      internal IDataProvider dataProvider;
      public  IntDataComparer (IDataProvider dataProvider)  {
        this.dataProvider = dataProvider;
      }
      public virtual int Compare(object edge1, object edge2) {
        int value1 = this.dataProvider.GetInt(edge1);
        int value2 = this.dataProvider.GetInt(edge2);

        return Comparers.CompareInts(value1, value2);
      }
    }

    private class  ComparableDataComparer  : IComparer_, IOrderedComparer  {
      internal IDataProvider dataProvider;
      public  ComparableDataComparer (IDataProvider dataProvider)  {
        this.dataProvider = dataProvider;
      }
      public virtual int Compare(object edge1, object edge2) {
        IComparable value1 = (IComparable) this.dataProvider.Get(edge1);
        IComparable value2 = (IComparable) this.dataProvider.Get(edge2);

        // Both provider values must be non-null and IComparable. The order is defined by the first
        // value's CompareTo.
        return value1.CompareTo(value2);
      }
    }
    /// <summary>
    /// This always returns exactly -1, 0 or 1. It avoids value1 - value2, which would overflow for
    /// int.MinValue and 1.
    /// </summary>
    internal static int CompareInts(int value1, int value2) {
      if (value1 < value2) {
        return -1;
      }
      if (value1 > value2) {
        return 1;
      }
      return 0;
    }
    /// <summary>
    /// Creates a comparer for objects that compares them according to the
    /// <see cref="IComparable"/> value that the given <see cref="IDataProvider"/>
    /// returns for them.
    /// </summary>
    public static IComparer_ CreateComparableDataComparer(IDataProvider dataProvider) {
      return new ComparableDataComparer(dataProvider);
    }
    /// <summary>
    /// Compares its two arguments for order.  Returns a negative
    /// integer, zero, or a positive integer as the first argument is less
    /// than, equal to, or greater than the second.
    /// </summary>
    /// <param name="value1">the first double to be compared.
    /// </param>
    /// <param name="value2">the second double to be compared.
    /// </param>
    /// <returns>a negative integer, zero, or a positive integer as the
    /// first argument is less than, equal to,
    /// or greater than the second.
    /// </returns>
    public static int Compare(double value1, double value2) {
      // Two comparisons keep the result at -1, 0 or 1. Any comparison involving NaN falls through
      // to 0, so Compare(NaN, 3.0) is 0.
      if (value1 < value2) {
        return -1;
      }
      if (value1 > value2) {
        return 1;
      }
      return 0;
    }
  }
}
