/*
 * Keeps keys in an AVL-balanced binary search tree on top of the base class's root, count and
 * comparer, with self-checks and console dumps. insert walks down from m_root, hangs a new leaf
 * and calls adjustBalInsert to climb toward the root; remove finds the node, and removeNode
 * reduces it to a leaf case before adjustBalRemove climbs. m_balance is right height minus left
 * height and stays in -1..1. Every rotation swaps keys instead of relinking the subtree's top
 * node, so that node keeps its place under its parent. Balance fields stay with the node objects,
 * so they are rewritten after each rotation.
 */
using System;
using System.Collections;
using System.IO;

namespace K
{
    using String = System.String;

	internal sealed class eIB : eII
	{
		public eIB(IComparer comparer)
			: base(comparer)
		{
		}

		/// <summary>
		/// Skips an empty tree because checkAVLDepth reads its argument's children without a null
		/// test.
		/// </summary>
		internal void checkTree()
		{
			if (Empty)
				return ;
			checkAVLDepth(m_root);
			checkCompare(m_root);
		}

		/// <summary>
		/// Throws unless search from the root finds every key under n, which catches a node lying
		/// on the wrong side of some ancestor.
		/// </summary>
		internal void check(eIe n)
		{
			if (n == null)
				return ;
            if (!search(n.m_key))
                throw new Exception("Internal error: containment trouble" + n.m_key);
			check(n.m_left);
			check(n.m_right);
		}

		/// <summary>
		/// Only each node and its direct children are compared, and equal keys fail too; deeper
		/// ordering is left to check.
		/// </summary>
		internal void checkCompare(eIe n)
		{
			if (n == null)
				return ;
			if (n.m_left != null && Compare(n.m_left.m_key, n.m_key) >= 0)
				throw new InvalidOperationException("Internal error: compare values trouble");
            if (n.m_right != null && Compare(n.m_right.m_key, n.m_key) <= 0)
				throw new InvalidOperationException("Internal error: compare values trouble");
			checkCompare(n.m_left);
			checkCompare(n.m_right);
		}

		internal void showRight(eIe n)
		{
            if (n.Parent == null)
                return ;
            if (n.Parent.m_left == n)
                Console.Out.WriteLine("left up " + n.Parent);
            else
                Console.Out.WriteLine("right up " + n.Parent);
			showRight(n.Parent);
		}

		/// <summary>
		/// Preorder dump with one more space of indent per level; each non-root line is tagged by
		/// its side of the parent.
		/// </summary>
		internal void showTree(eIe n, String spaces)
		{
			if (n != null)
			{
                if (n == m_root)
                    Console.Out.WriteLine(spaces + n);
                else
                {
                    TextWriter str = Console.Out;
                    String prefix = spaces;
                    String info = (n.Parent.m_left == n) ? "[l] " : "[r] ";
                    str.WriteLine(prefix + info + n);
                }
                showTree(n.m_left, spaces + " ");
                showTree(n.m_right, spaces + " ");
			}
		}

		/// <summary>
		/// Returns subtree height with a leaf counted as 1, and throws when m_balance is not right
		/// height minus left height. A one-child node must have a leaf child and lean toward it; a
		/// lone child of height 2 would mean a balance of 2 or -2.
		/// </summary>
		internal int checkAVLDepth(eIe n)
		{
			int nodesl = 0, nodesr = 0;
			if (n.m_left != null && n.m_right != null)
			{
				nodesl = checkAVLDepth(n.m_left);
				nodesr = checkAVLDepth(n.m_right);
				if (nodesr - nodesl != n.m_balance)
					throw new Exception("Internal error: balance trouble " + nodesl + " " + nodesr);
				return eIC.max(nodesl, nodesr) + 1;
			}
			if (n.m_left != null)
			{
				nodesl = checkAVLDepth(n.m_left);
				if (nodesl > 1 || n.m_balance != - 1)
					throw new Exception("Internal error: balance trouble");
				return nodesl + 1;
			}
			if (n.m_right != null)
			{
				nodesr = checkAVLDepth(n.m_right);
				if (nodesr > 1 || n.m_balance != 1)
					throw new Exception("Internal error: balance trouble");
				return nodesr + 1;
			}
			if (n.m_balance != 0)
				throw new Exception("Internal error: balance trouble");
			return 1;
		}


		/// <summary>
		/// A key that compares equal replaces the stored object and returns early, so m_count is
		/// not raised.
		/// </summary>
		public override void insert(Object key)
		{
			eIe n1 = null, n2 = m_root;
			if (n2 == null)
			{
				m_root = new eIe(key);
			}
			else
			{
				while (n2 != null)
				{
					n1 = n2;
					if (Compare(key, n2.m_key) < 0)
						n2 = n2.m_left;
                    else if (Compare(key, n2.m_key) > 0)
                        n2 = n2.m_right;
                    else
                    {
                        n2.m_key = key;
                        return;
                    }
				}
				n2 = new eIe(key);
				// If n1 leaned away, the new leaf fills its short side and no height changes.
				// Otherwise n1 was a leaf, its height grew by one, and adjustBalInsert carries
				// that upward.
				if (Compare(key, n1.m_key) < 0)
				{
					n1.setLeft(n2);
					if (n1.m_balance == 1)
						n1.m_balance = 0;
					else
					{
						n1.m_balance = - 1;
						adjustBalInsert(n1);
					}
				}
				else
				{
					n1.setRight(n2);
					if (n1.m_balance == - 1)
						n1.m_balance = 0;
					else
					{
						n1.m_balance = 1;
						adjustBalInsert(n1);
					}
				}
			}
			m_count++;
		}

