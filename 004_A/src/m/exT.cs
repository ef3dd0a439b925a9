/*
 * Keeps the edges bounding a face in a Ws list and edits that list in place. w(old, a, b) and
 * FO(old, list) insert replacement edges at the old edge's list element and then remove that
 * element. H(first, second, replacement) undoes a two-edge split: it removes the element after
 * first, wrapping to the head, and sets first's element to replacement. Each edit locates its
 * element by scanning with vH.l; the replace and unreplace methods print a message through eDJ.u
 * and leave the list unchanged when no element matches.
 */
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace m
{
	/// <summary> "Face" - the list of edges bounding it. </summary>
	internal sealed class exT
	{
		private Ws edges;
		
		/// <summary> Constructor - Creates a new empty "Face" object. </summary>
		internal exT()
		{
			edges = new Ws();
		}
		
        /// <summary>
        /// True when some edge's c is node; an empty face gives false.
        /// </summary>
        public bool eB(WC node)
        {
            for (Wm i = w(); i.Q; i.L())
            {
                if (i.M.c == node)
                {
                    return true;
                }
            }
            
            return false;
        }
		
		/// <summary> Reads edges from this iterator object. </summary>
		public Wm w()
		{
			return edges.m();
		}
		
		public eKq p()
		{
			return new eOO(edges.m());
		}
		
		internal void eB(Wv edge)
		{
			edges.Y(edge);
		}

        /// <summary>
        /// Finds the first element whose edge's c matches first.c under vH.l, then inserts first
        /// and then second at it. If nothing matches, element is null when passed to edges.H.
        /// </summary>
        public void FO(Wv first, Wv second)
        {
            WC source = first.c;
            eO element = null;
            element = edges.L;
            for (; element != null; element = edges.m(element))
            {
                Wv edge = (Wv)element.E;
                if (vH.l<object, object>(edge.c, source, 224, '\u009A'))
                {
                    break;
                }
            }

            edges.H(first, element);
            edges.H(second, element);
        }
		
		public void w(Wv oldEdge, Wv firstEdge, Wv secondEdge)
		{
			eO element = null;
			for(element = edges.L; element != null; element = edges.m(element))
			{
				if(vH.l<object, object>(element.E, oldEdge, 151, '\u00ED'))
				{
					break;
				}
			}
			
			if(element == null)
			{
				eDJ.u<string, System.IO.TextWriter>(vB.I(468, 477), "Face: replace Edge: Edge not found !", 'ņ', 285);
				return ;
			}
			
			// The old element is the position both inserts are made at, so it is removed only
			// after them.
			edges.H(firstEdge, element);
			edges.H(secondEdge, element);
			
			//Remove unused linked list element
			edges.cS(element);
		}
		
		internal void FO(Wv oldEdge, Ws newEdges)
		{
			eO element = null;
			for(element = edges.L; element != null; element = edges.m(element))
			{
				if(vH.l<object, object>(element.E, oldEdge, 232, '\u0092'))
				{
					break;
				}
			}
			
			if(element == null)
			{
				eDJ.u<string, System.IO.TextWriter>(vB.I(949, 956), "Face: replace Edge: Edge not found !", 'ˆ', 669);
				return ;
			}
			
			for(Wm it = newEdges.m(); it.Q; it.L())
			{
				edges.H(it.M, element);
			}
			
			//Remove unused linked list element
			edges.cS(element);
		}

        internal void H(Wv first, Wv second, Wv replacement)
        {
            eO element = null;
            for (element = edges.L; element != null; element = edges.m(element))
            {
                if (vH.l<object, object>(element.E, first, 327, '\u013D'))
                {
                    break;
                }
            }

            if (element == null)
            {
                eDJ.u<string, System.IO.TextWriter>(vB.I(795, 786), "Face: unreplace Edge: first edge not found !", 'l', 55);
                return;
            }

            // The edge after the last element is taken to be the head, so a pair that spans the
            // end of the list is still found.
            eO next = edges.m(element);
            if (next == null)
            {
                next = edges.L;
            }

            if (edges.cx(next) != (object)second)
            {
                eDJ.u<string, System.IO.TextWriter>(vB.I(443, 434), "Face: unreplace Edge: second edge not found !", 'ɟ', 516);
                return;
            }

            // Removing second's element and putting replacement into first's element collapses the
            // two edges back into one.
            edges.cS(next);
            edges.q(element, replacement);
        }
		
		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			Wp.NN.q<System.Text.StringBuilder, string>(builder, "Edges: ", 572, '\u0219');
			for(Wm it = w(); it.Q; it.L())
				Wp.NN.q<System.Text.StringBuilder, string>(builder, evH.i<object>(it.M, 370, 374), 862, '\u037B').Append(" ");
			return builder.ToString();
		}
	}
}
