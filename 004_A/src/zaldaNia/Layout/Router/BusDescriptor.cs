using System;

namespace zaldaNia.Layout.Router
{
    /// <summary>
    /// Encapsulates information regarding a bus, a major edge router concept.
    /// </summary>
    public class BusDescriptor
    {
        /// <summary>
        /// Shared sentinel for edges with no explicit port group. Every descriptor built without
        /// groups, or given null, holds this same instance, so such descriptors compare equal on
        /// their groups.
        /// </summary>
        private static readonly Object DEFAULT_EDGE_GROUP_ID = "DEFAULT_EDGE_GROUP_ID";

        private object busId;
        private bool isFixed;
        private object sourceGroupId;
        private object targetGroupId;

        /// <summary>
        /// Creates a new bus with the specified ID.
        /// </summary>
        /// <param name="busID">
        /// the identifier of the bus
        /// </param>
        public BusDescriptor(Object busID)
            : this(busID, false, DEFAULT_EDGE_GROUP_ID, DEFAULT_EDGE_GROUP_ID)
        {
        }

        /// <summary>
        /// Creates a new bus with the specified ID and groups.
        /// </summary>
        /// <param name="busID">
        /// the identifier of the bus
        /// </param>
        /// <param name="sourceGroupID">
        /// the ID of the source port group of the edges which are contained
        /// in this bus
        /// </param>
        /// <param name="targetGroupID">
        /// the ID of the target port group of the edges which are contained
        /// in this bus
        /// </param>
        public BusDescriptor(Object busID, Object sourceGroupID, Object targetGroupID)
            : this(busID, false, sourceGroupID, targetGroupID)
        {
        }

        /// <summary>
        /// Creates a new bus with the specified ID and state.
        /// </summary>
        /// <param name="busID">
        /// the identifier of the bus
        /// </param>
        /// <param name="fixed">
        /// whether the bus has a fixed position in the diagram
        /// </param>
        public BusDescriptor(Object busID, bool @fixed)
            : this(busID, @fixed, DEFAULT_EDGE_GROUP_ID, DEFAULT_EDGE_GROUP_ID)
        {
        }

        /// <summary>
        /// Creates a new bus with the specified ID and groups.
        /// </summary>
        /// <param name="busID">
        /// the identifier for the bus
        /// </param>
        /// <param name="fixed">
        /// whether the bus has a fixed position in the diagram
        /// </param>
        /// <param name="sourceGroupID">
        /// the ID of the source port group of the edges which are contained
        /// in the bus
        /// </param>
        /// <param name="targetGroupID">
        /// the ID of the target port group of the edges which are contained
        /// in the bus
        /// </param>
        public BusDescriptor(Object busID, bool @fixed, Object sourceGroupID, Object targetGroupID)
        {
            busId = busID;
            isFixed = @fixed;
            // Assigned through the properties, not the fields, so a null group ID becomes
            // DEFAULT_EDGE_GROUP_ID here as well; the group fields are therefore never null after
            // construction.
            SourceGroupId = sourceGroupID;
            TargetGroupId = targetGroupID;
        }

        /// <summary>
        /// Returns whether this bus descriptor is equal to the other one.
        /// </summary>
        /// <remarks>
        /// Bus descriptors are considered equal iff their <see cref="BusId"/>,
        /// <see cref="Fixed"/>, <see cref="SourceGroupId"/> and
        /// <see cref="TargetGroupId"/> values are equal.
        /// </remarks>
        public override bool Equals(object other)
        {
            if (this == other)
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }
            // Exact type match rather than an "is" test keeps Equals symmetric if a subclass is
            // compared with a base instance.
            if (GetType() != other.GetType())
            {
                return false;
            }
            BusDescriptor bus = (BusDescriptor) other;
            // busId is not null-checked, so comparing a descriptor whose bus ID is null throws
            // NullReferenceException; the group IDs cannot be null because their setters replace
            // null with the default.
            return isFixed == bus.isFixed
                   && busId.Equals(bus.busId)
                   && sourceGroupId.Equals(bus.sourceGroupId)
                   && targetGroupId.Equals(bus.targetGroupId);
        }

        public override int GetHashCode()
        {
            // Must combine exactly the four values that Equals compares, so equal descriptors hash
            // alike; like Equals, this throws when busId is null.
            int hashCode = busId.GetHashCode();
            // Each step multiplies by 31 and adds the next value, e.g. with hashes 5, 7, 9 for the
            // bus and groups, fixed=true gives ((5*31+1)*31+7)*31+9 = 150133. Overflow wraps
            // silently in unchecked context.
            hashCode = 31 * hashCode + (isFixed ? 1 : 0);
            hashCode = 31 * hashCode + sourceGroupId.GetHashCode();
            hashCode = 31 * hashCode + targetGroupId.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Gets or sets the ID of the bus.
        /// </summary>
        public virtual object BusId
        {
            get { return busId; }
            // Changing this, Fixed or a group ID alters Equals and GetHashCode, so a descriptor
            // must not be modified while it is a key in a hashed collection.
            set { busId = value; }
        }

        /// <summary>
        /// Gets or sets the ID for the source port group of the edges participating in the bus.
        /// </summary>
        public virtual object SourceGroupId
        {
            get { return sourceGroupId; }
            // Null maps to the shared default so Equals and GetHashCode can call members on the
            // group IDs without null checks.
            set { sourceGroupId = value ?? DEFAULT_EDGE_GROUP_ID; }
        }

        /// <summary>
        /// Gets or sets the ID for the target port group of the edges participating in the bus.
        /// </summary>
        public virtual object TargetGroupId
        {
            get { return targetGroupId; }
            set { targetGroupId = value ?? DEFAULT_EDGE_GROUP_ID; }
        }

        /// <summary>
        /// Gets or sets whether the bus has a fixed position.
        /// </summary>
        public virtual bool Fixed
        {
            get { return isFixed; }
            set { isFixed = value; }
        }

        public override string ToString()
        {
            return "[ID=" + busId + " groupIDs=" + 
                sourceGroupId + "," + targetGroupId 
                + " fixed=" + isFixed + "]";
        }
    }
}
