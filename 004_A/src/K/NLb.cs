/*
 * Link of an undirected doubly linked chain. cgp and d are its two neighbours with no fixed
 * direction, so traversal asks P for the neighbour other than the one it came from. Sentinels at a
 * chain's ends keep one neighbour null, which is why NLv passes null to P to reach a sentinel's
 * only neighbour. The methods insert one link, splice a whole NLv or unlink this link, rewriting
 * the neighbours' pointers each time.
 */
using System;

namespace K
{
    internal sealed class NLb
    {
        internal NLb cgp;
        internal NLb d;
        internal NLY H;

        internal NLb(NLY element, NLb first, NLb second)
        {
            H = element;
            cgp = first;
            d = second;
        }

        internal NLY n()
        {
            return H;
        }

        internal NLb P(NLb from) 
        {
            if (from == cgp) 
            {
                return d;
            }
            if (from == d) 
            {
                return cgp;
            }
            throw new Exception("Link not known!");
        }

        internal NLb dx(int side)
        {
            if (side == 0) 
            {
                return cgp;
            }
            return d;
        }

        internal void pQ(int side, NLb link)
        {
            if (side == 0) 
            {
                cgp = link;
                return;
            }
            d = link;
        }

        internal void pV(NLb oldLink, NLb newLink) 
        {
            if (oldLink == cgp) 
            {
                cgp = newLink;
                return;
            }
            if (oldLink == d) 
            {
                d = newLink;
                return;
            }
            throw new Exception("Link not known!");
        }

        internal int dx(NLb link) 
        {
            if (link == cgp) 
            {
                return 0;
            }
            if (link == d) 
            {
                return 1;
            }
            throw new Exception("Element not adjacent to this element!");
        }

        /// <summary>
        /// Joins the two neighbours to each other, clears this link's pointers and returns it so
        /// its element can still be read.
        /// </summary>
        internal NLb e() 
        {
            if (cgp != null)
            {
                cgp.pV(this, d);
            }
            if (d != null)
            {
                d.pV(this, cgp);
            }
            cgp = null;
            d = null;
            return this;
        }

        /// <summary>
        /// Inserts link on the side away from neighbour, between this link and its other neighbour,
        /// with link's side 0 facing this. Example: for chain A-B-C with B.cgp = A, B.pQ(A, L)
        /// gives A-B-L-C. The far neighbour must be non-null.
        /// </summary>
        internal void pQ(NLb neighbor, NLb link) 
        {
            if (neighbor == cgp) 
            {
                d.pV(this, link);
                link.pQ(1, d);
                d = link;
                link.pQ(0, this);
                return;
            }
            if (neighbor == d) 
            {
                cgp.pV(this, link);
                link.pQ(0, cgp);
                cgp = link;
                link.pQ(1, this);
                return;
            }
            throw new Exception("Link not known!");
        }

        /// <summary>
        /// Moves every link of list, in list order, onto the side away from neighbour, then resets
        /// list to empty with G. The chain then reads: this, list's first ... list's last, old far
        /// neighbour. An empty list leaves everything unchanged.
        /// </summary>
        internal void pV(NLb neighbor, NLv list) 
        {
            if (!list.w()) 
            {
                if (neighbor == cgp) 
                {
                    d.pV(this, list.Kh());
                    list.dB(d);
                    d = list.v();
                    list.dy(this);
                }
                else if (neighbor == d) 
                {
                    cgp.pV(this, list.Kh());
                    list.dB(cgp);
                    cgp = list.v();
                    list.dy(this);
                }
                else 
                {
                    throw new Exception("Link not known!");
                }
                list.G();
            }
        }

        /// <summary>
        /// Inserts link between this and its neighbour on side. Link's own side points at that
        /// neighbour and its opposite side (side ^ 1) points back at this.
        /// </summary>
        internal NLb pV(int side, NLb link)
        {
            NLb neighbor = dx(side);
            link.pQ(side, neighbor);
            link.pQ(side ^ 0x1, this);
            neighbor.pV(this, link);
            pQ(side, link);
            return link;
        }

        internal NLb pV(int side, NLY element)
        {
            return pV(side, new NLb(element, null, null));
        }
    }
}
