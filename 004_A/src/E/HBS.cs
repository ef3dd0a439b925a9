/*
 * Stores key/value entries in a red-black binary search tree rooted at d. Keys are ordered by
 * keyComparer, or by each key's own IComparable when that is null. Lookups in yR walk down from
 * the root. U either overwrites the value of a found node or adds a new red node through
 * InsertNode and FixAfterInsert; gZ and yt unlink nodes through DeleteNode and FixAfterDelete.
 * Both fix-ups recolour with SetRed/SetBlack and rotate with u and K. S holds the entry count,
 * which the key, value and entry views report, and those views iterate through EntryIterator,
 * which gathers nodes in key order when it is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
namespace E
{
    internal sealed class HBS : NW, ICloneable, HCF
    {
        /// <summary>
        /// Root of the tree, or null when the map is empty; rotations and deletions replace it
        /// whenever the old root moves.
        /// </summary>
        internal pnm d;
        /// <summary>
        /// When null, keys are cast to IComparable for every comparison, so keys that do not
        /// implement it throw InvalidCastException.
        /// </summary>
        private IComparer keyComparer;
        /// <summary>
        /// Number of entries; U adds one per new key, yt subtracts one per removal, and gd() resets
        /// it to zero.
        /// </summary>
        internal int S;
        public HBS()
        {
            S = 0;
            keyComparer = null;
        }
        public HBS(IComparer comparer)
        {
            keyComparer = comparer;
            S = 0;
        }
        /// <summary>
        /// Starts empty with natural key ordering, then passes the source to HP.
        /// </summary>
        public HBS(SF source)
        {
            S = 0;
            keyComparer = null;
            HP(source);
        }
        /// <summary>
        /// Right rotation: the left child (pivot) takes node's place, and pivot's old right subtree
        /// becomes node's left subtree. For node N with left child P whose right child is R,
        /// afterwards P holds N's old parent link, N is P's right child and R is N's left child.
        /// Does nothing when node or its left child is null.
        /// </summary>
        public void u(pnm node)
        {
            if (node == null)
            {
                return;
            }
            pnm pivot = yx(node);
            if (pivot == null)
            {
                return;
            }
            node.a(yi(pivot));
            if (yi(pivot) != null)
            {
                yi(pivot).c(node);
            }
            // Pivot inherits node's parent link before that link is rewritten, so the subtree
            // stays attached at the same place.
            pivot.c(Parent(node));
            // A parentless node is the root, so the map's root reference has to move to the pivot.
            if (Parent(node) == null)
            {
                d = pivot;
            }
            else if (node == yi(Parent(node)))
            {
                Parent(node).b(pivot);
            }
            else
            {
                Parent(node).a(pivot);
            }
            pivot.b(node);
            node.c(pivot);
        }
        /// <summary>
        /// Left rotation, the mirror of u: the right child rises and its old left subtree becomes
        /// node's right subtree.
        /// </summary>
        public void K(pnm node)
        {
            if (node == null)
            {
                return;
            }
            pnm pivot = yi(node);
            if (pivot == null)
            {
                return;
            }
            node.b(yx(pivot));
            if (yx(pivot) != null)
            {
                yx(pivot).c(node);
            }
            pivot.c(Parent(node));
            if (Parent(node) == null)
            {
                d = pivot;
            }
            else if (node == yx(Parent(node)))
            {
                Parent(node).a(pivot);
            }
            else
            {
                Parent(node).b(pivot);
            }
            pivot.a(node);
            node.c(pivot);
        }
        /// <summary>
        /// The first node becomes the root directly, without running FixAfterInsert.
        /// </summary>
        private void Insert(pnm node)
        {
            if (d == null)
            {
                d = node;
            }
            else
            {
                InsertNode(node);
                FixAfterInsert(node);
            }
        }
        /// <summary>
        /// Ordinary binary search tree descent. A key comparing equal goes right; U never gets here
        /// with an existing key, because it looks the key up first.
        /// </summary>
        private void InsertNode(pnm node)
        {
            pnm parent = null;
            for (pnm current = d; current != null;)
            {
                parent = current;
                if (CompareNodes(node, current) < 0)
                {
                    current = yx(current);
                }
                else
                {
                    current = yi(current);
                }
            }
            node.c(parent);
            if (parent == null)
            {
                d = node;
            }
            else if (CompareNodes(node, parent) < 0)
            {
                parent.a(node);
            }
            else
            {
                parent.b(node);
            }
        }
        /// <summary>
        /// A node with two children is never unlinked itself. Its in-order successor, which has no
        /// left child, has its key and value copied into the node and is unlinked instead. The
        /// returned node is the one physically removed, which can differ from the argument, so
        /// callers must not assume the argument's key or value survive.
        /// </summary>
        private pnm DeleteNode(pnm node)
        {
            pnm removed;
            if ((yx(node) == null) || (yi(node) == null))
            {
                removed = node;
            }
            else
            {
                removed = Successor(node);
                node.a(removed.Key);
                node.Hg(removed.Value);
            }
            // At this point removed has at most one child, which takes its place.
            pnm child;
            if (yx(removed) == null)
            {
                child = yi(removed);
            }
            else
            {
                child = yx(removed);
            }
            if (child != null)
            {
                child.c(Parent(removed));
                if (Parent(removed) == null)
                {
                    d = child;
                }
                else if (removed == yx(Parent(removed)))
                {
                    Parent(removed).a(child);
                }
                else
                {
                    Parent(removed).b(child);
                }
                // Removing a red node keeps every path's black count unchanged; only a black
                // removal needs rebalancing.
                if (IsBlack(removed))
                {
                    FixAfterDelete(child);
                }
            }
            else if (removed.a())
            {
                d = null;
            }
            else
            {
                // Rebalancing runs before detaching, so the removed leaf still has a parent and
                // sibling and can stand in for the missing black.
                if (IsBlack(removed))
                {
                    FixAfterDelete(removed);
                }
                if (Parent(removed) != null)
                {
                    if (yx(Parent(removed)) == removed)
                    {
                        Parent(removed).a((pnm) null);
                    }
                    else if (yi(Parent(removed)) == removed)
                    {
                        Parent(removed).b((pnm) null);
                    }
                    removed.c(null);
                }
            }
            return removed;
        }
        /// <summary>
        /// Restores the red-black rules after a black node is removed. The node passed in carries
        /// one extra black. Each pass either pushes that extra black up to the parent or ends with
        /// a rotation that sets node to the root, and the loop stops at the root or at a red node.
        /// The SetBlack at the end then absorbs the extra black.
        /// </summary>
        private void FixAfterDelete(pnm node)
        {
            while ((node != d) && IsBlack(node))
            {
                if (node == yx(Parent(node)))
                {
                    pnm sibling = yi(Parent(node));
                    // Red sibling: recolour and rotate toward node, so node gets a black sibling
                    // and one of the later cases applies.
                    if (IsRed(sibling))
                    {
                        SetBlack(sibling);
                        SetRed(Parent(node));
                        K(Parent(node));
                        sibling = yi(Parent(node));
                    }
                    // Missing children count as black here. With both nephews black, the sibling
                    // turns red and the deficit moves up one level.
                    if (IsBlack(yx(sibling)) && IsBlack(yi(sibling)))
                    {
                        SetRed(sibling);
                        node = Parent(node);
                    }
                    else
                    {
                        // Near nephew red and far nephew black: a rotation at the sibling makes
                        // the far nephew red, as the final case needs.
                        if (IsBlack(yi(sibling)))
                        {
                            SetBlack(yx(sibling));
                            SetRed(sibling);
                            u(sibling);
                            sibling = yi(Parent(node));
                        }
                        // Final case: the sibling takes the parent's colour, the parent and the
                        // far nephew turn black, and rotating at the parent adds one black on
                        // node's side; setting node to the root ends the loop.
                        O(sibling, IsRed(Parent(node)));
                        SetBlack(Parent(node));
                        SetBlack(yi(sibling));
                        K(Parent(node));
                        node = d;
                    }
                }
                else
                {
                    pnm sibling = yx(Parent(node));
                    if (IsRed(sibling))
                    {
                        SetBlack(sibling);
                        SetRed(Parent(node));
                        u(Parent(node));
                        sibling = yx(Parent(node));
                    }
                    if (IsBlack(yx(sibling)) && IsBlack(yi(sibling)))
                    {
                        SetRed(sibling);
                        node = Parent(node);
                    }
                    else
                    {
                        if (IsBlack(yx(sibling)))
                        {
                            SetBlack(yi(sibling));
                            SetRed(sibling);
                            K(sibling);
                            sibling = yx(Parent(node));
                        }
                        O(sibling, IsRed(Parent(node)));
                        SetBlack(Parent(node));
                        SetBlack(yx(sibling));
                        u(Parent(node));
                        node = d;
                    }
                }
            }
            SetBlack(node);
        }
        /// <summary>
        /// Null-safe left-child read, so the fix-up code can probe missing nephews and uncles
        /// without checks; yi and Parent behave the same way.
        /// </summary>
        internal static pnm yx(pnm node)
        {
            if (node != null)
            {
                return node.d();
            }
            return null;
        }
        internal static pnm yi(pnm node)
        {
            if (node != null)
            {
                return node.b();
            }
            return null;
        }
        private static pnm Parent(pnm node)
        {
            if (node != null)
            {
                return node.h();
            }
            return null;
        }
        private static bool IsRed(pnm node)
        {
            return ((node == null) ? false : node.i());
        }
        /// <summary>
        /// Null counts as black, matching the red-black convention that empty leaves are black.
        /// </summary>
        private static bool IsBlack(pnm node)
        {
            return ((node == null) ? true : node.c());
        }
        /// <summary>
        /// Sets the colour from a flag; FixAfterDelete uses it to copy the parent's colour onto the
        /// sibling.
        /// </summary>
        public void O(pnm node, bool red)
        {
            if (red)
            {
                SetRed(node);
            }
            else
            {
                SetBlack(node);
            }
        }
        /// <summary>
        /// Next key in order: the leftmost node of the right subtree if there is one; otherwise it
        /// climbs while node is a right child and returns the first ancestor reached from its left
        /// side. The largest key has no successor and yields null.
        /// </summary>
        private static pnm Successor(pnm node)
        {
            pnm right = node.b();
            if (right != null)
            {
                return Leftmost(right);
            }
            pnm parent = node.h();
            while (parent != null)
            {
                if ((node == parent.b()))
                {
                    node = parent;
                    parent = parent.h();
                }
                else
                {
                    return parent;
                }
            }
            return parent;
        }
        private static pnm Rightmost(pnm node)
        {
            while (yi(node) != null)
            {
                node = yi(node);
            }
            return node;
        }
        /// <summary>
        /// Unlike Rightmost, this is not null-safe; callers check for an empty tree first.
        /// </summary>
        private static pnm Leftmost(pnm node)
        {
            while (node.d() != null)
            {
                node = node.d();
            }
            return node;
        }
        private int CompareNodes(pnm first, pnm second)
        {
            return CompareKeys(first.Key, second.Key);
        }
        /// <summary>
        /// Node arguments are compared by their keys. Otherwise the comparer is used, or the first
        /// key's IComparable when there is none, which throws InvalidCastException for other key
        /// types.
        /// </summary>
        private int CompareKeys(object first, object second)
        {
            if ((first is pnm) && (second is pnm))
            {
                pnm firstNode = (pnm) first;
                pnm secondNode = (pnm) second;
                return CompareNodes(firstNode, secondNode);
            }
            else if (keyComparer == null)
            {
                return ((IComparable) first).CompareTo(second);
            }
            else
            {
                return keyComparer.Compare(first, second);
            }
        }
        /// <summary>
        /// The new node starts red. While its parent is also red: a red uncle means the parent and
        /// uncle turn black and the grandparent turns red, and the check repeats two levels up. A
        /// black uncle means one or two rotations end the loop; an inner child is first rotated to
        /// the outer position, so the following rotation at the grandparent works on a straight
        /// line.
        /// </summary>
        private void FixAfterInsert(pnm node)
        {
            SetRed(node);
            while ((node != null) && (node != d) && (IsRed(Parent(node))))
            {
                if (Parent(node) == yx(Parent(Parent(node))))
                {
                    pnm uncle = yi(Parent(Parent(node)));
                    if (IsRed(uncle))
                    {
                        SetBlack(Parent(node));
                        SetBlack(uncle);
                        SetRed(Parent(Parent(node)));
                        node = Parent(Parent(node));
                    }
                    else
                    {
                        if (node == yi(Parent(node)))
                        {
                            node = Parent(node);
                            K(node);
                        }
                        SetBlack(Parent(node));
                        SetRed(Parent(Parent(node)));
                        u(Parent(Parent(node)));
                    }
                }
                else
                {
                    pnm uncle = yx(Parent(Parent(node)));
                    if (IsRed(uncle))
                    {
                        SetBlack(Parent(node));
                        SetBlack(uncle);
                        SetRed(Parent(Parent(node)));
                        node = Parent(Parent(node));
                    }
                    else
                    {
                        if (node == yx(Parent(node)))
                        {
                            node = Parent(node);
                            u(node);
                        }
                        SetBlack(Parent(node));
                        SetRed(Parent(Parent(node)));
                        K(Parent(Parent(node)));
                    }
                }
            }
            // The root always ends black, which also covers a grandparent made red at the top of
            // the tree.
            SetBlack(d);
        }
        private static void SetBlack(pnm node)
        {
            if (node != null)
            {
                node.K();
            }
        }
        private static void SetRed(pnm node)
        {
            if (node != null)
            {
                node.w();
            }
        }
        public override int gc()
        {
            return S;
        }
        /// <summary>
        /// Lookup exceptions from key casts or comparer argument checks are reported as a missing
        /// key rather than thrown.
        /// </summary>
        public override bool gb(object key)
        {
            try
            {
                return yR(key) != null;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
        /// <summary>
        /// Scans every node with an explicit stack (starting capacity 16) in no particular order,
        /// because values are not sorted. A stored value matches by reference first; otherwise a
        /// non-null argument is passed with the stored value to HHM.X. A null argument matches only
        /// a null stored value.
        /// </summary>
        public override bool gd(object value)
        {
            pnm node = d;
            if (node == null)
            {
                return false;
            }
            Sy stack = new Sy(16);
            stack.Add(node);
            while (!stack.get_Empty())
            {
                node = (pnm) stack.Remove(stack.get_Count() - 1);
                object current = node.Value;
                if ((current == value) || ((null == value ? false : HHM.X<object, object>(value, node.Value, 99, 18))))
                {
                    return true;
                }
                pnm left = node.d();
                if (left != null)
                {
                    stack.Add(left);
                }
                pnm right = node.b();
                if (right != null)
                {
                    stack.Add(right);
                }
            }
            return false;
        }
        /// <summary>
        /// Returns null when yR finds no node, otherwise the found entry's l.
        /// </summary>
        public override object gl(object key)
        {
            yv entry = yR(key);
            return (entry == null) ? null : entry.l;
        }
        /// <summary>
        /// Binary search from the root, going left on a negative comparison and right on a positive
        /// one; returns null when it reaches an empty link.
        /// </summary>
        internal pnm yR(object key)
        {
            pnm node = d;
            while (node != null)
            {
                int comparison = CompareKeys(key, node.Key);
                if (comparison < 0)
                {
                    node = yx(node);
                }
                else if (comparison > 0)
                {
                    node = yi(node);
                }
                else
                {
                    return node;
                }
            }
            return null;
        }
        public IComparer Fa()
        {
            return keyComparer;
        }
        /// <summary>
        /// Smallest key, or null for an empty map; the root check is needed because Leftmost does
        /// not accept null.
        /// </summary>
        public object Fv()
        {
            pnm first = (d == null) ? null : Leftmost(d);
            return (first == null) ? null : first.Key;
        }
        /// <summary>
        /// Largest key; Rightmost returns null for an empty tree, so no separate check is needed.
        /// </summary>
        public object Fs()
        {
            pnm last = d;
            last = Rightmost(last);
            return (last == null) ? null : last.Key;
        }
        /// <summary>
        /// An existing key keeps its node and position, and only the value is swapped, with the old
        /// value returned. A new key becomes a red leaf, S grows by one, and null is returned, the
        /// same as when an existing value was null.
        /// </summary>
        public override object U(object key, object value)
        {
            pnm node = yR(key);
            if (node != null)
            {
                object previous = node.Value;
                node.Hg(value);
                return previous;
            }
            Insert(new pnm(key, value, null, null, null, true));
            S = S + 1;
            return null;
        }
        /// <summary>
        /// The value is read before yt because DeleteNode may overwrite this node's value with its
        /// successor's.
        /// </summary>
        public override object gZ(object key)
        {
            pnm node = yR(key);
            if (node != null)
            {
                object value = node.Value;
                yt(node);
                return value;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Removes through DeleteNode and keeps S in step; the return is the physically unlinked
        /// node, not a value.
        /// </summary>
        internal object yt(pnm node)
        {
            object removed = DeleteNode(node);
            S--;
            return removed;
        }
        /// <summary>
        /// Drops the whole tree by clearing the root; open iterators still hold their own lists of
        /// nodes.
        /// </summary>
        public override void gd()
        {
            d = null;
            S = 0;
        }
        /// <summary>
        /// The copy keeps the same comparer, so its ordering matches this map. The root and count
        /// it may have received from base.Clone are cleared before HP is called with this map.
        /// </summary>
        public override object Clone()
        {
            HBS copy = (HBS) base.Clone();
            copy.keyComparer = keyComparer;
            copy.d = null;
            copy.S = 0;
            copy.HP((SF) this);
            return copy;
        }
        /// <summary>
        /// The key view is created once and cached in wa, and the value view in Y; both read the
        /// live map. The entry set is created anew on each call.
        /// </summary>
        public override oo gl()
        {
            if (wa == null)
            {
                wa = new KeySet(this);
            }
            return wa;
        }
        public override Sv gZ()
        {
            if (Y == null)
            {
                Y = new ValueCollection(this);
            }
            return Y;
        }
        public override oo HP()
        {
            return new EntrySet(this);
        }
        /// <summary>
        /// Tree node holding key, value, parent and child links and a colour flag. The constructor
        /// points the given children back at this node.
        /// </summary>
        public sealed class pnm : yv
        {
            private object key;
            private object value;
            private pnm parent;
            private pnm left;
            private pnm right;
            private bool red;
            public pnm(object key, object value, pnm parent, pnm left, pnm right, bool red)
            {
                this.key = key;
                this.value = value;
                this.parent = parent;
                this.left = left;
                this.right = right;
                if (left != null)
                {
                    left.parent = this;
                }
                if (right != null)
                {
                    right.parent = this;
                }
                this.red = red;
            }
            [SpecialName]
            public pnm h()
            {
                return parent;
            }
            [SpecialName]
            public void c(pnm node)
            {
                parent = node;
            }
            [SpecialName]
            public pnm d()
            {
                return left;
            }
            /// <summary>
            /// Setting a child through a or b also sets the child's parent link; c only sets this
            /// node's parent and updates no child list.
            /// </summary>
            [SpecialName]
            public void a(pnm node)
            {
                left = node;
                if (node != null)
                {
                    node.c(this);
                }
            }
            [SpecialName]
            public pnm b()
            {
                return right;
            }
            [SpecialName]
            public void b(pnm node)
            {
                right = node;
                if (node != null)
                {
                    node.c(this);
                }
            }
            public object Key
            {
                get
                {
                    return key;
                }
            }
            /// <summary>
            /// Overwrites the key in place; DeleteNode uses it to move a successor's key into a
            /// node that stays in the tree.
            /// </summary>
            [SpecialName]
            public void a(object newKey)
            {
                key = newKey;
            }
            public object Value
            {
                get
                {
                    return value;
                }
            }
            public object Hg(object newValue)
            {
                object previous = value;
                value = newValue;
                return previous;
            }
            [SpecialName]
            public bool i()
            {
                return red;
            }
            [SpecialName]
            public bool c()
            {
                return !red;
            }
            public void w()
            {
                red = true;
            }
            public void K()
            {
                red = false;
            }
            /// <summary>
            /// True only for a node with no parent, meaning the root or a detached node.
            /// </summary>
            [SpecialName]
            public bool a()
            {
                return parent == null;
            }
            [SpecialName]
            public bool e()
            {
                return (left == null) && (right == null);
            }
            public override string ToString()
            {
                return Iv.i(new object[]
                {
                    "[ ",
                    key,
                    " -> ",
                    value,
                    " ]"
                }, 252, 208);
            }
        }
        /// <summary>
        /// Iterates a tree's entries as pnm nodes. The nodes to visit are all collected in the
        /// constructor, so nodes inserted later are not visited.
        /// </summary>
        private sealed class EntryIterator : SI
        {
            private bool removed;
            private pnm current;
            private Sr pending;
            private readonly HBS map;
            internal EntryIterator(HBS owner, pnm root)
            {
                map = owner;
                pending = new Sy();
                Collect(root);
            }
            /// <summary>
            /// In-order walk with an explicit stack: it pushes nodes while going left, and at a
            /// null it pops a node, passes it to pending.o with index 0, and goes right. The loop
            /// ends when the stack is empty and there is no current node.
            /// </summary>
            private void Collect(pnm node)
            {
                Sr stack = new Sy();
                while (true)
                {
                    while (!stack.g)
                    {
                        if (node == null)
                        {
                            node = (pnm) stack.Remove(stack.i - 1);
                            pending.o(0, node);
                            node = HBS.yi(node);
                            continue;
                        }
                        break;
                    }
                    if (node == null)
                    {
                        break;
                    }
                    stack.Add(node);
                    node = HBS.yx(node);
                }
            }
            public bool HasNext
            {
                get
                {
                    return !pending.g;
                }
            }
            /// <summary>
            /// Takes the node at the end of pending, stores it as current for e, and clears the
            /// removed flag. Throws InvalidOperationException when none remain.
            /// </summary>
            public object F()
            {
                if (removed)
                {
                    removed = false;
                }
                if (!HasNext)
                {
                    throw new InvalidOperationException();
                }
                current = (pnm) pending.Remove(pending.i - 1);
                return current;
            }
            /// <summary>
            /// Looks the node up again by key because an earlier removal may have copied this key
            /// into another node. Marks the entry removed so a second call before the next F
            /// throws.
            /// </summary>
            public void e()
            {
                if (removed)
                {
                    throw new InvalidOperationException("Iterator not moved yet or current item already removed");
                }
                map.yt(map.yR(current.Key) ?? current);
                removed = true;
            }
        }
        private sealed class ValueCollection : Sj
        {
            private readonly HBS map;
            public override bool Contains(object value)
            {
                return map.gd(value);
            }
            public override SI g()
            {
                return new ValueCollection.ValueIterator(new EntryIterator(map, map.d));
            }
            public override int Count
            {
                get
                {
                    return map.S;
                }
            }
            internal ValueCollection(HBS owner)
            {
                map = owner;
            }
            private sealed class ValueIterator : Dm
            {
                public ValueIterator(EntryIterator entries) : base (entries)
                {
                }
                public override object F()
                {
                    return ((yv) m.F()).l;
                }
            }
        }
        private sealed class EntrySet : HCk
        {
            private readonly HBS map;
            public override SI g()
            {
                return new HBS.EntryIterator(map, map.d);
            }
            public override int Count
            {
                get
                {
                    return map.S;
                }
            }
            /// <summary>
            /// An entry matches only if its key is found and the values agree: a null value matches
            /// only a null stored value, and other values are passed to HHM.X.
            /// </summary>
            public override bool Contains(object item)
            {
                if (item is yv)
                {
                    yv entry = (yv) item;
                    yv stored = map.yR(entry.O);
                    if (stored != null)
                    {
                        object value = entry.l;
                        object storedValue = stored.l;
                        return ((value == null) ? storedValue == null : HHM.X<object, object>(value, storedValue, 89, 40));
                    }
                }
                return false;
            }
            internal EntrySet(HBS owner)
            {
                map = owner;
            }
        }
        private sealed class KeySet : HCk
        {
            private readonly HBS map;
            public override SI g()
            {
                return new KeySet.KeyIterator(new EntryIterator(map, map.d));
            }
            public override int Count
            {
                get
                {
                    return map.S;
                }
            }
            public override bool Contains(object key)
            {
                return map.gb(key);
            }
            internal KeySet(HBS owner)
            {
                map = owner;
            }
            private sealed class KeyIterator : Dm
            {
                public KeyIterator(EntryIterator entries) : base (entries)
                {
                }
                public override object F()
                {
                    return ((yv) m.F()).O;
                }
            }
        }
    }
}
