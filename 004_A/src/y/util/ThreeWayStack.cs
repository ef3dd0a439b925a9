/*
 * Implements circular doubly linked lists of ComponentLink cells with a sentinel head that points
 * to itself when the list is empty. BNode does the pointer splicing. ListOfBNodes adds elements at
 * either end, splices in whole lists, reverses in place, and throws when popping from an empty
 * list. AddFirst and AddLast return the new cell, so a caller can later unlink that cell directly
 * with Remove.
 */
using System;

namespace Y.util {

	internal sealed class BNode {
		internal ComponentLink elem;	 
		internal BNode prev;
		internal BNode next;	 
		
		internal BNode(ComponentLink e, BNode n, BNode p) { 
			elem = e; prev=p; next=n; 
		}
	
		internal ComponentLink GetElement() { return elem; }

		internal void SetNext(BNode n) { next = n; }

		internal void SetPrev(BNode p) { prev = p; }

		internal BNode GetNext() { return next; }

		internal BNode GetPrev() { return prev; }
						
		/// <summary>
		/// Joins this cell's neighbours. Both must be non-null, which holds for every cell inside a
		/// sentinel list.
		/// </summary>
		internal void Remove() { 
			next.SetPrev(prev);
			prev.SetNext(next);
		}					

		internal void Add(BNode m) {
			m.SetNext(next); 
			m.SetPrev(this); 
			next.SetPrev(m);
			this.SetNext(m); 
		}
		
		/// <summary>
		/// Moves all of l's cells in after this cell without copying them. l's head keeps its old
		/// pointers into the moved cells, so l no longer describes a valid list.
		/// </summary>
		internal void MoveDLL(ListOfBNodes l) {
			if (!l.IsEmpty()) {
				next.SetPrev(l.LastCell()); l.LastCell().SetNext(next); 
				this.SetNext(l.FirstCell()); l.FirstCell().SetPrev(this); 
				}
		}
		
		internal BNode AddElement(ComponentLink e) {
			// Inserts e right after this cell. After the head, that is the front of the list;
			// after the last cell, it is the back.
			BNode m = new BNode(e, next, this);
			next.SetPrev(m);
			this.SetNext(m);
			return m;
		}
		
	}

	internal sealed class ListOfBNodes {
		
		internal BNode head;
		
		internal ListOfBNodes() {
			head = new BNode(null, null, null);
			head.SetNext(head);
			head.SetPrev(head);
		}
		
		internal bool IsEmpty() { return head.GetNext() == head; }
		
		public Cursor GetCursor() { return new ListCursor(this); }
		
		internal BNode AddLast(ComponentLink e) { return head.prev.AddElement(e); }
		
		internal void AddLastCell(BNode n) { head.prev.Add(n); }
		
		internal BNode AddFirst(ComponentLink e) { return head.AddElement(e); }
		
		internal void AddFirstCell(BNode n) { head.Add(n); }
		
		internal void AppendList(ListOfBNodes l) { LastCell().MoveDLL(l); }
		
		internal void PrependList(ListOfBNodes l) { head.MoveDLL(l); }
		
		/// <summary>
		/// Reverses l in place before splicing, so appending [x,y] to [a] gives [a,y,x].
		/// </summary>
		internal void AppendReversed(ListOfBNodes l) {
			l.Reverse();
			AppendList(l);
		}
		
		internal void PrependReversed(ListOfBNodes l) {
			l.Reverse();
			PrependList(l);
		}
		
		internal BNode FirstCell() { return head.next; }
		
		internal BNode LastCell() { return head.prev; }
		
		internal ComponentLink PopFirst() {
			BNode n = head.next;
			if (n != head) {
				ComponentLink e = n.GetElement();
				n.Remove();
				return e;
			}
			throw new Exception("List is empty! Cannot remove any elements!");
		}
		
		internal ComponentLink PopLast() {
			BNode n = head.prev;
			if (n != head) {
				ComponentLink e = n.GetElement();
				n.Remove();
				return e;
			}
			throw new Exception("List is empty! Cannot remove any elements!");
		}
		
		/// <summary>
		/// On an empty list this returns the head's null element instead of throwing.
		/// </summary>
		internal ComponentLink First() { return head.next.GetElement(); }
		
		internal ComponentLink Last() { return head.prev.GetElement(); }
		
		/// <summary>
		/// Swaps next and prev in every cell, the head included. It then steps along the old next,
		/// now prev, until it reaches the head again, so [a,b,c] becomes [c,b,a].
		/// </summary>
		internal void Reverse() {
			BNode n = head;
			do {
				BNode oldNext = n.GetNext();
				n.SetNext(n.GetPrev());
				n.SetPrev(oldNext);
				n = n.GetPrev();
			} while (n != head);
		}
		
		public override string ToString() {
			string ret = "[";
			Cursor c = GetCursor();
			while (c.HasNext) {
				// A separator is written only after the first element, giving "[(x), (y)]".
				if (ret != "[") { ret += ", "; }
				ret += "(" + c.Next() + ")";
			}
			return ret + "]";
		}
		
		private sealed class ListCursor : Cursor {
			
			internal BNode current;
			private readonly ListOfBNodes list;
			
			public ListCursor(ListOfBNodes l) {
				list = l;
				current = list.head;
			}
			
			public bool HasNext { get { return current.next != list.head; } }
			
			public object Next() {
				current = current.next;
				return current.GetElement();
			}
			
			/// <summary>
			/// Steps back to the previous cell so the following Next returns the cell after the
			/// removed one.
			/// </summary>
			public void Remove() {
				BNode p = current.prev;
				current.Remove();
				current = p;
			}
			
		}
		
	}

}
