using System;
using A;

namespace A
{
    /// <summary> 
    /// Quad tree cell that keeps track of the sums of the X and Y coordinates
    /// of its nodes, so that the center of gravity and the spread of the
    /// coordinates are available in constant time.
    /// </summary>
    /// <seealso cref="A.CZS">
    /// </seealso>
    internal class SZS : EZS
    {
        /// <summary> SUM x_j , SUM x_j^2 with j selecting nodes in this cell.</summary>
        private int sumX;
        /// <summary>
        /// The coordinate sums are integers of the values passed through MAC.S, and the squares are
        /// longs.
        /// </summary>
        private long sumSquaredX;
        /// <summary> SUM y_j , SUM y_j^2 with j selecting nodes in this cell.</summary>
        private int sumY;
        private long sumSquaredY;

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
        public SZS(double x, double y, double width, double height)
            : base(x, y, width, height)
        {
        }

        #endregion

        #region bean accessors

        /// <summary> 
        /// Disabled for Inheriting classes
        /// </summary>
        /// <param name="node">the node to add to this cell.
        /// </param>
        public override void K(KSE node)
        {
            throw new System.InvalidOperationException("Please call addNode(Node,double,double) instead");
        }

        /// <summary> 
        /// Adds a node with the given coordinates to the set.
        /// </summary>
        /// <param name="node">the node to add to this cell.
        /// </param>
        public virtual void G(KSE node, double x, double y)
        {
            // Removal must pass the same coordinates that were used when adding, or the sums drift
            // away from the set.
            apu.M(node);
            sumX += MAC.S(x);
            sumSquaredX += MAC.S(x) * MAC.S(x);
            sumY += MAC.S(y);
            sumSquaredY += MAC.S(y) * MAC.S(y);
        }
        
        /// <summary> 
        /// Removes a node with the given coordinates from the set.
        /// </summary>
        /// <param name="node">the node to remove from this cell.
        /// </param>
        public virtual void W(KSE node, double x, double y)
        {
            // Removing a node that is not in the set still changes the sums.
            apu.Remove(node);
            sumX -= MAC.S(x);
            sumSquaredX -= MAC.S(x) * MAC.S(x);
            sumY -= MAC.S(y);
            sumSquaredY -= MAC.S(y) * MAC.S(y);
        }
        
        /// <summary> 
        /// Disabled for Inheriting classes
        /// </summary>
        /// <param name="node">the node to remove from this cell.
        /// </param>
        public override void F(KSE node)
        {
            throw new System.InvalidOperationException("Please call removeNode(Node,double,double) instead");
        }
        #endregion

        #region value access

        /// <summary> 
        /// Returns the X center of gravity of the set of nodes stored in this cell,
        /// clamped to the range of the cell.
        /// </summary>
        /// <returns> x
        /// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual double T()
        {
            // An empty cell reports its own center.
            if (apu.Count == 0)
                return apw;
            // The cast to double avoids integer division. The result is clamped so a drifted sum
            // cannot place the center outside the cell.
            double cgX = (double)sumX / apu.Count;
            if (cgX < Q())
                return Q();
            if (cgX > I())
                return I();
            return cgX;
        }

        /// <summary> 
        /// Returns the Y center of gravity of the set of nodes stored in this cell,
        /// clamped to the range of the cell.
        /// </summary>
        /// <returns> y
        /// </returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual double BE()
        {
            if (apu.Count == 0)
                return apv;
            double cgY = (double)sumY / apu.Count;
            if (cgY < M())
                return M();
            if (cgY > Z())
                return Z();
            return cgY;
        }

        /// <summary> 
        /// Returns the spread of the X coordinates of the nodes in this set.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual double L()
        {
            // The spread is derived from the count, the sum and the sum of squares, with no pass
            // over the nodes.
            return FZS.S(apu.Count, sumX, sumSquaredX);
        }

        /// <summary> 
        /// Returns the spread of the Y coordinates of the nodes in this set.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual double R()
        {
            return FZS.S(apu.Count, sumY, sumSquaredY);
        }
        #endregion
    }
}
