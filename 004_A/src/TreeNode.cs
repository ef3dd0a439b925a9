/// <summary>
/// A node of a binary tree that holds a value and a level.
/// </summary>
internal class TreeNode {
	internal TreeNode Parent;

	internal TreeNode Left;

	internal TreeNode Right;

	internal object Value;

	/// <summary>
	/// Signed byte: levels range from -128 to 127.
	/// </summary>
	internal sbyte Level;

	/// <summary>Creates a new node with the given data.</summary>
	/// <param name="data">the underlying data of this node.</param>
	public TreeNode(object data) {
		Value = data;
	}

	/// <summary>Sets the left child node.</summary>
	internal virtual void SetLeft(TreeNode node) {
		// The parent link is set only on the new child; the old child keeps its Parent.
		Left = node;
		if (node != null) {
			node.Parent = this;
		}
	}

	/// <summary>Sets the right child node.</summary>
	internal virtual void SetRight(TreeNode node) {
		Right = node;
		if (node != null) {
			node.Parent = this;
		}
	}

	/// <summary>Returns the left child node.</summary>
	/// <returns>the left child node.</returns>
	public virtual TreeNode GetLeft() {
		return Left;
	}

	/// <summary>Returns the right child node.</summary>
	/// <returns>the right child node.</returns>
	public virtual TreeNode GetRight() {
		return Right;
	}

	public override string ToString() {
		return Value.ToString() + " / " + Level;
	}
}