		/// <summary>
		/// n's subtree just grew by one. A parent leaning away becomes 0 and the climb stops. A
		/// balanced parent now leans toward n and the climb continues. A parent already leaning
		/// toward n would reach 2 or -2, so it is rotated, which restores its old height and ends
		/// the climb.
		/// </summary>
		internal void adjustBalInsert(eIe n)
		{
            if (n.Parent == null)
                return ;
            eIe parent = n.Parent;
            if (parent.m_left == n)
            {
                switch (parent.m_balance)
                {
                    case 1:
                        parent.m_balance = 0;
                        break;

                    case 0:
                        parent.m_balance = -1;
                        adjustBalInsert(parent);
                        break;

                    case -1:
                        if (n.m_balance == -1)
                        {
                            LL_rotation(parent);
                            parent.m_balance = 0;
                            parent.m_right.m_balance = 0;
                        }
                        else if (n.m_balance == 1)
                        {
                            // Read before rotating, because afterward this node object sits at
                            // parent's right holding parent's old key. Its lean picks the short
                            // side; for example, -1 gives the left result 0 and the right result
                            // 1.
                            sbyte ibalance = parent.m_left.m_right.m_balance;
                            LR_rotation(parent);
                            parent.m_balance = 0;
                            switch (ibalance)
                            {
                                case -1:
                                    parent.m_left.m_balance = 0;
                                    parent.m_right.m_balance = 1;
                                    break;

                                case 0:
                                    parent.m_left.m_balance = 0;
                                    parent.m_right.m_balance = 0;
                                    break;

                                case 1:
                                    parent.m_left.m_balance = -1;
                                    parent.m_right.m_balance = 0;
                                    break;
                            }
                        }
                        break;
                }
            }
            else if (parent.m_right == n)
            {
                switch (parent.m_balance)
                {
                    case -1:
                        parent.m_balance = 0;
                        break;

                    case 0:
                        parent.m_balance = 1;
                        adjustBalInsert(parent);
                        break;

                    case 1:
                        if (n.m_balance == 1)
                        {
                            RR_rotation(parent);
                            parent.m_balance = 0;
                            parent.m_left.m_balance = 0;
                        }
                        else if (n.m_balance == -1)
                        {
                            // Mirror case: an inner lean of 1 leaves the left result at -1, and a
                            // lean of -1 leaves the right result at 1.
                            sbyte ibalance = parent.m_right.m_left.m_balance;
                            RL_rotation(parent);
                            parent.m_balance = 0;
                            switch (ibalance)
                            {
                                case 0:
                                    parent.m_right.m_balance = 0;
                                    parent.m_left.m_balance = 0;
                                    break;

                                case 1:
                                    parent.m_right.m_balance = 0;
                                    parent.m_left.m_balance = -1;
                                    break;

                                case -1:
                                    parent.m_right.m_balance = 1;
                                    parent.m_left.m_balance = 0;
                                    break;
                            }
                        }
                        break;
                }
            }
		}

		/// <summary>
		/// Right rotation done by moving keys: n takes its left child's key and keeps the old
		/// left-left subtree. The old left child object moves to n's right with n's old key, over
		/// the old left-right and right subtrees. n's own parent link never changes.
		/// </summary>
		internal void LL_rotation(eIe n)
		{
			eIe n2 = n.m_left;
			n.setLeft(n2.m_left);
			n2.setLeft(n2.m_right);
			n2.setRight(n.m_right);
			n.setRight(n2);
			eII.swap(n, n2);
		}

		internal void RR_rotation(eIe n)
		{
			eIe n2 = n.m_right;
			n.setRight(n2.m_right);
			n2.setRight(n2.m_left);
			n2.setLeft(n.m_left);
			n.setLeft(n2);
			eII.swap(n, n2);
		}

		/// <summary>
		/// Double rotation: the grandchild's key rises into n, and the grandchild object moves to
		/// n's right with n's old key, over its own old right subtree and n's old right subtree. n2
		/// keeps its place and takes the grandchild's old left subtree.
		/// </summary>
		internal void LR_rotation(eIe n)
		{
			eIe n2 = n.m_left;
            eIe n3 = n2.m_right;
            n2.setRight(n3.m_left);
            n3.setLeft(n3.m_right);
            n3.setRight(n.m_right);
            n.setRight(n3);
            eII.swap(n, n3);
		}

