namespace A
{
	using System;

    /// <summary>
    /// Base for objects that hold an ordered llS of lll values; subclasses supply oP, ow and oi,
    /// while the virtual members here read and edit the two ends of that list.
    /// </summary>
    internal abstract class lSZ
    {
        ///<summary> The adjacency list of the current node. </summary>
        internal llS S;
			
        internal abstract string oP();

        internal abstract int ow();

        internal abstract llb oi();


        internal lSZ()
        {
            // Each instance starts with its own empty list; until something is added, R and L read
            // the pseudo-elements, whose element is null.
            this.S = new llS();
        }

        internal virtual string y()
        {
            return this.S.ToString();
        }

        internal virtual llS Q()
        {
            return this.S;
        }

        /// <summary>
        /// Returns the element at the other end from edge; llS.lPP throws if edge is at neither end
        /// or the list is empty.
        /// </summary>
        internal virtual lll lPq(lll edge)
        {
            return this.S.lPP(edge);
        }

        internal virtual lll R()
        {
            return this.S.oo();
        }

        internal virtual lll L()
        {
            return this.S.oZ();
        }

        internal virtual lll lPX(int side)
        {
            // Side 0 selects the first element; any other value selects the last.
            return side == 0 ? this.S.oo() : this.S.oZ();
        }

        /// <summary>
        /// Gives 0 or 1 only when the list has two different end elements. With no elements, one
        /// element, or the same element at both ends, the caller's fallback comes back unchecked.
        /// Example: [a, b] with edge b gives 1, while [a] with edge a gives the fallback.
        /// </summary>
        internal virtual int XD(lll edge, int fallback)
        {
            if (this.S.ZT())
            {
                if (edge == this.S.oo())
                    return 0;
                if (edge == this.S.oZ())
                    return 1;
                // Reached only when the ends differ and edge is neither of them.
                throw new Exception("Edge " + edge + " not adjacent to the node" + this + "!");
            }

            return fallback;
        }
			
        /// <summary>
        /// The first end is tried before the last. An end qualifies only if its edge answers true
        /// to oK, and the result is the element of the lla reached by a further om call from that
        /// end's lla. If neither end qualifies, the result is null. llD always answers false to oK,
        /// so an llD at an end never takes a branch here.
        /// </summary>
        internal virtual lll H()
        {
            return this.S.oo().oK()
                       ? this.S.om().om().oj()
                       : (this.S.oZ().oK() ? this.S.oY().om().oj() : (lll)null);
        }

        internal virtual bool I()
        {
            return this.S.ZT();
        }

        internal virtual lla lPD(lll edge)
        {
            return this.S.lPX(edge);
        }

        internal virtual lla lPN(lll edge)
        {
            return this.S.lPG(edge);
        }
			
        internal virtual void lPG(int side)
        {
            lSZ neighbor;
            lll target;
            if (side == 0 && this.S.oo().@or())
            {
                neighbor = this.S.oo().lPf(this);
                target = this.S.om().om().oj();
            }
            else if (side == 1 && this.S.oZ().@or())
            {
                neighbor = this.S.oZ().lPf(this);
                target = this.S.oY().om().oj();
            }
            else
                throw new Exception("Couldn't find any Shortcut-Edge!");

            // om is applied to whichever end of the neighbour's list holds target; if target is at
            // neither end, nothing is changed.
            if (neighbor.R() == target)
                neighbor.Q().om().om();
            else if (neighbor.L() == target)
                neighbor.Q().oY().om();
        }

        /// <summary>
        /// Puts edge beside the end where reference sits: first end gives lPN (front), last end
        /// gives lPD (back). Because the first end is checked first, a list whose only element is
        /// reference takes the first branch. There I() is false and side decides: 0 for front, 1
        /// for back. Example: with [a, b], bZ(e, a, 1) yields [e, a, b]; with [a], it yields [a,
        /// e].
        /// </summary>
        internal virtual void bZ(lll edge, lll reference, int side)
        {
            if (this.S.oo() == reference)
            {
                if (I())
                    lPN(edge);
                else if (side == 0)
                    lPN(edge);
                else
                    lPD(edge);
            }
            else if (this.S.oZ() == reference)
            {
                lPD(edge);
            }
            else
                throw new Exception("Edge was not found!");
        }

