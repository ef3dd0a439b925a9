/*
 * Wraps an array or other enumerable object as a read-only ICollection<object> view without
 * copying its elements. AsReadOnlyCollection uses reflection to find an IEnumerable<T> interface
 * on the argument's runtime type. If it finds one, it builds a GenericReadOnlyCollection<T> for
 * that T; otherwise it falls back to ObjectReadOnlyCollection over the non-generic IEnumerable.
 * Both wrappers keep only a reference to the source, so each Contains, Count and CopyTo call walks
 * the source's current contents. Add, Clear and Remove throw NotImplementedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// This class provides utilities for viewing an array or an <see cref="IEnumerable"/>
/// as a read-only <see cref="ICollection{T}"/>.
/// </summary>
internal static class ReadOnlyCollections {
    /// <summary>
    /// Converts the argument into an <see cref="ICollection{T}"/>.
    /// </summary>
    /// <param name="arrayOrGenericEnumerable">an array or a generic <see cref="IEnumerable{T}"/> instance</param>
    public static ICollection<object> AsReadOnlyCollection(object arrayOrGenericEnumerable) {
        // A null argument yields null rather than an empty collection, so callers must check the
        // result.
        if (arrayOrGenericEnumerable == null) {
            return null;
        }
        // The cast throws InvalidCastException for an argument that is not enumerable; an int[],
        // for example, passes and its runtime type implements IEnumerable<int>, which the next
        // step detects.
        IEnumerable enumerable = (IEnumerable)arrayOrGenericEnumerable;
        Type genericEnumerable = ExtractGenericEnumerable(enumerable.GetType());
        if (genericEnumerable != null) {

            // the argument is a generic enumerable: create a wrapper around it
            Type[] elementTypes = genericEnumerable.GetGenericArguments();
            // Closes the generic wrapper over the detected element type, so int gives
            // GenericReadOnlyCollection<int>, then looks up its constructor that takes exactly
            // that IEnumerable<int> type.
            ConstructorInfo genericConstructor =
                typeof(GenericReadOnlyCollection<>).MakeGenericType(elementTypes).GetConstructor(new Type[] { genericEnumerable });
            if (genericConstructor != null) {
                // The wrapper implements ICollection<object>, so the as-cast yields the new
                // instance whenever the constructor was found.
                return genericConstructor.Invoke(new object[] { enumerable }) as ICollection<object>;
            }
        }


        // we couldn't detect a generic enumerable, so wrap it as a collection of objects
        return new ObjectReadOnlyCollection(enumerable);
    }

    /// <summary>
    /// Casts the argument to a non-generic <see cref="IEnumerable"/>.
    /// </summary>
    /// <param name="arrayOrEnumerable">an array or an <see cref="IEnumerable{T}"/>instance</param>
    public static IEnumerable AsEnumerable(object arrayOrEnumerable) {
        // This is only a cast: null passes through as null and a non-enumerable argument throws
        // InvalidCastException.
        return (IEnumerable)arrayOrEnumerable;
    }

    /// <summary>
    /// Extracts the generic enumerable type from the given type
    /// </summary>
    /// <param name="type">the type to analyze</param>
    /// <returns>a generic enumerable type or null</returns>
    static Type ExtractGenericEnumerable(Type type) {
        // Returns the first matching interface in the order GetInterfaces reports them; a type
        // implementing both IEnumerable<A> and IEnumerable<B> gets whichever comes first.
        foreach (Type iface in type.GetInterfaces()) {
            // An open IEnumerable<> is returned as is, while any other open generic interface is
            // skipped before the constructed-type test below.
            if (iface.IsGenericTypeDefinition) {
                if (iface == typeof(IEnumerable<>))
                    return iface;
                else {
                    continue;
                }
            }


            // Matches constructed interfaces such as IEnumerable<string> by comparing their
            // generic definition with IEnumerable<>.
            if (iface.IsGenericType && iface.GetGenericTypeDefinition() == typeof(IEnumerable<>)) {
                return iface;
            }
        }

        return null;
    }

    /// <summary>
    /// View over an IEnumerable&lt;T&gt; that exposes its elements as objects, boxing value types
    /// when they are enumerated or copied.
    /// </summary>
    private class GenericReadOnlyCollection<T> : ICollection<object> {
        readonly IEnumerable<T> enumerable;

        public GenericReadOnlyCollection(IEnumerable<T> enumerable) {
            this.enumerable = enumerable;
        }

        #region Implementation of ICollection<object>

        public void Clear() {
            throw new NotImplementedException("This method is not supported by this read-only collection");
        }

        /// <summary>
        /// Linear scan that calls item.Equals on each element; a null item instead matches the
        /// first null element, so Contains(null) never calls Equals.
        /// </summary>
        public bool Contains(object item) {
            if (item != null) {
                foreach (object o in enumerable) {
                    if (item.Equals(o)) {
                        return true;
                    }
                }
            } else {
                foreach (object o in enumerable) {
                    if (o == null) {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool Remove(object item) {
            throw new NotImplementedException("This method is not supported by this read-only collection");
        }

        public int Count {
            get {
                // LINQ Count is re-evaluated on every read: it uses the source's own count when
                // the source is an ICollection<T> and otherwise enumerates it fully.
                return enumerable.Count();
            }
        }

        public bool IsReadOnly {
            get {
                return true;
            }
        }

        #endregion

        #region Implementation of IEnumerable

        /// <summary>
        /// The non-generic enumerator is the source's own; the explicit IEnumerable&lt;object&gt;
        /// version below wraps it so elements come out typed as object.
        /// </summary>
        public IEnumerator GetEnumerator() {
            return this.enumerable.GetEnumerator();
        }

        #endregion

        #region Implementation of IEnumerable<object>

        IEnumerator<object> IEnumerable<object>.GetEnumerator() {
            return new GenericEnumeratorWrapper<T>(enumerable.GetEnumerator());
        }

        /// <summary>
        /// Forwards every call, Dispose included, to the typed enumerator and returns Current as
        /// object.
        /// </summary>
        private sealed class GenericEnumeratorWrapper<U> : IEnumerator<object> {
            readonly IEnumerator<U> enumerator;

            internal GenericEnumeratorWrapper(IEnumerator<U> enumerator) {
                this.enumerator = enumerator;
            }

            public object Current {
                get { return this.enumerator.Current; }
            }

            object IEnumerator.Current {
                get { return this.enumerator.Current; }
            }

            public void Dispose() {
                this.enumerator.Dispose();
            }

            public bool MoveNext() {
                return this.enumerator.MoveNext();
            }

            public void Reset() {
                this.enumerator.Reset();
            }
        }

        #endregion

        #region Implementation of ICollection<object>

        void ICollection<object>.Add(object item) {
            throw new NotImplementedException("This method is not supported by this read-only collection");
        }

        /// <summary>
        /// Writes elements one after another from arrayIndex without checking capacity first; with
        /// three elements and arrayIndex 2, slots 2, 3 and 4 are written, and a shorter array makes
        /// SetValue throw partway through.
        /// </summary>
        void ICollection<object>.CopyTo(object[] array, int arrayIndex) {
            foreach (T t in this.enumerable) {
                array.SetValue(t, arrayIndex++);
            }
        }

        #endregion

        /// <summary>
        /// Equality and hash code stay reference-based, so two views of the same source are not
        /// equal.
        /// </summary>
        public override bool Equals(object other) {
            return base.Equals(other);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Fallback view over a non-generic IEnumerable; it matches the generic wrapper's behaviour
    /// except that Count goes through GetCount.
    /// </summary>
    private sealed class ObjectReadOnlyCollection : ICollection<object> {
        readonly IEnumerable enumerable;

        public ObjectReadOnlyCollection(IEnumerable enumerable) {
            this.enumerable = enumerable;
        }

        #region Implementation of ICollection<object>

        public void Clear() {
            throw new NotImplementedException("This method is not supported by this read-only collection");
        }

        public bool Contains(object item) {
            if (item != null) {
                foreach (object o in this.enumerable) {
                    if (item.Equals(o)) {
                        return true;
                    }
                }
            } else {
                foreach (object o in enumerable) {
                    if (o == null) {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool Remove(object item) {
            throw new NotImplementedException("This method is not supported by this read-only collection");
        }

        public int Count {
            get {
                return GetCount();
            }
        }

        int GetCount() {
            {
                // An AbstractCollection reports its own Count; any other source is counted by a
                // full pass, so three MoveNext calls returning true give 3.
                AbstractCollection collection = enumerable as AbstractCollection;
                if (collection != null)
                    return collection.Count;
            }
            int sum = 0;
            IEnumerator enumer = enumerable.GetEnumerator();
            while (enumer.MoveNext()) {
                sum++;
            }

            return sum;
        }

        public bool IsReadOnly {
            get {
                return true;
            }
        }

        #endregion

        #region Implementation of IEnumerable

        public IEnumerator GetEnumerator() {
            return this.enumerable.GetEnumerator();
        }

        #endregion

        #region Implementation of IEnumerable<object>

        IEnumerator<object> IEnumerable<object>.GetEnumerator() {
            return new ObjectEnumeratorWrapper(this.enumerable.GetEnumerator());
        }

        private sealed class ObjectEnumeratorWrapper : IEnumerator<object> {
            readonly IEnumerator enumerator;

            internal ObjectEnumeratorWrapper(IEnumerator enumerator) {
                this.enumerator = enumerator;
            }

            public object Current {
                get { return this.enumerator.Current; }
            }

            object IEnumerator.Current {
                get { return this.enumerator.Current; }
            }

            /// <summary>
            /// Nothing is released here, because the non-generic IEnumerator has no Dispose to
            /// forward to.
            /// </summary>
            public void Dispose() {
            }

            public bool MoveNext() {
                return this.enumerator.MoveNext();
            }

            public void Reset() {
                this.enumerator.Reset();
            }
        }

        #endregion

        #region Implementation of ICollection<object>

        void ICollection<object>.Add(object item) {
            throw new NotImplementedException("This method is not supported by this read-only collection");
        }

        /// <summary>
        /// Same sequential write as the generic CopyTo, starting at arrayIndex and throwing from
        /// SetValue if the array runs out.
        /// </summary>
        void ICollection<object>.CopyTo(object[] array, int arrayIndex) {
            foreach (object t in this.enumerable) {
                array.SetValue(t, arrayIndex++);
            }
        }

        #endregion

        public override bool Equals(object other) {
            return base.Equals(other);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
