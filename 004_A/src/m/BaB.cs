using System;
using System.Collections;

namespace M {
/// <summary>
/// A binary search tree that keeps itself balanced in the AVL sense:
/// the heights of the left and right subtree of every node differ
/// at most by one.
/// </summary>
sealed class BaB : M.zz {
  
  // Constructor.
  // @param comparer Comparer to use
  public BaB(System.Collections.IComparer comparer)
  : base(comparer) {
  }
  
  // Checks the balance and the order of the whole tree.
  internal void O() {
    // The checks run only when b() is false. U checks the height balance and XP checks the order,
    // both from the root g.
    if (!b()) {
      this.U(g);
      this.XP(g);
    }
  }
  
  // Recursively walks the subtree and checks that every data item
  // is contained in the tree.
  // @param node root node
  // @exception Exception
  internal void G(M.Baa node) {
    if (node != null) {
      // Each item must be found again by a lookup from the root. A node that is in the wrong place
      // but locally ordered fails here.
      if (!base.XP(node.p)) {
        throw new Exception(zx.R<object, object>("Internal error: containment trouble", node.p, '£', 'Ò'));
      }
      this.G(node.bvc);
      this.G(node.bvd);
    }
  }
  
  // Recursively do a walk down both spines checking to see if either child
  // is out of order with the parent.
  // @param node root node
  // @exception InvalidOperationException
  internal void XP(M.Baa node) {
    if (node != null) {
      // Only the direct children are compared with their parent. Equal keys count as out of order,
      // because the tree never holds duplicates.
      if (node.bvc != null && this.Fc(node.bvc.p, node.p) >= 0 || node.bvd != null && this.Fc(node.bvd.p, node.p) <= 0) {
        throw new InvalidOperationException("Internal error: compare values trouble");
      }
      this.XP(node.bvc);
      this.XP(node.bvd);
    }
  }
  
  // Write out diagnostic info about uplinks
  // @param node start node
  internal void K(M.Baa node) {
    if (node.l != null) {
      if (node.l.bvc == node) {
        GM.gT.H<System.IO.TextWriter, String>(BaM.e('Č', 345), zx.R<object, object>("left up ", node.l, 'Ȝ', 'ɭ'), 864, 836);
      } else {
        BaM.e('\u001E', 75).WriteLine("right up " + node.l);
      }
      this.K(node.l);
    }
  }
  
  // Write out diagnostic info about downlinks in a nice-ish format.
  // @param node start node
  // @param prefix prefix to put before this nodes data
  internal void Fc(M.Baa node, String prefix) {
    if (node != null) {
      // The root has no parent, so it has no [l] or [r] marker. Each level is indented one more
      // space.
      if (node == g) {
        BaM.e('ν', 1000).WriteLine(zx.R<object, object>(prefix, node, 'H', '9'));
      } else {
        System.IO.TextWriter writer = BaM.e('Ʉ', 529);
        String side = node.l.bvc == node ? "[l] " : "[r] ";
        writer.WriteLine(prefix + side + node);
      }
      this.Fc(node.bvc, BrH.Wsc.w<String, String>(prefix, " ", 16, 66));
      this.Fc(node.bvd, BrH.Wsc.w<String, String>(prefix, " ", 589, 543));
    }
  }
  
  // Compute the depth of this subtree. Check for height balance
  // of each subtree node.
  // @param node subtree node
  // @return depth of the subtree, 1 for a leaf
  // @exception Exception if imbalanced
  internal int U(M.Baa node) {
    int leftDepth = 0;
    int rightDepth = 0;
    // A node with two children has a balance equal to its right depth minus its left depth. Its
    // own depth is the larger of the two plus one.
    if (node.bvc != null && node.bvd != null) {
      leftDepth = this.U(node.bvc);
      rightDepth = this.U(node.bvd);
      if (rightDepth - leftDepth != node.x) {
        object[] parts = new object[4];
        parts[0] = "Internal error: balance trouble ";
        parts[1] = leftDepth;
        parts[2] = " ";
        parts[3] = rightDepth;
        throw new Exception(pI.W(parts, '͂', 816));
      }
      return pC.Wuf.b(leftDepth, rightDepth, 392, 'ǉ') + 1;
    }
    // With one child, that child must be a leaf (depth 1) and the balance must lean toward it.
    // Otherwise the heights would differ by 2.
    if (node.bvc != null) {
      leftDepth = this.U(node.bvc);
      if (leftDepth > 1 || node.x != -1) {
        throw new Exception("Internal error: balance trouble");
      }
      return leftDepth + 1;
    }
    if (node.bvd != null) {
      rightDepth = this.U(node.bvd);
      if (rightDepth > 1 || node.x != 1) {
        throw new Exception("Internal error: balance trouble");
      }
      return rightDepth + 1;
    }
    if (node.x != 0) {
      throw new Exception("Internal error: balance trouble");
    }
    return 1;
  }
  
