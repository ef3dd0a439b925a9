/*
 * Maintains a self-balancing binary search tree over values ordered through tV, extending FGM.
 * Each FGc node holds a value v, a left child y, a right child S, a parent w and a balance x,
 * which the check r requires to equal right height minus left height. Insertion walks down from
 * the root g, attaches a leaf and retraces upward through Y. Removal reduces the target to a node
 * with at most one leaf child and retraces through HH. Both call the rotation helpers when a
 * balance would reach ±2; the remaining internal methods only validate or print the tree.
 */
namespace n {
    using System;

    internal sealed class FGq : FGM {
        public FGq(System.Collections.IComparer _comparer) : base(_comparer) {
        }

        /// <summary>
        /// Runs the height-and-balance check and then the ordering check from the root, unless b()
        /// returns true. Either check throws at the first fault it meets.
        /// </summary>
        internal void J() {
            if (!b()) {
                r(g);
                FV(g);
            }
        }

        internal void O(FGc node) {
            if (node != null) {
                if (!base.FV(node.v)) {
                    throw new Exception(FhL.C<object, object>("Internal error: containment trouble", node.v, 971, 1017));
                }
                O(node.y);
                O(node.S);
            }
        }

        /// <summary>
        /// Checks each node only against its direct children: a left child must compare below it
        /// and a right child above it.
        /// </summary>
        internal void FV(FGc node) {
            if (node != null) {
                if (node.y != null && tV(node.y.v, node.v) >= 0) {
                    throw new System.InvalidOperationException("Internal error: compare values trouble");
                }

                if (node.S != null && tV(node.S.v, node.v) <= 0) {
                    throw new System.InvalidOperationException("Internal error: compare values trouble");
                }

                FV(node.y);
                FV(node.S);
            }
        }

        /// <summary>
        /// Writes one line per ancestor from node up to the root, saying whether each step up
        /// leaves a left or a right child.
        /// </summary>
        internal void u(FGc node) {
            if (node.w != null) {
                if (node.w.y == node) {
                    Wu.N<System.IO.TextWriter, string>(oM.J(463, 'ǹ'), FhL.C<object, object>("left up ", node.w, 196, 246), 579, 'Ȣ');
                } else {
                    oM.J(351, 'ũ').WriteLine(string.Concat((object)"right up ", (object)node.w));
                }

                u(node.w);
            }
        }

        /// <summary>
        /// Prints the subtree in preorder, with the root plain and every other node tagged [l] or
        /// [r] by its side.
        /// </summary>
        internal void tV(FGc node, string s) {
            if (node != null) {
                if (node == g) {
                    oM.J(251, 'Í').WriteLine(FhL.C<object, object>(s, node, 500, 454));
                } else {
                    System.IO.TextWriter tw = oM.J(94, 'h');
                    string ml = s;
                    string ser;

                    if (node.w.y == node) {
                        ser = "[l] ";
                    } else {
                        ser = "[r] ";
                    }

                    tw.WriteLine(string.Concat((object)ml, (object)ser, (object)node));
                }

                tV(node.y, FnW.k<string, string>(s, " ", 'Ί', 972));
                tV(node.S, FnW.k<string, string>(s, " ", 'ə', 543));
            }
        }

        /// <summary>
        /// Returns the subtree's height, with a leaf counting 1, and throws when x disagrees with
        /// the subtrees. Example: left height 2 and right height 3 require x to be 1.
        /// </summary>
        internal int r(FGc node) {
            int leftHeight = 0;
            int rightHeight = 0;

            if (node.y == null && node.S == null) {
                if (node.x == 0) {
                    return 1;
                }

                throw new Exception("Internal error: balance trouble");
            }

            if (node.S == null) {
                leftHeight = r(node.y);

                if (leftHeight > 1 || node.x != -1) {
                    throw new Exception("Internal error: balance trouble");
                }

                return leftHeight + 1;
            }

            if (node.y == null) {
                rightHeight = r(node.S);

                if (rightHeight > 1 || node.x != 1) {
                    throw new Exception("Internal error: balance trouble");
                }

                return rightHeight + 1;
            }

            leftHeight = r(node.y);
            rightHeight = r(node.S);

            if (rightHeight - leftHeight != node.x) {
                object[] objArray = new object[4];
                objArray[0] = "Internal error: balance trouble ";
                objArray[1] = leftHeight;
                objArray[2] = " ";
                objArray[3] = rightHeight;
                throw new Exception(RD.W(objArray, 'ó', 198));
            }

            return BI.MJ.i(leftHeight, rightHeight, '\u0330', 893) + 1;
        }

