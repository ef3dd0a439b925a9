/*
 * Keeps objects in a height-balanced binary search tree of DLy nodes that starts at cch and is
 * ordered by wm. Each node's cci must equal the height of its P subtree minus that of its w
 * subtree, and must stay in -1..1. Ah descends from cch and attaches a leaf, then
 * RebalanceAfterInsert climbs through S links fixing cci and rotating at most once. AA finds the
 * node with AC, DeleteNode reduces it to a node without children, and RebalanceAfterDelete climbs,
 * possibly rotating at several levels. Validate and the Check and Print methods only read the
 * tree.
 */
namespace S {
    using System;
    using System.Collections;

    internal sealed class AvlTree : DLw {
        public AvlTree(IComparer c) : base(c) {
        }

        /// <summary>
        /// Both checks throw on the first broken rule. The early return on b() comes first because
        /// CheckBalance dereferences its argument at once and must not receive a null cch.
        /// </summary>
        internal void Validate() {
            if (b()) {
                return;
            }
            CheckBalance(cch);
            CheckOrder(cch);
        }

        /// <summary>
        /// Walks the subtree in preorder and throws on the first node whose o Ab rejects. Validate
        /// does not call it.
        /// </summary>
        internal void CheckContainment(DLy thisnode) {
            if (thisnode == null) {
                return;
            }
            if (!Ab(thisnode.o)) {
                throw new Exception("Internal error: containment trouble" + thisnode.o);
            }
            CheckContainment(thisnode.w);
            CheckContainment(thisnode.P);
        }

        /// <summary>
        /// Compares each node only with its immediate children. wm must be negative for the w
        /// child's o and positive for the P child's, so equal values on either side also throw.
        /// </summary>
        internal void CheckOrder(DLy thisnode) {
            if (thisnode == null) {
                return;
            }
            if (thisnode.w != null && wm(thisnode.w.o, thisnode.o) >= 0) {
                throw new System.InvalidOperationException("Internal error: compare values trouble");
            }
            if (thisnode.P != null && wm(thisnode.P.o, thisnode.o) <= 0) {
                throw new System.InvalidOperationException("Internal error: compare values trouble");
            }
            CheckOrder(thisnode.w);
            CheckOrder(thisnode.P);
        }

        /// <summary>
        /// Follows S links until a node has none, printing "left up" when the node hangs on its
        /// parent's w link and "right up" otherwise. thisnode must not be null.
        /// </summary>
        internal void PrintPathToRoot(DLy thisnode) {
            if (thisnode.S != null) {
                if (thisnode.S.w == thisnode) {
                    Console.WriteLine("left up " + thisnode.S);
                } else {
                    Console.WriteLine("right up " + thisnode.S);
                }
                PrintPathToRoot(thisnode.S);
            }
        }

        // used to aid in debugging. shows all nodes and on which side of their fathers they hang.
        internal void PrintTree(DLy thisnode, string txt) {
            // Indents one more space per level. cch gets no [l]/[r] tag because the tag is read
            // through S.
            if (thisnode != null) {
                if (thisnode != cch) {
                    Console.WriteLine(txt + ((thisnode.S.w == thisnode) ? "[l] " : "[r] ") + thisnode);
                } else {
                    Console.WriteLine(txt + thisnode);
                }
                PrintTree(thisnode.w, txt + " ");
                PrintTree(thisnode.P, txt + " ");
            }
        }

