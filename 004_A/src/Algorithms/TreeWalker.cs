/*
 * Applies a JQA action's U to tree nodes in one of three walks, each with an overload that starts
 * from tree.I(). BreadthFirst and DepthFirst share one loop over an FXR and differ only in adding
 * children through J or V. PostOrder recurses, so U runs on a node only after its children's
 * subtrees.
 */
namespace Algorithms
{
/// <summary> Provides static methods that iterate the nodes of a tree
/// in different orders and apply an action function on them
/// </summary>
internal class TreeWalker
{
public TreeWalker()
{
}
public static void BreadthFirst(JQA action, KQA root)
{
FXR queue = new FXR();
queue.J(root);
while (!(queue.P))
{
KQA current = (KQA)(queue.XR());
action.U(current);
ZY children = current.W();
while (children.Q)
{
queue.J((KQA)children.AR);
children.P();
}

}

}
public static void DepthFirst(JQA action, EQA tree)
{
TreeWalker.DepthFirst(action, tree.I());
}
public static void DepthFirst(JQA action, KQA root)
{
FXR stack = new FXR();
stack.V(root);
while (!(stack.P))
{
KQA current = (KQA)(stack.XR());
action.U(current);
ZY children = current.W();
while (children.Q)
{
stack.V((KQA)children.AR);
children.P();
}

}

}
public static void BreadthFirst(JQA action, EQA tree)
{
TreeWalker.BreadthFirst(action, tree.I());
}
public static void PostOrder(JQA action, KQA root)
{
ZY children = root.W();
while (children.Q)
{
KQA child = (KQA)children.AR;
TreeWalker.PostOrder(action, child);
children.P();
}

// Recursion uses one stack frame per tree level.
action.U(root);
}
public static void PostOrder(JQA action, EQA tree)
{
TreeWalker.PostOrder(action, tree.I());
}
}

}
