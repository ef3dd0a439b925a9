/*
 * Defines set equality and hashing purely by membership, on top of the Contains, Count,
 * GetIterator and Remove members that subclasses supply. Equals compares against another
 * AbstractSet by size and then membership, and against any other IObjectSet by enumerating it
 * once. The hash sums the element hashes from a fixed start of 23, so it does not depend on
 * iteration order. RemoveAll walks whichever side is smaller and removes matches through the
 * iterator or through Remove.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An abstract base implementation of a set whose equality and hash code
/// are defined by its elements.
/// </summary>
internal abstract class AbstractSet : AbstractCollection, IEnumerable, ICollection<object>, IEnumerable<object>, IObjectSet, IBulkRemovableSet
{
    public override bool Equals(object other)
    {
        if (other == null)
        {
            return false;
        }
        if (this == other)
        {
            return true;
        }
        if (other is AbstractSet)
        {
            return HasSameElements((AbstractSet)other);
        }
        return other is IObjectSet && ContainsExactly((IEnumerable)other);
    }

    protected bool HasSameElements(AbstractSet other)
    {
        // The count comparison comes first so sets of different size are rejected without a
        // membership scan.
        return other.Count == Count && ContainsExactly(other);
    }

    /// <summary>
    /// Every enumerated element must be contained and the number enumerated must equal Count; for
    /// example this {a,b,c} against a source yielding a,b gives count 2, which is not 3, so false.
    /// </summary>
    private bool ContainsExactly(IEnumerable elements)
    {
        int count = 0;
        foreach (object element in elements)
        {
            count++;
            if (!Contains(element))
            {
                return false;
            }
        }
        return Count == count;
    }

    public override int GetHashCode()
    {
        // For two elements with hashes 5 and 7 the result is 23+5+7 = 35, whatever order the
        // iterator yields them in.
        int hash = 23;
        IToggleable it = GetIterator();
        while (it.IsEnabled())
        {
            object element = it.GetValue();
            // A null element adds zero.
            hash += element == null ? 0 : element.GetHashCode();
        }
        return hash;
    }

    public override bool RemoveAll(ICollection<object> collection)
    {
        bool changed = false;
        // Iterating the smaller side bounds the work: a 3-element set against a 10-element
        // collection walks the set and removes through its iterator instead of making 10 Remove
        // calls.
        if (Count < collection.Count)
        {
            IToggleable it = GetIterator();
            while (it.IsEnabled())
            {
                object element = it.GetValue();
                if (collection.Contains(element))
                {
                    it.Toggle();
                    if (!changed)
                    {
                        changed = true;
                    }
                }
            }
        }
        else
        {
            IToggleable it = CollectionExtensions.AsIterator<object>(collection);
            while (it.IsEnabled())
            {
                object element = it.GetValue();
                // In this branch changed becomes true only when an element was actually removed.
                if (Remove(element))
                {
                    changed = true;
                }
            }
        }
        return changed;
    }

    protected AbstractSet()
    {
    }
}
