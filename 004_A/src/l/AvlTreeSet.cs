/*
 * Keeps an ordered set of values in a height-balanced binary search tree, where each node's h
 * holds its right subtree height minus its left subtree height and must stay within -1..1. DS
 * descends by eV to attach a new leaf or replace an equal value, then RebalanceAfterInsertion
 * walks up, adjusting balances and rotating at most once. DD removes through RemoveNode, which
 * turns every case into deleting a leaf, and RebalanceAfterRemoval walks up, possibly rotating at
 * several levels. The four rotations rearrange children beneath a node that keeps its own parent
 * link, so the balances are then set on that node and its new children. Validate, the Check
 * methods and the Print methods inspect the structure, throwing or writing to standard output.
 */
namespace l {
using System;
using System.Collections;

internal sealed class AvlTreeSet : Fuq {

    public AvlTreeSet(IComparer comparer) : base(comparer) {
    }

    internal void Validate() {
        // The checks run only when b() is false; ComputeHeight starts at base.h and throws on any
        // stored balance that disagrees with the measured heights.
        if (!this.b()) {
            this.ComputeHeight(base.h);
            this.CheckOrder(base.h);
        }
    }

    /// <summary>
    /// Visits every node in preorder and throws if base.Dj rejects its value, so each stored value
    /// must be found again through the set's own lookup.
    /// </summary>
    internal void CheckContainment(Fur node) {
        if (node == null) {
            return;
        }

        if (!base.Dj(node.E)) {
            throw new Exception("Internal error: containment trouble" + node.E);
        }

        this.CheckContainment(node.G);
        this.CheckContainment(node.w);
    }

    /// <summary>
    /// Compares each node only with its direct children: a left child must compare strictly less
    /// under eV and a right child strictly greater, or InvalidOperationException is thrown.
    /// </summary>
    internal void CheckOrder(Fur node) {
        if (node == null) {
            return;
        }

        if (node.G != null && this.eV(node.G.E, node.E) >= 0) {
            throw new InvalidOperationException("Internal error: compare values trouble");
        }

        if (node.w != null && this.eV(node.w.E, node.E) <= 0) {
            throw new InvalidOperationException("Internal error: compare values trouble");
        }

        this.CheckOrder(node.G);
        this.CheckOrder(node.w);
    }

    internal void PrintAncestors(Fur node) {
        if (node.I == null) {
            return;
        }

        if (node.I.G == node) {
            Console.Out.WriteLine("left up " + node.I);
        } else {
            Console.Out.WriteLine("right up " + node.I);
        }

        this.PrintAncestors(node.I);
    }

    /// <summary>
    /// Preorder dump: the node equal to base.h prints with no tag, every other node is tagged [l]
    /// or [r] by checking its parent's G, and indentation grows by one space per level.
    /// </summary>
    internal void PrintTree(Fur node, string indent) {
        if (node != null) {
            if (node == base.h) {
                Console.Out.WriteLine(indent + node);
            } else {
                Console.Out.WriteLine(indent + (node.I.G == node ? "[l] " : "[r] ") + node);
            }

            this.PrintTree(node.G, indent + " ");
            this.PrintTree(node.w, indent + " ");
        }
    }

    /// <summary>
    /// Returns the height with a leaf counted as 1 and checks that h equals right height minus left
    /// height; for example leftHeight 2 and rightHeight 3 require h 1 and return 4.
    /// </summary>
    internal int ComputeHeight(Fur node) {
        if (node.G == null && node.w == null) {
            if (node.h != 0) {
                throw new Exception("Internal error: balance trouble");
            }

            return 1;
        }

        if (node.w == null) {
            int onlyLeftHeight = this.ComputeHeight(node.G);
            // A lone left child is allowed only if it is a leaf (height 1) and h is -1, since any
            // taller child would make a difference of 2 or more.
            if (onlyLeftHeight > 1 || node.h != -1) {
                throw new Exception("Internal error: balance trouble");
            }

            return onlyLeftHeight + 1;
        }

        if (node.G == null) {
            int onlyRightHeight = this.ComputeHeight(node.w);
            if (onlyRightHeight > 1 || node.h != 1) {
                throw new Exception("Internal error: balance trouble");
            }

            return onlyRightHeight + 1;
        }

        int leftHeight = this.ComputeHeight(node.G);
        int rightHeight = this.ComputeHeight(node.w);
        if (rightHeight - leftHeight != node.h) {
            throw new Exception("Internal error: balance trouble " + leftHeight + " " + rightHeight);
        }

        return System.Math.Max(leftHeight, rightHeight) + 1;
    }

