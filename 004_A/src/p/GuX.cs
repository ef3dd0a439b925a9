/*
 * Maintains a height-balanced binary search tree rooted at s on top of GuA, ordered by the sign of
 * iU on node values. Items giving a negative result go under n, positive ones under V, and an
 * equal item replaces the stored value. Each node's cat holds the height of its V subtree minus
 * that of its n subtree and stays between -1 and 1. Insertion WV and removal WW attach or detach a
 * node, then walk up the q links through P or I, updating cat and rotating wherever a node would
 * reach 2 or -2. O counts stored items, and o, B, Wb, E, iU(GuP, string) and v are checks and
 * dumps that throw or write text.
 */
namespace p
{
    using System;

    internal sealed class GuX : GuA
    {
        public GuX(System.Collections.IComparer comparer) : base(comparer)
        {
        }

        /// <summary>
        /// Runs only when b() is false. v first checks every height and cat from the root, then Wb
        /// checks value order; each throws on the first bad node.
        /// </summary>
        internal void o()
        {
            if (!b())
            {
                this.v(s);
                this.Wb(s);
            }
        }

        /// <summary>
        /// Visits the subtree in preorder and throws for the first node whose value base.Wb
        /// rejects, passing that value to yu.R for the message.
        /// </summary>
        internal void B(GuP node)
        {
            if (node != null)
            {
                if (!base.Wb(node.cas))
                {
                    throw new Exception(yu.R<object, object>("Internal error: containment trouble", node.cas, 'Ɗ', 442));
                }
                this.B(node.n);
                this.B(node.V);
            }
        }

        /// <summary>
        /// Checks each node only against its direct children. iU must be negative for the n child's
        /// value against the node's, and positive for the V child's, so an equal value on either
        /// side fails too. A null subtree passes.
        /// </summary>
        internal void Wb(GuP node)
        {
            if (node != null)
            {
                if ((node.n != null) && (iU(node.n.cas, node.cas) >= 0))
                {
                    throw new InvalidOperationException("Internal error: compare values trouble");
                }
                if ((node.V != null) && (iU(node.V.cas, node.cas) <= 0))
                {
                    throw new InvalidOperationException("Internal error: compare values trouble");
                }
                this.Wb(node.n);
                this.Wb(node.V);
            }
        }

        /// <summary>
        /// Recurses from node up through each q link to the root, writing one line per ancestor. A
        /// separate branch handles the case where node hangs under that ancestor's n.
        /// </summary>
        internal void E(GuP node)
        {
            if (node.q != null)
            {
                if (node.q.n == node)
                {
                    bW.q<System.IO.TextWriter, string>(uP.B('Ɗ', 394), yu.R<object, object>("left up ", node.q, 'Ϟ', 1006), 842, 791);
                }
                else
                {
                    uP.B('ͪ', 874).WriteLine("right up " + node.q);
                }
                this.E(node.q);
            }
        }

        /// <summary>
        /// Prints the subtree in preorder with one more space of indent per level. Every node
        /// except the root s is tagged [l] when it is its parent's n and [r] otherwise, so q must
        /// be set on every non-root node.
        /// </summary>
        internal void iU(GuP node, string indent)
        {
            if (node != null)
            {
                if (node == s)
                {
                    uP.B('Έ', 904).WriteLine(yu.R<object, object>(indent, node, 'ϓ', 995));
                }
                else
                {
                    uP.B('ʑ', 657).WriteLine(indent + ((node.q.n == node) ? "[l] " : "[r] ") + node);
                }
                this.iU(node.n, indent + " ");
                this.iU(node.V, indent + " ");
            }
        }

        /// <summary>
        /// Returns the subtree height, counting a leaf as 1, and throws when cat disagrees. A node
        /// with one child needs cat -1 (only n) or 1 (only V), and that child must be a leaf. For
        /// example, a node whose only child is a leaf n gets leftHeight 1, needs cat -1 and returns
        /// 2.
        /// </summary>
        internal int v(GuP node)
        {
            int leftHeight;
            int rightHeight;
            if ((node.n == null) && (node.V == null))
            {
                if (node.cat != 0)
                {
                    throw new Exception("Internal error: balance trouble");
                }
                return 1;
            }
            if (node.V == null)
            {
                leftHeight = this.v(node.n);
                if ((leftHeight > 1) || (node.cat != -1))
                {
                    throw new Exception("Internal error: balance trouble");
                }
                return (leftHeight + 1);
            }
            if (node.n == null)
            {
                rightHeight = this.v(node.V);
                if ((rightHeight > 1) || (node.cat != 1))
                {
                    throw new Exception("Internal error: balance trouble");
                }
                return (rightHeight + 1);
            }
            leftHeight = this.v(node.n);
            rightHeight = this.v(node.V);
            // With both children present, cat must equal the V height minus the n height; heights
            // 2 and 3 need cat 1.
            if ((rightHeight - leftHeight) != node.cat)
            {
                throw new Exception("Internal error: balance trouble " + leftHeight + " " + rightHeight);
            }
            return (Xd.F(leftHeight, rightHeight, 'ʿ', 'ʝ') + 1);
        }

