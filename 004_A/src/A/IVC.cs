namespace A
{
    using System;

    /// <summary>
    /// Base implementation of a map whose mappings are provided by an entry set.
    /// </summary>
    internal abstract class AVC : IVC
    {
        /// <summary>
        /// These are views created lazily and cached on first access. Clone clears them so a copy
        /// never shares views with the original.
        /// </summary>
        protected ZVC keySet;
        protected MES values;

        /// <summary>
        /// Subclasses supply the entry set; every query here is a linear scan over it.
        /// </summary>
        public abstract QVC W();

        protected AVC() { }

        /// <summary>
        /// Returns the number of key-value mappings in this map.
        /// </summary>
        public virtual int V()
        {
            return W().Count;
        }

        /// <summary>
        /// Returns <tt>true</tt> if this map contains no key-value mappings.
        /// </summary>
        public virtual bool I
        {
            get
            {
                return V() == 0;
            }
        }

        /// <summary>
        /// Returns <tt>true</tt> if this map maps one or more keys to the specified value.
        /// </summary>
        /// <param name="value">The value whose presence in this map is to be tested.</param>
        /// <returns></returns>
        public virtual bool Z(object value)
        {
            // Null is handled on a separate path, so null values can be found without calling
            // Equals on null.
            HG it = W().HE();
            if (value == null)
            {
                while (it.I)
                {
                    AAC entry = (AAC)it.Z();
                    if (entry.V == null)
                    {
                        return true;
                    }
                }
            }
            else
            {
                while (it.I)
                {
                    AAC entry = (AAC)it.Z();
                    if (value.Equals(entry.V))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns <tt>true</tt> if this map contains a mapping for the specified key.
        /// </summary>
        /// <param name="key">The key whose presence in this map is to be tested.</param>
        public virtual bool Q(object key)
        {
            HG it = W().HE();
            if (key == null)
            {
                while (it.I)
                {
                    AAC entry = (AAC)it.Z();
                    if (entry.F == null)
                    {
                        return true;
                    }
                }
            }
            else
            {
                while (it.I)
                {
                    AAC entry = (AAC)it.Z();
                    if (key.Equals(entry.F))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the value to which this map maps the specified key.
        /// </summary>
        /// <param name="key">The key whose associated value is to be returned.</param>
        public virtual object M(object key)
        {
            // Returns null both for a missing key and for a key mapped to null; Q tells the two
            // apart.
            HG it = W().HE();
            if (key == null)
            {
                while (it.I)
                {
                    AAC entry = (AAC)it.Z();
                    if (entry.F == null)
                    {
                        return entry.V;
                    }
                }
            }
            else
            {
                while (it.I)
                {
                    AAC entry = (AAC)it.Z();
                    if (key.Equals(entry.F))
                    {
                        return entry.V;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Associates the specified value with the specified key in this map.
        /// </summary>
        public virtual object D(object key, object value)
        {
            // Putting is unsupported by default. H relies on this method, so it also throws unless
            // a subclass overrides it.
            throw new NotSupportedException("Put is not supported by this map.");
        }

        /// <summary>
        /// Removes the mapping for this key from this map if it is present.
        /// </summary>
        public virtual object J(object key)
        {
            HG it = W().HE();
            if (key == null)
            {
                while (it.I)
                {
                    AAC entry = (AAC)it.Z();
                    if (entry.F == null)
                    {
                        // The entry is removed through the iterator so the underlying entry set
                        // shrinks in place.
                        it.Q();
                        return entry.V;
                    }
                }
            }
            else
            {
                while (it.I)
                {
                    AAC entry = (AAC)it.Z();
                    // Identity is checked first, so the same key object matches even when its
                    // Equals does not treat it as equal.
                    if (key == entry.F || key.Equals(entry.F))
                    {
                        it.Q();
                        return entry.V;
                    }
                }
            }
            return null;
        }

        //Bulk Operations

        /// <summary>Copies all of the mappings from the specified map to this map.</summary>
        /// <param name="map">Mappings to be stored in this map.</param>
        public virtual void H(IVC map)
        {
            HG it = map.W().HE();
            while (it.I)
            {
                AAC entry = (AAC)it.Z();
                this.D(entry.F, entry.V);
            }
        }

        /// <summary>
        /// Removes all mappings from this map (optional operation).
        /// </summary>
        public virtual void U()
        {
            // Clearing empties the entry set itself. Both views observe the change because they
            // read through the map.
            W().Clear();
        }

        /// <summary>
        /// Returns a set view of the keys contained in this map.
        /// </summary>
        public virtual QVC O()
        {
            if (this.keySet == null)
            {
                this.keySet = new KeySetView(this);
            }
            return this.keySet;
        }

        /// <summary>
        /// Returns a collection view of the values contained in this map.
        /// </summary>
        public virtual DES G()
        {
            if (this.values == null)
            {
                this.values = new ValuesView(this);
            }
            return this.values;
        }

        /// <summary>
        /// Returns true if the specified object is a map with the same mappings as this map.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            if (!(obj is IVC))
            {
                return false;
            }
            IVC other = (IVC)obj;
            // Sizes are compared first, so the containment loop that follows proves that the two
            // maps have equal mappings in both directions.
            if (other.V() != V())
            {
                return false;
            }
            HG it = W().HE();
            while (it.I)
            {
                AAC entry = (AAC)it.Z();
                object key = entry.F;
                if (!other.Q(key))
                {
                    return false;
                }
                // Uses object.Equals so that two null values compare as equal.
                if (!object.Equals(other.M(key), M(key)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the sum of the hash codes of the entries of this map.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 0;
            HG it = W().HE();
            while (it.I)
            {
                object entry = it.Z();
                // The hash is the sum of the entries' hash codes. This makes it independent of
                // iteration order, which keeps it consistent with Equals.
                result += entry.GetHashCode();
            }
            return result;
        }

        /// <summary>
        /// Returns a shallow copy of this map without the cached views.
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone is shallow, so the clone keeps the same entry set reference.
            AVC clone = (AVC)MemberwiseClone();
            clone.keySet = null;
            clone.values = null;
            return clone;
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(GetType() + " [");
            HG it = W().HE();
            while (it.I)
            {
                AAC entry = (AAC)it.Z();
                object key = entry.F;
                object value = entry.V;
                // A key or value that is this map prints as a placeholder, which keeps a
                // self-containing map from recursing forever.
                sb.Append(key == this ? "(this Map)" : MAC.T(entry.F) + "=" + (value == this ? "(this Map)" : MAC.T(entry.V)));
                // This checks for another entry, so the separator is added only between entries.
                if (it.I)
                {
                    sb.Append(", ");
                }
            }
            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// The key set is a live view: removals and clears act on the map, while adding is
        /// rejected.
        /// </summary>
        private class KeySetView : ZVC
        {
            private readonly AVC map;

            internal KeySetView(AVC map)
            {
                this.map = map;
            }

            /// <summary>This operation is not defined for the key set.</summary>
            public override bool M(object o)
            {
                throw new NotSupportedException("Add is not supported by this set.");
            }

            /// <summary>This operation is not defined for the key set.</summary>
            public override bool D(DES c)
            {
                throw new NotSupportedException("AddAll is not supported by this set.");
            }

            public override void Clear()
            {
                map.U();
            }

            /// <returns>true if the specified key is inside this map.</returns>
            public override bool Contains(object o)
            {
                return map.Q(o);
            }

            /// <returns>Returns true if all the elements of the given collection are keys of this map.</returns>
            public override bool YE(DES c)
            {
                HG it = c.HE();
                while (it.I)
                {
                    if (!Contains(it.Z()))
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>True if there are no keys inside this map.</summary>
            public override bool G
            {
                get
                {
                    return this.map.I;
                }
            }

            /// <returns>the key iterator of this map.</returns>
            public override HG HE()
            {
                return new KeyIterator(map.W().HE());
            }

            /// <returns>true if an element was removed from this set.</returns>
            public override bool Remove(object o)
            {
                HG it = HE();
                if (o == null)
                {
                    while (it.I)
                    {
                        object entry = it.Z();
                        if (entry == null)
                        {
                            it.Q();
                            return true;
                        }
                    }
                }
                else
                {
                    while (it.I)
                    {
                        object entry = it.Z();
                        if (o.Equals(entry))
                        {
                            it.Q();
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Removes all keys that are not contained in the given collection; always returns true.
            /// </summary>
            public override bool QE(DES set)
            {
                HG it = HE();
                while (it.I)
                {
                    if (!set.Contains(it.Z()))
                    {
                        it.Q();
                    }
                }
                // Returns true even when nothing was removed.
                return true;
            }

            /// <returns>the number of elements in this set(its cardinality).</returns>
            public override int Count
            {
                get
                {
                    return map.V();
                }
            }

            /// <summary>
            /// Returns an array of the keys contained in this set.
            /// </summary>
            public override object[] GE()
            {
                // Keys are taken from the entry array in order, so the result follows the entry
                // set's order.
                object[] internalarray = ((DES)map.W()).GE();
                object[] newarray = new object[internalarray.Length];
                for (int i = 0; i < newarray.Length; i++)
                {
                    newarray[i] = ((AAC)internalarray[i]).F;
                }
                return newarray;
            }

            /// <summary>
            /// Returns an array of the keys contained in this set,
            /// whose type is the same as that of the passed array.
            /// If the passed array is large enough, the passed array is overwritten
            /// with all elements of this set followed by a <code>null</code> element, otherwise a
            /// new array of the appropriate size will be created.
            /// </summary>
            public override System.Array GE(System.Array a)
            {
                System.Array result;
                int size = Count;
                // A new array of the same element type is made only when the given one is too
                // small. Otherwise the given array is filled.
                if (size > a.Length)
                {
                    Type compT = a.GetType();
                    result = MAC.S(compT.GetElementType(), size);
                }
                else
                {
                    result = a;
                }
                object[] internalarray = ((DES)map.W()).GE();
                for (int i = 0; i < size; i++)
                {
                    result.SetValue(((AAC)internalarray[i]).F, i);
                }
                // A single null is written after the last key when space remains, marking the end
                // for callers.
                if (result.Length > size)
                {
                    result.SetValue(null, size);
                }
                return result;
            }

            private sealed class KeyIterator : KVC
            {
                public KeyIterator(HG iterator) : base(iterator) { }

                /// <summary>Returns the key at the position of this iterator.</summary>
                public override object Z()
                {
                    return ((AAC)S.Z()).F;
                }
            }
        }

        /// <summary>
        /// Iterator encapsulation class that iterates over an underlying
        /// iterator instance. Needed by subclasses to implement the iterator access methods
        /// below.
        /// </summary>
        internal abstract class KVC : HG
        {
            /// <summary>
            /// This is the wrapped entry iterator. Subclasses map each entry it returns to a key or
            /// a value.
            /// </summary>
            protected readonly HG S;

            protected KVC(HG iterator)
            {
                this.S = iterator;
            }

            /// <returns>true there is a next element; false otherwise.</returns>
            public virtual bool I
            {
                get
                {
                    return S.I;
                }
            }

            /// <summary>
            /// Remove the element at the position of this iterator.
            /// This will cause the removal of the corresponding element in the underlying iterator.
            /// </summary>
            public virtual void Q()
            {
                S.Q();
            }

            public abstract object Z();

        }

        /// <summary>
        /// The values view can hold duplicates. Remove deletes only the first matching entry.
        /// </summary>
        private class ValuesView : MES
        {
            private readonly AVC map;

            internal ValuesView(AVC map)
            {
                this.map = map;
            }

            /// <summary>One can not put a value inside this set. Use map/image instead.</summary>
            public override bool M(object o)
            {
                throw new NotSupportedException("Add is not supported by this set.");
            }

            /// <summary>One can not put a value inside this set. Use map instead.</summary>
            public override bool D(DES c)
            {
                throw new NotSupportedException("AddAll is not supported by this set.");
            }

            /// <summary>
            /// Returns an iterator over the elements contained in this set.
            /// </summary>
            public override HG HE()
            {
                return new ValueIterator(map.W().HE());
            }

            /// <summary>
            /// Returns the number of elements in this set (its cardinality).
            /// </summary>
            public override int Count
            {
                get
                {
                    return map.V();
                }
            }

            /// <summary>
            /// Returns true if this set contains the specified element.
            /// </summary>
            public override bool Contains(object o)
            {
                return map.Z(o);
            }

            /// <summary>Removes the specified element from this set if it is present.</summary>
            public override bool Remove(object o)
            {
                HG it = HE();
                if (o == null)
                {
                    while (it.I)
                    {
                        object entry = it.Z();
                        if (entry == null)
                        {
                            it.Q();
                            return true;
                        }
                    }
                }
                else
                {
                    while (it.I)
                    {
                        object entry = it.Z();
                        if (o.Equals(entry))
                        {
                            it.Q();
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>Removes all of this set's elements that are contained in the specified set.</summary>
            public override bool ZE(DES set)
            {
                bool done = false;
                HG it = HE();
                while (it.I)
                {
                    if (set.Contains(it.Z()))
                    {
                        done = true;
                        it.Q();
                    }
                }
                return done;
            }

            /// <summary>Removes all of this set's elements that are not contained in the specified set.</summary>
            public override bool QE(DES set)
            {
                bool done = false;
                HG it = HE();
                while (it.I)
                {
                    if (!set.Contains(it.Z()))
                    {
                        done = true;
                        it.Q();
                    }
                }
                return done;
            }

            /// <summary>Removes all elements from this set.</summary>
            public override void Clear()
            {
                map.U();
            }

            private sealed class ValueIterator : KVC
            {
                public ValueIterator(HG iterator) : base(iterator) { }

                /// <summary>Returns the value at the position of this iterator.</summary>
                public override object Z()
                {
                    return ((AAC)S.Z()).V;
                }
            }
        }
    }

    /// <summary>
    /// Convenience base implementation of a set.
    /// </summary>
    internal abstract class ZVC : MES, QVC
    {
        protected ZVC() { }

        /// <returns>
        /// Returns true if the specified object equals this object; false otherwise.
        /// </returns>
        public override bool Equals(object o)
        {
            if (o == this)
                return true;
            // Any object implementing QVC can compare equal, whatever its concrete type. DES is
            // then required for the cast.
            if (!(o is QVC))
                return false;

            DES set = (DES)o;
            if (set.Count != this.Count) return false;
            return YE(set);
        }

        /// <returns>the hashCode of this set.</returns>
        public override int GetHashCode()
        {
            // The hash starts at 23 and adds each element's hash code, so an empty set hashes to
            // 23. A null element adds zero.
            int result = 23;
            HG it = HE();
            while (it.I)
            {
                object value = it.Z();
                result += value == null ? 0 : value.GetHashCode();
            }
            return result;
        }

        public override bool ZE(DES set)
        {
            bool changed = false;
            // The iteration runs over whichever of the two collections is smaller, to reduce the
            // number of Contains or Remove calls.
            if (Count < set.Count)
            {
                HG it = HE();
                while (it.I)
                {
                    object o = it.Z();
                    if (set.Contains(o))
                    {
                        it.Q();
                        if (!changed)
                        {
                            changed = true;
                        }
                    }
                }
            }
            else
            {
                HG it = set.HE();
                while (it.I)
                {
                    object o = it.Z();
                    if (Remove(o))
                    {
                        if (!changed)
                        {
                            changed = true;
                        }
                    }
                }
            }
            return changed;
        }
    }
}
