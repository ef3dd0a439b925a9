namespace A
{
    using System;
    
    /// <summary>
    ///    Instances of this type describe 
    ///    the port preferences of a node.
    /// </summary>
    public class NodePortPreferences
    {
        /// <summary>
        ///    Creates a new instance with given port preferences.
        /// </summary>
        public NodePortPreferences(QEZ preference)
        {
            // Each setter runs IsValid, so a preference outside 0, 1 and 2 throws here and no
            // instance is created.
            LeftmostPort = preference;
            LeftPort = preference;
            TopPort = preference;
            BottomPort = preference;
            RightPort = preference;
        }

        /// <summary>
        ///    Gets or sets the left port of a node.
        /// </summary>
        public virtual QEZ LeftPort
        {
            get
            {
                return (QEZ)left;
            }
            set
            {
                // The cast to sbyte drops the high bits, so a code of 257 would read as 1 and
                // pass. This holds if QEZ is backed by a wider integer type.
                if (!IsValid((sbyte)value))
                {
                    // The field keeps its previous value when the argument is rejected.
                    throw new System.ArgumentException();
                }
                left = (sbyte)value;
            }
        }
        
        /// <summary>
        /// Checks the raw sbyte code, not enum membership. A QEZ value cast from any other number,
        /// such as 3 or -1, fails even if QEZ defines it.
        /// </summary>
        private bool IsValid(sbyte value)
        {
            return value == 1 || value == 2 || value == 0;
        }

        /// <summary>
        ///    Gets or sets the right port of a node.
        /// </summary>
        public virtual QEZ RightPort
        {
            get
            {
                return (QEZ)right;
            }
            set
            {
                if (!IsValid((sbyte)value))
                {
                    throw new System.ArgumentException();
                }
                right = (sbyte)value;
            }
        }

        /// <summary>
        ///    Gets or sets the top port of a node.
        /// </summary>
        public virtual QEZ TopPort
        {
            get
            {
                return (QEZ)top;
            }
            set
            {
                if (!IsValid((sbyte)value))
                {
                    throw new System.ArgumentException();
                }
                top = (sbyte)value;
            }
        }

        /// <summary>
        ///    Get or sets the bottom port of a node.
        /// </summary>
        public virtual QEZ BottomPort
        {
            get
            {
                return (QEZ)bottom;
            }
            set
            {
                if (!IsValid((sbyte)value))
                {
                    throw new System.ArgumentException();
                }
                bottom = (sbyte)value;
            }
        }

        /// <summary>
        ///    Gets or sets the leftmost port of a node.
        /// </summary>
        public virtual QEZ LeftmostPort
        {
            get
            {
                return (QEZ)leftmost;
            }
            set
            {
                if (!IsValid((sbyte)value))
                {
                    throw new System.ArgumentException();
                }
                leftmost = (sbyte)value;
            }
        }

        /// <summary>
        /// Each field stores the sbyte code for its side. The getters cast it back to QEZ without
        /// checking it again.
        /// </summary>
        private sbyte leftmost; 
        private sbyte left;
        private sbyte top;
        private sbyte right;
        private sbyte bottom;
    }
}
