/*
 * Visitor that climbs parent groups from each visited node until it reaches one without a parent,
 * then appends that top-level item. The list therefore repeats an entry when several members share
 * one top-level ancestor.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;

internal partial class GroupHierarchy
{
    private sealed class RootCollector : GroupHierarchy.IGroupVisitor
    {
        private readonly IList<object> roots;

        private readonly GroupHierarchy hierarchy;

        public RootCollector(GroupHierarchy owner, IList<object> target)
        {
            hierarchy = owner;
            roots = target;
        }

        public void Visit(Node node, Node parentGroup)
        {
            if (parentGroup == null)
            {
                roots.Add(node);
            }
            else
            {
                Visit(parentGroup, hierarchy.GetParentGroup(parentGroup));
            }
        }
    }
}