  // Inserts the item, or replaces an equal item that is already contained.
  public override void XE(Object item) {
    // nearest parent
    M.Baa parent = null;
    // iteration node
    M.Baa current = this.g;
    while (current != null) {
      parent = current;
      // The walk records the last visited node in parent, which is where a new leaf gets attached.
      if (this.Fc(item, current.p) < 0) {
        current = current.bvc;
      } else if (this.Fc(item, current.p) > 0) {
        current = current.bvd;
      } else {
        // already inserted
        current.p = item;
        return;
      }
    }
    if (parent != null) {
      current = new M.Baa(item);
      if (this.Fc(item, parent.p) < 0) {
        // insert newly created node to left of parent
        parent.m(current);
        // A new leaf on the side opposite to the parent's lean leaves the height unchanged, so no
        // walk upward is needed.
        if (parent.x == 1) {
          // parent was right heavy, so now it's balanced
          parent.x = 0;
        } else {
          parent.x = -1;
          // The parent's subtree became one level taller, so the change must propagate toward the
          // root.
          this.R(parent);
        }
      } else {
        // insert newly created node to right of parent
        parent.S(current);
        if (parent.x == -1) {
          // parent was left heavy, so now it's balanced
          parent.x = 0;
        } else {
          parent.x = 1;
          this.R(parent);
        }
      }
    } else {
      // inserting into an empty tree
      this.g = new M.Baa(item);
    }
    // Only new nodes reach this line, because a replacement returns early.
    this.bvb++;
  }
  
  // Walk up from a node whose subtree grew after an insert and
  // fix any imbalances found.
  // @param node last subtree node
  internal void R(M.Baa node) {
    if (node.l != null) {
      M.Baa parent = node.l;
      if (parent.bvc == node) {
        // A left subtree that grew: a balanced parent now leans left and grows too, so the walk
        // continues. A right-leaning parent becomes balanced and the walk stops. A left-leaning
        // parent needs a rotation.
        switch (parent.x) {
          case 0:
            parent.x = -1;
            this.R(parent);
            break;
          case 1:
            parent.x = 0;
            break;
          case -1:
            switch (node.x) {
              case -1:
                this.Q(parent);
                parent.x = 0;
                parent.bvd.x = 0;
                break;
              case 1: {
                // The grandchild's balance is read before the rotation moves it. It decides the
                // new balances of the two sides.
                int balance = parent.bvc.bvd.x;
                // After a rotation on insert the subtree is back at its old height, so the walk
                // ends here.
                this.Z(parent);
                parent.x = 0;
                switch (balance) {
                  case -1:
                    parent.bvc.x = 0;
                    parent.bvd.x = 1;
                    break;
                  case 0:
                    parent.bvc.x = 0;
                    parent.bvd.x = 0;
                    break;
                  case 1:
                    parent.bvc.x = -1;
                    parent.bvd.x = 0;
                    break;
                }
                break;
              }
            }
            break;
        }
      } else if (parent.bvd == node) {
        switch (parent.x) {
          case 0:
            parent.x = 1;
            this.R(parent);
            break;
          case -1:
            parent.x = 0;
            break;
          case 1:
            switch (node.x) {
              case 1:
                this.p(parent);
                parent.x = 0;
                parent.bvc.x = 0;
                break;
              case -1: {
                // Read before Xk rearranges the nodes, for the same reason as in the left case.
                int balance = parent.bvd.bvc.x;
                this.Xk(parent);
                parent.x = 0;
                switch (balance) {
                  case 0:
                    parent.bvd.x = 0;
                    parent.bvc.x = 0;
                    break;
                  case 1:
                    parent.bvd.x = 0;
                    parent.bvc.x = -1;
                    break;
                  case -1:
                    parent.bvd.x = 1;
                    parent.bvc.x = 0;
                    break;
                }
                break;
              }
            }
            break;
        }
      }
    }
  }
  
  // Removes the item.
  public override void XX(Object item) {
    M.Baa node = this.Xk(item);
    if (node != null) {
      this.O(node);
      this.bvb--;
    }
  }
  
  // Do the node removal, rebalance if needed.
  // @param node node to delete
  internal void O(M.Baa node) {
    // The parent is captured before any relinking, because the leaf case needs it.
    M.Baa parent = node.l;
    // removal cases
    if (node.bvc != null && node.bvd != null) {
      // two children case
      M.Baa replacement = base.G(node.bvd);
      zz.W(node, replacement);
      this.O(replacement);
    } else if (node.bvc != null) {
      // one child to the left case
      node.p = node.bvc.p;
      node.bvc = node.bvd = null;
      node.x = 0;
      this.V(node);
    } else if (node.bvd != null) {
      // one child to the right case
      node.p = node.bvd.p;
      node.bvc = node.bvd = null;
      node.x = 0;
      this.V(node);
    } else if (parent != null) {
      // no children case
      node.p = null;
      // The walk upward runs before the leaf is unlinked, because V needs node.l and the child
      // slot to tell the side.
      this.V(node);
      if (node.l.bvc != node) {
        node.l.bvd = null;
      } else {
        node.l.bvc = null;
      }
    } else {
      // removing the only node
      node.p = null;
      this.g = null;
    }
  }
  
