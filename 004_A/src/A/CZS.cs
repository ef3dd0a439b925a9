using System;
using A;

namespace A
{
    /// <summary>
    /// Adds z sums on top of the x and y sums. Only the four-argument add and remove may be used.
    /// </summary>
    internal class CZS : SZS
    {
        private int sumZ;
        private long sumSquaredZ;

        #region constructors

        /// <summary> 
        /// Creates a cell over the given range, and uses it to store data.
        /// </summary>
        /// <param name="x">the x center.
        /// </param>
        /// <param name="y">the y center.
        /// </param>
        /// <param name="width">the x-span over which data can be stored by this node.
        /// </param>
        /// <param name="height">the y-span over which data can be stored by this node.
        /// </param>
        public CZS(double x, double y, double width, double height)
            : base(x, y, width, height)
        {            
        }

        #endregion

        #region bean accessors

        /// <summary> 
        /// Returns the spread of the Z coordinates of the nodes in this set.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual double P()
        {
            return FZS.S(apu.Count, sumZ, sumSquaredZ);
        }

        /// <summary> 
        /// Returns the Z center of gravity of the set of nodes stored in this cell.
        /// </summary>
        /// <returns> z
        /// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual double S()
        {
            if (apu.Count == 0)
                return 0;
            return (double)sumZ / apu.Count;
        }
        #endregion

        #region Node management (core functionality)

        public virtual void P(KSE node, double x, double y, double z)
        {
            // All coordinates are checked before anything changes, so a rejected call leaves the
            // cell untouched.
            if (double.IsNaN(x))
            {
                throw new System.ArgumentException("x is NaN");
            }
            if (double.IsNaN(y))
            {
                throw new System.ArgumentException("y is NaN");
            }
            if (double.IsNaN(z))
            {
                throw new System.ArgumentException("z is NaN");
            }
            base.W(node, x, y);
            // Like x and y, z is converted to an integer before it enters the sums, so removing
            // with the same z undoes the addition exactly.
            sumZ -= MAC.S(z);
            sumSquaredZ -= MAC.S(z) * MAC.S(z);
        }

        public virtual void S(KSE node, double x, double y, double z)
        {
            if (double.IsNaN(x))
            {
                throw new System.ArgumentException("x is NaN");
            }
            if (double.IsNaN(y))
            {
                throw new System.ArgumentException("y is NaN");
            }
            if (double.IsNaN(z))
            {
                throw new System.ArgumentException("z is NaN");
            }
            base.G(node, x, y);
            // As with removal, the same z must be passed when the node is later removed.
            sumZ += MAC.S(z);
            sumSquaredZ += MAC.S(z) * MAC.S(z);
        }

        /// <summary> 
        /// Disabled for Inheriting classes
        /// </summary>
        /// <param name="node">the node to add to this cell.
        /// </param>
        public override void G(KSE node, double x, double y)
        {
            throw new System.InvalidOperationException("Please call addNode(Node,double,double,double) instead");
        }
        
        /// <summary> 
        /// Disabled for Inheriting classes
        /// </summary>
        /// <param name="node">the node to remove from this cell.
        /// </param>
        public override void W(KSE node, double x, double y)
        {
            throw new System.InvalidOperationException("Please call removeNode(Node,double,double,double) instead");
        }
        #endregion
    }
}
