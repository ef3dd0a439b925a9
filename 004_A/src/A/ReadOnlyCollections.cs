/*
 * Provides list helpers for binary search, sorting and shuffling, plus adapters that expose other
 * collections or plain enumerables as DES or DBE without allowing changes. Views keep a reference
 * to the backing collection and forward reads to it, so later changes show through, while their
 * mutators throw. Create picks an adapter by runtime type: DES instances pass through, non-generic
 * ICollection and IEnumerable sources get GeneralDataCollection, and other IEnumerable<T> sources
 * get SpecificDataCollection<T> built by reflection. The adapters read their source anew on every
 * call, so Count and G walk it each time unless a count is available.
 */
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 1591
// Disable missing XML comment warnings for the rest of this file.

namespace A {

  #region Wrapper Region

  /// <summary>
  /// Contains static utility methods for searching and sorting lists and
  /// factory methods for creating read-only collections from
  /// <see cref="DES"/>s backed by another collection.
  /// </summary>
  internal static class ReadOnlyCollections {
    /// <summary>
    /// An immutable empty list.
    /// </summary>
    public static readonly DBE EmptyList = new EmptyCollection();

    /// <summary>
    /// Searches the sorted list for the given key using the given comparer.
    /// Returns the index of the key, or <c>-(insertion point + 1)</c> if the
    /// key is not contained.
    /// </summary>
    public static int BinarySearch(DBE list, object key, IComparer comparer) {
      // In a sorted list, everything before low compares below the key and everything after high
      // compares above it. When the range empties, low is therefore the insertion point.
      int low = 0;
      int high = list.Count - 1;
      while (high >= low) {
        // Computing mid as low + (high - low) / 2 avoids the int overflow that low + high could
        // reach on very large lists.
        int mid = low + (high - low) / 2;
        object element = list.NS(mid);
        int cmp = comparer.Compare(element, key);
        if (cmp == 0) {
          return mid;
        }
        if (cmp > 0) {
          high = mid - 1;
        } else {
          low = mid + 1;
        }
      }
      // A miss always returns a negative number. For 10, 20, 30 and key 25, low ends at 2 and -3
      // is returned, and an empty list returns -1. When the key appears more than once, any of the
      // matching indexes may be returned.
      return -(low + 1);
    }

    /// <summary>
    /// Sorts the given list in place.
    /// </summary>
    public static void Sort(DBE list) {
      // Elements are copied to an array, ordered there, then written back one index at a time
      // through SS, so the list must accept replacement at every index. The read-only list view in
      // this class throws NotSupportedException on the first write.
      object[] elements = list.GE();
      JVC.P(elements);
      for (int i = 0; i < elements.Length; i++) {
        list.SS(i, elements[i]);
      }
    }

    /// <summary>
    /// Sorts the given list in place using the given comparer.
    /// </summary>
    public static void Sort(DBE list, IComparer comparer) {
      object[] elements = list.GE();
      JVC.S(elements, comparer);
      for (int i = 0; i < elements.Length; i++) {
        list.SS(i, elements[i]);
      }
    }

    /// <summary>
    /// Brings the elements of the given list into a random order.
    /// </summary>
    internal static void Shuffle(DBE list) {
      // Runs four sort passes with a comparer that returns 0, 1 or -1 according to random.L(3), so
      // the final order depends on those values rather than on the elements.
      KIC random = new KIC();
      IComparer comparer = new RandomComparer(random);
      for (int i = 0; i < 4; i++) {
        Sort(list, comparer);
      }
    }

