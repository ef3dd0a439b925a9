/*
 * Keeps values in a height-balanced binary search tree built on HBP, ordered only through base.ob.
 * CheckOrder requires values that compare smaller to sit on a node's t side and larger ones on its
 * n side. CheckHeight requires each node's H to equal the height of its n subtree minus that of
 * its t subtree, within -1..1. aX walks down from this.t to insert or overwrite a value, then
 * RebalanceAfterInsert climbs through bqe links while the subtree keeps growing; aU goes through
 * RemoveNode and RebalanceAfterRemove, which climb while it keeps shrinking. Both rebalancers call
 * the four rotations, bqd counts stored values, and the Check and Dump methods are consistency
 * checks and debug output.
 */
using System;

namespace E
{
    //=======================================================================================
    //                                         AvlTree
    //=======================================================================================
    internal sealed class AvlTree : HBP
    {
        /// <summary>
        /// The comparer is handed to the HBP base constructor; every ordering decision in this
        /// class is read through base.ob.
        /// </summary>
        public AvlTree(System.Collections.IComparer comparer) : base(comparer) { }

        /// <summary>
        /// Runs the height check and then the order check over the whole tree, and skips both when
        /// b() is true, because CheckHeight cannot be given a null node.
        /// </summary>
        internal void CheckValid() //-- void isValid
        {
            if (!this.b()) //-- if (!isEmpty())
            {
                this.CheckHeight(this.t);
                this.CheckOrder(this.t);
            }
        }

        /// <summary>
        /// Visits the subtree in preorder and throws on the first stored value for which base.ay
        /// returns false; a null node ends that branch, so an empty subtree passes.
        /// </summary>
        internal void CheckContainment(HBl node) //-- void checkContainment(node)
        {
            if (node == null)
                return;
            if (!base.ay(node.bqf))
            {
                throw new System.Exception(WZ.M<object, object>("Internal error: containment trouble", node.bqf, 457, 481));
            }
            CheckContainment(node.t);
            CheckContainment(node.n);
        }

        /// <summary>
        /// The check is local: each node is compared only with its direct children, and a child
        /// that compares equal to its parent fails as well, since the tests use &gt;= 0 and &lt;=
        /// 0.
        /// </summary>
        internal void CheckOrder(HBl node) //-- void compareValues(node)
        {
            if (node == null)
                return;
            if (node.t != null && base.ob(node.t.bqf, node.bqf) >= 0 ||
                node.n != null && base.ob(node.n.bqf, node.bqf) <= 0)
            {
                throw new System.InvalidOperationException("Internal error: compare values trouble");
            }
            CheckOrder(node.t);
            CheckOrder(node.n);
        }

        /// <summary>
        /// Writes one line per ancestor, labelled left up or right up by whether the current node
        /// is found on the t or n side of its bqe, and recurses until a node with no bqe is
        /// reached, so a top node writes nothing.
        /// </summary>
        internal void DumpPathToRoot(HBl node) //-- void debugDump(node)
        {
            if (node.bqe != null)
            {
                if (node.bqe.t == node)
                    HBo.j<System.IO.TextWriter, string>(HNu.pRD.Q('\u0010', 114),
                        WZ.M<object, object>("left up ", node.bqe, 593, 633), 254, 243);
                else
                    HNu.pRD.Q('ę', 379).WriteLine("right up " + node.bqe);
                DumpPathToRoot(node.bqe);
            }
        }

        /// <summary>
        /// Prints the subtree in preorder, t side before n side; this.t gets the bare prefix, every
        /// other node is tagged [l] or [r] by the side of its bqe it hangs from, and children get a
        /// prefix built from prefix and a space.
        /// </summary>
        internal void DumpSubtree(HBl node, string prefix) //-- void debugDump(node, String prefix)
        {
            if (node != null)
            {
                // Testing for this.t first keeps node.bqe from being read for the top node.
                if (node == this.t)
                    HNu.pRD.Q('\u0309', 875).WriteLine(WZ.M<object, object>(prefix, node, 996, 972));
                else if (node.bqe.t == node)
                    HNu.pRD.Q('©', 203).WriteLine(prefix + "[l] " + node);
                else
                    HNu.pRD.Q('©', 203).WriteLine(prefix + "[r] " + node);
                DumpSubtree(node.t, E.vv.TF.a<string, string>(prefix, " ", 330, 262));
                DumpSubtree(node.n, E.vv.TF.a<string, string>(prefix, " ", 775, 843));
            }
        }

