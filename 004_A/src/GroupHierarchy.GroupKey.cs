internal partial class GroupHierarchy
{
    /// <summary>
    /// Dictionary key that lets edges with the same edge-group value at one group node share a
    /// single proxy in RouteEdgesThroughProxies. Equality and hash use only Owner and Group, so two
    /// keys built separately for the same pair match.
    /// </summary>
    internal class GroupKey
    {
        internal readonly object Owner;

        internal readonly object Group;

        private readonly GroupHierarchy hierarchy;

        internal GroupKey(GroupHierarchy owner, object ownerNode, object group)
        {
            hierarchy = owner;
            Owner = ownerNode;
            Group = group;
        }

        public override bool Equals(object other)
        {
            if (this == other)
            {
                return true;
            }
            if (other != null && !(GetType() != other.GetType()))
            {
                GroupKey otherKey = (GroupKey)other;
                if (Owner != null ? !Owner.Equals(otherKey.Owner) : otherKey.Owner != null)
                {
                    return false;
                }
                return !(Group != null ? !Group.Equals(otherKey.Group) : otherKey.Group != null);
            }
            return false;
        }

        /// <summary>
        /// Combines both parts as 31 * hash(Owner) + hash(Group), with 0 for a null part; for
        /// example, hashes 2 and 5 give 67.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = ((Owner != null) ? Owner.GetHashCode() : 0);
            return 31 * hash + ((Group != null) ? Group.GetHashCode() : 0);
        }
    }
}
