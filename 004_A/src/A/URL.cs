namespace A
{
	
	
	/// <summary>
	/// Represents a node in a hierarchy of layers.
	/// </summary>
	/// <remarks>
	/// Each node holds a reference to its parent node, the list of its
	/// child nodes and its level within the hierarchy.
	/// </remarks>
	internal class URL : CVL
	{
		/// <summary>
		/// Constructor that initializes this with the default properties.
		/// </summary>
		public URL() : this((URL)null) { }

		/// <summary>
		/// Constructor that initializes this with the default properties and the
		/// given <code>parent</code>.
		/// </summary>
		public URL(URL parent) : this(parent, null) { }

		/// <summary>
		/// Constructor that initializes this with the given properties.
		/// </summary>
		/// <param name="parent">The upper layer</param>
		/// <param name="membersList">List of members</param>
		public URL(URL parent, RNM membersList)
		{
			myParent = parent;
			myMembersList = membersList;

			// Level is derived from the parent only here, at construction: a root gets 0 and a
			// child gets its parent's level plus 1, e.g. parent level 2 gives 3.
			if (U())
				myLevel = 0;
			else
				myLevel = myParent.myLevel + 1;
		}

		/// <summary>
		/// Constructor for initialization. Same as above but with given level.
		/// </summary>
		/// <param name="parent">The upper layer</param>
		/// <param name="membersList">List of members</param>
		/// <param name="level">The layer of this URL.</param>
		public URL(URL parent, RNM membersList, int level)
		{
			myParent = parent;
			myMembersList = membersList;
			// The level is stored as given and is not checked against the parent's level.
			myLevel = level;
		}

		/// <summary>
		/// Returns the members of this URL, i.e. the
		/// lower children nodes.
		/// </summary>
		virtual public CB S()
		{
			// An empty list is replaced too, not only a null one, so a list held earlier by a
			// caller is no longer this node's list.
			if (J())
				myMembersList = new RNM();
			return myMembersList.PM();
		}

		/// <summary>
		/// Sets the members of this URL to the given
		/// members.
		/// </summary>
		/// <param name="lowerChildList"></param>
		virtual public void M(RNM lowerChildList)
		{
			// Null is allowed; J() treats it as empty.
			myMembersList = lowerChildList;
		}

		/// <summary>
		/// Returns the hierarchy level which means the layer.
		/// </summary>
		virtual public int Z()
		{
			return myLevel;
		}

		/// <summary>
		/// Sets the hierarchy level to the given value.
		/// </summary>
		/// <param name="i">The layer of this URL.</param>
		virtual public void M(int i)
		{
			myLevel = i;
		}

		/// <summary>
		/// Returns the parent class, i.e. the upper node
		/// to which this object belongs to.
		/// </summary>
		virtual public CVL T()
		{
			return myParent;
		}

		/// <summary>
		/// Sets the parent class to the given one.
		/// </summary>
		/// <param name="parentList">The upper layer</param>
		virtual public void L(URL parentList)
		{
			// Only the reference changes; the level and both members lists stay as they were.
			myParent = parentList;
		}
		
		/// <summary>
		/// Returns true if this URL is empty, i.e. there
		/// are no nodes in the lower layer that this URL
		/// points to.
		/// </summary>
		virtual public bool J()
		{
			//already initialized?
			if (myMembersList == null) return true;

			if (myMembersList.Count == 0) return true;
			return false;
		}

		/// <summary>
		/// Returns true if this list has no parent, i.e. if this
		/// is the top node.
		/// </summary>
		virtual public bool U() 
		{ 
			if (myParent == null) return true;
			return false;
		}

		/// <summary>
		/// Adds the given list to the using members.
		/// </summary>
		/// <param name="member"></param>
		virtual public void M(URL member)
		{
			if(myMembersList == null) 
				myMembersList = new RNM();
			
			myMembersList.I(member);
		}
		
		/// <summary>
		/// Removes this URL from the list containing this URL.
		/// </summary>
		virtual public void L()
		{
			if (!U())
			{
				URL parent = (URL)T();
				// The cast always holds because myParent is typed URL. The parent's list is
				// assumed non-null. myParent stays set, so U() still returns false afterwards.
				parent.myMembersList.Remove(this);
			}
		}

		/** parent of this list (null, if none) */		
		protected URL myParent;
		
		/** the members of this list */ 
		protected RNM myMembersList;

		/** level of this list, i.e. how many parents are
			between this URL and the top-level URL	 */
		protected int myLevel;
	}
}
