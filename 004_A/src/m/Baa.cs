using System;

namespace M {
/// <summary>
/// A node in a balanced binary search tree. Holds a data item, a link
/// to its parent, links to its left and right subtree and a balance factor.
/// </summary> 
sealed class Baa {
  // parent node, or null if this node is the root.
  internal M.Baa l;
  // Left subtree containing objects less than p,
  // null if there are none
  internal M.Baa bvc;
  // Right subtree containing objects greater than p,
  // null if there are none
  internal M.Baa bvd;
  // Data item attached to this node
  internal object p;
  // Balance factor: height of the right subtree minus height of the left subtree
  internal sbyte x;
  
  // Constructor.
  // @param data data item attached to this node
  public Baa(Object data) {
    this.p = data;
  }

  // Set the left pointer and make this node the parent of the child.
  // @param child node in the left subtree, or null to remove
  internal void m(M.Baa child) {
    // Keeps the child's parent link in step with this node, so rotations can relink subtrees with
    // one call. A null child clears the slot only.
    this.bvc = child;
    if (child != null) {
      child.l = this;
    }
  }
  
  // Set the right pointer and make this node the parent of the child.
  // @param child node in the right subtree, or null to remove
  internal void S(M.Baa child) {
    // Same contract as m, for the right side.
    this.bvd = child;
    if (child != null) {
      child.l = this;
    }
  }
  
  // Returns the left child.
  public M.Baa Y() {
    return bvc;
  }
  
  // Returns the right child.
  public M.Baa h() {
    return bvd;
  }
  
  public override String ToString() {
    // Shows the data item and the balance factor, for example "A / -1" for a left-heavy node.
    return Bay.f<object>(p, 379, 313) + " / " + x;
  }
} // Baa
} // namespace M