        /// <summary>
        /// Edges at an end get a direct om on that end's lla, which avoids a search. Any other
        /// position goes through llS.lPw, which walks the list to edge and calls the iterator's ja
        /// there.
        /// </summary>
        internal virtual void lPC(lll edge)
        {
            if (this.S.oo() == edge)
                this.S.om().om();
            else if (this.S.oZ() == edge)
                this.S.oY().om();
            else
                this.S.lPw(edge);
        }

        internal virtual bool of()
        {
            return false;
        }
    }

    ///<remarks> An implementation of a doublylinked list with punctures,
    ///          relative positions and some other special features for our purposes </remarks>
    internal sealed class llS
    {
        ///<summary> Left pseudo-element of the list (represents a puncture between the left element and predecessor). </summary>
        private lla left;
			
        ///<summary> Right pseudo-element of the list (represents a puncture between the right element and successor). </summary>
        private lla right;
			
        internal llS()
        {
            // right is built already linked to left, and XN then sets left's index-0 link to
            // right, so an empty list is just the two pseudo-elements facing each other.
            this.left = new lla(null, null, null);
            this.right = new lla(null, null, this.left);
            this.left.XN(0, this.right);
        }

        internal bool @or()
        {
            // lPr(x) is used throughout as "the link other than x"; reading left with lPr(null)
            // lands on right only when no element lies between them.
            return this.left.lPr(null) == this.right;
        }
			
        internal void oK()
        {
            // Puts both pseudo-elements back into the constructor's state, each linked only to the
            // other with its second link nulled. Any elements that were between them are no longer
            // reachable from this list.
            this.left.XN(0, this.right);
            this.left.XN(1, (lla)null);
            this.right.XN(1, this.left);
            this.right.XN(0, (lla)null);
        }

        ///<summary> Switches left pseudo-element and right pseudo-element. </summary>
        internal void ou()
        {
            // Since elements keep links without a fixed direction, exchanging the pseudo-elements
            // reverses the whole list in constant time. Iteration and every end accessor then see
            // the elements in the opposite order.
            lla node = this.left;
            this.left = this.right;
            this.right = node;
        }
			
        public b oj()
        {
            // Each call gives a fresh iterator positioned before the first element.
            return new ListIterator(this);
        }
			
        internal lla lPX(lll element)
        {
            // Wraps element in a new lla, links it after the current last element and returns that
            // lla so callers can keep it.
            lla node = new lla(element, null, null);
            this.lPX(node);
            return node;
        }

        internal void lPX(lla node)
        {
            // last is the element before the current last one. On an empty list right.lPr(null) is
            // left and left.lPr(right) is null, so the call becomes left.XN(null, node), the same
            // call lPP makes.
            lla last = this.right.lPr(null).lPr(this.right);
            this.right.lPr(null).XN(last, node);
        }

        internal lla lPG(lll element)
        {
            lla node = new lla(element, null, null);
            this.lPP(node);
            return node;
        }

        internal void lPP(lla node)
        {
            this.left.XN((lla)null, node);
        }

        internal void lPX(llS list)
        {
            // Same walk as lPX(lla), but XC receives a whole llS to attach after the last element;
            // lPG(llS) does the same at the front, starting from left.
            lla last = this.right.lPr(null).lPr(this.right);
            this.right.lPr(null).XC(last, list);
        }

        internal void lPG(llS list)
        {
            this.left.XC((lla)null, list);
        }
			
        internal void lPP(llS list)
        {
            // list's own pseudo-elements stay swapped after this call, so the caller's list is
            // left reversed.
            list.ou();
            this.lPX(list);
        }
			
        internal void lPw(llS list)
        {
            // Front-side counterpart of lPP(llS); list is likewise left reversed.
            list.ou();
            this.lPG(list);
        }
			
        internal void lPw(lll element)
        {
            // Linear search that stops at the first element reference-equal to element; ja then
            // acts on the element the last jl returned.
            b iterator = this.oj();
            while (iterator.y)
            {
                if (iterator.jl() == element)
                    break;
            }
            iterator.ja();
        }