		internal void RL_rotation(eIe n)
		{
			eIe n2 = n.m_right;
			eIe n3 = n2.m_left;
			n2.setLeft(n3.m_right);
            n3.setRight(n3.m_left);
            n3.setLeft(n.m_left);
            n.setLeft(n3);
            eII.swap(n, n3);
		}

		public override void remove(Object key)
		{
			eIe n = findNode(key);
			if (n != null)
			{
				removeNode(n);
				m_count--;
			}
		}

		/// <summary>
		/// With two children, the key swaps with the right subtree's minimum, and that node is
		/// removed instead. With one child, the AVL rule makes that child a leaf, so its key is
		/// copied up and n becomes the leaf that lost height.
		/// </summary>
		internal void removeNode(eIe n)
		{
			eIe n2 = n.Parent;
			if (n.m_left != null && n.m_right != null)
			{
                eIe n3 = minNode(n.m_right);
                eII.swap(n, n3);
                removeNode(n3);
			}
			else if (n.m_left != null || n.m_right != null)
			{
                if (n.m_left == null)
                    n.m_key = n.m_right.m_key;
                else
                    n.m_key = n.m_left.m_key;
                n.m_left = n.m_right = null;
                n.m_balance = 0;
                adjustBalRemove(n);
            }
            else if (n2 == null)
            {
                m_root = null;
            }
            else
            {
                // Rebalance while n is still linked so its side is known; n.Parent is read again
                // afterward, since a rotation at the parent can move n under another node.
                adjustBalRemove(n);
                if (n.Parent.m_left == n)
                    n.Parent.m_left = null;
                else
                    n.Parent.m_right = null;
            }
		}

		/// <summary>
		/// n's side has lost, or is about to lose, one level. A parent leaning toward n becomes 0
		/// and has shrunk, so the climb goes on. A balanced parent now leans away and keeps its
		/// height, so the climb stops. A parent leaning away reaches 2 or -2 and is rotated
		/// according to its other child's lean.
		/// </summary>
		internal void adjustBalRemove(eIe n)
		{
            if (n.Parent == null)
                return ;
            eIe parent = n.Parent;
            if (parent.m_left == n)
            {
                switch (parent.m_balance)
                {
                    case - 1:
                        parent.m_balance = 0;
                        adjustBalRemove(parent);
                        break;

                    case 0:
                        parent.m_balance = 1;
                        break;

                    case 1:
                        // A sibling balance of 0 needs one rotation that keeps the height, which
                        // ends the climb; -1 and 1 shorten the subtree, so the climb continues
                        // from parent.
                        switch (parent.m_right.m_balance)
                        {
                            case - 1:
                                sbyte balance = parent.m_right.m_left.m_balance;
                                RL_rotation(parent);
                                parent.m_balance = 0;
                                switch (balance)
                                {
                                    case - 1:
                                        parent.m_left.m_balance = 0;
                                        parent.m_right.m_balance = 1;
                                        break;

                                    case 0:
                                        // Only the right result is set: the left result is the
                                        // moved inner node, whose balance field was already that
                                        // 0.
                                        parent.m_right.m_balance = 0;
                                        break;

                                    case 1:
                                        parent.m_left.m_balance = -1;
                                        parent.m_right.m_balance = 0;
                                        break;
                                }
                                adjustBalRemove(parent);
                                break;

                            case 0:
                                RR_rotation(parent);
                                parent.m_balance = -1;
                                parent.m_left.m_balance = 1;
                                break;

                            case 1:
                                RR_rotation(parent);
                                parent.m_balance = 0;
                                parent.m_left.m_balance = 0;
                                adjustBalRemove(parent);
                                break;
                        }
                        break;
                }
            }
            else if (parent.m_right == n)
            {
                switch (parent.m_balance)
                {
                    case 1:
                        parent.m_balance = 0;
                        adjustBalRemove(parent);
                        break;

                    case 0:
                        parent.m_balance = -1;
                        break;

                    case - 1:
                        switch (parent.m_left.m_balance)
                        {
                            case - 1:
                                LL_rotation(parent);
                                parent.m_balance = 0;
                                parent.m_right.m_balance = 0;
                                adjustBalRemove(parent);
                                break;

                            case 0:
                                LL_rotation(parent);
                                parent.m_balance = 1;
                                parent.m_right.m_balance = -1;
                                break;

                            case 1:
                                sbyte balance = parent.m_left.m_right.m_balance;
                                LR_rotation(parent);
                                parent.m_balance = 0;
                                switch (balance)
                                {
                                    case - 1:
                                        parent.m_right.m_balance = 1;
                                        parent.m_left.m_balance = 0;
                                        break;

                                    case 0:
                                        // The right result is the moved inner node, whose balance
                                        // was already 0.
                                        parent.m_left.m_balance = 0;
                                        break;

                                    case 1:
                                        parent.m_right.m_balance = 0;
                                        parent.m_left.m_balance = -1;
                                        break;
                                }
                                adjustBalRemove(parent);
                                break;
                        }
                        break;
                }
            }
		}
	}
}
