/*
 * Callback that VisitItems invokes for each member node, together with its enclosing group.
 */
using zaldaNia.Algorithms;

internal partial class GroupHierarchy
{
    public interface IGroupVisitor
    {
        void Visit(Node node, Node parentGroup);
    }
}
