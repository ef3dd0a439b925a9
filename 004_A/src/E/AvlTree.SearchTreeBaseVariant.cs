/*
 * Keeps values in a self-balancing binary search tree built on AcB. Each node's bwy is held equal
 * to the height below W minus the height below j, within -1..1. pv walks down by RC to place or
 * replace a value, then RebalanceAfterInsert climbs bwx links fixing bwy and rotating where one
 * side has grown two levels taller. pp finds the node with pq, and RemoveNode turns the removal
 * into a change at a leaf before RebalanceAfterRemove climbs the same way. The rotation helpers
 * leave every bwy to their callers; the Check and Print methods walk the tree recursively to test
 * its rules or dump it to the console.
 */
namespace E {
    internal sealed class AvlTree : AcB {
        public AvlTree(System.Collections.IComparer comparer) : base(comparer) {
        }

        /// <summary>
        /// When b() returns false, CheckBalance and then CheckOrder run from bww, and each throws
        /// on the first broken rule. CheckBalance reads its argument without a null test, so bww
        /// must be set whenever b() is false.
        /// </summary>
        internal void Validate() {
            if (!b()) {
                CheckBalance(bww);
                CheckOrder(bww);
            }
        }

        /// <summary>
        /// Visits every node in preorder and throws if pk rejects its stored U, appending that U to
        /// the message.
        /// </summary>
        internal void CheckContainment(AcR node) {
            if (node == null) {
                return;
            }
            if (!pk(node.U)) {
                throw new System.Exception("Internal error: containment trouble" + node.U);
            }
            CheckContainment(node.j);
            CheckContainment(node.W);
        }

        /// <summary>
        /// The comparisons are strict, so a parent and child holding values that RC rates equal are
        /// rejected; this matches pv, which overwrites an equal value instead of adding a second
        /// node. Each node is compared only with its direct children, then both subtrees are
        /// checked recursively.
        /// </summary>
        internal void CheckOrder(AcR node) {
            if (node == null) {
                return;
            }
            if (node.j != null && RC(node.j.U, node.U) >= 0) {
                throw new System.InvalidOperationException("Internal error: compare values trouble");
            }
            if (node.W != null && RC(node.W.U, node.U) <= 0) {
                throw new System.InvalidOperationException("Internal error: compare values trouble");
            }
            CheckOrder(node.j);
            CheckOrder(node.W);
        }

        /// <summary>
        /// Follows bwx links upward and prints one line per step, naming the side of the parent the
        /// current node hangs from. The root prints nothing, and a null argument throws because bwx
        /// is read without a test.
        /// </summary>
        internal void PrintPathToRoot(AcR node) {
            if (node.bwx == null) {
                return;
            }
            if (node.bwx.j == node) {
                System.Console.Out.WriteLine("left up " + node.bwx);
            } else {
                System.Console.Out.WriteLine("right up " + node.bwx);
            }
            PrintPathToRoot(node.bwx);
        }

        /// <summary>
        /// Prints in preorder and adds one space of indent per level. The root is recognised by
        /// identity with bww and gets no side label; every other node gets [l] when it sits in its
        /// parent's j, otherwise [r].
        /// </summary>
        internal void PrintTree(AcR node, string indent) {
            if (node == null) {
                return;
            }
            if (node == bww) {
                System.Console.Out.WriteLine(indent + node);
            } else {
                string side = node.bwx.j == node ? "[l] " : "[r] ";
                System.Console.Out.WriteLine(indent + side + node);
            }
            PrintTree(node.j, indent + " ");
            PrintTree(node.W, indent + " ");
        }

