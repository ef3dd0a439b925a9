/*
 * Keeps a height-balanced binary search tree on top of the YYz base: items the comparer orders
 * below a node go down its V side, and larger ones go down its Y side. Each node's T must equal
 * the height of its Y subtree minus that of its V subtree, and must stay within -1..1. Insertion
 * (nS) descends from Q, attaches a leaf and calls qq to pass the height gain upward. Removal (nJ,
 * qG) reduces to a node with at most one child and calls qO to pass the height loss upward. Both
 * walks stop once a subtree's height is unchanged, and they use the rotations qb, qL, nM and qn
 * when a T would reach ±2.
 */
namespace r {
    using System;
    using System.IO;
    internal sealed class YtY : YYz {
        public YtY(System.Collections.IComparer comparer)
            : base(comparer) {
        }
        /// <summary>
        /// Runs the height check qR and then the order check nF from the root Q, unless the base
        /// b() returns true.
        /// </summary>
        internal void V() {
            if (this.b()) return;
            this.qR(Q);
            this.nF(Q);
        }
        /// <summary>
        /// Walks every node in preorder, passing its P to the base nF and throwing as soon as that
        /// returns false; a null node ends that branch.
        /// </summary>
        internal void q(YtL node) {
            if (node == null) return;
            if (((YYz)this).nF(node.P) == false) {
                throw new System.Exception(YiY.W<object, object>("Internal error: containment trouble", node.P, '\u0088', 159));
            }
            this.q(node.V);
            this.q(node.Y);
        }
        /// <summary>
        /// Requires each V child to compare strictly below its node and each Y child strictly above
        /// it. Only direct children are compared, not whole subtrees, and an equal value on either
        /// side throws.
        /// </summary>
        internal void nF(YtL node) {
            if (node == null) return;
            if (node.V != null) {
                if (this.OJ(node.V.P, node.P) >= 0) {
                    throw new System.InvalidOperationException("Internal error: compare values trouble");
                }
            }
            if (node.Y != null) {
                if (this.OJ(node.Y.P, node.P) <= 0) {
                    throw new System.InvalidOperationException("Internal error: compare values trouble");
                }
            }
            this.nF(node.V);
            this.nF(node.Y);
        }
        /// <summary>
        /// Writes one line per ancestor, from node's parent up to the root, each tagged by which
        /// side of that ancestor the path came from; a root writes nothing.
        /// </summary>
        internal void z(YtL node) {
            if (node.g == null) return;
            if (node.g.V != node) {
                Vf.C(925, 1003).WriteLine("right up " + node.g);
            } else {
                Ki.PV.a<System.IO.TextWriter, string>(Vf.C(159, 233), YiY.W<object, object>("left up ", node.g, 'Ĩ', 319), 331, 318);
            }
            this.z(node.g);
        }
        /// <summary>
        /// Writes the subtree in preorder, V side before Y side, with each child's indent built by
        /// YEE.I from the current indent and a space. Q is written without a side tag; any other
        /// node gets [l] if it is its parent's V child and [r] otherwise.
        /// </summary>
        internal void OJ(YtL node, string indent) {
            if (node == null) return;
            if (node == Q) {
                Vf.C(45, 91).WriteLine(YiY.W<object, object>(indent, node, 'δ', 931));
            } else {
                System.IO.TextWriter writer = Vf.C(604, 554);
                string prefix = indent;
                string side = node.g.V == node ? "[l] " : "[r] ";
                writer.WriteLine(prefix + side + node);
            }
            this.OJ(node.V, YEE.I<string, string>(indent, " ", 517, 616));
            this.OJ(node.Y, YEE.I<string, string>(indent, " ", 285, 368));
        }
        /// <summary>
        /// Returns the height of node's subtree, counting a leaf as 1, and throws when any T
        /// disagrees with the heights below it. Example: a node whose only child is a leaf on its V
        /// side must have T = -1 and returns 2.
        /// </summary>
        internal int qR(YtL node) {
            int leftHeight = 0;
            int rightHeight = 0;
            if (node.V != null && node.Y != null) {
                leftHeight = this.qR(node.V);
                rightHeight = this.qR(node.Y);
                // With two children, T must equal the right height minus the left height exactly;
                // heights 2 and 3 require T = 1.
                if (rightHeight - leftHeight != node.T) {
                    throw new System.Exception("Internal error: balance trouble " + leftHeight + " " + rightHeight);
                }
                return YNP.Q(leftHeight, rightHeight, 156, 146) + 1;
            }
            if (node.V != null) {
                leftHeight = this.qR(node.V);
                // A lone child's subtree may be at most one level high, or the node would be out
                // of balance by 2.
                if (leftHeight > 1) {
                    throw new System.Exception("Internal error: balance trouble");
                }
                if (node.T == -1) {
                    return leftHeight + 1;
                }
                throw new System.Exception("Internal error: balance trouble");
            }
            if (node.Y != null) {
                rightHeight = this.qR(node.Y);
                if (rightHeight > 1) {
                    throw new System.Exception("Internal error: balance trouble");
                }
                if (node.T == 1) {
                    return rightHeight + 1;
                }
                throw new System.Exception("Internal error: balance trouble");
            }
            if (node.T == 0) {
                return 1;
            }
            throw new System.Exception("Internal error: balance trouble");
        }
        /// <summary>
        /// An item that compares equal to an existing node replaces its P and leaves the count v
        /// unchanged. v rises only when a new node is made, including the first root.
        /// </summary>
        public override void nS(object item) {
            YtL parent = null;
            YtL current = Q;
            if (current == null) {
                Q = new YtL(item);
                v++;
                return;
            }
            while (current != null) {
                parent = current;
                // parent was just set to current, so this comparison and the next both test the
                // same node's P.
                if (this.OJ(item, parent.P) < 0) {
                    current = current.V;
                    continue;
                }
                if (this.OJ(item, current.P) > 0) {
                    current = current.Y;
                    continue;
                }
                current.P = item;
                return;
            }
            current = new YtL(item);
            // The new leaf fills an empty side of parent, so parent's T moves one step toward it.
            // If parent leaned the other way, it is now even with its height unchanged and the
            // walk ends. If it was even, its subtree grew and qq carries the growth upward.
            if (this.OJ(item, parent.P) < 0) {
                parent.m(current);
                if (parent.T == 1) {
                    parent.T = 0;
                } else {
                    parent.T = -1;
                    this.qq(parent);
                }
            } else {
                parent.l(current);
                if (parent.T == -1) {
                    parent.T = 0;
                } else {
                    parent.T = 1;
                    this.qq(parent);
                }
            }
            v++;
        }
        /// <summary>
        /// Runs after node's subtree grew one level, with node's T already set. An even parent
        /// leans toward node and the growth continues upward. A parent leaning away becomes even
        /// and the walk stops. A parent already leaning toward node would reach ±2, so it is
        /// rotated; the rotated subtree keeps its pre-insert height, so the walk stops there too.
        /// </summary>
        internal void qq(YtL node) {
            if (node.g == null) return;
            YtL parent = node.g;
            if (parent.V == node) {
                switch (parent.T) {
                    case 0: {
                        parent.T = -1;
                        this.qq(parent);
                        return;
                    }

                    case 1: {
                        parent.T = 0;
                        return;
                    }

                    case -1: {
                        switch (node.T) {
                            // Outer case, where node leans the same way as parent: one rotation by
                            // qL. Afterwards the code sets T on parent and parent.Y, and both end
                            // even.
                            case -1: {
                                this.qL(parent);
                                parent.T = 0;
                                parent.Y.T = 0;
                                return;
                            }

                            case 1: {
                                // Inner case: the grandchild's T is read before qn relinks it, and
                                // its sign decides which rotated node keeps a one-step lean. A
                                // grandchild T of -1 leaves the V node at 0 and the Y node at 1.
                                int grandChildBalance = parent.V.Y.T;
                                this.qn(parent);
                                parent.T = 0;
                                switch (grandChildBalance) {
                                    case -1: {
                                        parent.V.T = 0;
                                        parent.Y.T = 1;
                                        break;
                                    }

                                    case 0: {
                                        parent.V.T = 0;
                                        parent.Y.T = 0;
                                        break;
                                    }

                                    case 1: {
                                        parent.V.T = -1;
                                        parent.Y.T = 0;
                                        break;
                                    }
                                }
                                return;
                            }
                        }
                        return;
                    }
                }
            } else if (parent.Y == node) {
                // Mirrors the V-side branch, using qb for the outer case and nM for the inner one.
                switch (parent.T) {
                    case 0: {
                        parent.T = 1;
                        this.qq(parent);
                        return;
                    }

                    case -1: {
                        parent.T = 0;
                        return;
                    }

                    case 1: {
                        switch (node.T) {
                            case 1: {
                                this.qb(parent);
                                parent.T = 0;
                                parent.V.T = 0;
                                return;
                            }

                            case -1: {
                                int grandChildBalance = parent.Y.V.T;
                                this.nM(parent);
                                parent.T = 0;
                                switch (grandChildBalance) {
                                    case 0: {
                                        parent.Y.T = 0;
                                        parent.V.T = 0;
                                        break;
                                    }

                                    case 1: {
                                        parent.Y.T = 0;
                                        parent.V.T = -1;
                                        break;
                                    }

                                    case -1: {
                                        parent.Y.T = 1;
                                        parent.V.T = 0;
                                        break;
                                    }
                                }
                                return;
                            }
                        }
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// The count is decremented only when a node matches the item.
        /// </summary>
        public override void nJ(object item) {
            YtL node = this.nM(item);
            if (node != null) { this.qG(node); v--; }
        }
        /// <summary>
        /// Reduces every removal to a node with at most one child. With two children, YYz.U is
        /// called on node and on the node the base q returns for its Y subtree, and that second
        /// node is removed instead.
        /// </summary>
        internal void qG(YtL node) {
            YtL parent = node.g;
            if (node.V != null) {
                if (node.Y == null) {
                    // With only a V child, the balance rule that qR checks makes that child a
                    // leaf. Its P moves up, both links are dropped, T becomes 0, and the one-level
                    // loss is passed to qO.
                    node.P = node.V.P;
                    node.V = node.Y = null;
                    node.T = 0;
                    this.qO(node);
                } else {
                    // The cast selects the YYz member q; without it, the call would bind to the
                    // checking method q(YtL) declared in this class.
                    YtL successor = ((YYz)this).q(node.Y);
                    YYz.U(node, successor);
                    this.qG(successor);
                }
            } else {
                if (node.Y != null) {
                    node.P = node.Y.P;
                    node.V = node.Y = null;
                    node.T = 0;
                    this.qO(node);
                } else if (parent != null) {
                    // qO runs before the leaf is unlinked because it finds node's side by testing
                    // parent.V == node and parent.Y == node. After unlinking, neither test would
                    // match and no rebalancing would happen.
                    this.qO(node);
                    if (node.g.V == node) node.g.V = null;
                    else
                        node.g.Y = null;
                } else Q = null;
            }
        }
        /// <summary>
        /// Runs after node's subtree lost one level. A parent leaning toward node becomes even and
        /// is itself one shorter, so the walk continues. An even parent leans away with its height
        /// unchanged, and the walk stops. A parent leaning away would reach ±2 and is rotated.
        /// </summary>
        internal void qO(YtL node) {
            if (node.g == null) return;
            YtL parent = node.g;
            if (parent.V == node) {
                switch (parent.T) {
                    case -1: {
                        parent.T = 0;
                        this.qO(parent);
                        return;
                    }

                    case 0: {
                        parent.T = 1;
                        return;
                    }

                    case 1: {
                        // The sibling's T picks the rotation. An even sibling gives qb with the
                        // height unchanged (top -1, lower node 1), and the walk stops. A sibling
                        // leaning away from node gives qb with both nodes even and a shorter
                        // subtree, so the walk continues. A sibling leaning toward node needs nM,
                        // which also shortens the subtree.
                        switch (parent.Y.T) {
                            case 0: {
                                this.qb(parent);
                                parent.T = -1;
                                parent.V.T = 1;
                                return;
                            }

                            case 1: {
                                this.qb(parent);
                                parent.T = 0;
                                parent.V.T = 0;
                                this.qO(parent);
                                return;
                            }

                            case -1: {
                                // The grandchild's T is read before nM relinks it; a value of 1
                                // leaves the V node at -1 and the Y node at 0.
                                int grandChildBalance = parent.Y.V.T;
                                this.nM(parent);
                                parent.T = 0;
                                switch (grandChildBalance) {
                                    case -1: {
                                        parent.V.T = 0;
                                        parent.Y.T = 1;
                                        break;
                                    }

                                    case 0: {
                                        parent.Y.T = 0;
                                        break;
                                    }

                                    case 1: {
                                        parent.V.T = -1;
                                        parent.Y.T = 0;
                                        break;
                                    }
                                }
                                this.qO(parent);
                                return;
                            }
                        }
                        return;
                    }
                }
            } else if (parent.Y == node) {
                // Mirrors the case above for a node on the Y side, using qL for the single
                // rotations and qn for the double one.
                switch (parent.T) {
                    case 0: {
                        parent.T = -1;
                        return;
                    }

                    case 1: {
                        parent.T = 0;
                        this.qO(parent);
                        return;
                    }

                    case -1: {
                        switch (parent.V.T) {
                            case 0: {
                                this.qL(parent);
                                parent.T = 1;
                                parent.Y.T = -1;
                                return;
                            }

                            case -1: {
                                this.qL(parent);
                                parent.T = 0;
                                parent.Y.T = 0;
                                this.qO(parent);
                                return;
                            }

                            case 1: {
                                int grandChildBalance = parent.V.Y.T;
                                this.qn(parent);
                                parent.T = 0;
                                switch (grandChildBalance) {
                                    case -1: {
                                        parent.V.T = 0;
                                        parent.Y.T = 1;
                                        break;
                                    }

                                    case 0: {
                                        parent.V.T = 0;
                                        break;
                                    }

                                    case 1: {
                                        parent.V.T = -1;
                                        parent.Y.T = 0;
                                        break;
                                    }
                                }
                                this.qO(parent);
                                return;
                            }
                        }
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Single rotation used when node is two levels heavier on its Y side; callers afterwards
        /// set T on node and node.V.
        /// </summary>
        internal void qb(YtL node) {
            YtL child = node.Y;
            node.l(child.Y);
            child.l(child.V);
            child.m(node.V);
            node.m(child);
            YYz.U(node, child);
        }
        /// <summary>
        /// Mirrors qb for a node heavier on its V side; callers then set T on node and node.Y.
        /// </summary>
        internal void qL(YtL node) {
            YtL child = node.V;
            node.m(child.V);
            child.m(child.Y);
            child.l(node.Y);
            node.l(child);
            YYz.U(node, child);
        }
        /// <summary>
        /// Double rotation for a node heavier on its Y side whose Y child leans toward V. child.V
        /// is the grandchild whose old T callers read first; afterwards they set T on node, node.V
        /// and node.Y.
        /// </summary>
        internal void nM(YtL node) {
            YtL child = node.Y;
            YtL grandChild = child.V;
            child.m(grandChild.Y);
            grandChild.l(grandChild.V);
            grandChild.m(node.V);
            node.m(grandChild);
            YYz.U(node, grandChild);
        }
        /// <summary>
        /// Mirrors nM, using node.V and that child's Y child as the grandchild.
        /// </summary>
        internal void qn(YtL node) {
            YtL child = node.V;
            YtL grandChild = child.Y;
            child.l(grandChild.V);
            grandChild.m(grandChild.Y);
            grandChild.l(node.Y);
            node.l(grandChild);
            YYz.U(node, grandChild);
        }
    }
}
