/// <summary>
/// Keeps disjoint sets of arbitrary values as trees of ForestElement nodes linked by parent
/// references, where a null parent marks a root. FindRoot walks up to the root and compresses the
/// path on the way, Union links two roots according to the rank field, which is summed like a set
/// size, and IsSameSet compares the two roots. Detach and ResetAll cut elements loose from their
/// parents again.
/// </summary>
internal class DisjointSetForest
{
	public DisjointSetForest()
	{
	}

	public virtual DisjointSetForest.ForestElement CreateElement(object value)
	{
		return new DisjointSetForest.ForestElement(value);
	}

	public virtual DisjointSetForest.ForestElement FindRoot(DisjointSetForest.ForestElement element)
	{
		// A root is returned at once. Otherwise the first loop finds the root and the second
		// points every element on the path straight at it. Example: for a→b→c with c as root,
		// a.parent becomes c, and b already points at c.
		DisjointSetForest.ForestElement next = element.parent;
		if (next == null)
		{
			return element;
		}
		DisjointSetForest.ForestElement result;
		for (result = element; result.parent != null; result = result.parent)
		{
		}
		while (next != result)
		{
			element.parent = result;
			element = next;
			next = element.parent;
		}
		return result;
	}

	public virtual bool IsSameSet(DisjointSetForest.ForestElement first, DisjointSetForest.ForestElement second)
	{
		return this.FindRoot(first) == this.FindRoot(second);
	}

	public virtual void Union(DisjointSetForest.ForestElement first, DisjointSetForest.ForestElement second)
	{
		first = this.FindRoot(first);
		second = this.FindRoot(second);
		if (first == second)
		{
			return;
		}
		// On a tie, first is attached under second. The surviving root's rank becomes the sum of
		// both: with ranks 2 and 3, the second root stays and reaches 5.
		if (first.rank > second.rank)
		{
			second.parent = first;
			first.rank += second.rank;
			return;
		}
		first.parent = second;
		second.rank += first.rank;
	}

	internal virtual void Detach(DisjointSetForest.ForestElement element)
	{
		DisjointSetForest.ForestElement parentElement = element.parent;
		if (parentElement != null)
		{
			// The former parent's rank is reset to 1, and the element becomes a root of its own.
			parentElement.rank = 1;
			element.parent = null;
		}
	}

	public virtual void ResetAll(System.Collections.Generic.ICollection<object> collection)
	{
		IToggleable iterator = CollectionExtensions.AsIterator<object>(collection);
		while (iterator.IsEnabled())
		{
			DisjointSetForest.ForestElement element = (DisjointSetForest.ForestElement)iterator.GetValue();
			this.Detach(element);
		}
	}

	public virtual object GetValue(DisjointSetForest.ForestElement element)
	{
		return element.value;
	}

	internal class ForestElement
	{
		internal DisjointSetForest.ForestElement parent;

		internal int rank;

		internal object value;

		internal ForestElement(object elementValue)
		{
			this.rank = 1;
			this.parent = null;
			this.value = elementValue;
		}
	}
}