        /// <summary>
        /// Returns the subtree height, with a leaf counting as 1, and throws unless cci equals the
        /// P height minus the w height. Example: a node whose w child is a leaf and whose P subtree
        /// has height 2 needs cci 1 and returns 3. A node with a single child must have a leaf
        /// there.
        /// </summary>
        internal int CheckBalance(DLy thisnode) {
            if (thisnode.w != null) {
                int l = CheckBalance(thisnode.w);
                if (thisnode.P != null) {
                    int r = CheckBalance(thisnode.P);
                    if (r - l != thisnode.cci) {
                        throw new System.Exception("Internal error: balance trouble " + l + " " + r);
                    }
                    return Math.Max(l, r) + 1;
                } else {
                    if (l > 1) {
                        throw new System.Exception("Internal error: balance trouble");
                    }
                    if (thisnode.cci != -1) {
                        throw new System.Exception("Internal error: balance trouble");
                    }
                    return l + 1;
                }
            } else {
                if (thisnode.P != null) {
                    int r = CheckBalance(thisnode.P);
                    if (r > 1) {
                        throw new System.Exception("Internal error: balance trouble");
                    }
                    if (thisnode.cci != 1) {
                        throw new System.Exception("Internal error: balance trouble");
                    }
                    return r + 1;
                }
                if (thisnode.cci != 0) {
                    throw new System.Exception("Internal error: balance trouble");
                }
                return 1;
            }
        }

        /// <summary>
        /// If wm reports c equal to an existing o, that o is replaced and neither R nor any cci
        /// changes.
        /// </summary>
        public override void Ah(Object c) {
            // newnode trails thisnode, so when the descent falls off the tree it holds the node
            // the new leaf hangs under.
            DLy newnode = null;
            DLy thisnode = cch;
            if (thisnode == null) {
                cch = new DLy(c);
                R++;
                return;
            }
            while (thisnode != null) {
                newnode = thisnode;
                if (wm(c, thisnode.o) < 0) {
                    thisnode = thisnode.w;
                } else if (wm(c, thisnode.o) > 0) {
                    thisnode = thisnode.P;
                } else {
                    thisnode.o = c;
                    return;
                }
            }
            DLy added = new DLy(c);
            // If newnode leaned to P (cci 1), the new w leaf evens it to 0 without changing its
            // height, so nothing above is touched. Otherwise newnode was a leaf, its height grew,
            // and the change goes upward.
            if (wm(c, newnode.o) < 0) {
                newnode.E(added);
                if (newnode.cci == 1) {
                    newnode.cci = 0;
                } else {
                    newnode.cci = -1;
                    RebalanceAfterInsert(newnode);
                }
            } else {
                newnode.Q(added);
                if (newnode.cci == -1) {
                    newnode.cci = 0;
                } else {
                    newnode.cci = 1;
                    RebalanceAfterInsert(newnode);
                }
            }
            R++;
        }

        /// <summary>
        /// Called with a node whose subtree just grew by one. An even parent now leans toward nod
        /// and has grown too, so the walk continues. A parent leaning the other way becomes 0 and
        /// keeps its height, so the walk stops. A parent already leaning toward nod would reach ±2,
        /// so it is rotated back to its former height, and every rotation branch returns.
        /// </summary>
        internal void RebalanceAfterInsert(DLy nod) {
            if (nod.S == null) {
                return;
            }
            DLy parent = nod.S;
            if (parent.w == nod) {
                switch (parent.cci) {
                    case 0: {
                        parent.cci = -1;
                        RebalanceAfterInsert(parent);
                        return;
                    }
                    case 1: {
                        parent.cci = 0;
                        return;
                    }
                    case -1: {
                        // Example of the single case: in a chain of three nodes down w links, the
                        // middle node gets cci -1 when the bottom one arrives, and the top already
                        // has -1, so RotateRight leaves all three at 0. When nod leans to P
                        // instead, its P child is the taller part and a double rotation is used.
                        switch (nod.cci) {
                            case -1: {
                                RotateRight(parent);
                                parent.cci = 0;
                                parent.P.cci = 0;
                                return;
                            }
                            case 1: {
                                // ch1 is read before the rotation moves that grandchild, because
                                // it sets parent.w and parent.P afterwards. -1 gives 0 and 1. 0
                                // gives 0 and 0, which is the case where the grandchild is the new
                                // leaf itself. 1 gives -1 and 0.
                                int ch1 = parent.w.P.cci;
                                RotateLeftRight(parent);
                                parent.cci = 0;
                                switch (ch1) {
                                    case -1: {
                                        parent.w.cci = 0;
                                        parent.P.cci = 1;
                                        return;
                                    }
                                    case 0: {
                                        parent.w.cci = 0;
                                        parent.P.cci = 0;
                                        return;
                                    }
                                    case 1: {
                                        parent.w.cci = -1;
                                        parent.P.cci = 0;
                                        return;
                                    }
                                }
                                return;
                            }
                        }
                        return;
                    }
                }
                return;
            }
            if (parent.P != nod) {
                return;
            }
            // Mirror of the w-side cases with the signs reversed.
            switch (parent.cci) {
                case 0: {
                    parent.cci = 1;
                    RebalanceAfterInsert(parent);
                    return;
                }
                case -1: {
                    parent.cci = 0;
                    return;
                }
                case 1: {
                    switch (nod.cci) {
                        case 1: {
                            RotateLeft(parent);
                            parent.cci = 0;
                            parent.w.cci = 0;
                            return;
                        }
                        case -1: {
                            int ch1 = parent.P.w.cci;
                            RotateRightLeft(parent);
                            parent.cci = 0;
                            switch (ch1) {
                                case -1: {
                                    parent.P.cci = 1;
                                    parent.w.cci = 0;
                                    return;
                                }
                                case 0: {
                                    parent.P.cci = 0;
                                    parent.w.cci = 0;
                                    return;
                                }
                                case 1: {
                                    parent.P.cci = 0;
                                    parent.w.cci = -1;
                                    return;
                                }
                            }
                            return;
                        }
                    }
                    return;
                }
            }
        }

#region DELETION/REMOVAL SECTION
        /// <summary>
        /// R is decremented only when AC found a node, so removing an absent value changes nothing.
        /// </summary>
        public override void AA(Object c) {
            DLy thisnode = AC(c);
            if (thisnode != null) {
                DeleteNode(thisnode);
                R--;
            }
        }