        /// <summary>
        /// Returns the height of the subtree at node, counting a leaf as 1, and throws as soon as a
        /// stored H disagrees with the measured heights; node must not be null.
        /// </summary>
        internal int CheckHeight(HBl node) //-- int getHeight(node)
        {
            var left = 0;
            var right = 0;
            // With two children, H must equal the n-side height minus the t-side height exactly,
            // e.g. heights 2 and 1 require H = -1; the result is one more than Hor.pOp.H of the
            // two heights.
            if (node.t != null && node.n != null)
            {
                left = CheckHeight(node.t);
                right = CheckHeight(node.n);
                if (right - left != node.H)
                    throw new Exception(Iv.i(new object[] { "Internal error: balance trouble ", left, " ", right }, 716, 736));
                return Hor.pOp.H(left, right, '\u034a', 807) + 1;
            }
            // With only a t child, that child must be a single leaf (any subtree measures at least
            // 1, so left > 1 rejects everything taller) and H must be -1; a leaf below gives a
            // height of 2.
            if (node.t != null)
            {
                left = CheckHeight(node.t);
                if (left > 1 || node.H != -1)
                    throw new Exception("Internal error: balance trouble");
                return left + 1;
            }
            // Mirror case for a lone n child: it must be a leaf and H must be 1.
            if (node.n != null)
            {
                right = CheckHeight(node.n);
                if (right > 1 || node.H != 1)
                    throw new Exception("Internal error: balance trouble");
                return right + 1;
            }
            // A leaf must carry H 0 and counts as height 1.
            if (node.H != 0)
                throw new Exception("Internal error: balance trouble");
            return 1;
        }

        //-- void add(Object value)
        public override void aX(object value)
        {
            // Descends from this.t like a search, keeping the last non-null node in parent as the
            // attach point; an equal value, where ob gives 0 both times, ends the walk early.
            HBl parent = null;
            var node = this.t;
            //-- Traverse tree and find the insertion point
            while (node != null)
            {
                parent = node;
                if (base.ob(value, node.bqf) < 0)
                    node = node.t;
                else if (base.ob(value, node.bqf) > 0)
                    node = node.n;
                else
                {
                    // Overwriting keeps the tree shape, so neither bqd nor any H changes.
                    node.bqf = value;
                    return;
                }
            }
            // Reached only for a value not already present, so bqd rises by exactly one per new
            // node.
            bqd++;
            // An empty tree takes the new node as this.t and has nothing to rebalance.
            if (this.t == null)
            {
                this.t = new HBl(value);
            }
            else
            {
                node = new HBl(value);
                // The value cannot compare equal to parent.bqf here, because equality returned
                // inside the loop; a negative result attaches through Q, otherwise through w.
                if (base.ob(value, parent.bqf) < 0)
                {
                    parent.Q(node);
                    // If parent leaned to the n side (H 1), the new t-side leaf evens it out
                    // without changing parent's height, so nothing climbs. Otherwise parent had H
                    // 0 and, its t side being empty, no children at all; it is now one level
                    // taller, so H becomes -1 and the growth is passed up. H -1 cannot occur here
                    // in a valid tree, as it would need a t child.
                    if (parent.H == 1)
                    {
                        parent.H = 0;
                    }
                    else
                    {
                        parent.H = -1;
                        RebalanceAfterInsert(parent);
                    }
                }
                else
                {
                    parent.w(node);
                    // Mirror of the t-side case: a parent at -1 becomes 0 and stops, otherwise it
                    // becomes 1 and the growth is passed up.
                    if (parent.H == -1)
                    {
                        parent.H = 0;
                    }
                    else
                    {
                        parent.H = 1;
                        RebalanceAfterInsert(parent);
                    }
                }
            }
        }