  // Walk up from a node whose subtree got lower after a delete
  // and fix any imbalances found.
  // @param node node to walk up from
  internal void V(M.Baa node) {
    if (node.l != null) {
      M.Baa parent = node.l;
      if (parent.bvc == node) {
        // A shorter left side: a left-leaning parent becomes balanced and also shrinks, so the
        // walk continues. A balanced parent only leans right and the height is kept.
        switch (parent.x) {
          case -1:
            parent.x = 0;
            this.V(parent);
            break;
          case 0:
            parent.x = 1;
            break;
          case 1:
            switch (parent.bvd.x) {
              case -1: {
                int balance = parent.bvd.bvc.x;
                this.Xk(parent);
                parent.x = 0;
                switch (balance) {
                  case -1:
                    parent.bvc.x = 0;
                    parent.bvd.x = 1;
                    break;
                  case 0:
                    parent.bvd.x = 0;
                    break;
                  case 1:
                    parent.bvc.x = -1;
                    parent.bvd.x = 0;
                    break;
                }
                this.V(parent);
                break;
              }
              // A balanced right child means the single rotation keeps the subtree height, so the
              // walk stops. The other cases lower it by one and continue upward.
              case 0:
                this.p(parent);
                parent.x = -1;
                parent.bvc.x = 1;
                break;
              case 1:
                this.p(parent);
                parent.x = 0;
                parent.bvc.x = 0;
                this.V(parent);
                break;
            }
            break;
        }
      } else if (parent.bvd == node) {
        switch (parent.x) {
          case -1:
            switch (parent.bvc.x) {
              case -1:
                this.Q(parent);
                parent.x = 0;
                parent.bvd.x = 0;
                this.V(parent);
                break;
              case 0:
                this.Q(parent);
                parent.x = 1;
                parent.bvd.x = -1;
                break;
              case 1: {
                int balance = parent.bvc.bvd.x;
                this.Z(parent);
                parent.x = 0;
                switch (balance) {
                  case -1:
                    parent.bvd.x = 1;
                    parent.bvc.x = 0;
                    break;
                  case 0:
                    parent.bvc.x = 0;
                    break;
                  case 1:
                    parent.bvd.x = 0;
                    parent.bvc.x = -1;
                    break;
                }
                this.V(parent);
                break;
              }
            }
            break;
          case 0:
            parent.x = -1;
            break;
          case 1:
            parent.x = 0;
            this.V(parent);
            break;
        }
      }
    }
  }
  
  // Rotate left (ccw) around node; the right child moves up.
  // @param root root node
  internal void p(M.Baa root) {
    // The root node object stays at the top and the child is reused as its left child. The
    // parent's link to this subtree therefore never changes.
    M.Baa child = root.bvd;
    root.S(child.bvd);
    child.S(child.bvc);
    child.m(root.bvc);
    root.m(child);
    zz.W(root, child);
  }
  
  // Rotate right (cw) around node; the left child moves up.
  // @param root root node
  internal void Q(M.Baa root) {
    // Mirror of p. The root node stays in place and the old left child becomes its right child.
    M.Baa child = root.bvc;
    root.m(child.bvc);
    child.m(child.bvd);
    child.S(root.bvd);
    root.S(child);
    zz.W(root, child);
  }
  
  // Double rotation around node, because the right subtree is
  // heavy on its left side.
  // @param root root node
  internal void Xk(M.Baa root) {
    // The grandchild node is reused as the new left child of root. Root keeps its identity as in
    // the single rotations.
    M.Baa child = root.bvd;
    M.Baa grandChild = child.bvc;
    child.m(grandChild.bvd);
    grandChild.S(grandChild.bvc);
    grandChild.m(root.bvc);
    root.m(grandChild);
    zz.W(root, grandChild);
  }
  
  // Double rotation around node, because the left subtree is
  // heavy on its right side.
  // @param root root node
  internal void Z(M.Baa root) {
    M.Baa child = root.bvc;
    M.Baa grandChild = child.bvd;
    child.S(grandChild.bvc);
    grandChild.m(grandChild.bvd);
    grandChild.S(root.bvd);
    root.S(grandChild);
    zz.W(root, grandChild);
  }
} // BaB
} // namespace M