    /// <summary>
    /// Factory method for a collection implementation that cannot be
    ///  modified and is backed by another <see cref="DES"/>. Any
    ///  element changes to the given Collection are reflected in the
    ///  returned read-only view. The returned view delegates to the original
    ///  collection.
    /// </summary>
    /// <param name="object">the backing collection.</param>
    public static DES ReadOnlyCollectionView(DES @object) {
      // A null source throws ArgumentNullException. Otherwise the view keeps the reference, so it
      // reflects later changes instead of taking a snapshot.
      if (@object == null)
        throw new System.ArgumentNullException();
      return new UnmodifiableCollection(@object);
    }
    /// <summary>
    /// Factory method for a list implementation that cannot be
    ///  modified and is backed by another <see cref="DBE"/>.
    ///  Any element changes to the given Collection are reflected in the
    ///  returned read-only view. The returned view delegates to the original
    ///  collection.
    /// </summary>
    /// <param name="list">the backing collection.</param>
    public static DBE ReadOnlyCollectionView(DBE
      list) {
      if (list == null)
        throw new System.ArgumentNullException();
      return new UnmodifiableList(list);
    }
    /// <summary>
    /// Returns the given object as a collection. A <see cref="DES"/> is
    ///  returned as it is, any other enumerable is wrapped in a read-only
    ///  collection backed by it. Returns <see langword="null"/> if the input
    ///  is <see langword="null"/> or not enumerable.
    /// </summary>
    /// <param name="input">a collection with initial contents.</param>
    public static DES Create(object input) {
      // The checks run in a fixed order and the first match wins. An array or List<T> implements
      // the non-generic ICollection and so gets a GeneralDataCollection. The generic path is
      // reached only by enumerables that are not ICollection; a string, for example, becomes
      // SpecificDataCollection<char>.
      if (input == null) {
        return null;
      }
      DES c = input as DES;
      if (c != null) {
        return c;
      }
      System.Collections.ICollection collection =
        input as System.Collections.ICollection;
      if (collection != null) {
        return new GeneralDataCollection(collection);
      }
      Type gen = getGenericEnumType(input.GetType());
      if (gen != null) {
        // try to create specific type for better Generic support
        Type[] genTypeParams = gen.GetGenericArguments();
        // Closes SpecificDataCollection over the element type found and invokes its constructor
        // taking IEnumerable<T>. Because gen is that same closed IEnumerable<T>, the constructor
        // lookup matches.
        Type specificType = typeof(SpecificDataCollection<>).MakeGenericType(
          genTypeParams);
        return specificType.GetConstructor(new Type[] { gen })
          .Invoke(new object[] { input }) as DES;
      }
      System.Collections.IEnumerable iEnum =
        input as System.Collections.IEnumerable;
      if (iEnum != null) {
        return new GeneralDataCollection(iEnum);
      }
      return null;
    }
    // searches through list of interfaces to find a matching generic
    // IEnumerable type
    private static Type getGenericEnumType(Type type) {
      // Returns the first closed IEnumerable<T> in the order GetInterfaces lists the interfaces. A
      // type implementing both IEnumerable<int> and IEnumerable<string> yields whichever is listed
      // first, and open generic definitions are skipped.
      Type[] ints = type.GetInterfaces();
      for (int i = 0; i < ints.Length; ++i) {
        Type test = ints[i];
        // test if we directly found an IEnumerable<T>
        if (test == typeof(IEnumerable<>)) {
          return test;
        } else if (test.IsGenericTypeDefinition) {
          // do nothing
        } else if (test.IsGenericType) {
          if (test.GetGenericTypeDefinition() == typeof(IEnumerable<>)) {
            return test;
          }
        }
      }
      return null;
    }
    #region Inner Type EmptyCollection
    /// <summary>
    /// An immutable empty list.
    /// </summary>
    private sealed class EmptyCollection : YES {
      /// <summary>
      /// Any index, even a negative one, gives null instead of throwing, and Count is always 0.
      /// </summary>
      public override object NS(int index) {
        return null;
      }
      public override int Count {
        get { return 0; }
      }
    }
    #endregion
    #region Inner Type RandomComparer
    private sealed class RandomComparer : IComparer {
      private readonly KIC random;
      public RandomComparer(KIC random) {
        this.random = random;
      }
      /// <summary>
      /// Maps the result of random.L(3) to a comparison: 0 means equal, 1 means greater and any
      /// other value means less. Both arguments are ignored.
      /// </summary>
      public int Compare(object o1, object o2) {
        int value = random.L(3);
        if (value == 0) {
          return 0;
        }
        if (value == 1) {
          return 1;
        }
        return -1;
      }
    }
    #endregion
    #region Inner Type UnmodifiableCollection
    /// <summary>
    /// Forwards G, Contains and Count to the wrapped collection on every call, while Clear and
    /// Remove throw NotSupportedException. The cursor from HE is wrapped too, so removal through it
    /// also throws.
    /// </summary>
    private class UnmodifiableCollection : MES {
      private readonly DES c;
      internal UnmodifiableCollection(DES c) {
        this.c = c;
      }
      public override bool G {
        get {
          return c.G;
        }
      }
      public override bool Contains(Object o) {
        return c.Contains(o);
      }
      public override void Clear() {
        throw new System.NotSupportedException("Collection is unmodifiable");
      }
      public override bool Remove(Object o) {
        throw new System.NotSupportedException("Collection is unmodifiable");
      }
      public override HG HE() {
        return new UnmodifiableCursor(c);
      }
      public override int Count {
        get {
          return c.Count;
        }
      }
    }
    #endregion
    #region Inner Type UnmodifiableList
    /// <summary>
    /// Wraps a DBE the same way. Index reads, IndexOf, ES and Count go to the parent, and CS, SS,
    /// Remove and Clear throw NotSupportedException. Both kinds of cursor it returns are read-only
    /// wrappers around the parent's own cursors.
    /// </summary>
    private class UnmodifiableList : YES {
      private readonly DBE parent = null;
      internal UnmodifiableList(DBE list) {
        this.parent = list;
      }
      public override void Clear() {
        throw new System.NotSupportedException("List is unmodifiable");
      }
      public override Object CS(int index) {
        throw new System.NotSupportedException("List is unmodifiable");
      }
      public override bool Remove(Object o) {
        throw new System.NotSupportedException("List is unmodifiable");
      }
      public override HG HE() {
        return new UnmodifiableCursor(parent);
      }
      public override int IndexOf(Object o) {
        return parent.IndexOf(o);
      }
      public override int ES(Object o) {
        return parent.ES(o);
      }
      public override JBE UE(int index) {
        return new UnmodifiableListCursor(parent, index);
      }
      public override Object SS(int index, Object o) {
        throw new System.NotSupportedException("List is unmodifiable");
      }
      public override Object NS(int index) {
        return parent.NS(index);
      }
      public override int Count {
        get {
          return parent.Count;
        }
      }
    }
    private class UnmodifiableCursor : HG {
      private readonly HG parent;
      /// <summary>
      /// The parent cursor is obtained once, here, and every later read goes to that one cursor.
      /// </summary>
      internal UnmodifiableCursor(DES col) {
        parent = col.HE();
      }
      public virtual bool I {
        get {
          return parent.I;
        }
      }
      public virtual object Z() {
        return parent.Z();
      }
      public virtual void Q() {
        throw new System.NotSupportedException("Collection is unmodifiable");
      }
    }
    private class UnmodifiableListCursor : JBE {
      private readonly JBE parent;
      /// <summary>
      /// Takes the parent's UE(index) cursor at construction. D, M and Q throw
      /// NotSupportedException, and every other member passes straight through.
      /// </summary>
      internal UnmodifiableListCursor(DBE col, int index) {
        parent = col.UE(index);
      }
      public virtual void D(Object o) {
        throw new System.NotSupportedException("List is unmodifiable");
      }
      public virtual bool O {
        get {
          return parent.O;
        }
      }
      public virtual int U() {
        return parent.U();
      }
      public virtual Object H() {
        return parent.H();
      }
      public virtual int J() {
        return parent.J();
      }
      public virtual void M(Object o) {
        throw new System.NotSupportedException("List is unmodifiable");
      }
      public virtual bool I {
        get {
          return parent.I;
        }
      }
      public virtual object Z() {
        return parent.Z();
      }
      public virtual void Q() {
        throw new System.NotSupportedException("List is unmodifiable");
      }
    }
    #endregion
    #region Inner Type GeneralCursor

