using ICursor = zaldaNia.Algorithms.ICursor;

///
/// Visits the nodes of a tree in several orders.
///
internal class TreeWalker
{
	///
	/// Visits the nodes level by level, starting at the given node.
	public static void VisitDepthFirst(IVisitor visitor, IIterator start)
	{
		zaldaNia.Algorithms.YList queue = new zaldaNia.Algorithms.YList();
		queue.AddLast(start);
		while (!queue.IsEmpty())
		{
			IIterator current = (IIterator) queue.Pop();
			visitor.Visit(current);
			ICursor children = current.GetCursor();
			while (children.Ok)
			{
				queue.AddLast((IIterator) children.Current);
				children.Next();
			}
		}
	}
	
	/// <summary>
	/// Despite the name, this runs the stack walk, which visits depth-first.
	/// </summary>
	public static void VisitDepthFirstOfContainer(IVisitor visitor, IIteratorSource source)
	{
		VisitReverseDepthFirst(visitor, source.GetIterator());
	}
	
	///
	/// Visits the nodes in depth-first order, starting at the given node.
	public static void VisitReverseDepthFirst(IVisitor visitor, IIterator start)
	{
		zaldaNia.Algorithms.YList stack = new zaldaNia.Algorithms.YList();
		// Children pushed to the front come off first, so the last child is visited before its
		// earlier siblings.
		stack.AddFirst(start);
		while (!stack.IsEmpty())
		{
			IIterator current = (IIterator) stack.Pop();
			visitor.Visit(current);
			ICursor children = current.GetCursor();
			while (children.Ok)
			{
				stack.AddFirst((IIterator) children.Current);
				children.Next();
			}
		}
	}
	
	/// <summary>
	/// Despite the name, this runs the level-by-level walk.
	/// </summary>
	public static void VisitReverseDepthFirstOfContainer(IVisitor visitor, IIteratorSource source)
	{
		VisitDepthFirst(visitor, source.GetIterator());
	}
	
	///
	/// Visits the children of a node before the node itself.
	public static void VisitPostOrder(IVisitor visitor, IIterator node)
	{
		ICursor children = node.GetCursor();
		while (children.Ok)
		{
			IIterator child = (IIterator) children.Current;
			VisitPostOrder(visitor, child);
			children.Next();
		}
		visitor.Visit(node);
	}
	
	public static void VisitPostOrderOfContainer(IVisitor visitor, IIteratorSource source)
	{
		VisitPostOrder(visitor, source.GetIterator());
	}
}