        /// <summary>
        /// Walks down from the root to an empty child slot and hangs a new node there. An equal
        /// item only overwrites that node's value and leaves O unchanged, and an empty tree gets a
        /// new root s.
        /// </summary>
        public override void WV(object item)
        {
            GuP parent = null;
            GuP current = s;
            if (current == null)
            {
                s = new GuP(item);
            }
            else
            {
                while (current != null)
                {
                    parent = current;
                    if (iU(item, current.cas) < 0)
                    {
                        current = current.n;
                    }
                    else if (iU(item, current.cas) > 0)
                    {
                        current = current.V;
                    }
                    else
                    {
                        current.cas = item;
                        return;
                    }
                }
                current = new GuP(item);
                // Equal results returned above, so a non-negative result here means V, matching
                // the side the walk took from parent.
                if (iU(item, parent.cas) >= 0)
                {
                    parent.E(current);
                    // The new node fills an empty V slot, so parent.cat was -1 or 0 before. -1
                    // becomes 0 and the height is unchanged. 0 becomes 1, which means the height
                    // grew and P must check the ancestors.
                    if (parent.cat == -1)
                    {
                        parent.cat = 0;
                    }
                    else
                    {
                        parent.cat = 1;
                        this.P(parent);
                    }
                }
                else
                {
                    parent.B(current);
                    if (parent.cat == 1)
                    {
                        parent.cat = 0;
                    }
                    else
                    {
                        parent.cat = -1;
                        this.P(parent);
                    }
                }
            }
            O++;
        }

