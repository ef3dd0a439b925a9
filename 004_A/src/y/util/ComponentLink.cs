/*
 * Links an owner component to a target component, taking its id and name from the owner, and keeps
 * a mark flag plus the list cell recorded through SetCell, which Mark unlinks.
 */
namespace Y.util {
	internal sealed class ComponentLink : TreeElement {
		
		private TreeComponent owner;
		private TreeComponent target;
		/// <summary>
		/// The list cell given by SetCell. Mark unlinks it from its list and then clears it, so
		/// marking twice unlinks it only once.
		/// </summary>
		private BNode cell;
		private bool marked;
		
		internal ComponentLink(TreeComponent owner, TreeComponent target) {
			this.owner = owner;
			this.target = target;
		}
		
		public override string ToString() {
			if (Entry != null) {
				// Owner id, a caret, then the target id, with the entry added when set; owner 3
				// and target 7 give "3^7".
				return GetId() + "^" + target.GetId() + ": " + Entry;
			}
			return GetId() + "^" + target.GetId();
		}
		
		internal override string GetName() { return GetId() + "^" + target.GetId(); }
		
		internal override TreeComponent GetOwner() { return owner; }
		
		internal TreeComponent GetTarget() { return target; }
		
		/// <summary>
		/// Removes this link's entry first, then detaches the target's link; Entry must be non-null
		/// here or the call throws.
		/// </summary>
		internal void Detach() {
			Entry.Remove();
			if (target != null) {
				target.GetLink().Detach();
			}
		}
		
		internal void Mark() {
			marked = true;
			if (cell != null) {
				cell.Remove();
			}
			cell = null;
		}
		
		internal void Unmark() { marked = false; }
		
		internal void SetCell(BNode c) { cell = c; }
		
		internal override int GetId() { return owner.GetId(); }
		
		/// <summary>
		/// Tests the target's level, not the owner's.
		/// </summary>
		internal bool IsTargetLevelBelow(int level) { return target.GetLevel() < level; }
		
		internal bool IsTargetLevel(int level) { return target.GetLevel() == level; }
		
		internal override bool IsMarked() { return marked; }
		
	}

}