        internal lla om()
        {
            // First real lla; on an empty list this is right itself.
            return this.left.lPr(null);
        }

        internal lla oY()
        {
            // Last real lla; on an empty list this is left itself.
            return this.right.lPr(null);
        }

        internal lla oV()
        {
            return this.left;
        }

        internal lla oE()
        {
            return this.right;
        }

        internal lll oo()
        {
            // On an empty list this reads right's element, which was built as null.
            return this.left.lPr(null).oj();
        }

        internal lll oZ()
        {
            return this.right.lPr(null).oj();
        }

        internal lll ZS()
        {
            // Steps to the first element, then uses lPr(left) to move to the one after it. In a
            // one-element list that step lands on right, so the result is right's null element.
            lla node = this.left.lPr(null);
            if (node != null)
                node = node.lPr(this.left);
            return node.oj();
        }

        internal lla Zl()
        {
            lla node = this.left.lPr(null);
            if (node != null)
                node = node.lPr(this.left);
            return node;
        }

        internal lll Za()
        {
            // Second-to-last element. On an empty list, stepping from left away from right finds
            // no link, so the null check is what returns null there.
            lla node = this.right.lPr(null).lPr(this.right);
            return node != null ? node.oj() : null;
        }

        internal lla Zb()
        {
            lla node = this.right.lPr(null).lPr(this.right);
            return node != null ? node : null;
        }

        internal void lPG(lla node)
        {
            // Mirror of lPw(lla): XC is called on the last element with right, where lPw uses the
            // first element with left.
            this.right.lPr(null).XC(this.right, node);
        }

        internal void lPw(lla node)
        {
            this.left.lPr(null).XC(this.left, node);
        }

        internal lll lPP(lll element)
        {
            // Given the element at one end, returns the element at the other. With one element
            // both ends match, so that same element comes back.
            if (!this.@or())
            {
                if (this.left.lPr(null).oj() == element)
                    return this.right.lPr(null).oj();
                else if (this.right.lPr(null).oj() == element)
                    return this.left.lPr(null).oj();
                else
                    throw new Exception("Element " + element + " is not at one of the ends of the list " + this + "!");
            }
            // Thrown only for an empty list; an element at neither end throws inside the branch
            // above.
            throw new Exception("Cannot search for the opposite element if list is empty!");
        }

        internal bool ZT()
        {
            // True only for a non-empty list whose end elements are different objects. A
            // one-element list gives false, which is how lSZ.I and XD tell a single edge from two.
            return !this.@or() && !( this.left.lPr(null).oj() == this.right.lPr(null).oj() );
        }

        ///<summary> Returns a string representation of this linked list. </summary>
        public override String ToString()
        {
            // Example: elements a and b give "[(a), (b)]", and an empty list gives "[]". Comparing
            // text with "[" makes only the first item skip the separator.
            String text = "[";
            b iterator = this.oj();

            while (iterator.y)
            {
                if (text != "[")
                    text += ", ";
                text += "(" + iterator.jl() + ")";
            }

	        return text + "]";
        }

        /// <summary>
        /// Keeps both previous and current, because which link to follow from an element depends on
        /// where the walk came from.
        /// </summary>
        private sealed class ListIterator : b
        {
            internal lla previous;
				
            internal lla current;
				
            private readonly llS list;
				
				
            public ListIterator(llS list)
            {
                this.list = list;
                this.previous = null;
                // Starting on left with no previous makes the first jl yield the first real
                // element.
                this.current = this.list.left;
            }
				
            public bool HasNext
            {
                get
                {
                    // There is more to read while the next lla is not the right pseudo-element.
                    return this.current.lPr(this.previous) != this.list.right;
                }
            }
				
            public object jl()
            {
                lla tmp;
					
                // Moves one step forward, using previous to choose the direction, and returns the
                // new current element.
                tmp = this.current;
                this.current = this.current.lPr(this.previous);
                this.previous = tmp;
					
                return this.current.oj();
            }
				
				
            public void ja()
            {
                lla tmp;
					
                // Steps back one position, so that current.lPr(previous) is again the element the
                // last jl returned; om is then called on that element.
                tmp = this.previous;
                this.previous = this.previous.lPr(this.current);
                this.current = tmp;
					
                this.current.lPr(this.previous).om();
            }
        }
    }

