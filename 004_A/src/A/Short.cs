namespace A {
	using System;
	//
	//       A class designated to represent a node in the Gabow structure.
	//
	internal abstract class GabowNode {
		//
		//       The edges adjacent to this node.
		//
		internal EdgeList edges = null;
		//
		//       Returns the label of this node.
		//
		internal abstract String Label();
		//
		//       Returns the index of this node.
		//
		internal abstract int Index();
		//
		//       Constructs the object.
		//
		internal GabowNode() {
			edges = new EdgeList();
		}
		//
		//       Returns the vertex that represents this node.
		//
		internal abstract GabowVertex Representative();
		//
		//       Returns the string representation of the adjacent edges.
		//
		internal virtual String EdgesToString() {
			return edges.ToString();
		}
		//
		//       Returns the adjacency list of this node.
		//
		internal virtual EdgeList GetEdges() {
			return edges;
		}
		//
		//       Returns the edge at the other end of the adjacency list.
		//
		internal virtual GabowEdge OppositeEdge(GabowEdge edge) {
			return edges.Opposite(edge);
		}
		//
		//       Returns the first adjacent edge.
		//
		internal virtual GabowEdge FirstEdge() {
			return edges.First();
		}
		//
		//       Returns the last adjacent edge.
		//
		internal virtual GabowEdge LastEdge() {
			return edges.Last();
		}
		//
		//       Returns the first adjacent edge for side 0, the last one otherwise.
		//
		internal virtual GabowEdge EdgeAt(int side) {
			return ((side == 0) ? edges.First() : edges.Last());
		}
		//
		//       Returns the side of the given edge in the adjacency list; returns
		//       the given default if the list has no two distinct ends and throws
		//       an exception if the edge is at neither end.
		//
		internal virtual int SideOf(GabowEdge edge, int defaultSide) {
			// With one end, the side cannot be decided from the list, so the caller's default side
			// is used.
			if(!edges.HasTwoEnds()) return defaultSide;
			if(edges.First() == edge) return 0;
			if(edges.Last() == edge) return 1;
			throw new System.Exception("Edge " + edge.ToString() + " not adjacent to the node" + ToString() + "!");
		}
		//
		//       Removes and returns the first live edge at one end of the
		//       adjacency list, null if there is none.
		//
		internal virtual GabowEdge TakeLiveEndEdge() {
			// Prefers the front end. A cut-off or shortcut edge at an end is never taken, and
			// interior edges are never examined.
			if(edges.First().IsLive()) {
				return edges.FirstLink().Unlink().GetEdge();
			}
			if(edges.Last().IsLive()) {
				return edges.LastLink().Unlink().GetEdge();
			}
			return null;
		}
		//
		//       Returns true if the adjacency list has two distinct ends.
		//
		internal virtual bool HasTwoEdges() {
			return edges.HasTwoEnds();
		}
		//
		//       Appends an adjacent edge and returns its link.
		//
		internal virtual EdgeLink AppendEdge(GabowEdge edge) {
			return edges.Append(edge);
		}
		//
		//       Prepends an adjacent edge and returns its link.
		//
		internal virtual EdgeLink PrependEdge(GabowEdge edge) {
			return edges.Prepend(edge);
		}
		//
		//       Cuts off the shortcut edge at the given side of this node.
		//
		internal virtual void CutShortcut(int side) {
			GabowNode neighbour = null;
			GabowEdge edge = null;
			// The shortcut is unlinked from this node first, then from whichever end of the
			// neighbour holds it. Nothing is removed at the neighbour if the edge sits at neither
			// end there.
			if(side == 0 && edges.First().IsShortcut()) {
				neighbour = edges.First().Opposite(this);
				edge = edges.FirstLink().Unlink().GetEdge();
			} else if(side == 1 && edges.Last().IsShortcut()) {
				neighbour = edges.Last().Opposite(this);
				edge = edges.LastLink().Unlink().GetEdge();
			} else {
				throw new System.Exception("Couldn't find any Shortcut-Edge!");
			}
			if(neighbour.FirstEdge() == edge) neighbour.GetEdges().FirstLink().Unlink(); else if(neighbour.LastEdge() == edge) neighbour.GetEdges().LastLink().Unlink();
		}
		//
		//       Inserts an edge at the end of the adjacency list where the given
		//       adjacent edge lies.
		//
		internal virtual void InsertEdgeBeside(GabowEdge edge, GabowEdge neighbour, int side) {
			// With two distinct ends the first end is the front, so prepending is correct. With
			// one edge, front and back coincide and the caller's side decides.
			if(edges.First() == neighbour) {
				if(HasTwoEdges()) PrependEdge(edge);
				else if(side != 0) AppendEdge(edge);
				else PrependEdge(edge);
			} else if(edges.Last() == neighbour) {
				AppendEdge(edge);
			} else {
				throw new System.Exception("Edge was not found!");
			}
		}
		//
		//       Deletes the link of an adjacent edge at this node given by the
		//       edge.
		//
		internal virtual void RemoveEdge(GabowEdge edge) {
			// End links are unlinked directly. Only an interior edge needs the linear search in
			// EdgeList.Remove.
			if(edges.First() == edge) edges.FirstLink().Unlink(); else if(edges.Last() == edge) edges.LastLink().Unlink(); else edges.Remove(edge);
		}
		//
		//       Returns <code>true</code> if this node is to be replaced by its
		//       representative.
		//
		internal virtual bool IsRedirected() {
			return false;
		} //
		//       A class designated for representing an edge in the Gabow structure.
		//
	}
}
namespace A {
	using System;
	internal class GabowEdge {
		//
		//      The data of this edge; null for an edge without data.
		//
		private MBE data = null;
		//
		//      The first node adjacent to this edge.
		//
		private GabowNode first = null;
		//
		//      The second node adjacent to this edge.
		//
		private GabowNode second = null;
		//
		//      Used to mark edges that have been cut off.
		//
		private bool cutOff = false;
		//
		//      The direction of this edge.
		//
		private int direction = 1;
		//
		//       Construct the edge by giving its nodes and a reference to its data.
		//
		internal GabowEdge(GabowNode first, GabowNode second, ABE data) {
			// Edges built with data get their own set seeded with it. Edges built without data
			// keep data null and therefore count as shortcuts.
			this.data = new MBE();
			this.data.M(data);
			this.first = first;
			this.second = second;
		}
		//
		//       Construct the edge by giving its two adjacent nodes.
		//
		internal GabowEdge(GabowNode first, GabowNode second) {
			this.first = first;
			this.second = second;
		}
		//
		//       Returns the string representation
		//
		public override System.String ToString() {
			System.String text = first.Label() + "->" + second.Label();
			if(direction < 0) text = "-" + text;
			if(IsShortcut()) text = text + "*";
			if(!IsCutOff()) text = text + " (ne)";
			return text;
		}
		//
		//       Returns the data set of this edge.
		//
		internal virtual MBE GetDataSet() {
			return data;
		}
		//
		//       Returns <code>true</code> if this edge has no data.
		//
		internal virtual bool IsShortcut() {
			return data == null;
		}
		//
		//       Returns <code>true</code> if this edge has data and has not been
		//       cut off.
		//
		internal virtual bool IsLive() {
			// Shortcut edges, those without data, are never live, whatever the cutOff flag says.
			return data != null && !cutOff;
		}
		//
		//       Returns the node at the other end of this edge.
		//
		internal virtual GabowNode Opposite(GabowNode node) {
			// Lazily replaces a redirected first node by its representative. The second node is
			// never redirected here, so Opposite can fail for a redirected path stored as the
			// second node.
			if(first.IsRedirected()) first = first.Representative();
			if(first == node) return second;
			if(second == node) return first;
			throw new System.Exception("The edge " + this.ToString() + " is not connected to the node " + node.ToString() + "!");
		}
		//
		//       Sets the first node adjacent to this edge.
		//
		internal virtual void SetFirst(GabowNode node) {
			first = node;
		}
		//
		//       Returns the first node adjacent to this edge.
		//
		internal virtual GabowNode First() {
			if(first.IsRedirected()) first = first.Representative();
			return first;
		}
		//
		//       Returns the second node adjacent to this edge.
		//
		internal virtual GabowNode Second() {
			return second;
		}
		//
		//       Reverses this edge's direction.
		//
		internal virtual void Reverse() {
			direction = direction * (-1);
		}
		//
		//       Returns the direction of this edge.
		//
		internal virtual int Direction() {
			return direction;
		}
		//
		//       Adds the given data to the data set.
		//
		internal virtual void AddData(ABE item) {
			data.M(item);
		}
		//
		//       Returns the number of data entries of the edge.
		//
		internal virtual int DataCount() {
			return ((data == null) ? 0 : data.Count);
		}
		//
		//       Returns the data of the edge.
		//
		internal virtual ABE GetData() {
			// Throws for a shortcut edge, because data is null.
			return (ABE)data.W;
		}
		//
		//       Marks the edge as cut off.
		//
		internal virtual void CutOff() {
			cutOff = true;
		}
		//
		//       Returns <code>true</code> if the edge has been cut off.
		//
		internal virtual bool IsCutOff() {
			return cutOff;
		}
		//
		//       Returns the cost of this edge.
		//
		internal virtual int Cost() {
			return 1;
		}
		//
		//       A class representing a list of adjacent edges.
		//
	}
}
namespace A {
	using System;
	internal class EdgeList {
		//
		//      The head sentinel of the list.
		//
		private EdgeLink head;
		//
		//      The tail sentinel of the list.
		//
		private EdgeLink tail;
		//
		//       Constructs a new doubly-linked list.
		//
		internal EdgeList() {
			// Each sentinel keeps one slot null so that Other(null) reaches into the list. The
			// head's slot 0 and the tail's slot 1 point at each other while the list is empty.
			head = new EdgeLink(null, null, null);
			tail =	new EdgeLink(null, null, head);
			head.SetLink(0, tail);
		}
		//
		//       Returns <code>true</code> if the list is empty.
		//
		internal virtual bool IsEmpty() {
			// The head sentinel's unused slot is null, so Other(null) yields the first real link,
			// or the tail when the list is empty.
			return head.Other(null) == tail;
		}
		//
		//       Empties the list.
		//
		internal virtual void Clear() {
			// Restores the empty state with the same slot layout the constructor builds. This
			// detaches the former links, which now belong to the list they were spliced into.
			head.SetLink(0, tail);
			head.SetLink(1, null);
			tail.SetLink(1, head);
			tail.SetLink(0, null);
		}
		//
		//       Reverses the list.
		//
		internal virtual void Reverse() {
			// Swapping the sentinels reverses the list in constant time; this works because
			// traversal goes through Other(from) and never assumes slot 0 points forward.
			EdgeLink swap = head;
			head = tail;
			tail = swap;
		}
		//
		//       Returns an iterator to this list.
		//
		public virtual HG Iterator() {
			return new EdgeIterator(this);
		}
		//
		//       Inserts a new element at the end of the list.
		//
		internal virtual EdgeLink Append(GabowEdge edge) {
			EdgeLink link = new EdgeLink(edge, null, null);
			AppendLink(link);
			return link;
		}
		//
		//       Inserts an existing link at the end of the list.
		//
		internal virtual void AppendLink(EdgeLink link) {
			// The last real link is tail.Other(null); its other neighbour is the link before it
			// (the head sentinel if there is one element). Inserting away from that neighbour
			// places the new link between the last link and the tail.
			EdgeLink beforeLast = tail.Other(null).Other(tail);
			tail.Other(null).InsertAwayFrom(beforeLast, link);
		}
		//
		//       Inserts a new element at the front of the list.
		//
		internal virtual EdgeLink Prepend(GabowEdge edge) {
			EdgeLink link = new EdgeLink(edge, null, null);
			this.PrependLink(link);
			return link;
		}
		//
		//       Inserts an existing link at the front of the list.
		//
		internal virtual void PrependLink(EdgeLink link) {
			// The head's only non-null neighbour is its inner one, so inserting away from null
			// puts the link directly after the head.
			head.InsertAwayFrom(null, link);
		}
		//
		//       Concatenate another list.
		//
		internal virtual void AppendList(EdgeList list) {
			EdgeLink beforeLast = tail.Other(null).Other(tail);
			tail.Other(null).InsertListAwayFrom(beforeLast, list);
		}
		//
		//       Prepend another list.
		//
		internal virtual void PrependList(EdgeList list) {
			head.InsertListAwayFrom(null, list);
		}
		//
		//       Reverses another list and concatenates it.
		//
		internal virtual void AppendReversed(EdgeList list) {
			list.Reverse();
			AppendList(list);
		}
		//
		//       Reverses another list and prepends it.
		//
		internal virtual void PrependReversed(EdgeList list) {
			list.Reverse();
			PrependList(list);
		}
		//
		//       Removes an element from this list.
		//
		internal virtual void Remove(GabowEdge edge) {
			HG iterator = Iterator();
			while(iterator.I && iterator.Z() != edge);
			iterator.Q();
		}
		//
		//       Returns the first link of the list.
		//
		internal virtual EdgeLink FirstLink() {
			return head.Other(null);
		}
		//
		//       Returns the last link of the list.
		//
		internal virtual EdgeLink LastLink() {
			return tail.Other(null);
		}
		//
		//       Returns the head sentinel of the list (for internal use only!)
		//
		internal virtual EdgeLink HeadLink() {
			return head;
		}
		//
		//       Returns the tail sentinel of the list (for internal use only!)
		//
		internal virtual EdgeLink TailLink() {
			return tail;
		}
		//
		//       Returns the first element of the list.
		//
		internal virtual GabowEdge First() {
			return head.Other(null).GetEdge();
		}
		//
		//       Returns the last element of the list.
		//
		internal virtual GabowEdge Last() {
			return tail.Other(null).GetEdge();
		}
		//
		//       Returns the element following the first one.
		//
		internal virtual GabowEdge Second() {
			// Throws if the list is empty, because the tail's GetEdge is null and link.Other(head)
			// is called on the tail.
			EdgeLink link = head.Other(null);
			if(link != null) link = link.Other(head);
			return link.GetEdge();
		}
		//
		//       Returns the link following the first one.
		//
		internal virtual EdgeLink SecondLink() {
			EdgeLink link = head.Other(null);
			if(link != null) link = link.Other(head);
			return link;
		}
		//
		//       Returns the element preceding the last one.
		//
		internal virtual GabowEdge SecondToLast() {
			EdgeLink link = tail.Other(null).Other(tail);
			return (link != null) ? link.GetEdge() : null;
		}
		//
		//       Returns the link preceding the last one.
		//
		internal virtual EdgeLink SecondToLastLink() {
			EdgeLink link = tail.Other(null).Other(tail);
			return (link != null) ? link : null;
		}
		//
		//       Points the last link at the given link instead of the tail.
		//
		internal virtual void LinkLastTo(EdgeLink link) {
			tail.Other(null).ReplaceLink(tail, link);
		}
		//
		//       Points the first link at the given link instead of the head.
		//
		internal virtual void LinkFirstTo(EdgeLink link) {
			head.Other(null).ReplaceLink(head, link);
		}
		//
		//       Returns the element at the other end of the list.
		//
		internal virtual GabowEdge Opposite(GabowEdge edge) {
			if(IsEmpty()) throw new System.Exception("Cannot search for the opposite element if list is empty!");
			// Compares only the two ends. With a single element both ends are that element, so
			// that element is returned.
			if(head.Other(null).GetEdge() == edge) return tail.Other(null).GetEdge(); else if(tail.Other(null).GetEdge() == edge) return head.Other(null).GetEdge(); else throw new System.Exception("Element " + edge.ToString() + " is not at one of the ends of the list " + this.ToString() + "!");
		}
		//
		//       Returns <code>true</code> if the first and the last element of the
		//       list differ.
		//
		internal virtual bool HasTwoEnds() {
			// False for an empty list and for a single element, since then the first and last edge
			// coincide.
			return !IsEmpty() && !(head.Other(null).GetEdge() == tail.Other(null).GetEdge());
		}
		//
		//       Returns the String representation.
		//
		public override String ToString() {
			String text = "[";
			HG iterator = Iterator();
			while(iterator.I) {
				if(text != "[") text += ", ";
				text = text + "(" + iterator.Z().ToString() + ")";
			}
			return text + "]";
		}
		//
		//       Implementation of the <code>Iterator</code> interface.
		//
		private sealed class EdgeIterator:HG {
			internal EdgeLink previous = null;
			internal EdgeLink current = null;
			private readonly EdgeList list;
			public EdgeIterator(EdgeList list) {
				this.list = list;
				previous = null;
				current = this.list.head;
			}
			//
			//       Returns <code>true</code> if the next element that would
			//       be returned exists.
			//
			public bool I {
				get {
					return current.Other(previous) != list.tail;
				}
			}
			//
			//       Returns the next element.
			//
			public Object Z() {
				EdgeLink last = current;
				current = current.Other(previous);
				previous = last;
				return current.GetEdge();
			}
			//
			//       Removes the last element that has been returned by this
			//       iterator.
			//
			public void Q() {
				// Steps back one position so that the returned element's link becomes the one
				// after 'current', and then unlinks it. The iterator stays valid for the next call
				// to Z.
				EdgeLink last = previous;
				previous = previous.Other(current);
				current = last;
				current.Other(previous).Unlink();
			}
		} //
		//       A class designated to represent link of an element of a list.
		//
	}
}
namespace A {
	using System;
	internal class EdgeLink {
		//
		//      The neighbour link at index 0.
		//
		internal EdgeLink link0;
		//
		//      The neighbour link at index 1.
		//
		internal EdgeLink link1;
		//
		//      A reference to the element of the list.
		//
		internal GabowEdge edge;
		//
		//       Constructs a new link
		//
		internal EdgeLink(GabowEdge edge, EdgeLink link0, EdgeLink link1) {
			this.edge = edge;
			this.link0 = link0;
			this.link1 = link1;
		}
		//
		//       Returns the element of the list.
		//
		internal virtual GabowEdge GetEdge() {
			return edge;
		}
		//
		//       Returns the neighbour link opposite to the given one.
		//
		internal virtual EdgeLink Other(EdgeLink from) {
			// Direction-free traversal: a link need not know which slot points forward, only which
			// neighbour it came from. Throws if the given link is neither neighbour.
			if(from == link0) return link1; else if(from == link1) return link0; else throw new System.Exception("Link not known!");
		}
		//
		//       Returns the link for the given index.
		//
		internal virtual EdgeLink LinkAt(int index) {
			return (index == 0) ? link0 : link1;
		}
		//
		//       Sets the link for the given index.
		//
		internal virtual void SetLink(int index, EdgeLink link) {
			if(index == 0) link0 = link; else link1 = link;
		}
		//
		//       Replaces the given neighbour link by a new one.
		//
		internal virtual void ReplaceLink(EdgeLink oldLink, EdgeLink newLink) {
			if(oldLink == link0) link0 = newLink; else if(oldLink == link1) link1 = newLink; else throw new System.Exception("Link not known!");
		}
		//
		//       Returns the index of the given neighbour link if present,
		//       throws an exception otherwise.
		//
		internal virtual int IndexOf(EdgeLink link) {
			if(link == link0) return 0; else if(link == link1) return 1; else throw new System.Exception("Element not adjacent to this element!");
		}
		//
		//       Removes this element from the list, links the neighbour elements
		//       to each other, clears the links, and returns this link.
		//
		internal virtual EdgeLink Unlink() {
			// The neighbours are rewired before this link's own pointers are cleared, because
			// ReplaceLink identifies the slot by comparing against this link.
			if(link0 != null) link0.ReplaceLink(this, link1);
			if(link1 != null) link1.ReplaceLink(this, link0);
			link0 = null;
			link1 = null;
			return this;
		}
		//
		//       Inserts the given link next to this one, on the side opposite
		//       to the given neighbour link.
		//
		internal virtual void InsertAwayFrom(EdgeLink from, EdgeLink link) {
			// A link's slot order is not fixed, so the side of 'from' decides which slot faces
			// away. The inserted link gets the same orientation as this one.
			if(from == link0) {
				link1.ReplaceLink(this, link);
				link.SetLink(1, link1);
				link1 = link;
				link.SetLink(0, this);
			} else if(from == link1) {
				link0.ReplaceLink(this, link);
				link.SetLink(0, link0);
				link0 = link;
				link.SetLink(1, this);
			} else {
				throw new System.Exception("Link not known!");
			}
		}
		//
		//       Splices a non-empty list in next to this link, on the side
		//       opposite to the given neighbour link, and empties that list.
		//
		internal virtual void InsertListAwayFrom(EdgeLink from, EdgeList list) {
			// An empty list is skipped because its FirstLink and LastLink are the sentinels
			// themselves and must not be spliced in.
			if(!list.IsEmpty()) {
				if(from == link0) {
					// Order matters: the old neighbour is rewired to the list's last link before
					// link1 is overwritten. The list's end links still point at its own sentinels
					// until LinkLastTo and LinkFirstTo replace those pointers.
					link1.ReplaceLink(this, list.LastLink());
					list.LinkLastTo(link1);
					link1 = list.FirstLink();
					list.LinkFirstTo(this);
				} else if(from == link1) {
					link0.ReplaceLink(this, list.LastLink());
					list.LinkLastTo(link0);
					link0 = list.FirstLink();
					list.LinkFirstTo(this);
				} else {
					throw new System.Exception("Link not known!");
				}
				// The spliced links now belong to this list, so the source is reset to empty and
				// its sentinels do not stay attached.
				list.Clear();
			}
		}
		//
		//       Inserts the given link next to this one at the given index and
		//       returns it.
		//
		internal virtual EdgeLink InsertAt(int index, EdgeLink link) {
			// The index^1 slot of the new link points back at this one, so inserting at index 0
			// gives the new link slot 0 toward the old neighbour. Throws if that neighbour is
			// null.
			EdgeLink neighbour = this.LinkAt(index);
			link.SetLink(index, neighbour);
			link.SetLink(index^1, this);
			neighbour.ReplaceLink(this, link);
			this.SetLink(index, link);
			return link;
		}
		//
		//       Inserts a new link for the given element next to this one at the
		//       given index and returns it.
		//
		internal virtual EdgeLink InsertAt(int index, GabowEdge edge) {
			return this.InsertAt(index, new EdgeLink(edge, null, null));
		} //
		//       A class designed to represent vertices in the Gabow structure.
		//
	}
}
namespace A {
	using System;
	internal class GabowVertex:GabowNode {
		//
		//      The input item from which this vertex was derived.
		//
		private KSE item = null;
		//
		//      The list of node paths of this vertex.
		//
		private NodePathList paths = new NodePathList();
		//
		//      The node paths attached to this vertex.
		//
		private MBE attachedPaths = null;
		//
		//      The edge to the parent vertex.
		//
		private GabowEdge parentEdge = null;
		//
		//      The switch edges of this vertex.
		//
		private MBE switchEdges = new MBE();
		//
		//      The path edges of this vertex.
		//
		private MBE pathEdges = new MBE();
		//
		//      A reference to some data.
		//
		private MBE data = null;
		//
		//      The index of this vertex.
		//
		private int index = - 1;
		//
		//      The low point of this vertex.
		//
		private int lowPoint = 2147483647;
		//
		//      The cutoff value of this vertex.
		//
		private int cutoff = 2147483647;
		//
		//       Constructs a new vertex.
		//
		internal GabowVertex(KSE item, int index, GabowEdge parentEdge) {
			this.item = item;
			this.index = index;
			// The low point and the cutoff start at the vertex's own index and can only be lowered
			// from there.
			cutoff = index;
			lowPoint = index;
			this.parentEdge = parentEdge;
		}
		//
		//       Returns the string representation
		//
		public override String ToString() {
			return (edges!=null)? System.Convert.ToString(Index()) + ": " + edges.ToString() : System.Convert.ToString(Index());
		}
		//
		//       Returns the label of this vertex.
		//
		internal override String Label() {
			return System.Convert.ToString(Index());
		}
		//
		//       A vertex represents itself.
		//
		internal override GabowVertex Representative() {
			return this;
		}
		//
		//       Appends the given node path to the path list and returns its link.
		//
		internal virtual NodePathLink AppendPath(NodePath path) {
			return paths.Append(path);
		}
		//
		//       Prepends the given node path to the path list and returns its link.
		//
		internal virtual NodePathLink PrependPath(NodePath path) {
			return paths.Prepend(path);
		}
		//
		//       Returns the list of node paths of this vertex.
		//
		internal virtual NodePathList Paths() {
			return paths;
		}
		//
		//       Returns the set of switch edges.
		//
		internal virtual MBE SwitchEdges() {
			return switchEdges;
		}
		//
		//       Contracts the given node path with the edge at the given side of
		//       this vertex into a new edge and returns that edge.
		//
		internal virtual GabowEdge Contract(NodePath path, int pathSide, int side) {
			// A null path edge is only reported on the console; execution goes on and then fails
			// at Opposite.
			GabowEdge pathEdge = path.EdgeAt(pathSide);
			if(pathEdge == null) {
				Console.Out.WriteLine("Error!");
			}
			GabowNode pathNeighbour = pathEdge.Opposite(path);
			int pathNeighbourSide = pathNeighbour.SideOf(pathEdge, pathSide^1);
			GabowEdge edge = this.EdgeAt(side);
			GabowNode neighbour = edge.Opposite(this);
			// The neighbour's live end edge is removed temporarily, so the outer end used for the
			// shortcut and its side is found first. It is put back afterwards at the same side.
			GabowEdge liveEdge = neighbour.TakeLiveEndEdge();
			int neighbourSide = neighbour.SideOf(edge, side^1);
			// The shortcut cost is the sum of both replaced edges, for example 1 + 1 = 2 for two
			// plain edges.
			GabowEdge shortcut = JCC.S(pathNeighbour, neighbour, pathNeighbourSide, neighbourSide, pathEdge.Cost()+edge.Cost());
			if(liveEdge != null) {
				if(neighbourSide == 0) neighbour.PrependEdge(liveEdge);
				else if(neighbourSide == 1) neighbour.AppendEdge(liveEdge);
			}
			// Redirecting makes edges that reference the path resolve to this vertex from now on,
			// and removes the path from its vertex's list.
			path.Redirect();
			// When both sides coincide, the path's edges are reversed so they are spliced in with
			// matching orientation.
			if(pathSide == side) path.Cancel();
			// Splicing empties the path's edge list into this vertex's list at the chosen side.
			if(side == 0) edges.PrependList(path.GetEdges());
			else edges.AppendList(path.GetEdges());
			return shortcut;
		}
		//
		//       Attaches the given node path to this vertex.
		//
		internal virtual void AttachPath(NodePath path) {
			if(attachedPaths == null) attachedPaths = new MBE();
			attachedPaths.M(path);
		}
		//
		//       Moves the edges of all attached node paths to this vertex and
		//       redirects those paths.
		//
		internal virtual void MergeAttachedPaths() {
			if(attachedPaths != null) {
				HG iterator = attachedPaths.HE();
				while(iterator.I) {
					NodePath path = (NodePath)iterator.Z();
					// Each attached path's edges are moved into this vertex, and then the path is
					// redirected to it. The attachedPaths set itself is not cleared.
					edges.AppendList(path.GetEdges());
					path.Redirect();
				}
			}
		}
		//
		//       Returns the node paths attached to this vertex.
		//
		internal virtual MBE AttachedPaths() {
			return attachedPaths;
		}
		//
		//       Returns the index of this vertex.
		//
		internal override int Index() {
			return index;
		}
		//
		//       Sets the index of this vertex and its parent edge.
		//
		internal virtual void Reset(int index, GabowEdge parentEdge) {
			this.index = index;
			lowPoint = index;
			cutoff = index;
			this.parentEdge = parentEdge;
		}
		//
		//       Returns the input item of this vertex.
		//
		internal virtual KSE Item() {
			return item;
		}
		//
		//       Returns the edge to the parent vertex.
		//
		internal virtual GabowEdge ParentEdge() {
			return parentEdge;
		}
		//
		//       Returns the index of the parent vertex if any; -1 otherwise.
		//
		internal virtual int ParentIndex() {
			return (parentEdge == null) ? - 1 : parentEdge.Opposite(this).Index();
		}
		//
		//       Lowers the low point to the given value and the cutoff value to
		//       the low point.
		//
		internal virtual void LowerLowPoint(int value) {
			// The cutoff never exceeds the low point. For example, with lowPoint 5, cutoff 7 and
			// value 3, both become 3.
			lowPoint = Math.Min(lowPoint, value);
			cutoff = Math.Min(lowPoint, cutoff);
		}
		//
		//       Lowers the cutoff value to the given value.
		//
		internal virtual void LowerCutoff(int value) {
			if(value < cutoff) cutoff = value;
		}
		//
		//       Returns the cutoff value.
		//
		internal virtual int Cutoff() {
			return cutoff;
		}
		//
		//       Adds the given edge as switch edge.
		//
		internal virtual void AddSwitchEdge(GabowEdge edge) {
			switchEdges.I(edge);
		}
		//
		//       Returns the path edges.
		//
		internal virtual MBE PathEdges() {
			return pathEdges;
		}
		//
		//       Returns a switch edge of this vertex.
		//
		internal virtual GabowEdge SwitchEdge() {
			return (GabowEdge)switchEdges.CE;
		}
		//
		//       Adds the given edge as path edge.
		//
		internal virtual void AddPathEdge(GabowEdge edge) {
			pathEdges.I(edge);
		}
		//
		//       Returns the index of the first node of the path edge if there is
		//       one; -1 otherwise.
		//
		internal virtual int PathEdgeIndex() {
			// -1 and int.MaxValue act as "none" values so that comparisons against real levels
			// fail naturally.
			return (pathEdges.G) ? - 1 : ((GabowEdge)pathEdges.CE).First().Index();
		}
		//
		//       Returns the index of the first node of the front path edge if
		//       there is one; the largest integer otherwise.
		//
		internal virtual int FrontPathEdgeIndex() {
			return (pathEdges.G) ? 2147483647 : ((GabowEdge)pathEdges.W).First().Index();
		}
		//
		//       Returns the next path edge if there is one; null otherwise.
		//
		internal virtual GabowEdge NextPathEdge() {
			if(pathEdges.G) return null;
			GabowEdge edge = (GabowEdge)pathEdges.NE();
			return edge;
		}
		//
		//       Returns the path edge if there is one; null otherwise.
		//
		internal virtual GabowEdge PathEdge() {
			if(pathEdges.G) return null;
			return (GabowEdge)pathEdges.CE;
		}
		//
		//       Returns <code>true</code> if the low point is below the given level
		//       or the first node path has a cutoff value below it.
		//
		internal virtual bool ReachesAbove(int level) {
			// A vertex reaches above the level if its own low point is below it, or otherwise if
			// the target of its first path has a cutoff below it.
			if(lowPoint >= level) {
				if(paths.First() == null) return false;
				return paths.First().CutoffBelow(level);
			} return true;
		}
		//
		//       Returns <code>true</code> if the given node path is the first one
		//       of this vertex.
		//
		internal virtual bool IsFirstPath(NodePath path) {
			return paths.First() == path;
		}
		//
		//       Returns <code>true</code> if the last node path has a cutoff value
		//       equal to the given level.
		//
		internal virtual bool LastPathReaches(int level) {
			return paths.Last() != null && paths.Last().CutoffEquals(level);
		}
		//
		//       Returns <code>true</code> if the last node path or the path edge
		//       reaches the given level.
		//
		internal virtual bool IsAttachedTo(int level) {
			return LastPathReaches(level) || PathEdgeIndex() == level;
		}
		//
		//       Returns <code>true</code> if neither a node path nor the path edge
		//       reaches the given level and nothing reaches above it.
		//
		internal virtual bool IsDetachedFrom(int level) {
			return !IsAttachedTo(level) && !ReachesAbove(level);
		}
		//
		//       Adds the given input data.
		//
		internal virtual void AddData(ABE item) {
			if(data == null) data = new MBE();
			data.M(item);
		}
		//
		//       Returns a reference to the input data.
		//
		internal virtual MBE Data() {
			return data;
		}
		//
		//       Sets the data reference to a new value.
		//
		internal virtual void SetData(MBE data) {
			this.data = data;
		}
		//
		//       A class designed to represent node paths in the Gabow structure.
		//
	}
}
namespace A {
	using System;
	internal class NodePath:GabowNode {
		//
		//      The source node.
		//
		private GabowVertex source = null;
		//
		//      The destination node.
		//
		private GabowVertex target = null;
		//
		//      The link of this node path in its list.
		//
		private NodePathLink link = null;
		//
		//      Is this node path to be replaced by its source node?
		//
		private bool redirected = false;
		//
		//       Constructs a node path between two nodes.
		//
		internal NodePath(GabowVertex source, GabowVertex target) {
			this.source = source;
			this.target = target;
		}
		//
		//       Returns the string representation
		//
		public override System.String ToString() {
			return (edges!=null)? Index() + "^" + target.Index() + ": " + edges.ToString() : Index() + "^" + target.Index();
		}
		//
		//       Returns the label of this node path.
		//
		internal override System.String Label() {
			return Index() + "^" + target.Index();
		}
		//
		//       Returns the source node.
		//
		internal override GabowVertex Representative() {
			return source;
		}
		//
		//       Returns the destination node.
		//
		internal virtual GabowVertex Target() {
			return target;
		}
		//
		//       Cancels the node path.
		//
		internal virtual void Cancel() {
			edges.Reverse();
			// Reversing a path also flips the direction of the target's parent edge. The target
			// must have a parent edge here.
			if(target != null) target.ParentEdge().Reverse();
		}
		//
		//       Marks the node path as redirected and removes it from its list.
		//
		internal virtual void Redirect() {
			redirected = true;
			// The list link is dropped so that a second Redirect does not remove it again.
			if(link != null) link.Remove();
			link = null;
		}
		//
		//       Clears the redirection mark.
		//
		internal virtual void ClearRedirect() {
			redirected = false;
		}
		//
		//       Sets the link of this node path in its list.
		//
		internal virtual void SetLink(NodePathLink link) {
			this.link = link;
		}
		//
		//       Returns the index of the source node.
		//
		internal override int Index() {
			return source.Index();
		}
		//
		//       Returns <code>true</code> if the cutoff value of the destination is
		//       smaller than the given integer, <code>false</code> otherwise.
		//
		internal virtual bool CutoffBelow(int level) {
			return target.Cutoff() < level;
		}
		//
		//       Returns <code>true</code> if the cutoff value of the destination
		//       equals the given integer.
		//
		internal virtual bool CutoffEquals(int level) {
			return target.Cutoff() == level;
		}
		//
		//       Returns <code>true</code> if the node path has been redirected.
		//
		internal override bool IsRedirected() {
			return redirected;
		} //
		//       A class representing a circular list of node paths.
		//
	}
}
namespace A {
	using System;
	internal class NodePathList {
		//
		//      A dummy-element that is never deleted from the list. Used to avoid
		//      if-statements by having the first and the last link of the list
		//      point to this element.
		//
		internal NodePathLink sentinel;
		//
		//       Construct a new Doubly-Linked list.
		//
		internal NodePathList() {
			sentinel = new NodePathLink(null, null, null);
			// The circular sentinel links to itself, so insertions and removals at either end need
			// no null checks.
			sentinel.SetNext(sentinel);
			sentinel.SetPrevious(sentinel);
		}
		//
		//       Returns `true` if list is empty, `false` otherwise.
		//
		internal virtual bool IsEmpty() {
			return sentinel.Next() == sentinel;
		}
		//
		//       Returns an instance of `Iterator`.
		//
		public virtual HG Iterator() {
			return new PathIterator(this);
		}
		//
		//       Appends the given node path and returns its link.
		//
		internal virtual NodePathLink Append(NodePath path) {
			return sentinel.previous.InsertAfter(path);
		}
		//
		//       Appends the given link.
		//
		internal virtual void AppendLink(NodePathLink link) {
			sentinel.previous.InsertAfter(link);
		}
		//
		//       Prepends the given node path and returns its link.
		//
		internal virtual NodePathLink Prepend(NodePath path) {
			return sentinel.InsertAfter(path);
		}
		//
		//       Prepends the given link.
		//
		internal virtual void PrependLink(NodePathLink link) {
			sentinel.InsertAfter(link);
		}
		//
		//       Appends the given node path list to this.
		//
		internal virtual void AppendList(NodePathList list) {
			// Same as splicing after the sentinel's predecessor. The source list's sentinel is not
			// reset, so that list must not be used afterwards.
			LastLink().InsertListAfter(list);
		}
		//
		//       Prepends the given node path list to this.
		//
		internal virtual void PrependList(NodePathList list) {
			sentinel.InsertListAfter(list);
		}
		//
		//       Reverses the given node path list and appends it to this.
		//
		internal virtual void AppendReversed(NodePathList list) {
			list.Reverse(); AppendList(list);
		}
		//
		//       Reverses the given node path list and prepends it to this.
		//
		internal virtual void PrependReversed(NodePathList list) {
			list.Reverse(); PrependList(list);
		}
		//
		//       Returns the first link of the list.
		//
		internal virtual NodePathLink FirstLink() {
			return sentinel.next;
		}
		//
		//       Returns the last link of the list.
		//
		internal virtual NodePathLink LastLink() {
			return sentinel.previous;
		}
		//
		//       Returns the first node path of the list and removes it.
		//
		internal virtual NodePath RemoveFirst() {
			NodePathLink link = sentinel.next;
			if(link != sentinel) {
				NodePath path = link.Path();
				link.Remove();
				return path;
			} throw new System.Exception("List is empty! Cannot remove any elements!");
		}
		//
		//       Returns the last node path of the list and removes it.
		//
		internal virtual NodePath RemoveLast() {
			NodePathLink link = sentinel.previous;
			if(link != sentinel) {
				NodePath path = link.Path();
				link.Remove();
				return path;
			} throw new System.Exception("List is empty! Cannot remove any elements!");
		}
		//
		//       Returns the first node path.
		//
		internal virtual NodePath First() {
			return sentinel.next.Path();
		}
		//
		//       Returns the last node path.
		//
		internal virtual NodePath Last() {
			return sentinel.previous.Path();
		}
		//
		//       Reverses this node path list.
		//
		internal virtual void Reverse() {
			NodePathLink next = null;
			NodePathLink link = sentinel;
			// Swaps next and previous on every link, including the sentinel. Moving to the new
			// previous, the old next, visits each link once.
			do { next = link.Next(); link.SetNext(link.Previous()); link.SetPrevious(next); link = link.Previous();
			} while(link != sentinel);
		}
		//
		//       Returns the string representation.
		//
		public override System.String ToString() {
			System.String text = "[";
			HG iterator = Iterator();
			while(iterator.I) {
				if(text != "[") text += ", ";
				text = text+"("+iterator.Z().ToString()+")";
			}
			return text + "]";
		}
		//
		//       An iterator for this list.
		//
		private sealed class PathIterator:HG {
			//
			//      The current link.
			//
			internal NodePathLink current = null;
			//
			//      The list being iterated.
			//
			private readonly NodePathList list;
			public PathIterator(NodePathList list) {
				this.list = list;
				current = this.list.sentinel;
			}
			public bool I {
			   get {
					return current.next != list.sentinel;
				}
			}
			//
			//       Returns the next node path in the list.
			//
			public object Z() {
				current = current.next;
				return current.Path();
			}
			//
			//       Removes the current link.
			//
			public void Q() {
				NodePathLink previous = current.previous;
				current.Remove();
				current = previous;
			}
		} //
		//       A class representing a link of the node path list.
		//
	}
}
namespace A {
	using System;
	internal class NodePathLink {
		//
		//      The node path of this link.
		//
		internal NodePath path;
		//
		//      The next element in the cycle.
		//
		internal NodePathLink next;
		//
		//      The previous element in the cycle.
		//
		internal NodePathLink previous;
		//
		//       Construct a new circular element.
		//
		internal NodePathLink(NodePath path, NodePathLink next, NodePathLink previous) {
			this.path = path;
			this.next = next;
			this.previous = previous;
		}
		//
		//       Returns the node path of this link.
		//
		internal virtual NodePath Path() {
			return path;
		}
		//
		//       Sets the next element of this circle.
		//
		internal virtual void SetNext(NodePathLink link) {
			next = link;
		}
		//
		//       Sets the previous element of this circle.
		//
		internal virtual void SetPrevious(NodePathLink link) {
			previous = link;
		}
		//
		//       Returns the next element in the circle.
		//
		internal virtual NodePathLink Next() {
			return next;
		}
		//
		//       Returns the previous element in the circle.
		//
		internal virtual NodePathLink Previous() {
			return previous;
		}
		//
		//       Remove from List
		//
		internal virtual void Remove() {
			// The removed link keeps its own pointers.
			next.SetPrevious(previous);
			previous.SetNext(next);
		}
		//
		//       Inserts the given link after this.
		//
		internal virtual void InsertAfter(NodePathLink link) {
			link.SetNext(next);
			link.SetPrevious(this);
			next.SetPrevious(link);
			this.SetNext(link);
		}
		//
		//       Inserts the elements of the given non-empty list after this.
		//
		internal virtual void InsertListAfter(NodePathList list) {
			if(!list.IsEmpty()) {
				next.SetPrevious(list.LastLink());
				list.LastLink().SetNext(next);
				this.SetNext(list.FirstLink());
				list.FirstLink().SetPrevious(this);
			}
		}
		//
		//       Inserts a new link for the given node path after this and
		//       returns it.
		//
		internal virtual NodePathLink InsertAfter(NodePath path) {
			NodePathLink link = new NodePathLink(path, next, this);
			next.SetPrevious(link);
			this.SetNext(link);
			return link;
		} //
		//       An edge without data that has a cost of its own.
		//
	}
}
namespace A {
	using System;
	internal class ShortcutEdge:GabowEdge {
		//
		//      The distance of this edge.
		//
		internal int distance = 0;
		//
		//       Constructs a new edge between two nodes having a distance.
		//
		public ShortcutEdge(GabowNode first, GabowNode second, int distance):base(first, second) {
			this.distance = distance;
		}
		//
		//       Returns the cost of this edge.
		//
		internal override int Cost() {
			// Unlike GabowEdge, whose cost is always 1, a shortcut edge carries the summed cost of
			// the edges it replaces.
			return distance;
		}
		//
		//       Sets the cost of the edge.
		//
		internal virtual void SetCost(int distance) {
			this.distance = distance;
		}
		//
		//       Returns <code>true</code>: this edge has no data.
		//
		internal override bool IsShortcut() {
			return true;
		}
		//
		//       Returns <code>false</code>: this edge is never live.
		//
		internal override bool IsLive() {
			return false;
		}
	}
}