        //-- Restores the balance after the subtree of node has grown by one level
        internal void RebalanceAfterInsert(HBl node)
        {
            // node's subtree has just grown by one level, and node.H is 1 or -1 on every call
            // because aX and the case-0 branches set it right before calling; climbing ends at a
            // node without bqe or as soon as a parent's height stays the same.
            if (node.bqe != null)
            {
                var parent = node.bqe;
                if (parent.t == node)
                {
                    // Growth on parent's t side: H 1 becomes 0 and parent's height is unchanged,
                    // so stop; H 0 becomes -1 and parent grew, so continue upward; H -1 means the
                    // t side is now two levels taller and a rotation is needed.
                    switch (parent.H)
                    {
                        case 1:
                            parent.H = 0;
                            return;
                        case 0:
                            parent.H = -1;
                            RebalanceAfterInsert(parent);
                            return;
                        case -1:
                            {
                                // If node leans the same way (H -1), one RotateRight sets parent
                                // and parent.n to 0. If it leans the other way (H 1), the
                                // grandchild's H is read first and decides which lower node is
                                // left uneven after RotateLeftRight. Either rotation brings the
                                // subtree back to its height before the insert, so climbing stops.
                                switch (node.H)
                                {
                                    case -1:
                                        RotateRight(parent);
                                        parent.H = 0;
                                        parent.n.H = 0;
                                        return;
                                    case 1:
                                        {
                                            // Example: inserting 3, then 1, then 2 reaches here
                                            // with the top node at H -1, its t child at H 1 and
                                            // that child's new n-side leaf at H 0, so balance is 0
                                            // and all three H values end at 0.
                                            var balance = parent.t.n.H;
                                            RotateLeftRight(parent);
                                            parent.H = 0;
                                            switch (balance)
                                            {
                                                case -1:
                                                    parent.t.H = 0;
                                                    parent.n.H = 1;
                                                    break;
                                                case 0:
                                                    parent.t.H = 0;
                                                    parent.n.H = 0;
                                                    break;
                                                case 1:
                                                    parent.t.H = -1;
                                                    parent.n.H = 0;
                                                    break;
                                            }
                                            return;
                                        }
                                    default:
                                        return;
                                }
                            }
                        default:
                            return;
                    }
                }
                // Mirror image for growth on parent's n side: H -1 becomes 0 and stops, 0 becomes
                // 1 and climbs, 1 needs a rotation.
                if (parent.n == node)
                {
                    switch (parent.H)
                    {
                        case -1:
                            parent.H = 0;
                            return;
                        case 0:
                            parent.H = 1;
                            RebalanceAfterInsert(parent);
                            return;
                        case 1:
                            {
                                // A node leaning n-ward (H 1) takes one RotateLeft; one leaning
                                // t-ward (H -1) takes RotateRightLeft, with the grandchild
                                // parent.n.t's old H read first to set the two lower balances.
                                switch (node.H)
                                {
                                    case 1:
                                        RotateLeft(parent);
                                        parent.H = 0;
                                        parent.t.H = 0;
                                        return;
                                    case -1:
                                        {
                                            var balance = parent.n.t.H;
                                            RotateRightLeft(parent);
                                            parent.H = 0;
                                            switch (balance)
                                            {
                                                case -1:
                                                    parent.n.H = 1;
                                                    parent.t.H = 0;
                                                    break;
                                                case 0:
                                                    parent.n.H = 0;
                                                    parent.t.H = 0;
                                                    break;
                                                case 1:
                                                    parent.n.H = 0;
                                                    parent.t.H = -1;
                                                    break;
                                            }
                                            return;
                                        }
                                    default:
                                        return;
                                }
                            }
                        default:
                            return;
                    }
                }
            }
        }