    public override void DS(object value) {
        Fur parent = null;
        Fur node = base.h;
        // An empty tree gets the new node at base.h, and no balancing is needed.
        if (node == null) {
            base.h = new Fur(value);
            base.x++;
            return;
        }

        while (node != null) {
            parent = node;
            if (this.eV(value, node.E) < 0) {
                node = node.G;
            } else if (this.eV(value, node.E) > 0) {
                node = node.w;
            } else {
                // Equal under eV: the stored value is overwritten in place, and neither x nor the
                // shape changes.
                node.E = value;
                return;
            }
        }

        node = new Fur(value);
        // The new leaf goes on parent's empty side. If parent already leaned the other way it
        // becomes 0 and its height is unchanged, so nothing above needs work; otherwise parent was
        // a leaf, its height grew from 1 to 2, and the ancestors must be rechecked.
        if (this.eV(value, parent.E) >= 0) {
            parent.K(node);
            if (parent.h == -1) {
                parent.h = 0;
            } else {
                parent.h = 1;
                this.RebalanceAfterInsertion(parent);
            }
        } else {
            parent.l(node);
            if (parent.h == 1) {
                parent.h = 0;
            } else {
                parent.h = -1;
                this.RebalanceAfterInsertion(parent);
            }
        }

        base.x++;
    }

    /// <summary>
    /// Called when node's subtree has just grown by one. Growth on the side parent already leaned
    /// toward would make a difference of 2 and forces a rotation; growth on the other side levels
    /// parent and stops; growth under a level parent tilts it and passes the growth up. A rotation
    /// restores the subtree's height from before the insert, so the walk ends there.
    /// </summary>
    internal void RebalanceAfterInsertion(Fur node) {
        if (node.I == null) {
            return;
        }

        Fur parent = node.I;
        if (parent.G == node) {
            switch (parent.h) {
                case -1:
                switch (node.h) {
                    case -1:
                    // Left-left case: node leans the same way as parent, so one right rotation
                    // leaves both levelled.
                    this.RotateRight(parent);
                    parent.h = 0;
                    parent.w.h = 0;
                    break;
                    case 1:
                    // The grandchild's balance is read before RotateLeftRight moves it. For
                    // example -1 means its left side was taller; that side ends under parent.G,
                    // which becomes 0, while parent.w gets 1.
                    int leftGrandchildBalance = parent.G.w.h;
                    this.RotateLeftRight(parent);
                    parent.h = 0;
                    switch (leftGrandchildBalance) {
                        case -1:
                        parent.G.h = 0;
                        parent.w.h = 1;
                        break;
                        case 0:
                        parent.G.h = 0;
                        parent.w.h = 0;
                        break;
                        case 1:
                        parent.G.h = -1;
                        parent.w.h = 0;
                        break;
                    }

                    break;
                }

                break;
                case 0:
                parent.h = -1;
                this.RebalanceAfterInsertion(parent);
                break;
                case 1:
                parent.h = 0;
                break;
            }
        } else if (parent.w == node) {
            switch (parent.h) {
                case -1:
                parent.h = 0;
                break;
                case 0:
                parent.h = 1;
                this.RebalanceAfterInsertion(parent);
                break;
                case 1:
                switch (node.h) {
                    case -1:
                    // Mirror of the left-right case: the right child's left grandchild decides
                    // which side ends uneven.
                    int rightGrandchildBalance = parent.w.G.h;
                    this.RotateRightLeft(parent);
                    parent.h = 0;
                    switch (rightGrandchildBalance) {
                        case 0:
                        parent.w.h = 0;
                        parent.G.h = 0;
                        break;
                        case 1:
                        parent.w.h = 0;
                        parent.G.h = -1;
                        break;
                        case -1:
                        parent.w.h = 1;
                        parent.G.h = 0;
                        break;
                    }

                    break;
                    case 1:
                    this.RotateLeft(parent);
                    parent.h = 0;
                    parent.G.h = 0;
                    break;
                }

                break;
            }
        }
    }

    /// <summary>
    /// The count x drops only when the value is found; removing an absent value changes nothing.
    /// </summary>
    public override void DD(object value) {
        Fur node = this.Do(value);
        if (node != null) {
            this.RemoveNode(node);
            base.x--;
        }
    }

    /// <summary>
    /// A node with two children is handled by applying Fuq.w to it and the node base.Q returns for
    /// its right subtree, then removing that successor instead.
    /// </summary>
    internal void RemoveNode(Fur node) {
        Fur parent = node.I;
        if (node.G != null && node.w != null) {
            Fur successor = base.Q(node.w);
            Fuq.w(node, successor);
            this.RemoveNode(successor);
        } else if (node.G != null || node.w != null) {
            if (node.G == null) {
                node.E = node.w.E;
            } else {
                node.E = node.G.E;
            }

            node.G = node.w = null;
            node.h = 0;
            this.RebalanceAfterRemoval(node);
        } else if (parent != null) {
            // A leaf is rebalanced while still attached, because RebalanceAfterRemoval needs
            // node.I and the parent's G to tell which side shrank; only then is the link cut.
            this.RebalanceAfterRemoval(node);
            if (node.I.G == node) {
                node.I.G = null;
            } else {
                node.I.w = null;
            }
        } else {
            // The last node is removed and the tree is left empty.
            base.h = null;
        }
    }