        /// <summary>
        /// Returns the subtree height, counting a leaf as 1, and throws where bwy disagrees with
        /// it. With two children, bwy must equal right height minus left height; with one child,
        /// that child must be a leaf, which gives bwy -1 for a lone j and 1 for a lone W. Example:
        /// leaves under both j and W give heights 1 and 1, so bwy must be 0 and 2 is returned.
        /// </summary>
        internal int CheckBalance(AcR node) {
            int leftHeight = 0;
            int rightHeight = 0;
            if (node.j == null && node.W == null) {
                if (node.bwy == 0) {
                    return 1;
                }
                throw new System.Exception("Internal error: balance trouble");
            }
            if (node.j != null && node.W != null) {
                leftHeight = CheckBalance(node.j);
                rightHeight = CheckBalance(node.W);
                if (rightHeight - leftHeight != node.bwy) {
                    throw new System.Exception("Internal error: balance trouble " + leftHeight + " " + rightHeight);
                }
                return System.Math.Max(leftHeight, rightHeight) + 1;
            }
            if (node.W == null) {
                leftHeight = CheckBalance(node.j);
                if (leftHeight > 1 || node.bwy != -1) {
                    throw new System.Exception("Internal error: balance trouble");
                }
                return leftHeight + 1;
            }
            rightHeight = CheckBalance(node.W);
            if (rightHeight > 1 || node.bwy != 1) {
                throw new System.Exception("Internal error: balance trouble");
            }
            return rightHeight + 1;
        }

        /// <summary>
        /// Inserts a, or overwrites the U of a node that RC rates equal, in which case t is left
        /// unchanged. parent ends as the last node visited, and the same RC test that steered the
        /// walk decides whether the new node is attached with D or with F.
        /// </summary>
        public override void pv(object a) {
            AcR parent = null;
            AcR node = bww;
            if (node == null) {
                bww = new AcR(a);
                t++;
                return;
            }
            while (node != null) {
                parent = node;
                // An RC result of 0 passes both tests, so an equal value replaces U and the method
                // returns before any node is created.
                if (RC(a, node.U) >= 0) {
                    if (RC(a, node.U) <= 0) {
                        node.U = a;
                        return;
                    }
                    node = node.W;
                } else {
                    node = node.j;
                }
            }
            node = new AcR(a);
            if (RC(a, parent.U) >= 0) {
                parent.D(node);
                // Attaching with D raises parent.bwy by one. From -1 it becomes 0, the height of
                // parent is unchanged and nothing above needs fixing; from 0 it becomes 1, the
                // subtree has grown, and RebalanceAfterInsert carries that growth upward.
                if (parent.bwy == -1) {
                    parent.bwy = 0;
                } else {
                    parent.bwy = 1;
                    RebalanceAfterInsert(parent);
                }
            } else {
                parent.F(node);
                // Mirror of the D case with F lowering bwy: 1 becomes 0 and stops here, 0 becomes
                // -1 and propagates.
                if (parent.bwy == 1) {
                    parent.bwy = 0;
                } else {
                    parent.bwy = -1;
                    RebalanceAfterInsert(parent);
                }
            }
            t++;
        }

