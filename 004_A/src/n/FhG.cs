namespace n
{
	using System;
	
	using zaldaNia.jalsaTro.Algorithms;

	
	/// <summary>
	/// A node of the bigraph.
	/// </summary>
	internal sealed class FhG : FoD
	{
		
		/// <summary>
		/// Encapsulates the face to which this normal node belongs to.
		/// </summary>
		private BI face;

		/// <summary>
		/// The current order of faces adjacent to this node.
		/// </summary>
		private FhF faces;

		
		/// <summary>
		/// Faces whose edges are added to this node later.
		/// </summary>
		private Fo pendingFaces;
		
		/// <summary>
		/// The parent edge in the Depth First Search.
		/// </summary>
		private FoL treeParent;
		
		/// <summary>
		/// The shortcut edges of this node.
		/// </summary>
		private Fo shortcutEdges;

		/// <summary>
		/// The external list of the child trees.
		/// </summary>
		private Fo externalList;
		
		/// <summary>
		/// The embedded elements of this node.
		/// </summary>
		private Fo embeddedElements;
		
		/// <summary>
		/// The number of the node.
		/// </summary>
		private int number = -1;
		
		/// <summary>
		/// Preorder on discovering time.
		/// </summary>
		private int preorder = int.MaxValue;
		
		/// <summary>
		/// Lowpoint of this node.
		/// </summary>
		private int lowpoint = int.MaxValue;


		/// <summary>
		/// Creates a new node with the given number on the given face.
		/// </summary>
		internal FhG(BI face, int number, FoL tparent)
		{
			// The face field is set to null and then assigned again from the parameter below.
			this.face = null;
			faces = new FhF();
			shortcutEdges = new Fo();
			externalList = new Fo();
			embeddedElements = null;
			
			this.face = face;
			this.number = number;
			// Preorder and lowpoint both start at the node's number and can only be lowered later
			// through aB and ac.
			lowpoint = number;
			preorder = number;
			treeParent = tparent;
		}


		/// <summary>
		/// Returns the number of the node and its edges.
		/// </summary>
		public override string ToString()
		{
			if (s != null)
				return qq.o(pg(), 474, 'Ǟ') + ": " + nc.g<object>(s, 'Β', 1023);
			
			return System.Convert.ToString(pg());
		}


		/// <summary>
		/// Returns the number of this node as label.
		/// </summary>
		internal override string pl()
		{
			return qq.o(pg(), 751, '˫');
		}
		
		/// <summary>
		/// Returns this node.
		/// </summary>
		internal override FhG pn()
		{
			return this;
		}

		/// <summary>
		/// Adds a face at the end of the face list.
		/// </summary>
		internal FhB ao(FhW f)
		{
			return faces.ax(f);
		}

		/// <summary>
		/// Adds a face at the front of the face list.
		/// </summary>
		internal FhB ny(FhW f)
		{
			return faces.al(f);
		}

		/// <summary>
		/// Returns the face list.
		/// </summary>
		internal new FhF O()
		{
			return faces;
		}

		/// <summary>
		/// Returns the list of shortcut edges.
		/// </summary>
		internal Fo Y()
		{
			return shortcutEdges;
		}

		/// <summary>
		/// Creates a shortcut edge on the supplied face
		/// and connects it to this node.
		/// Returns the <see cref="FoL"/> representing the created
		/// shortcut edge.
		/// </summary>
		internal FoL BZ(FhW embeddedFace, int left, int right)
		{
			// A missing edge on the left side is reported through a writer, but execution still
			// continues.
			FoL edge = embeddedFace.O(left);
			if (edge == null)
				Wu.N<System.IO.TextWriter, string>(oM.J(703, 'ʉ'), "Error!", 751, 'ʎ');

			FoD other = edge.@as((FoD) embeddedFace);
			// Positions are taken on the opposite side of each edge, so that the shortcut links
			// those ends.
			int enNrOfEdge = other.pR(edge, left ^ 1);

			FoL newEdge = O(right);
			FoD me = newEdge.@as((FoD) this);
			FoL myEdge = me.uw();
			int meNo = me.pR(newEdge, right ^ 1);

			// The shortcut's edge count is the sum of both edges' counts. Example: a real edge (1)
			// plus a shortcut worth 3 gives 4.
			FoL result = Foq.S(
			    other,
			    me,
			    enNrOfEdge,
			    meNo,
			    edge.pR() + newEdge.pR());

			// A real edge that was taken off earlier is put back at the end opposite to the
			// shortcut's position.
			if (myEdge != null)
			{
				if (meNo == 0)
					me.ac(myEdge);
				else if (meNo == 1)
					me.nZ(myEdge);
			}
			
			// The face is deactivated before its edges are moved into this node.
			embeddedFace.Y();
			
			// If both sides are equal, the face is flipped first so that its edges go in with the
			// right orientation.
			if (left == right)
				embeddedFace.i();
			
			if (right != 0)
				s.am(embeddedFace.O());
			else
				s.at(embeddedFace.O());
			
			return result;
		}

		
		/// <summary>
		/// Adds a face whose edges are merged into this node later.
		/// </summary>
		internal void aF(FhW shortcut)
		{
			// The list is created only when first needed, so HH returns null while no face is
			// pending.
			if (pendingFaces == null)
				pendingFaces = new Fo();
			
			pendingFaces.Add(shortcut);
		}


		/// <summary>
		/// Adds the edges of all collected faces and deactivates them.
		/// </summary>
		internal void Hv()
		{
			// Each pending face's edges are added at the first end and the face is deactivated.
			// The pending list itself is not cleared.
			if (pendingFaces != null)
			{
				Bs it = pendingFaces.m();
				while (it.c)
				{
					FhW sc = (FhW) it.d();
					s.am(sc.O());
					sc.Y();
				}
			}
		}


		/// <summary>
		/// Returns the list of collected faces.
		/// </summary>
		internal Fo HH()
		{
			return pendingFaces;
		}


		/// <summary>
		/// Returns the number of this node.
		/// </summary>
		internal override int pg()
		{
			return number;
		}


		/// <summary>
		/// Sets the number of this node.
		/// </summary>
		internal void pR(int number, FoL tparent)
		{
			this.number = number;
			preorder = number;
			lowpoint = number;
			treeParent = tparent;
		}


		/// <summary>
		/// Returns the <see cref="BI"/> this node belongs to.
		/// </summary>
		internal BI HO()
		{
			return face;
		}


		/// <summary>
		/// Returns the tree parent.
		/// </summary>
		internal FoL Ht()
		{
			return treeParent;
		}


		/// <summary>
		/// Returns the number of the tree parent node.
		/// </summary>
		internal int Hj()
		{
			// A root has no tree parent and gets -1.
			if (treeParent == null) return -1;
			return treeParent.@as((FoD) this).pg();
		}


		/// <summary>
		/// Assigns a smaller order to the preorder and the lowpoint.
		/// </summary>
		internal void aB(int newLow)
		{
			preorder = KY.O(preorder, newLow, 'ț', 535);
			// The lowpoint never stays above the preorder.
			lowpoint = System.Math.Min(preorder, lowpoint);
		}


		/// <summary>
		/// Assigns a smaller order to the lowpoint.
		/// </summary>
		internal void ac(int newLow)
		{
			lowpoint = KY.O(lowpoint, newLow, 'ϫ', 999);
		}
		

		/// <summary>
		/// Returns the lowest order of this node.
		/// </summary>
		internal int HQ()
		{
			return lowpoint;
		}


		/// <summary>
		/// Adds a edge to this node on front.
		/// </summary>
		internal void aF(FoL edge)
		{
			shortcutEdges.U((Object) edge);
		}
		
		
		/// <summary>
		/// Returns list of elements.
		/// </summary>
		internal Fo Hx()
		{
			return externalList;
		}


		/// <summary>
		/// Returns shortcut edge at first positon.
		/// </summary>
		internal FoL HN()
		{
			return (FoL) shortcutEdges.d;
		}


		/// <summary>
		/// Adds an element to the external list.
		/// </summary>
		internal void ao(FoL element)
		{
			externalList.U((Object) element);
		}
		
		
		/// <summary>
		/// Returns number of element in list.
		/// </summary>
		internal int Hg()
		{
			// An empty external list gives -1 here but int.MaxValue in Hd, so comparisons with
			// either end fail in the expected way.
			if (externalList.y) return -1;
			return ((FoL) externalList.d).E().pg();
		}
		
		
		/// <summary>
		/// Returns number of element in list.
		/// </summary>
		internal int Hd()
		{
			if (externalList.y) return int.MaxValue;
			return ((FoL) externalList.c).E().pg();
		}
		
		
		/// <summary>
		/// Returns last element from the childTrees External list.
		/// </summary>
		internal FoL Hl()
		{
			if (externalList.y) return null;

			FoL result = (FoL) externalList.L();
			return result;
		}


		/// <summary>
		/// Returns the first first element from the childTrees External list.
		/// </summary>
		internal FoL Hf()
		{
			if (externalList.y) return null;
			return (FoL) externalList.d;
		}


		/// <summary>
		/// Tests, if one boundary that starts at this node descends to another
		/// edge.
		/// </summary>
		internal bool ny(int lowIndex)
		{
			// A node discovered before lowIndex always counts as descending. Otherwise the first
			// face decides, and having no face gives false.
			if (preorder >= lowIndex)
			{
				if (faces.ko() == null)
					return false;

				return faces.ko().aI(lowIndex);
			}

			return true;
		}
		
		/// <summary>
		/// Tests if the supplied face is the first face of this node.
		/// </summary>
		internal bool aB(FhW f)
		{
			return faces.ko() == f;
		}


		/// <summary>
		/// Returns <i>true</i> if one of the outgoing edges leads to number.
		/// </summary>
		internal bool nZ(int number)
		{
			// Only the last face is checked.
			return faces.kR() != null && faces.kR().C(number);
		}


		/// <summary>
		/// Returns <i>true</i> if this node or one of the outgoing edges
		/// contains number.
		/// </summary>
		internal bool ao(int number)
		{
			return (nZ(number) || Hg() == number);
		}


		/// <summary>
		/// Tests, if none outgoing edge or this node contains number.
		/// </summary>
		internal bool aF(int number)
		{
			// True only if neither the last face, the external list's head nor the first face
			// reaches this number.
			return (!ao(number) && !ny(number));
		}


		/// <summary>
		/// Adds an embedded element.
		/// </summary>
		internal void aF(Fz element)
		{
			// Created only on the first add, so Hu can return null.
			if (embeddedElements == null)
				embeddedElements = new Fo();
			embeddedElements.Add(element);
		}


		/// <summary>
		/// Returns list of embedded elements.
		/// </summary>
		internal Fo Hu()
		{
			return embeddedElements;
		}


		/// <summary>
		/// Puts list as list of embedded elements.
		/// </summary>
		internal void aF(Fo list)
		{
			embeddedElements = list;
		}
	}
}