    /// <summary>
    /// Called when node's subtree has just shrunk by one. Shrinking the taller side levels parent,
    /// whose height then drops, so the walk continues; shrinking under a level parent only tilts it
    /// and stops; shrinking the shorter side makes a difference of 2 and forces a rotation chosen
    /// by the sibling's balance.
    /// </summary>
    internal void RebalanceAfterRemoval(Fur node) {
        if (node.I == null) {
            return;
        }

        Fur parent = node.I;
        if (parent.G == node) {
            switch (parent.h) {
                case -1:
                parent.h = 0;
                this.RebalanceAfterRemoval(parent);
                break;
                case 0:
                parent.h = 1;
                break;
                case 1:
                switch (parent.w.h) {
                    case -1:
                    int rightGrandchildBalance = parent.w.G.h;
                    this.RotateRightLeft(parent);
                    parent.h = 0;
                    switch (rightGrandchildBalance) {
                        case -1:
                        parent.G.h = 0;
                        parent.w.h = 1;
                        break;
                        case 0:
                        // After RotateRightLeft, parent.G is the grandchild's node object, so it
                        // already holds that 0.
                        parent.w.h = 0;
                        break;
                        case 1:
                        parent.G.h = -1;
                        parent.w.h = 0;
                        break;
                    }

                    // A double rotation always lowers the subtree by one, so the shrink continues
                    // upward.
                    this.RebalanceAfterRemoval(parent);
                    break;
                    // A level sibling lets one rotation keep the old height, leaving the pair at
                    // -1 and 1 and ending the walk.
                    case 0:
                    this.RotateLeft(parent);
                    parent.h = -1;
                    parent.G.h = 1;
                    break;
                    case 1:
                    this.RotateLeft(parent);
                    parent.h = 0;
                    parent.G.h = 0;
                    this.RebalanceAfterRemoval(parent);
                    break;
                }

                break;
            }
        } else if (parent.w == node) {
            switch (parent.h) {
                case -1:
                switch (parent.G.h) {
                    case -1:
                    this.RotateRight(parent);
                    parent.h = 0;
                    parent.w.h = 0;
                    this.RebalanceAfterRemoval(parent);
                    break;
                    case 0:
                    this.RotateRight(parent);
                    parent.h = 1;
                    parent.w.h = -1;
                    break;
                    case 1:
                    int leftGrandchildBalance = parent.G.w.h;
                    this.RotateLeftRight(parent);
                    parent.h = 0;
                    switch (leftGrandchildBalance) {
                        case -1:
                        parent.w.h = 1;
                        parent.G.h = 0;
                        break;
                        case 0:
                        parent.G.h = 0;
                        // After RotateLeftRight, parent.w is the grandchild's node object, so it
                        // already holds that 0.
                        break;
                        case 1:
                        parent.w.h = 0;
                        parent.G.h = -1;
                        break;
                    }

                    this.RebalanceAfterRemoval(parent);
                    break;
                }

                break;
                case 0:
                parent.h = -1;
                break;
                case 1:
                parent.h = 0;
                this.RebalanceAfterRemoval(parent);
                break;
            }
        }
    }

    /// <summary>
    /// node keeps its place: its old right child object moves to node's left side, taking node's
    /// old left subtree and its own old left subtree, while the old right-right subtree becomes
    /// node's right; Fuq.w is then applied to the pair. Each child is read before the call that
    /// overwrites it, so this order must be kept.
    /// </summary>
    internal void RotateLeft(Fur node) {
        Fur right = node.w;
        node.K(right.w);
        right.K(right.G);
        right.l(node.G);
        node.l(right);
        Fuq.w(node, right);
    }

    /// <summary>
    /// Mirror of RotateLeft: the old left child object moves to node's right, holding its own old
    /// right subtree on its left and node's old right subtree on its right.
    /// </summary>
    internal void RotateRight(Fur node) {
        Fur left = node.G;
        node.l(left.G);
        left.l(left.w);
        left.K(node.w);
        node.K(left);
        Fuq.w(node, left);
    }

    /// <summary>
    /// Both rotations in one pass: the right child's left grandchild object becomes node's left
    /// child, holding node's old left subtree and the grandchild's old left subtree, while the
    /// grandchild's old right subtree goes under the right child.
    /// </summary>
    internal void RotateRightLeft(Fur node) {
        Fur right = node.w;
        Fur grandchild = right.G;
        right.l(grandchild.w);
        grandchild.K(grandchild.G);
        grandchild.l(node.G);
        node.l(grandchild);
        Fuq.w(node, grandchild);
    }

    /// <summary>
    /// Mirror of RotateRightLeft: the left child's right grandchild object becomes node's right
    /// child, holding the grandchild's old right subtree and node's old right subtree.
    /// </summary>
    internal void RotateLeftRight(Fur node) {
        Fur left = node.G;
        Fur grandchild = left.w;
        left.K(grandchild.G);
        grandchild.l(grandchild.w);
        grandchild.K(node.w);
        node.K(grandchild);
        Fuq.w(node, grandchild);
    }
}

}