        /// <summary>
        /// Called with a node whose subtree has just grown by one. Its bwy is always -1 or 1,
        /// because pv and this recursion pass only nodes they have just set to those values, so the
        /// rotation cases test node.bwy for -1 and 1 only. A parent at 0 leans toward node and
        /// passes the growth up. A parent leaning the other way becomes 0 and stops. A parent
        /// already leaning toward node is rotated, which brings back its old height and also stops.
        /// </summary>
        internal void RebalanceAfterInsert(AcR node) {
            AcR parent = node.bwx;
            if (parent == null) {
                return;
            }
            if (parent.j == node) {
                switch (parent.bwy) {
                case 0:
                    parent.bwy = -1;
                    RebalanceAfterInsert(parent);
                    break;
                case 1:
                    parent.bwy = 0;
                    break;
                case -1:
                    if (node.bwy == -1) {
                        RotateRight(parent);
                        parent.bwy = 0;
                        parent.W.bwy = 0;
                    } else if (node.bwy == 1) {
                        // The grandchild's bwy is read before the rotation, because the balance
                        // updates after it go only through parent, parent.j and parent.W. Its
                        // value sets the two new child balances: -1 gives parent.W.bwy 1, 1 gives
                        // parent.j.bwy -1, and 0 gives both 0.
                        int grandChildBalance = parent.j.W.bwy;
                        RotateLeftRight(parent);
                        parent.bwy = 0;
                        if (grandChildBalance == -1) {
                            parent.j.bwy = 0;
                            parent.W.bwy = 1;
                        } else if (grandChildBalance == 0) {
                            parent.j.bwy = 0;
                            parent.W.bwy = 0;
                        } else if (grandChildBalance == 1) {
                            parent.j.bwy = -1;
                            parent.W.bwy = 0;
                        }
                    }
                    break;
                }
            } else if (parent.W == node) {
                switch (parent.bwy) {
                case 0:
                    parent.bwy = 1;
                    RebalanceAfterInsert(parent);
                    break;
                case -1:
                    parent.bwy = 0;
                    break;
                case 1:
                    // Mirror of the j side: node.bwy 1 takes a single RotateLeft, and -1 takes
                    // RotateRightLeft with the grandchild's bwy saved first.
                    if (node.bwy == 1) {
                        RotateLeft(parent);
                        parent.bwy = 0;
                        parent.j.bwy = 0;
                    } else if (node.bwy == -1) {
                        int grandChildBalance = parent.W.j.bwy;
                        RotateRightLeft(parent);
                        parent.bwy = 0;
                        if (grandChildBalance == 0) {
                            parent.W.bwy = 0;
                            parent.j.bwy = 0;
                        } else if (grandChildBalance == -1) {
                            parent.W.bwy = 1;
                            parent.j.bwy = 0;
                        } else if (grandChildBalance == 1) {
                            parent.W.bwy = 0;
                            parent.j.bwy = -1;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the node that pq finds for a; when pq returns null, the tree and t are left
        /// unchanged.
        /// </summary>
        public override void pp(object a) {
            AcR node = pq(a);
            if (node != null) {
                RemoveNode(node);
                t--;
            }
        }

        /// <summary>
        /// Handles three cases by children. A leaf is rebalanced first and only then unlinked. A
        /// node with one child takes that child's U and drops it, which loses nothing because
        /// CheckBalance's rule makes a lone child a leaf. A node with two children applies AcB.F to
        /// itself and the node that F finds from W, then removes that node by recursion.
        /// </summary>
        internal void RemoveNode(AcR node) {
            AcR parent = node.bwx;
            if (node.j == null && node.W == null) {
                if (parent == null) {
                    bww = null;
                    return;
                }
                // RebalanceAfterRemove tells the side by comparing parent.j with node, so node
                // must still be linked here; afterwards the parent is read again through node.bwx
                // rather than from the earlier local.
                RebalanceAfterRemove(node);
                if (node.bwx.j == node) {
                    node.bwx.j = null;
                } else {
                    node.bwx.W = null;
                }
                return;
            }
            if (node.j != null && node.W != null) {
                AcR successor = F(node.W);
                AcB.F(node, successor);
                RemoveNode(successor);
                return;
            }
            if (node.j == null) {
                node.U = node.W.U;
            } else {
                node.U = node.j.U;
            }
            // node is now a leaf of height 1 where the subtree had height 2, so it is rebalanced
            // as a subtree that has shrunk by one level.
            node.j = node.W = null;
            node.bwy = 0;
            RebalanceAfterRemove(node);
        }

        /// <summary>
        /// Called with a node whose subtree has lost one level. A parent leaning toward node
        /// becomes 0 and is itself shorter, so the climb goes on. A parent at 0 now leans away but
        /// keeps its height, so the climb stops. A parent already leaning away is rotated, and the
        /// climb goes on unless the sibling was balanced, because that single rotation keeps the
        /// height.
        /// </summary>
        internal void RebalanceAfterRemove(AcR node) {
            AcR parent = node.bwx;
            if (parent == null) {
                return;
            }
            if (parent.j == node) {
                switch (parent.bwy) {
                case -1:
                    parent.bwy = 0;
                    RebalanceAfterRemove(parent);
                    break;
                case 0:
                    parent.bwy = 1;
                    break;
                case 1:
                    switch (parent.W.bwy) {
                    case -1:
                        // Example: with the sibling at -1 and its j at 1, the double rotation
                        // leaves parent.j at -1, parent.W at 0 and parent at 0. The subtree is
                        // then one level shorter, so the climb continues.
                        int rightGrandChildBalance = parent.W.j.bwy;
                        RotateRightLeft(parent);
                        parent.bwy = 0;
                        if (rightGrandChildBalance == -1) {
                            parent.j.bwy = 0;
                            parent.W.bwy = 1;
                        } else if (rightGrandChildBalance == 0) {
                            parent.W.bwy = 0;
                        } else if (rightGrandChildBalance == 1) {
                            parent.j.bwy = -1;
                            parent.W.bwy = 0;
                        }
                        RebalanceAfterRemove(parent);
                        break;
                    case 0:
                        // The sibling is balanced, so one rotation leaves parent at -1 and
                        // parent.j at 1 and keeps the subtree height; no climb follows.
                        RotateLeft(parent);
                        parent.bwy = -1;
                        parent.j.bwy = 1;
                        break;
                    case 1:
                        RotateLeft(parent);
                        parent.bwy = 0;
                        parent.j.bwy = 0;
                        RebalanceAfterRemove(parent);
                        break;
                    }
                    break;
                }
            } else if (parent.W == node) {
                switch (parent.bwy) {
                case 1:
                    parent.bwy = 0;
                    RebalanceAfterRemove(parent);
                    break;
                case 0:
                    parent.bwy = -1;
                    break;
                case -1:
                    // Mirror of the j side with the sibling taken from j: -1 and 1 rotate and keep
                    // climbing, while 0 rotates once and stops.
                    switch (parent.j.bwy) {
                    case -1:
                        RotateRight(parent);
                        parent.bwy = 0;
                        parent.W.bwy = 0;
                        RebalanceAfterRemove(parent);
                        break;
                    case 0:
                        RotateRight(parent);
                        parent.bwy = 1;
                        parent.W.bwy = -1;
                        break;
                    case 1:
                        int leftGrandChildBalance = parent.j.W.bwy;
                        RotateLeftRight(parent);
                        parent.bwy = 0;
                        if (leftGrandChildBalance == -1) {
                            parent.W.bwy = 1;
                            parent.j.bwy = 0;
                        } else if (leftGrandChildBalance == 0) {
                            parent.j.bwy = 0;
                        } else if (leftGrandChildBalance == 1) {
                            parent.W.bwy = 0;
                            parent.j.bwy = -1;
                        }
                        RebalanceAfterRemove(parent);
                        break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Changes no bwy; RebalanceAfterInsert and RebalanceAfterRemove set balances through
        /// parent, parent.j and parent.W after each call. node.W must be non-null.
        /// </summary>
        internal void RotateLeft(AcR node) {
            AcR right = node.W;
            node.D(right.W);
            right.D(right.j);
            right.F(node.j);
            node.F(right);
            AcB.F(node, right);
        }

        /// <summary>
        /// Mirror of RotateLeft; node.j must be non-null, and balances are set by the caller.
        /// </summary>
        internal void RotateRight(AcR node) {
            AcR left = node.j;
            node.F(left.j);
            left.F(left.W);
            left.D(node.W);
            node.D(left);
            AcB.F(node, left);
        }

        /// <summary>
        /// grandChild is node.W.j, so both must exist. Callers use this only when node.W.bwy is -1,
        /// which by CheckBalance's rule means that j is present.
        /// </summary>
        internal void RotateRightLeft(AcR node) {
            AcR right = node.W;
            AcR grandChild = right.j;
            right.F(grandChild.W);
            grandChild.D(grandChild.j);
            grandChild.F(node.j);
            node.F(grandChild);
            AcB.F(node, grandChild);
        }

        /// <summary>
        /// grandChild is node.j.W. Callers use this only when node.j.bwy is 1, so that W is
        /// present.
        /// </summary>
        internal void RotateLeftRight(AcR node) {
            AcR left = node.j;
            AcR grandChild = left.W;
            left.D(grandChild.j);
            grandChild.F(grandChild.W);
            grandChild.D(node.W);
            node.D(grandChild);
            AcB.F(node, grandChild);
        }
    }
}