    private sealed class GeneralCursor : HG {
      private readonly System.Collections.IEnumerator c;
      private bool iterated;
      private bool hasNext;

      internal GeneralCursor(System.Collections.IEnumerator enumr) {
        this.c = enumr;
        this.iterated = true;
        this.hasNext = false;
      }

      public bool I {
        get {
          if (iterated) {
            hasNext = c.MoveNext();
            iterated = false;
          }
          return hasNext;
        }
      }

      public object Z() {
        if (I) {
          iterated = true;
          return c.Current;
        }
        throw new System.InvalidOperationException();
      }

      public void Q() {
        throw new System.InvalidOperationException();
      }
    }

    #endregion

    #region Inner Type GeneralDataCollection

    /// <summary>
    /// Presents a non-generic IEnumerable as a read-only DES. Reads enumerate the source afresh on
    /// every call, mutators throw NotImplementedException, and IsReadOnly is always true.
    /// </summary>
    private sealed class GeneralDataCollection : DES {
      private readonly System.Collections.IEnumerable c;

      internal GeneralDataCollection(System.Collections.IEnumerable c) {
        this.c = c;
      }

      public bool M(object o) {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      public bool D(DES coll) {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      public void Clear() {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      /// <summary>
      /// Performs a linear scan. A null argument matches only null elements; any other argument is
      /// compared with each element through its own Equals.
      /// </summary>
      public bool Contains(object @object) {
        if (@object == null) {
          foreach (object @test in c) {
            if (@test == null) {
              return true;
            }
          }
          return false;
        } else {
          foreach (object @test in c) {
            if (@object.Equals(@test)) {
              return true;
            }
          }
          return false;
        }
      }

      /// <summary>
      /// Returns true when every element from the other collection's cursor is found by Contains,
      /// and also for an empty argument. Each lookup is a full scan, so the cost grows with the
      /// product of both sizes.
      /// </summary>
      public bool YE(DES coll) {
        HG it = coll.HE();
        while (it.I) {
          if (!Contains(it.Z())) {
            return false;
          }
        }
        return true;
      }

      public bool G {
        // Starts a new enumerator and reports empty when it yields no first element.
        get { return !c.GetEnumerator().MoveNext(); }
      }

      public HG HE() {
        return new GeneralCursor(c.GetEnumerator());
      }

      public bool Remove(object @object) {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      public bool ZE(DES coll) {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      public bool QE(DES coll) {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      /// <summary>
      /// A DES source supplies its own Count and CopyTo. Otherwise the array overload is called
      /// with an empty object array, which is shorter than any non-empty source and so is replaced
      /// there.
      /// </summary>
      public object[] GE() {
        DES bridge = c as DES;
        if (bridge != null) {
          object[] result = new object[bridge.Count];
          bridge.CopyTo(result, 0);
          return result;
        } else {
          return (object[])GE(new object[0]);
        }
      }

      /// <summary>
      /// Without a DES source the count comes from enumerating to the end, so Count costs a full
      /// pass on every call.
      /// </summary>
      private int getLength() {
        DES bridge = c as DES;
        if (bridge != null) {
          return bridge.Count;
        } else {
          int count = 0;
          System.Collections.IEnumerator it = c.GetEnumerator();
          while (it.MoveNext()) {
            count++;
          }
          return count;
        }
      }

      /// <summary>
      /// Fills the given array when it is long enough; otherwise it fills the array MAC.S returns
      /// for the same element type and length. When room is left, only the slot just after the last
      /// element is set to null. A length-5 array receiving 3 elements gets null at index 3 and
      /// keeps index 4 as it was.
      /// </summary>
      public System.Array GE(System.Array object_Array) {
        int length = getLength();
        if (length > object_Array.Length) {
          Type @object = object_Array.GetType().GetElementType();
          object_Array = MAC.S(@object, length);
        }
        int t = 0;
        foreach (object o in c) {
          object_Array.SetValue(o, t++);
        }
        if (t < object_Array.Length) {
          object_Array.SetValue(null, t);
        }
        return object_Array;
      }

      public override bool Equals(object obj) {
        return base.Equals(obj);
      }

      public override int GetHashCode() {
        return base.GetHashCode();
      }

      /// <summary>
      /// Writes from index onward with Array.SetValue, which throws when the array runs out of room
      /// or an element does not fit its element type.
      /// </summary>
      public void CopyTo(System.Array array, int index) {
        foreach (object o in c) {
          array.SetValue(o, index++);
        }
      }

      public int Count {
        get {
          return getLength();
        }
      }

      public bool IsReadOnly {
        get {
          return true;
        }
      }

      public System.Collections.IEnumerator GetEnumerator() {
        return c.GetEnumerator();
      }

      System.Collections.Generic.IEnumerator<object>
        System.Collections.Generic.IEnumerable<object>.GetEnumerator() {
        // Wraps the same non-generic enumerator so a foreach over IEnumerable<object> works; the
        // wrapper's Dispose does nothing.
        return new GenericEnumerator(c.GetEnumerator());
      }

      void System.Collections.Generic.ICollection<object>.Add(object item) {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      void System.Collections.Generic.ICollection<object>.CopyTo(
        object[] array, int arrayIndex) {
        foreach (object o in c) {
          array.SetValue(o, arrayIndex++);
        }
      }

      public object SyncRoot {
        get {
          return this;
        }
      }

      public bool IsSynchronized {
        get {
          return false;
        }
      }
    }

    private sealed class GenericEnumerator :
      IEnumerator<object> {
      IEnumerator c;
      internal GenericEnumerator(IEnumerator c) {
        this.c = c;
      }
      public object Current {
        get {
          return c.Current;
        }
      }
      object System.Collections.IEnumerator.Current {
        get { return c.Current; }
      }
      public void Dispose() {

      }
      public bool MoveNext() {
        return c.MoveNext();
      }
      public void Reset() {
        c.Reset();
      }
    }
    #endregion
    /// <summary>
    /// Works as the same read-only adapter as GeneralDataCollection, but for an
    /// IEnumerable&lt;T0&gt;, and Create builds it through reflection. Elements are boxed to object
    /// on the way out. The count comes from ICollection&lt;T0&gt;.Count when the source has one,
    /// and from a full enumeration otherwise.
    /// </summary>
    internal sealed class SpecificDataCollection<T0> : DES {
      private readonly IEnumerable<T0> c;

      public SpecificDataCollection(IEnumerable<T0> c) {
        this.c = c;
      }

      public bool M(object o) {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      public bool D(DES coll) {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      public void Clear() {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      public bool Contains(object @object) {
        // For a value type T0, comparing an element with null is always false, so Contains(null)
        // returns false there. With a non-null argument, each element is boxed and passed to the
        // argument's Equals.
        if (@object == null) {
          foreach (T0 @test in c) {
            if (@test == null) {
              return true;
            }
          }
          return false;
        } else {
          foreach (T0 @test in c) {
            if (@object.Equals(@test)) {
              return true;
            }
          }
          return false;
        }
      }

      public bool YE(DES coll) {
        HG it = coll.HE();
        while (it.I) {
          if (!Contains(it.Z())) {
            return false;
          }
        }
        return true;
      }

      public bool G {
        get { return !c.GetEnumerator().MoveNext(); }
      }

      public HG HE() {
        return new GeneralCursor(c.GetEnumerator());
      }

      public bool Remove(object @object) {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      public bool ZE(DES coll) {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      public bool QE(DES coll) {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      private int getLength() {
        ICollection<T0> coll = c as ICollection<T0>;
        if (coll != null) {
          return coll.Count;
        } else {
          int count = 0;
          System.Collections.Generic.IEnumerator<T0> it = c.GetEnumerator();
          while (it.MoveNext()) {
            count++;
          }
          return count;
        }
      }

      public int Length() {
        return getLength();
      }

      public object[] GE() {
        object[] result = new object[getLength()];
        int index = 0;
        foreach (T0 o in c) {
          object tmp = o;
          result[index++] = tmp;
        }
        return result;
      }

      /// <summary>
      /// Each getLength call here may enumerate the whole source, and the fill loop enumerates it
      /// once more. The null-after-last-element rule matches GeneralDataCollection.
      /// </summary>
      public System.Array GE(System.Array object_Array) {
        if (getLength() > object_Array.Length) {
          Type @object = object_Array.GetType().GetElementType();
          object_Array = MAC.S(@object, getLength());
        }
        int t = 0;
        foreach (T0 o in c) {
          object_Array.SetValue(o, t++);
        }
        if (t < object_Array.Length) {
          object_Array.SetValue(null, t);
        }
        return object_Array;
      }

      public override bool Equals(object obj) {
        return base.Equals(obj);
      }

      public override int GetHashCode() {
        return base.GetHashCode();
      }

      public void CopyTo(System.Array array, int index) {
        foreach (T0 o in c) {
          array.SetValue(o, index++);
        }
      }

      public int Count {
        get {
          return getLength();
        }
      }

      public bool IsReadOnly {
        get {
          return true;
        }
      }

      public System.Collections.IEnumerator GetEnumerator() {
        return c.GetEnumerator();
      }

      System.Collections.Generic.IEnumerator<object>
        System.Collections.Generic.IEnumerable<object>.GetEnumerator() {
        return new GenericEnumerator<T0>(c.GetEnumerator());
      }

      void System.Collections.Generic.ICollection<object>.Add(object item) {
        throw new System.NotImplementedException(
          "This method is not supported by this read-only collection");
      }

      void System.Collections.Generic.ICollection<object>.CopyTo(
        object[] array, int arrayIndex) {
        foreach (T0 o in c) {
          array.SetValue(o, arrayIndex++);
        }
      }

      public object SyncRoot {
        get {
          return this;
        }
      }

      public bool IsSynchronized {
        get {
          return false;
        }
      }
    }

    private sealed class GenericEnumerator<P> :
      System.Collections.Generic.IEnumerator<object> {
      System.Collections.Generic.IEnumerator<P> c;
      internal GenericEnumerator(System.Collections.Generic
        .IEnumerator<P> c) {
        this.c = c;
      }
      public object Current {
        get {
          return c.Current;
        }
      }
      object System.Collections.IEnumerator.Current {
        get { return c.Current; }
      }
      /// <summary>
      /// Unlike the non-generic wrapper, disposal is forwarded, so disposing this wrapper also
      /// disposes the source's IEnumerator&lt;P&gt;.
      /// </summary>
      public void Dispose() {
        c.Dispose();
      }
      public bool MoveNext() {
        return c.MoveNext();
      }
      public void Reset() {
        c.Reset();
      }
    }
  }

  #endregion

}
#pragma warning restore 1591