    ///<remarks> A simple implementation of a doublylinked list. </remarks>
    internal sealed class llT
    {
        ///<remarks> Start/end-node of the list (with information = null). </remarks>
        internal llh S;

        internal llT()
        {
            // S links to itself both ways, so an empty list is a one-node ring and its links are
            // never null.
            this.S = new llh(null, null, null);
            this.S.lPm(this.S);
            this.S.lPY(this.S);
        }

        internal bool oj()
        {
            // Empty when S's om link leads straight back to S.
            return this.S.om() == this.S;
        }

        ///<summary> Returns a <code>ListIterator</code> for this list. </summary>
        public b om()
        {
            return new ListIterator(this);
        }
			
        internal llh lPu(llq element)
        {
            // Works from S.l, the node before S and so the last in iteration order (which follows
            // dph from S). lPj works from S itself, at the head.
            return this.S.l.lPm(element);
        }
			
        internal void lPu(llh node)
        {
            this.S.l.lPV(node);
        }

        internal llh lPj(llq element)
        {
            return this.S.lPm(element);
        }

        internal void lPj(llh node)
        {
            this.S.lPV(node);
        }

        internal void lPm(llT list)
        {
            // Splices list in from the last node (oV), while lPu(llT) splices from S. The llT
            // overloads therefore use the opposite ends to the element overloads of the same
            // names.
            this.oV().lPm(list);
        }
			
        internal void lPu(llT list)
        {
            this.S.lPm(list);
        }
			
        internal void lPj(llT list)
        {
            // Zl reverses list before it is attached, and list stays reversed afterwards; lPY does
            // the same at the other end.
            list.Zl();
            this.lPm(list);
        }
			
        internal void lPY(llT list)
        {
            list.Zl();
            this.lPu(list);
        }

        internal llh oY()
        {
            // First node in iteration order; S itself when the list is empty.
            return this.S.dph;
        }

        internal llh oV()
        {
            return this.S.l;
        }
			
        internal llq oE()
        {
            llh node;
		    // Comparing the first node with S detects the empty ring, which throws; otherwise the
		    // element is read before oV takes the node out.
		    if((node = this.S.dph) != this.S) 
            {
			    llq t = node.oj();
                node.oV();
		        return t;
		    }
            throw new Exception("List is empty! Cannot remove any elements!");
        }
			
        internal llq oo()
        {
            llh node;
		    // Same as oE, but for the last node (S.l).
		    if((node = this.S.l) != this.S) 
            {
			    llq t = node.oj();
                node.oV();
		        return t;
            }
            throw new Exception("List is empty! Cannot remove any elements!");
        }

        internal llq oZ()
        {
            // Peeks without removing; on an empty list this reads S's own element, built as null.
            return this.S.dph.oj();
        }

        internal llq ZS()
        {
            return this.S.l.oj();
        }
			
        internal void Zl()
        {
            // Reverses the ring by swapping the two links of every node, S included. ltmp keeps
            // the old om link, lPm receives the old oY link and lPY receives the saved one. After
            // the swap, lg.oY() is the old om neighbour, and the do-while ends back at S, so each
            // node is swapped once.
            llh ltmp = null;
		    llh lg = this.S;
		    do {
			    ltmp = lg.om();
                lg.lPm(lg.oY());
                lg.lPY(ltmp);
			    lg = lg.oY();
            }
            while(lg != this.S);
        }

        ///<summary> Returns a string representation of this list. </summary>
        public override String ToString()
        {
            String text = "[";
            b iterator = this.om();

            while (iterator.y)
            {
                if (text != "[")
                    text += ", ";
                text += "(" + iterator.jl() + ")";
            }

	        return text + "]";
        }

        private sealed class ListIterator : b 
        {

            ///<remarks> Pointer to the element returned last. </remarks>
            internal llh current;
            private readonly llT list;

            public ListIterator(llT list)
            {
                this.list = list;
                // Starting on S makes the first jl return the first node's element.
                this.current = this.list.S;
            }
				