        /// <summary>
        /// x serves only to spot a single-node tree, which is emptied by clearing cch.
        /// </summary>
        internal void DeleteNode(DLy thisnode) {
            DLy x = thisnode.S;
            if (thisnode.w == null && thisnode.P == null) {
                if (x == null) {
                    cch = null;
                    return;
                }
                // Rebalancing must come before unlinking. RebalanceAfterDelete finds the node's
                // side by comparing S's links, and once the link is cleared neither comparison
                // matches, so it would return at once.
                RebalanceAfterDelete(thisnode);
                if (thisnode.S.w == thisnode) thisnode.S.w = null;
                else thisnode.S.P = null;
                return;
            }
            if (thisnode.w != null && thisnode.P != null) {
                // With two children, the node Q returns for the P subtree is passed with thisnode
                // to L, then deleted in thisnode's place by recursion.
                DLy rep = Q(thisnode.P);
                L(thisnode, rep);
                DeleteNode(rep);
                return;
            }
            // Under the balance rule a single child must be a leaf, so copying its o up and
            // cutting both links loses no node. thisnode then becomes a leaf whose subtree shrank
            // by one.
            if (thisnode.w == null) {
                thisnode.o = thisnode.P.o;
            } else {
                thisnode.o = thisnode.w.o;
            }
            thisnode.w = thisnode.P = null;
            thisnode.cci = 0;
            RebalanceAfterDelete(thisnode);
        }

