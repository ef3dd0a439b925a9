using System;
using ICursor = zaldaNia.Algorithms.ICursor;

///
/// Utility class for common tree structure operations.
///
internal class TreeUtil
{
	///
	/// Returns the root of the tree the specified node belongs to.
	public static IIterator FindRoot(IIterator a)
	{
		IIterator root = a;
		// HasNext is true only at the root, so this climbs parents until it reaches it.
		while (!root.HasNext())
		{
			root = root.GetParentItem();
		}
		return root;
	}
	
	///
	/// Returns true, if both nodes have the same parent.
	public static bool IsSameParent(IIterator x, IIterator y)
	{
		// A root has no parent, so two roots never count as siblings.
		if (!x.HasNext() && !y.HasNext())
		{
			if (x.GetParentItem() == y.GetParentItem())
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}
	
	///
	/// Returns the ancestors of the specified nodes that are children
	/// of their first common ancestor, in the same order.
	public static IIterator[] GetPathToCommonAncestor(IIterator x, IIterator y)
	{
		IIterator oldX, oldY;
		// Both nodes must be non-root; otherwise an exception is thrown.
		if (!x.HasNext() && !y.HasNext())
		{
			oldX = x;
			oldY = y;

			// GetIndex is the depth; the deeper node climbs first until both sit at the same
			// depth.
			while (oldX.GetIndex() > oldY.GetIndex())
			{		// reduce node with greater depth
				oldX = oldX.GetParentItem();
			}
			while (oldX.GetIndex() < oldY.GetIndex())
			{
				oldY = oldY.GetParentItem();
			}
			// Once at equal depth, both climb together until they share a parent.
			while (!IsSameParent(oldX, oldY))
			{		// now both are at the same level and they can be peeked at once
				oldX = oldX.GetParentItem();
				oldY = oldY.GetParentItem();
			}
		}
		else
		{
			throw new System.Exception("Node is Root Node !!");
		}

		return new IIterator[] { oldX, oldY };
	}
	
	///
	/// Returns the first common ancestor of the specified nodes.
	public static IIterator GetCommonParent(IIterator x, IIterator y)
	{
		// Both results have the same parent, which is the common ancestor.
		IIterator[] ancestors = GetPathToCommonAncestor(x, y);
		return ancestors[0].GetParentItem();
	}
	
	///
	/// Returns the first node if it is an ancestor of the second one or the
	/// same node, else the second node raised to the depth of the first one if
	/// it equals the first one, else null.
	public static IIterator FindCommonAncestor(IIterator x, IIterator y)
	{
		if (!x.HasNext() && !y.HasNext())
		{
			IIterator i = x;
			IIterator j = y;
			while (i.GetIndex() > j.GetIndex())
			{
				i = i.GetParentItem();
			}
			// Here i has climbed to j's depth; equality means y is an ancestor of x or the same
			// node.
			if (i == j)
			{
				return j;
			}
			while (i.GetIndex() < j.GetIndex())
			{
				j = j.GetParentItem();
			}
			// Equality here means x is an ancestor of y; otherwise null is returned.
			if (i == j)
			{
				return i;
			}
		}
		else
		{
			throw new System.Exception("Node is Root Node !!");
		}
		return null;
	}
	
	///
	/// Returns the first leaf found in breadth-first order below the specified node.
	public static IIterator FindFirstLeaf(IIterator node)
	{
		IIterator n = null;
		ICursor s;
		bool finish = false;

		zaldaNia.Algorithms.YList queue = new zaldaNia.Algorithms.YList();
		queue.AddLast(node);

		while (!finish)
		{
			// Queue order makes this breadth-first, so the shallowest leaf is returned; the loop
			// ends because every subtree ends in a leaf.
			n = (IIterator) queue.Pop();

			if (n.IsAtEnd())
			{
				finish = true;
			}
			else
			{
				s = n.GetCursor();
				while (s.Ok)
				{
					queue.AddLast((IIterator) s.Current);
					s.Next();
				}
			}
		}

		return n;
	}
	
	///
	/// Returns a depiction of the tree starting at the given node.
	public static string BuildText(IIterator startingNode)
	{
		TreeTextCollector stringGetter = new TreeTextCollector();
		TreeWalker.VisitDepthFirst(stringGetter, startingNode);
		return "" + stringGetter;
	}
	
	///
	/// Returns a depiction of the tree of the given source.
	public static string BuildTextFromContainer(IIteratorSource tree)
	{
		return TreeUtil.BuildText(tree.GetIterator());
	}
	
	#region TreeTextCollector
	public class TreeTextCollector : IVisitor
	{
		public virtual void Visit(IIterator node)
		{
			text += node.ToString();
		}
		
		///
		/// Returns the concatenated texts of the visited nodes.
		public override string ToString()
		{
			return text;
		}
		
		internal string text = string.Empty;
	}
	#endregion
}