        //-- void remove(Object value)
        public override void aU(object value)
        {
            // Removes the matching node if one exists. The count is lowered only then.
            var node = this.aT(value);
            if (node != null)
            {
                this.RemoveNode(node);
                bqd--;
            }
        }

        //-- void removeNode(node)
        internal void RemoveNode(HBl node)
        {
            // Handles three shapes: a leaf is unlinked after rebalancing, a node with one child
            // takes over that child's value, and a node with two children is paired through HBP.n
            // with the node base.Q(node.n) returns, which is then removed in its place.
            var parent = node.bqe;
            if (node.t == null && node.n == null)
            {
                // A leaf with no bqe is the only node, so the tree becomes empty.
                if (parent == null)
                {
                    this.t = null;
                    return;
                }
                // Rebalancing runs while the leaf is still attached, because RebalanceAfterRemove
                // finds the shrinking side by locating node in parent.t or parent.n; unlinking
                // first would leave it nothing to find.
                this.RebalanceAfterRemove(node);
                // node.bqe is read again instead of reusing parent, since rotations during
                // rebalancing pass node to Q or w of another node and may change what it hangs
                // from.
                if (node.bqe.t == node)
                    node.bqe.t = null;
                else
                    node.bqe.n = null;
                return;
            }
            // By the balance rule a lone child is a leaf (CheckHeight demands height 1 there), so
            // copying its value and dropping both links leaves a leaf with H 0 whose subtree
            // shrank from height 2 to 1.
            if (node.t == null)
            {
                node.bqf = node.n.bqf;
                node.t = node.n = null;
                node.H = 0;
                this.RebalanceAfterRemove(node);
                return;
            }
            if (node.n == null)
            {
                node.bqf = node.t.bqf;
                node.t = node.n = null;
                node.H = 0;
                this.RebalanceAfterRemove(node);
                return;
            }
            // The recursive call removes successor instead of node, after HBP.n has been applied
            // to the pair.
            var successor = base.Q(node.n);
            HBP.n(node, successor);
            this.RemoveNode(successor);
        }