        /// <summary>
        /// Called with a node whose subtree just lost one level of height. The walk goes on only
        /// while par shrinks as well. A par leaning toward the shrunken side becomes 0 and
        /// continues. An even par leans away and stops. A par already leaning away is rotated by
        /// its other child's cci.
        /// </summary>
        internal void RebalanceAfterDelete(DLy parent) {
            if (parent.S == null) {
                return;
            }
            DLy par = parent.S;
            if (par.w == parent) {
                switch (par.cci) {
                    case -1: {
                        par.cci = 0;
                        RebalanceAfterDelete(par);
                        return;
                    }
                    case 0: {
                        par.cci = 1;
                        return;
                    }
                    case 1: {
                        // A sibling cci of 0 gives a single rotation that keeps par's height, so
                        // the walk stops with cci -1 and 1. A cci of 1 gives a single rotation
                        // with both at 0. A cci of -1 needs RotateRightLeft. Both of these shorten
                        // the subtree and continue from par.
                        switch (par.P.cci) {
                            case -1: {
                                // tbalance must be read before RotateRightLeft moves that node,
                                // because it decides the cci of par's new children.
                                int tbalance = par.P.w.cci;
                                RotateRightLeft(par);
                                par.cci = 0;
                                switch (tbalance) {
                                    case -1: {
                                        par.w.cci = 0;
                                        par.P.cci = 1;
                                        break;
                                    }
                                    case 0: {
                                        par.P.cci = 0;
                                        break;
                                    }
                                    case 1: {
                                        par.w.cci = -1;
                                        par.P.cci = 0;
                                        break;
                                    }
                                }
                                RebalanceAfterDelete(par);
                                return;
                            }
                            case 0: {
                                RotateLeft(par);
                                par.cci = -1;
                                par.w.cci = 1;
                                return;
                            }
                            case 1: {
                                RotateLeft(par);
                                par.cci = 0;
                                par.w.cci = 0;
                                RebalanceAfterDelete(par);
                                return;
                            }
                        }
                        return;
                    }
                }
                return;
            }
            if (par.P != parent) {
                return;
            }
            // Mirror for a shrunken P side: a par leaning to w is rotated by its w child's cci, an
            // even par becomes -1 and stops, and a par leaning to P becomes 0 and continues.
            switch (par.cci) {
                case -1: {
                    switch (par.w.cci) {
                        case -1: {
                            RotateRight(par);
                            par.cci = 0;
                            par.P.cci = 0;
                            RebalanceAfterDelete(par);
                            return;
                        }
                        case 0: {
                            RotateRight(par);
                            par.cci = 1;
                            par.P.cci = -1;
                            return;
                        }
                        case 1: {
                            int tbalance = par.w.P.cci;
                            RotateLeftRight(par);
                            par.cci = 0;
                            switch (tbalance) {
                                case -1: {
                                    par.P.cci = 1;
                                    par.w.cci = 0;
                                    break;
                                }
                                case 0: {
                                    par.w.cci = 0;
                                    break;
                                }
                                case 1: {
                                    par.P.cci = 0;
                                    par.w.cci = -1;
                                    break;
                                }
                            }
                            RebalanceAfterDelete(par);
                            return;
                        }
                    }
                    return;
                }
                case 0: {
                    par.cci = -1;
                    return;
                }
                case 1: {
                    par.cci = 0;
                    RebalanceAfterDelete(par);
                    return;
                }
            }
        }
#endregion

        /// <summary>
        /// left holds parent's former P child, and the subtrees are rehung with E, Q and L.
        /// parent's own S link is not touched here. No cci is assigned, so callers set it on parent
        /// and its children right after.
        /// </summary>
        internal void RotateLeft(DLy parent) {
            DLy left = parent.P;
            parent.Q(left.P);
            left.Q(left.w);
            left.E(parent.w);
            parent.E(left);
            L(parent, left);
        }

        /// <summary>
        /// Mirror of RotateLeft, with right holding parent's former w child.
        /// </summary>
        internal void RotateRight(DLy parent) {
            DLy right = parent.w;
            parent.E(right.w);
            right.E(right.P);
            right.Q(parent.P);
            parent.Q(right);
            L(parent, right);
        }

        /// <summary>
        /// Used when parent leans to P and its P child leans to w. left is parent.P, right is that
        /// node's w child, and the subtree is rehung in one pass.
        /// </summary>
        internal void RotateRightLeft(DLy parent) {
            DLy left = parent.P;
            DLy right = left.w;
            left.E(right.P);
            right.Q(right.w);
            right.E(parent.w);
            parent.E(right);
            L(parent, right);
        }

        /// <summary>
        /// Mirror of RotateRightLeft for a parent leaning to w whose w child leans to P.
        /// </summary>
        internal void RotateLeftRight(DLy parent) {
            DLy right = parent.w;
            DLy left = right.P;
            right.Q(left.w);
            left.E(left.P);
            left.Q(parent.P);
            parent.Q(left);
            L(parent, left);
        }

  }

}