            public bool HasNext
            {
                get
                {
                    // The ring ends when the next dph link is the sentinel.
                    return this.current.dph != this.list.S;
                }
            }

            public object jl()
            {
                this.current = this.current.dph;
			    return this.current.oj();
            }
				
            public void ja()
            {
                // The l neighbour is saved before oV takes out the last returned node. current
                // moves back to that neighbour, so the next jl yields the node that followed the
                // removed one.
                llh lg = this.current.l;
					
                this.current.oV();
                this.current = lg;
            }
        }
    }

    internal sealed class llD : lll
    {
        internal int S;
			
        public llD(lSZ source, lSZ target, int value) : base(source, target)
        {
            this.S = value;
        }

        internal override int ou()
        {
            return this.S;
        }

        internal void lPf(int value)
        {
            this.S = value;
        }
			
        internal override bool @or()
        {
            return true;
        }
			
        internal override bool oK()
        {
            return false;
        }
    }

    /// <summary>
    /// Ordering whose oX does nothing and whose iterators read cursors: lPh from node.c() and oG
    /// from S.mm(). Neither iterator allows removal.
    /// </summary>
    internal class llC : lSo
    {
        internal llC() : base()
        {
        }
			
        internal llC(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
        {
        }

        protected override void oX()
        {}

        ///<returns> An <code>Iterator</code> over all inner nodes. </returns>	
        internal override b lPh(lD node)
        {
            return new InnerNodeIterator(node);
        }

        ///<returns> An <code>Iterator</code> over all nodes. </returns>	
        internal override b oG()
        {
            return new NodeIterator(this);
        }

        ///<summary> An iterator over all inner nodes. </summary>	
        private sealed class InnerNodeIterator : b
        {
            internal lb cursor;
            private readonly lD node;

            public InnerNodeIterator(lD node)
            {
                this.node = node;
                this.cursor = node.c();
            }
				
            public bool HasNext
            {
                get
                {
                    // The cursor is cast to r, and r's y serves as the has-more test.
                    return ((r)this.cursor).y;
                }
            }

            public object jl()
            {
                // The item is read before jC moves the cursor, so each call returns the item the
                // cursor was on.
                ll current = this.cursor.y;
                this.cursor.jC();
                return current;
            }
				
            public void ja()
            {
                throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
            }
        }

        ///<summary> An iterator over all nodes. </summary>	
        private sealed class NodeIterator : b
        {
            internal lh cursor;
            private readonly llC ordering;

            public NodeIterator(llC ordering)
            {
                this.ordering = ordering;
                // Same cursor pattern as InnerNodeIterator, taken from the ordering's S.mm().
                this.cursor = this.ordering.S.mm();
            }
				
            public bool HasNext
            {
                get
                {
                    return ((r)this.cursor).y;
                }
            }
				
            public object jl()
            {
                lD current = this.cursor.y;
                this.cursor.jC();
				
                return current;
            }
				
            public void ja()
            {
                throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
            }
        }
    }

    ///<summary> This class realizes TreeOrdering with a DFS-beginning at a fixed point. 
    ///          All nodes will be given an integer-number corresponding to the DFS-order.
    ///          You can then traverse all nodes by traversing 0..n-1. </summary>
    internal sealed class llX : llC
    {
        /// <summary>
        /// While null, oG falls back to llC's cursor iteration; once set, the array fixes the order
        /// oG returns.
        /// </summary>
        internal lD[] S;
			
        public llX() : base()
        {
            this.S = null;
        }

        protected override void oX()
        {}

        ///<summary> Returns an <code>Iterator</code> over all nodes. </summary>	
        internal override b oG()
        {
            // A null array at call time selects the inherited cursor iterator; the choice is made
            // anew on each oG call.
            if(this.S == null)
                return base.oG();

            return new NodeArrayIterator(this);
        }

        ///<summary> An iterator over all nodes. </summary>	
        private sealed class NodeArrayIterator : b
        {
            /// <summary>
            /// Counts returned items. jl increments first and reads position-1, so the first call
            /// returns S[0] and HasNext turns false after S.Length calls.
            /// </summary>
            internal int position;
            private readonly llX ordering;

