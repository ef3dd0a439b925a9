/*
 * Answers a boolean query for a node with whether the owning hierarchy registers it as a group
 * node; it is installed in place of the graph's group provider.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal partial class GroupHierarchy
{
    private sealed class GroupMembershipProvider : DataProviderAdapter
    {
        private readonly GroupHierarchy hierarchy;

        public GroupMembershipProvider(GroupHierarchy owner)
        {
            hierarchy = owner;
        }

        public override bool GetBool(object dataHolder)
        {
            return hierarchy.IsGroupNode((Node)dataHolder);
        }
    }
}
