/*
 * Maintains an AVL-balanced binary search tree on top of eeD. Each eex node holds its value in H,
 * its left and right children in O and x, its parent in S, and in bpl its right height minus left
 * height, kept at -1, 0 or 1. QW walks down by the sign of dn(value, node.H) and either overwrites
 * an equal value or attaches a new leaf. XT then climbs the parents, fixing balances and rotating
 * where a subtree leans by two. QV removes a found node through XX, which leaves Xl to retrace
 * upward, while bpk goes up per new node and down per removal. Y, p, Qu, r, q and dn(eex, string)
 * check or print the tree.
 */
using m;

namespace m {
    internal sealed class eeK : eeD {
        // Methods
        public eeK(System.Collections.IComparer comparer) : base(comparer) { } internal void Y() {
            // The checks run only when b() is false. p(O) compares every stored balance with
            // measured heights, and Qu(O) checks the ordering; each throws on the first failure.
            if (!b()) {
                p(O); Qu(O);
            }
        } internal void r(eex node) {
            if (node == null) {
                return;
            }if (!Qu(node.H)) {
            throw new System.Exception("Internal error: containment trouble" + node.H);
            }            r(node.O); r(node.x);
        } internal void Qu(eex node) {
            if (node == null) {
                return;
            }if (node.O != null && dn(node.O.H, node.H) >= 0 || node.x != null && dn(node.x.H, node.H) <= 0) {
            throw new System.InvalidOperationException("Internal error: compare values trouble");
            }            Qu(node.O); Qu(node.x);
        } internal void q(eex node) {
            if (node.S == null) {
                return;
            }if (node.S.O == node) {
            System.Console.Error.WriteLine("left up " + node.S);
            }else {
                System.Console.Error.WriteLine("right up " + node.S);
            }            q(node.S);
        } internal void dn(eex node, string indent) {
            if (node == null) {
                return;
            }if (node == O) {
            System.Console.WriteLine(indent + node);
            } else {
            System.Console.WriteLine(indent + "[" + (node.S.O == node ? "l" : "r") + "] " + node);
            }
            dn(node.O, indent + " ");
            dn(node.x, indent + " ");
        } internal int p(eex node) {
            int leftHeight = 0; int rightHeight = 0;
            if (node.O != null && node.x != null) {
                leftHeight = p(node.O);
                rightHeight = p(node.x);
                if (rightHeight - leftHeight != node.bpl) {
                throw new System.Exception("Internal error: balance trouble " + leftHeight + " " + rightHeight);
                }                return System.Math.Max(leftHeight, rightHeight) + 1;
            }            if (node.O != null) {
                leftHeight = p(node.O);
                if (leftHeight > 1 || node.bpl != -1) {
                throw new System.Exception("Internal error: balance trouble");
                }                return leftHeight + 1;
            }            if (node.x != null) {
                rightHeight = p(node.x);
                if (rightHeight > 1 || node.bpl != 1) {
                throw new System.Exception("Internal error: balance trouble");
                }                return rightHeight + 1;
            }            if (node.bpl != 0) {
            throw new System.Exception("Internal error: balance trouble");
            }            return 1;
        } public override void QW(object value) {
            eex parent = null; eex current = O;
            if (current == null) {
                O = new eex(value);
            } else {
                // search for insertion point
                while (current != null) {
                    parent = current;
                    if (dn(value, current.H) < 0) {
                        current = current.O;
                    } else if (dn(value, current.H) > 0) {
                        current = current.x;
                    } else {
                        current.H = value;
                        return;
                    }
                }
                current = new eex(value);
                // The loop ends only on a null child, so value cannot equal parent.H here and this
                // test acts as strictly greater.
                if (dn(value, parent.H) >= 0) {
                    // do rchild
                    parent.p(current);

                    // A parent leaning left that gains a right child becomes balanced without
                    // changing height, so no retracing is needed.
                    if (parent.bpl == -1) {
                        parent.bpl = 0;
                    } else {
                        // tree is now deeper
                        parent.bpl = 1;
                        XT(parent);
                    }
                } else {
                    // do lchild
                    parent.w(current);

                    if (parent.bpl == 1) {
                        parent.bpl = 0;
                    } else {
                        // tree is now deeper
                        parent.bpl = -1;
                        XT(parent);
                    }
                }
            }
            bpk++;
        } internal void XT(eex node) {
            if (node.S == null) {
                // done
                return;
            }
            eex parent = node.S;
            if (parent.O == node) {
                // left subtree grew taller
                switch (parent.bpl) {
                    case 0:
                        parent.bpl = -1;
                        XT(parent);
                        break;
                    case 1:
                        parent.bpl = 0;
                        break;
                    case -1: // imbalance, rebalance parent; done
                        switch (node.bpl) {
                            case -1:
                                // single rotation
                                Xr(parent);
                                // In the left-left case, a single rotation leaves both the top
                                // node and its new right child balanced.
                                parent.bpl = 0;
                                parent.x.bpl = 0;
                                break;
                            case 1:
                                // double rotation
                                int innerBalance = parent.O.x.bpl;
                                Xn(parent);
                                parent.bpl = 0;
                                switch (innerBalance) {
                                    case -1:
                                        parent.O.bpl = 0;
                                        parent.x.bpl = 1;
                                        break;
                                    case 0:
                                        parent.O.bpl = 0;
                                        parent.x.bpl = 0;
                                        break;
                                    case 1:
                                        parent.O.bpl = -1;
                                        parent.x.bpl = 0;
                                        break;
                                }
                                break;
                        }
                        break;
                    default:
                        break;
                }
            } else if (parent.x == node) {
                // right subtree grew taller
                switch (parent.bpl) {
                    case 0:
                        parent.bpl = 1;
                        XT(parent);
                        break;
                    case -1:
                        parent.bpl = 0;
                        break;
                    case 1: // imbalance, rebalance parent; done
                        switch (node.bpl) {
                            case 1:
                                // single rotation
                                Xd(parent);
                                parent.bpl = 0;
                                parent.O.bpl = 0;
                                break;
                            case -1:
                                // double rotation
                                int innerBalance = parent.x.O.bpl;
                                QK(parent);
                                parent.bpl = 0;
                                switch (innerBalance) {
                                    case 0:
                                        parent.x.bpl = 0;
                                        parent.O.bpl = 0;
                                        break;
                                    case 1:
                                        parent.x.bpl = 0;
                                        parent.O.bpl = -1;
                                        break;
                                    case -1:
                                        parent.x.bpl = 1;
                                        parent.O.bpl = 0;
                                        break;
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
        } public override void QV(object value) {
            // bpk is decremented only when the value is found.
            eex node = QK(value);
            if (node != null) {
                XX(node);
                bpk--;
            }
        } internal void XX(eex node) {
            eex parent = node.S;
            // Under the rule p checks, a node with one child has a leaf there. So copying that
            // child's value into node and dropping both links removes exactly one level, and Xl
            // then reports the shorter subtree.
            if (node.O != null || node.x != null) {
                if (node.O != null && node.x != null) {
                    eex successor = base.p(node.x);
                    T(node, successor);
                    XX(successor);
                    return;
                }
                if (node.O != null) {
                    node.H = node.O.H;
                } else {
                    node.H = node.x.H;
                }
                node.O = node.x = null;
                node.bpl = 0;
                Xl(node);
            } else {
                if (parent != null) {
                    // Xl must run before unlinking, because it finds the shrunken side by testing
                    // parent.O == node, which fails once the link is cleared.
                    Xl(node);
                    if (node.S.O == node) {
                        node.S.O = null;
                    } else {
                        node.S.x = null;
                    }
                } else {
                    // Removing a childless root leaves the tree empty.
                    O = null;
                }
            }
        } internal void Xl(eex node) {
            if (node.S == null) {
                // done
                return;
            }
            eex parent = node.S;
            if (parent.O == node) {
                // left subtree got shorter
                switch (parent.bpl) {
                    case -1:
                        parent.bpl = 0;
                        Xl(parent);
                        break;
                    case 0:
                        parent.bpl = 1;
                        break;
                    case 1:
                        // A sibling leaning -1 needs a double rotation and one leaning 1 a single
                        // rotation. Both shorten the subtree, so Xl continues from parent.
                        switch (parent.x.bpl) {
                            case -1:
                                int innerBalance = parent.x.O.bpl;
                                QK(parent);
                                parent.bpl = 0;
                                switch (innerBalance) {
                                    case -1:
                                        parent.O.bpl = 0;
                                        parent.x.bpl = 1;
                                        break;
                                    case 0:
                                        parent.x.bpl = 0;
                                        break;
                                    case 1:
                                        parent.O.bpl = -1;
                                        parent.x.bpl = 0;
                                        break;
                                }
                                Xl(parent);
                                break;
                            // A balanced sibling gives a single rotation that keeps the subtree
                            // height. This is the only rotation case that stops without calling Xl
                            // again.
                            case 0:
                                Xd(parent);
                                parent.bpl = -1;
                                parent.O.bpl = 1;
                                break;
                            case 1:
                                Xd(parent);
                                parent.bpl = 0;
                                parent.O.bpl = 0;
                                Xl(parent);
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            } else if (parent.x == node) {
                // right subtree got shorter
                switch (parent.bpl) {
                    case -1:
                        // Mirrors the left-shrink case, choosing the rotation by the left
                        // sibling's balance.
                        switch (parent.O.bpl) {
                            case -1:
                                Xr(parent);
                                parent.bpl = 0;
                                parent.x.bpl = 0;
                                Xl(parent);
                                break;
                            case 0:
                                Xr(parent);
                                parent.bpl = 1;
                                parent.x.bpl = -1;
                                break;
                            case 1:
                                int innerBalance = parent.O.x.bpl;
                                Xn(parent);
                                parent.bpl = 0;
                                switch (innerBalance) {
                                    case -1:
                                        parent.x.bpl = 1;
                                        parent.O.bpl = 0;
                                        break;
                                    case 0:
                                        parent.O.bpl = 0;
                                        break;
                                    case 1:
                                        parent.x.bpl = 0;
                                        parent.O.bpl = -1;
                                        break;
                                }
                                Xl(parent);
                                break;
                            default:
                                break;
                        }
                        break;
                    case 0:
                        parent.bpl = -1;
                        break;
                    case 1:
                        parent.bpl = 0;
                        Xl(parent);
                        break;
                    default:
                        break;
                }
            }
        } internal void Xd(eex node) {
            eex child = node.x;
            node.p(child.x);
            child.p(child.O);
            child.w(node.O);
            node.w(child);
            T(node, child);
        } internal void Xr(eex node) {
            eex child = node.O;
            node.w(child.O);
            child.w(child.x);
            child.p(node.x);
            node.p(child);
            T(node, child);
        } internal void QK(eex node) {
            eex child = node.x, grandChild = child.O;
            child.w(grandChild.x);
            grandChild.p(grandChild.O);
            grandChild.w(node.O);
            node.w(grandChild);
            T(node, grandChild);
        } internal void Xn(eex node) {
            eex child = node.O, grandChild = child.x;
            child.p(grandChild.O);
            grandChild.w(grandChild.x);
            grandChild.p(node.x);
            node.p(grandChild);
            T(node, grandChild);
        }
    }
}