            public NodeArrayIterator(llX ordering)
            {
                this.ordering = ordering;
                this.position = 0;
            }
				
            public bool HasNext
            {
                get
                {
                    return this.position < this.ordering.S.Length;
                }
            }
				
            public object jl()
            {
                this.position++;
                return this.ordering.S[this.position-1];
            }
				
            /// <summary>
            /// Does nothing, so the array and position stay unchanged.
            /// </summary>
            public void ja()
            {
            }
        }
    }

    internal sealed partial class llG : System.Collections.IComparer
    {
        private lm S;
        private bT dpn;

        public llG(lm cache, bT key)
        {
            this.S = cache;
            this.dpn = key;
        }

        ///<summary> Compares its two <code>ll</code> arguments for order.</summary>
        ///<returns> a negative integer, zero, or a positive integer as the
        ///          first argument is less than, equal to, 
        ///          or greater than the second.</returns>
        public int Compare(Object first, Object second)
        {
            // Orders by the difference of lPV values. Example: 3 and 7 give -4, so first sorts
            // before second; equal values give 0.
            return this.lPV((ll)first) - this.lPV((ll)second);
        }
    }

    internal sealed partial class llP : System.Collections.IComparer
    {
        internal lm S;
		
        internal lD dpo;
			
        public llP(lm cache, lD node)
        {
            this.S = cache;
            dpo = node;
        }

        private double y(q point, bool vertical)
        {
            // Distance along one axis from point to the value that S gives for dpo: bn is compared
            // against S.llS(dpo) when vertical, and bk against S.lSZ(dpo) otherwise.
            return vertical ? System.Math.Abs(point.bn - this.S.llS(this.dpo))
                            : System.Math.Abs(point.bk - this.S.lSZ(this.dpo));
        }

        private bool TS(q first, q second, q candidate)
        {
            // When first and second lie farther apart in bn than in bk, candidate.bk is tested
            // against second.bk; otherwise, equal gaps included, bn is tested. Example: first (bk
            // 0, bn 0) and second (bk 1, bn 5) give candidate.bk <= 1.
            return System.Math.Abs(first.bk - second.bk) < System.Math.Abs(first.bn - second.bn) ? candidate.bk <= second.bk
                                                                                                 : candidate.bn <= second.bn;
        }
		
        private bool Q(q first, q second)
        {
            // Same test that TS uses to choose its axis: true only when the bn gap is strictly
            // larger.
            return System.Math.Abs(first.bk - second.bk) < System.Math.Abs(first.bn - second.bn);
        }
    }

    ///<summary> Compares two <code>ll</code> by the values stored for the nodes
    ///          opposite to a common node. </summary>
    internal sealed class llK : System.Collections.IComparer
    {
        private lD node;
        private lS nodeInfo;

        ///<summary> Sets the common node and the map holding the information of the nodes. </summary>
        ///<param name="node">the common node</param>
        ///<param name="nodeInfo">the node information</param>
        public llK(lD node, lS nodeInfo)
        {
            this.node = node;
            this.nodeInfo = nodeInfo;
        }

        ///<returns>  a negative integer, zero, or a positive integer as the first argument is less than, equal to, or greater than the second. </returns>
        ///<summary> Compares its two arguments for order. </summary>
        public int Compare(Object first, Object second)
        {

            ll Z1 = (ll)first;
            ll Z2 = (ll)second;

            // Each argument is mapped to the lD that lSa returns for the common lD, and that lD's
            // entry in nodeInfo supplies the number compared.
            lD d1 = Z1.lSa(this.node);
            lD d2 = Z2.lSa(this.node);

            bu.lXu i1 = (bu.lXu)this.nodeInfo.qw(d1);
            bu.lXu i2 = (bu.lXu)this.nodeInfo.qw(d2);

            double y1 = ((bu.lXj)i1.e()).y;
            double y2 = ((bu.lXj)i2.e()).y;

            // An explicit -1/0/1 avoids turning a double difference into an int. If either y is
            // NaN, both tests fail and the pair counts as equal.
            return y1 < y2 ? -1
                 : y1 > y2 ? 1
                 : 0;
        }
    }
}