        //-- Restores the balance after the subtree of node has shrunk by one level
        internal void RebalanceAfterRemove(HBl node)
        {
            // Climbs while a subtree keeps getting one level shorter; unlike insertion, a rotation
            // here can itself shorten the subtree, so several rotation cases also continue upward.
            if (node.bqe != null)
            {
                var parent = node.bqe;
                if (parent.t == node)
                {
                    // Shrink on parent's t side: H -1 becomes 0 and parent got shorter, so
                    // continue; H 0 becomes 1 with parent's height unchanged, so stop; H 1 means
                    // the n side is two levels taller and the sibling parent.n picks the rotation.
                    switch (parent.H)
                    {
                        case -1:
                            parent.H = 0;
                            this.RebalanceAfterRemove(parent);
                            return;
                        case 0:
                            parent.H = 1;
                            return;
                        case 1:
                            {
                                // A sibling leaning t-ward (H -1) needs RotateRightLeft, with the
                                // grandchild parent.n.t's old H read before it; the subtree ends
                                // one level shorter, so climbing continues.
                                switch (parent.n.H)
                                {
                                    case -1:
                                        {
                                            var balance = parent.n.t.H;
                                            this.RotateRightLeft(parent);
                                            parent.H = 0;
                                            switch (balance)
                                            {
                                                case -1:
                                                    parent.t.H = 0;
                                                    parent.n.H = 1;
                                                    break;
                                                case 0:
                                                    parent.n.H = 0;
                                                    break;
                                                case 1:
                                                    parent.t.H = -1;
                                                    parent.n.H = 0;
                                                    break;
                                            }
                                            this.RebalanceAfterRemove(parent);
                                            return;
                                        }
                                    // A balanced sibling (H 0) takes one RotateLeft that keeps the
                                    // subtree's height, leaving -1 on top and 1 below, so climbing
                                    // stops. Example: a top node at H 1 with a leaf on its t side
                                    // and a sibling holding two leaves; removing that leaf lands
                                    // here and the three-level subtree stays three levels tall.
                                    case 0:
                                        this.RotateLeft(parent);
                                        parent.H = -1;
                                        parent.t.H = 1;
                                        return;
                                    // A sibling leaning the same way (H 1) leaves both nodes at 0
                                    // after one rotation, but the subtree lost a level, so the
                                    // shrink is passed upward.
                                    case 1:
                                        this.RotateLeft(parent);
                                        parent.H = 0;
                                        parent.t.H = 0;
                                        this.RebalanceAfterRemove(parent);
                                        return;
                                    default:
                                        return;
                                }
                            }
                        default:
                            return;
                    }
                }
                // Mirror for a shrink on parent's n side, with parent.t as the sibling: H 1
                // becomes 0 and climbs, 0 becomes -1 and stops, -1 needs a rotation.
                if (parent.n == node)
                {
                    switch (parent.H)
                    {
                        case 1:
                            parent.H = 0;
                            this.RebalanceAfterRemove(parent);
                            return;
                        case 0:
                            parent.H = -1;
                            return;
                        case -1:
                            {
                                // Sibling H -1 takes RotateRight and climbs; H 0 takes RotateRight
                                // and stops with balances 1 on top and -1 below; H 1 takes
                                // RotateLeftRight, with parent.t.n's old H read first, and climbs.
                                switch (parent.t.H)
                                {
                                    case -1:
                                        this.RotateRight(parent);
                                        parent.H = 0;
                                        parent.n.H = 0;
                                        this.RebalanceAfterRemove(parent);
                                        return;
                                    case 0:
                                        this.RotateRight(parent);
                                        parent.H = 1;
                                        parent.n.H = -1;
                                        return;
                                    case 1:
                                        {
                                            var balance = parent.t.n.H;
                                            this.RotateLeftRight(parent);
                                            parent.H = 0;
                                            switch (balance)
                                            {
                                                case -1:
                                                    parent.n.H = 1;
                                                    parent.t.H = 0;
                                                    break;
                                                case 0:
                                                    parent.t.H = 0;
                                                    break;
                                                case 1:
                                                    parent.n.H = 0;
                                                    parent.t.H = -1;
                                                    break;
                                            }
                                            this.RebalanceAfterRemove(parent);
                                            return;
                                        }
                                    default:
                                        return;
                                }
                            }
                        default:
                            return;
                    }
                }
            }
        }

        //-- void rotateLeft(node)
        internal void RotateLeft(HBl node)
        {
            // The rotations keep node at the top of the rotated subtree, and none of them touches
            // node.bqe; lower nodes are relinked through w and Q, and HBP.n(node, ...) is applied
            // last. The rebalancers rely on this when they set H on node and its children right
            // after each call.
            var right = node.n;
            node.w(right.n);
            right.w(right.t);
            right.Q(node.t);
            node.Q(right);
            HBP.n(node, right);
        }

        //-- void rotateRight(node)
        internal void RotateRight(HBl node)
        {
            // Mirror of RotateLeft, working on the t-side child instead of the n-side one.
            var left = node.t;
            node.Q(left.t);
            left.Q(left.n);
            left.w(node.n);
            node.w(left);
            HBP.n(node, left);
        }

        //-- void rotateRightLeft(node)
        internal void RotateRightLeft(HBl node)
        {
            // Moves two levels at once: middle is the t-side child of node.n, and callers read its
            // old H before calling to set the balances of node and both its children afterwards.
            var right = node.n;
            var middle = right.t;
            right.Q(middle.n);
            middle.w(middle.t);
            middle.Q(node.t);
            node.Q(middle);
            HBP.n(node, middle);
        }

        //-- void rotateLeftRight(node)
        internal void RotateLeftRight(HBl node)
        {
            // Mirror of RotateRightLeft; middle is the n-side child of node.t, whose old H callers
            // read beforehand.
            var left = node.t;
            var middle = left.n;
            left.w(middle.t);
            middle.Q(middle.n);
            middle.w(node.n);
            node.w(middle);
            HBP.n(node, middle);
        }
    }
}