        public override void Fy(object _value) {
            FGc parent = null;
            FGc node = g;

            if (node == null) {
                g = new FGc(_value);
            } else {
                while (node != null) {
                    parent = node;

                    if (tV(_value, node.v) < 0) {
                        node = node.y;
                    } else if (tV(_value, node.v) > 0) {
                        node = node.S;
                    } else {
                        // An equal value replaces the stored one, and the count v is left
                        // unchanged because no node was added.
                        node.v = _value;
                        return;
                    }
                }

                node = new FGc(_value);

                // The parent cannot be -1 here, since that would need a left child. A new left
                // leaf therefore either evens a right-heavy parent to 0, leaving its height
                // unchanged, or makes it -1 and one level taller, which Y carries upward.
                if (tV(_value, parent.v) < 0) {
                    parent.O(node);

                    if (parent.x == 1) {
                        parent.x = 0;
                    } else {
                        parent.x = -1;
                        Y(parent);
                    }
                } else {
                    parent.u(node);

                    if (parent.x == -1) {
                        parent.x = 0;
                    } else {
                        parent.x = 1;
                        Y(parent);
                    }
                }
            }

            v++;
        }

        /// <summary>
        /// Retraces after the subtree under node grew one level. Growth on an even parent's side
        /// tilts the parent and makes it taller too, so the walk continues. Growth on the lighter
        /// side evens the parent and stops the walk. Growth on the heavier side would reach ±2, and
        /// a rotation restores the earlier height, so the walk also stops.
        /// </summary>
        internal void Y(FGc node) {
            if (node.w == null) {
                return;
            }

            FGc parent = node.w;

            if (parent.y == node) {
                if (parent.x == 0) {
                    parent.x = -1;
                    Y(parent);
                } else if (parent.x == 1) {
                    parent.x = 0;
                } else if (parent.x == -1) {
                    // Left-left case: a single rotation through Ht. Afterwards parent is read as
                    // the subtree top and parent.S as the node moved down, and both are even.
                    if (node.x == -1) {
                        Ht(parent);
                        parent.x = 0;
                        parent.S.x = 0;
                    } else if (node.x == 1) {
                        // Left-right case: the grandchild's balance before Hj decides the two
                        // sides. Example: a balance of 1 means its right part was taller, so the
                        // left side ends at -1 and the right side at 0.
                        int balance = parent.y.S.x;
                        Hj(parent);
                        parent.x = 0;

                        if (balance == -1) {
                            parent.y.x = 0;
                            parent.S.x = 1;
                        } else if (balance == 0) {
                            parent.y.x = 0;
                            parent.S.x = 0;
                        } else if (balance == 1) {
                            parent.y.x = -1;
                            parent.S.x = 0;
                        }
                    }
                }
            } else if (parent.S == node) {
                if (parent.x == 0) {
                    parent.x = 1;
                    Y(parent);
                } else if (parent.x == -1) {
                    parent.x = 0;
                } else if (parent.x == 1) {
                    // Mirror of the left side: the right-right case uses HO, and the right-left
                    // case uses FZ with the grandchild's earlier balance.
                    if (node.x == 1) {
                        HO(parent);
                        parent.x = 0;
                        parent.y.x = 0;
                    } else if (node.x == -1) {
                        int balance = parent.S.y.x;
                        FZ(parent);
                        parent.x = 0;

                        if (balance == 0) {
                            parent.S.x = 0;
                            parent.y.x = 0;
                        } else if (balance == 1) {
                            parent.S.x = 0;
                            parent.y.x = -1;
                        } else if (balance == -1) {
                            parent.S.x = 1;
                            parent.y.x = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the node holding _value if one exists. The count is decremented only then.
        /// </summary>
        public override void Fj(object _value) {
            FGc node = FZ(_value);

            if (node != null) {
                Hv(node);
                v--;
            }
        }

        /// <summary>
        /// A leaf is retraced before it is unlinked, because HH needs it still attached to tell
        /// which side of its parent shrank.
        /// </summary>
        internal void Hv(FGc node) {
            FGc parent = node.w;

            if (node.y == null && node.S == null) {
                if (parent == null) {
                    g = null;
                    return;
                }

                HH(node);

                if (node.w.y == node) {
                    node.w.y = null;
                } else {
                    node.w.S = null;
                }

                return;
            }

            // With two children, FGM.O is applied to node and the node base.O returns from the
            // right subtree, and that node is deleted in its place.
            if (node.y != null && node.S != null) {
                FGc successor = base.O(node.S);
                FGM.O(node, successor);
                Hv(successor);
                return;
            }

            // With one child, the balance rule checked by r makes that child a leaf. Copying its
            // value up and dropping both links therefore loses nothing, and the node becomes a
            // leaf one level shorter.
            if (node.y == null) {
                node.v = node.S.v;
            } else {
                node.v = node.y.v;
            }

            node.y = node.S = null;
            node.x = 0;
            HH(node);
        }

        /// <summary>
        /// Retraces after the subtree under node became one level shorter. Unlike insertion, a
        /// rotation here can itself lower the subtree. So the walk continues after every double
        /// rotation and after a single rotation with a leaning sibling, and stops after a single
        /// rotation with an even sibling.
        /// </summary>
        internal void HH(FGc node) {
            if (node.w == null) {
                return;
            }

            FGc parent = node.w;

            if (parent.y == node) {
                if (parent.x == -1) {
                    parent.x = 0;
                    HH(parent);
                } else if (parent.x == 0) {
                    parent.x = 1;
                } else if (parent.x == 1) {
                    // The right side is now two levels taller. A right child leaning left needs
                    // the double rotation FZ; a right child that is even or leaning right needs
                    // HO.
                    int rightBalance = parent.S.x;

                    if (rightBalance == -1) {
                        int balance = parent.S.y.x;
                        FZ(parent);
                        parent.x = 0;

                        if (balance == -1) {
                            parent.y.x = 0;
                            parent.S.x = 1;
                        } else if (balance == 0) {
                            parent.S.x = 0;
                        } else if (balance == 1) {
                            parent.y.x = -1;
                            parent.S.x = 0;
                        }

                        HH(parent);
                    } else if (rightBalance == 0) {
                        HO(parent);
                        parent.x = -1;
                        parent.y.x = 1;
                    } else if (rightBalance == 1) {
                        HO(parent);
                        parent.x = 0;
                        parent.y.x = 0;
                        HH(parent);
                    }
                }
            } else if (parent.S == node) {
                if (parent.x == 1) {
                    parent.x = 0;
                    HH(parent);
                } else if (parent.x == 0) {
                    parent.x = -1;
                } else if (parent.x == -1) {
                    // Mirror case: Ht handles a left child balanced -1 or 0, and Hj handles one
                    // leaning right.
                    int leftBalance = parent.y.x;

                    if (leftBalance == -1) {
                        Ht(parent);
                        parent.x = 0;
                        parent.S.x = 0;
                        HH(parent);
                    } else if (leftBalance == 0) {
                        Ht(parent);
                        parent.x = 1;
                        parent.S.x = -1;
                    } else if (leftBalance == 1) {
                        int balance = parent.y.S.x;
                        Hj(parent);
                        parent.x = 0;

                        if (balance == -1) {
                            parent.S.x = 1;
                            parent.y.x = 0;
                        } else if (balance == 0) {
                            parent.y.x = 0;
                        } else if (balance == 1) {
                            parent.S.x = 0;
                            parent.y.x = -1;
                        }

                        HH(parent);
                    }
                }
            }
        }

        /// <summary>
        /// Rotation used where the right side is too tall and the right child does not lean left.
        /// node keeps its parent link and position, pivot is re-linked below it, and FGM.O is
        /// applied to the pair last.
        /// </summary>
        internal void HO(FGc node) {
            FGc pivot = node.S;
            node.u(pivot.S);
            pivot.u(pivot.y);
            pivot.O(node.y);
            node.O(pivot);
            FGM.O(node, pivot);
        }

        /// <summary>
        /// Mirror of HO, used where the left child leans left or is even.
        /// </summary>
        internal void Ht(FGc node) {
            FGc pivot = node.y;
            node.O(pivot.y);
            pivot.O(pivot.S);
            pivot.u(node.S);
            node.u(pivot);
            FGM.O(node, pivot);
        }

        /// <summary>
        /// Double rotation for a right child that leans left: the grandchild is re-linked under
        /// node in one step, with FGM.O applied last as in the single rotations.
        /// </summary>
        internal void FZ(FGc node) {
            FGc child = node.S, grandchild = child.y;
            child.O(grandchild.S);
            grandchild.u(grandchild.y);
            grandchild.O(node.y);
            node.O(grandchild);
            FGM.O(node, grandchild);
        }

        /// <summary>
        /// Mirror of FZ, for a left child that leans right.
        /// </summary>
        internal void Hj(FGc node) {
            FGc child = node.y, grandchild = child.S;
            child.u(grandchild.y);
            grandchild.O(grandchild.S);
            grandchild.u(node.S);
            node.u(grandchild);
            FGM.O(node, grandchild);
        }
    }
}