        /// <summary>
        /// Called after node's subtree has grown by one level and node.cat is already set. On the n
        /// side, parent.cat 1 becomes 0 and the walk stops, and 0 becomes -1 and the growth passes
        /// upward. -1 would reach -2, so a rotation restores the old height and the walk ends; the
        /// V side mirrors this. Example: inserting 1, 2 and 3 leaves the root at cat 1 with child 2
        /// at cat 1, so the V branch calls o on the root and both reset to 0.
        /// </summary>
        internal void P(GuP node)
        {
            GuP parent = node.q;
            if (parent == null)
            {
                return;
            }
            sbyte cat;
            if (parent.n == node)
            {
                switch (parent.cat)
                {
                    case 0:
                        parent.cat = -1;
                        this.P(parent);
                        return;

                    case 1:
                        parent.cat = 0;
                        return;

                    case -1:
                        // Node leans the same way as parent, so the single rotation G suffices and
                        // both end balanced.
                        if (node.cat == -1)
                        {
                            this.G(parent);
                            parent.cat = 0;
                            parent.V.cat = 0;
                        }
                        else if (node.cat == 1)
                        {
                            // Node leans the other way, so the double rotation x is used. The
                            // grandchild's cat must be read before rotating, because the lower
                            // nodes' new balances depend on it: -1 gives 0 and 1, 0 gives 0 and 0,
                            // and 1 gives -1 and 0.
                            cat = parent.n.V.cat;
                            this.x(parent);
                            parent.cat = 0;
                            if (cat == -1)
                            {
                                parent.n.cat = 0;
                                parent.V.cat = 1;
                            }
                            else if (cat == 0)
                            {
                                parent.n.cat = 0;
                                parent.V.cat = 0;
                            }
                            else if (cat == 1)
                            {
                                parent.n.cat = -1;
                                parent.V.cat = 0;
                            }
                        }
                        return;

                    default:
                        return;
                }
            }
            if (parent.V == node)
            {
                switch (parent.cat)
                {
                    case 0:
                        parent.cat = 1;
                        this.P(parent);
                        return;

                    case -1:
                        parent.cat = 0;
                        return;

                    case 1:
                        if (node.cat == 1)
                        {
                            this.o(parent);
                            parent.cat = 0;
                            parent.n.cat = 0;
                        }
                        else if (node.cat == -1)
                        {
                            cat = parent.V.n.cat;
                            this.WY(parent);
                            parent.cat = 0;
                            if (cat == -1)
                            {
                                parent.V.cat = 1;
                                parent.n.cat = 0;
                            }
                            else if (cat == 0)
                            {
                                parent.V.cat = 0;
                                parent.n.cat = 0;
                            }
                            else if (cat == 1)
                            {
                                parent.V.cat = 0;
                                parent.n.cat = -1;
                            }
                        }
                        return;

                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Removes item if present. O is decremented only when a node matched.
        /// </summary>
        public override void WW(object item)
        {
            GuP node = WY(item);
            if (node != null)
            {
                this.R(node);
                O--;
            }
        }

        internal void R(GuP node)
        {
            GuP parent = node.q;
            if ((node.n == null) && (node.V == null))
            {
                if (parent == null)
                {
                    s = null;
                    return;
                }
                this.I(node);
                if (node.q.n == node)
                {
                    node.q.n = null;
                }
                else
                {
                    node.q.V = null;
                }
            }
            else if ((node.n != null) && (node.V != null))
            {
                // With two children, node and the node base.x returns for node.V are handed to
                // GuA.t, and that returned node is then removed by this same method.
                GuP successor = base.x(node.V);
                GuA.t(node, successor);
                this.R(successor);
            }
            else
            {
                if (node.n == null)
                {
                    node.cas = node.V.cas;
                }
                else
                {
                    node.cas = node.n.cas;
                }
                node.n = node.V = null;
                node.cat = 0;
                this.I(node);
            }
        }

        /// <summary>
        /// Called after node's subtree has lost one level. On the n side, parent.cat -1 becomes 0
        /// and the loss passes upward, while 0 becomes 1 and the height is kept. 1 would reach 2,
        /// so parent.V.cat picks the rotation; the V side mirrors this using parent.n.cat.
        /// </summary>
        internal void I(GuP node)
        {
            GuP parent = node.q;
            if (parent == null)
            {
                return;
            }
            sbyte cat;
            if (parent.n == node)
            {
                switch (parent.cat)
                {
                    case -1:
                        parent.cat = 0;
                        this.I(parent);
                        return;

                    case 0:
                        parent.cat = 1;
                        return;

                    case 1:
                        switch (parent.V.cat)
                        {
                            case -1:
                                cat = parent.V.n.cat;
                                this.WY(parent);
                                parent.cat = 0;
                                if (cat == -1)
                                {
                                    parent.n.cat = 0;
                                    parent.V.cat = 1;
                                }
                                else if (cat == 0)
                                {
                                    parent.V.cat = 0;
                                }
                                else if (cat == 1)
                                {
                                    parent.n.cat = -1;
                                    parent.V.cat = 0;
                                }
                                this.I(parent);
                                return;

                            // The V child is balanced, so one rotation keeps the subtree height.
                            // Parent ends at -1 with parent.n at 1, and the walk stops.
                            case 0:
                                this.o(parent);
                                parent.cat = -1;
                                parent.n.cat = 1;
                                return;

                            case 1:
                                this.o(parent);
                                parent.cat = 0;
                                parent.n.cat = 0;
                                this.I(parent);
                                return;
                        }
                        return;

                    default:
                        return;
                }
            }
            if (parent.V == node)
            {
                switch (parent.cat)
                {
                    case 1:
                        parent.cat = 0;
                        this.I(parent);
                        return;

                    case 0:
                        parent.cat = -1;
                        return;

                    case -1:
                        // Mirrors the n-side cases: G for n.cat -1 or 0, x for 1. Only the
                        // balanced case stops without recursing.
                        switch (parent.n.cat)
                        {
                            case -1:
                                this.G(parent);
                                parent.cat = 0;
                                parent.V.cat = 0;
                                this.I(parent);
                                return;

                            case 0:
                                this.G(parent);
                                parent.cat = 1;
                                parent.V.cat = -1;
                                return;

                            case 1:
                                cat = parent.n.V.cat;
                                this.x(parent);
                                parent.cat = 0;
                                if (cat == -1)
                                {
                                    parent.V.cat = 1;
                                    parent.n.cat = 0;
                                }
                                else if (cat == 0)
                                {
                                    parent.n.cat = 0;
                                }
                                else if (cat == 1)
                                {
                                    parent.V.cat = 0;
                                    parent.n.cat = -1;
                                }
                                this.I(parent);
                                return;
                        }
                        return;

                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Rotation used when the V side is two levels taller. Node stays the top object, so links
        /// pointing to it from above stay valid, and GuA.t then receives node and its former V
        /// child. Callers rely on this by setting balances through parent, parent.n and parent.V
        /// afterwards.
        /// </summary>
        internal void o(GuP node)
        {
            GuP right = node.V;
            node.E(right.V);
            right.E(right.n);
            right.B(node.n);
            node.B(right);
            GuA.t(node, right);
        }

        /// <summary>
        /// Mirror of o for an n side two levels taller; node again stays on top.
        /// </summary>
        internal void G(GuP node)
        {
            GuP left = node.n;
            node.B(left.n);
            left.B(left.V);
            left.E(node.V);
            node.E(left);
            GuA.t(node, left);
        }

        /// <summary>
        /// Double rotation for a V child leaning toward n. That child's n child becomes the pivot
        /// passed to GuA.t with node, and node stays on top.
        /// </summary>
        internal void WY(GuP node)
        {
            GuP right = node.V;
            GuP pivot = right.n;
            right.B(pivot.V);
            pivot.E(pivot.n);
            pivot.B(node.n);
            node.B(pivot);
            GuA.t(node, pivot);
        }

        /// <summary>
        /// Mirror of WY for an n child leaning toward V.
        /// </summary>
        internal void x(GuP node)
        {
            GuP left = node.n;
            GuP pivot = left.V;
            left.E(pivot.n);
            pivot.B(pivot.V);
            pivot.E(node.V);
            node.E(pivot);
            GuA.t(node, pivot);
        }
    }
}
