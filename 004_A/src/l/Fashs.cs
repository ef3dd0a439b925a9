using System;

namespace   l
{
   /// <summary> 
   /// Planarization handler that creates reversed edges and collects the edges reported to it.
   /// </summary>
   internal sealed class nHs : Qp, nOU
   {
      public nHs()
      {  
         m = new De();
         inputGraph = null;
      }
    
      /// <summary>
      /// Creates the planarization for the graph in the given container.
      /// </summary>
      /// <param name="container">The container for the graph. The result of the computation is stored in this container.</param>
      public void Tj(niK container)
      {
         inputGraph = container.k();
         sQ(inputGraph);

         DQ.b(0, "  Create reversed edges ...");
         // Every edge is handed to the container, from the last back to the first, before S()
         // runs. The final d call then uses the cursor's last edge, where the loop began.
         Di ec = inputGraph.EC();
         ((ng)ec).T();
         while (ec.r) 
         {
            container.I(ec.T);
            ec.U();
         }
         container.S();

         ((ng)ec).T();
         container.d(container.Y(ec.T));
      }
        
      public De g()
        {
          return m;

      }
      
      #region Private helper methods
      /// <summary>
      /// Calls with ignore set are dropped. Every other edge is recorded both in m and at the node.
      /// </summary>
      protected override void C(Dp edge, DH node, bool ignore)
      {
         if(ignore) return;
         m.Add(edge);
         node.d.z(edge);
      }
      #endregion

      private zaldaNia.jalsaTro.Algorithms.Graph inputGraph;
   }

   /// <summary>
   /// Runs the planarity test first. Only non-planar input reaches the given handler. state records
   /// which result g() must return.
   /// </summary>
   internal sealed class nHi : nOU
   {
      public nHi(nOU handler)
        {
            Y = null;
            if ((handler == null)) {
                throw new ArgumentException("You must specify a handler for non-planar graphs!");
            }
            Y = handler;
            tester = new nHC();

        }

        public void Tj(niK container)
      {
         if(tester.aj(container)){
            state = 1;
         }else{
            Y.Tj(container);
            state = 2;
	 }
      }

      public De g()
      {
     // state 0 means Tj has not run yet.
     if ((state == 0)) {
      throw new Exception("Invalid Execution Order: call \'createPlanarization\' first!");
     }
        if ((state == 1)) {
            return tester.a();
        }
        return Y.g();

      }

      #region privates
 

     internal nOU Y;
        private int state;
        private nHC tester;
        internal static int[] rE;

        #endregion
   }

   /// <summary>
   /// Reads the cursor in pairs: Tz gives the current edge and its cyclic successor, then steps
   /// back, so the position is unchanged.
   /// </summary>
   internal sealed class nHO : nOB
   {
      public nHO(Di edgeCursor)
      {
         cursor = edgeCursor;
         cursor.Q();
         valid = cursor.r;
      }

     public void Tz(Dp[] pair)
      {
	    if ((pair == null))
        {
            throw new ArgumentException("Parameter == null");
        }
        if ((pair.Length < 2))
        {
            throw new ArgumentException("Parameter Array Size < 2");
        }
        if(! valid)
        {
            throw new Exception("Cursor is not valid");
        }
        // nH() steps to the cyclic successor and ne() steps back, so the position and valid are
        // unchanged after Tz.
        pair[0] = cursor.T;
        cursor.nH();
         pair[1] = cursor.T;
         cursor.ne();
      }

      public bool Ok
      {
         get
         {
            return valid;
         }
      }

      public void e()
      {
         cursor.e();
         valid = cursor.r;
      }

      public void U()
      {
         cursor.U();
         valid = cursor.r;
      }

      public void Q()
      {
         cursor.Q();
         valid = cursor.r;
      }

      public void T()
      {
         ((ng)cursor).T();
         valid = cursor.r;
      }

      /// <summary>
      /// Each read through Current gives the current edge and its cyclic successor; the cursor
      /// does not move.
      /// </summary>
      public object Current
      {
         get
         {
            Dp[] array = new Dp[2];
            this.Tz(array);
            return array;
         }
      }

      public int Size
      {
         get 
         {
            return cursor.V;
         }
      }

      private Di cursor;
      private bool valid;
   }
   
   internal sealed class nHC
   {
        public nHC()
      {
         p = new nHp();
      }

      public bool aj(zaldaNia.jalsaTro.Algorithms.Graph graph)
      {
         return p.aR(graph);
      }

      public bool aj(niK container)
      {
         return p.aB(container);
      }

      public De a()
      {
         return p.h();
      }
      public bool u(niK container)
      {
        return p.W(container);
      }

      #region Privates
      internal nHp p;
      #endregion
   }

   internal abstract class nHH
   {
      internal nHH()
      {
      }

      internal nHH(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            J(graph);
        }

      internal virtual void J(zaldaNia.jalsaTro.Algorithms.Graph graph)
      {
         m = graph;
         OH();
      }

      

      #region Privates
      protected abstract void OH();
      internal  abstract DV aK(DH node);
      internal  abstract DV Oe();
      internal zaldaNia.jalsaTro.Algorithms.Graph m;
      #endregion
   }

   internal abstract class nHe
   {
      internal nHe()
      {
         y = new nHU();
      }
      
      /// <summary> 
      /// Returns a brief informational string about this node.
      /// </summary>
      internal virtual string b()
      {
         return gO.v<object>(y, 'ʺ', 741);
      }
      
      /// <summary>
      /// Returns the LinkedList of edges adjacent to this node.
      ///
      /// </summary>
      /// <returns> the LinkedList of adjacent edges.
      /// </returns>
      internal virtual nHU m()
      {
         return y;
      }

      /// <summary>
      /// Returns the element at the opposite end of this node's incident list relative to the given element.
      ///
      /// </summary>
      /// <returns> this node's incident element at the other end of the list.
      /// </returns>
      internal virtual nHQ az(nHQ edge)
      {
         return y.gi(edge);
      }
      
      /// <summary>
      /// Returns this node's first incident element or <code>null</code> if this node has no incident edges.
      ///
      /// </summary>
      /// <returns> this node's first incident element.
      /// </returns>
      internal virtual nHQ I()
      {
         return y.ab();
      }

      /// <summary>
      /// return this node's last incident element or <code>null</code> if this node has no incident edges.
      ///
      /// </summary>
      /// <returns> this node's last incident element.
      /// </returns>
      internal virtual nHQ G()
      {
         return y.aa();
      }

      /// <summary>
      /// Returns this node's reference element with respect a given reference (0: first, 1: last).
      ///
      /// </summary>
      /// <param name="reference"> the reference for the elements
      /// </param>
      /// <returns> this node's first or last incident element.
      /// </returns>
      internal virtual nHQ m(int reference)
      {
         if (reference == 0)
         {
            return y.ab();
         }
         else
         {
            return y.aa();
         }
      }

      /// <summary>
      /// Reports whether edge is the first (0) or last (1) incident element. When first and last
      /// hold the same edge, or the list is empty, defaultReference is returned instead and edge is
      /// not checked.
      /// </summary>
      internal virtual int Oy(nHQ edge, int defaultReference)
      {
         if (y.aM())
         {
            if (y.ab() == edge)
            {
               return 0;
            }
            else
            {
               if (y.aa() == edge)
               {
                  return 1;
               }
              else
               {
                  throw new Exception("Edge " + edge + " not adjacent to the node" + this + "!");
               }
            }
         }
         else
         {
            return defaultReference;
         }
      }

      /// <summary>
      /// Removes and returns the first or last incident edge that subsumes other edges.
      ///
      /// </summary>
      /// <returns> the removed edge or <code>null</code> if there is none.
      /// </returns>
      internal virtual nHQ v()
      {
          if (y.ab().Ow())
         {
            return y.E().x().S();
         }
         else
         {
            if (y.aa().Ow())
            {
               return y.q().x().S();
            }
            else
            {
               return null;
            }
         }
      }
      
      /// <summary>
      /// Checks whether the first and the last incident element of this node differ.
      ///
      /// </summary>
      internal virtual bool F()
      {
            return y.aM();
      }
      
      /// <summary>
      /// Appends the given edge to the end of this node's incidence list.
      ///
      /// </summary>
      /// <param name="edge"> the edge to be appended.
      /// </param>
      internal virtual nHT gf(nHQ edge)
      {
         return y.gp(edge);
      }
      
      internal virtual nHT gn(nHQ edge)
      {
         return y.gs(edge);
      }

      /// <summary>
      /// Removes the shortcut edge at the given reference.
      /// </summary>
      /// <param name="reference">the reference to the shortcut edge</param>
      internal virtual void F(int reference)
      {
         nHe other=null;
         nHQ shortcut=null;
      
         if (reference == 0)
         {
            if (y.ab().Og())
            {
               other = y.ab().gM(this);
               shortcut = y.E().x().S();
            }
         }
         else
         {
            if (reference == 1)
            {
               if (y.aa().Og())
               {
                  other = y.aa().gM(this);
                  shortcut = y.q().x().S();
               }
            }
         }
         if (other == null)
         {
            throw new Exception("Couldn't find any Shortcut-Edge!");
         }
         if (other.I() == shortcut)
         {
            other.m().E().x();
         }
         else if (other.G() == shortcut)
         {
            other.m().q().x();
         }
      }

      /// <summary>
      /// Inserts edge next to endEdge, which must be at one end. If the list holds only endEdge,
      /// reference decides between front (0) and back.
      /// </summary>
      internal virtual void Dz(nHQ edge, nHQ endEdge, int reference)
      {
            if (y.ab() == endEdge)
                if (F())
                    this.gn(edge);
                else if (reference == 0)
                    this.gn(edge);
                else
                    this.gf(edge);
            else if (y.aa() == endEdge)
                this.gf(edge);
            else
                throw new Exception("Edge was not found!");
      }

      /// <summary>
      /// The end positions are tested first so the common case avoids a full scan with gO.
      /// </summary>
      internal virtual void gD(nHQ edge)
      {
         if (y.ab() == edge) 
         {
            y.E().x();
         } 
         else 
         { 
            if (y.aa() == edge) 
            {
               y.q().x();
            } 
            else 
            {
               y.gO(edge);
            }
         }
      }
      
      internal abstract string OU();
      internal virtual bool OT()
      {
         return false;
      }
      internal abstract int OQ();
      internal nHU y;
      internal abstract nHa Oa();
   }
	
   /// <summary>
   /// A doubly linked list whose elements hold two neighbour slots with no fixed direction.
   /// Traversal therefore always needs the previous element. head and tail are sentinels and carry
   /// no edge.
   /// </summary>
   internal sealed class nHU 
   {
      internal nHU()
      {
         // head starts linked to tail, and tail's side-1 slot points back to head. That gives an
         // empty list.
         head = new nHT(null,null,null);
         tail = new nHT(null,null,head);
         head.OB(0,tail);
      }

      internal bool Y()
      {
         return head.gH(null) == tail;
      }
      
      /// <summary>
      /// Rewires both sentinels back to the empty state without touching any former elements.
      /// </summary>
      internal void I() 
      {
         head.OB(0,tail);
         head.OB(1,(nHT)null);
         tail.OB(1,head);
         tail.OB(0,(nHT)null);
      }

      /// <summary>
      /// Swapping the sentinels reverses the list in O(1). This works only because elements store
      /// no direction of their own.
      /// </summary>
      internal void F()
      {
         nHT first = head;
         head = tail;
         tail = first;
      }
      public DV N()
      {
         return new AEv(this);
      }
      internal nHT gp(nHQ edge)
      {
         nHT link = new nHT(edge,null,null);
         gp(link);
	 return link;
      }
      
      /// <summary>
      /// Locates the element before tail from tail's side so that OB can splice the new link in
      /// between.
      /// </summary>
      internal void gp(nHT link)
      {
         nHT previous = tail.gH(null).gH(tail);
         tail.gH(null).OB(previous,link);
      }
      
      internal nHT gs(nHQ edge)
      {
         nHT link = new nHT(edge,null,null);
         gi(link);
	 return link;
      }

      internal void gi(nHT link)
      {
         head.OB(null,link);
      }
      
      internal void gp(nHU list)
      {
         nHT previous = tail.gH(null).gH(tail);
         tail.gH(null).Ol(previous,list);
      }

      internal void gs(nHU list)
      {
         head.Ol(null,list);
      }
      
      /// <summary>
      /// Reverses list and then appends it. Both lists are modified, and list is left empty.
      /// </summary>
      internal void gi(nHU list)
      {
         list.F();
         gp(list);
      }
      
      internal void gO(nHU list)
      {
         list.F();
         gs(list);
      }
      
      /// <summary>
      /// Removes the first element holding edge. If edge is absent, the loop runs to the end and
      /// the element last visited is removed anyway.
      /// </summary>
      internal void gO(nHQ edge)
      {
         DV iterator = N();
         while (iterator.J) 
         {
            if (iterator.i() == edge)
               break;
         }
         iterator.s();
      }
      
      internal nHT E()
      {
         return head.gH(null);
      }
   
      internal nHT q()
      {
         return tail.gH(null);
      }
      
      internal nHT x()
      {
         return head;
      }

      internal nHT P()
      {
         return tail;
      }
      
      internal nHQ ab()
      {
         return head.gH(null).S();
      }
   
      internal nHQ aa()
      {
         return tail.gH(null).S();
      }
      
      /// <summary>
      /// Returns the second element. On an empty list, tail is reached and S() returns its null
      /// edge.
      /// </summary>
      internal nHQ aY()
      {
         nHT link = head.gH(null);
         if (link != null)
         {
            link = link.gH(head);
         }
         return link.S();
      }
      
      internal nHT ag()
      {
         nHT link = head.gH(null);
         if (link != null)
         {
            link = link.gH(head);
         }
         return link;
      }
      
      internal nHQ aT()
      {
         nHT link = tail.gH(null).gH(tail);
         if (link != null)
         {
            return link.S();
         }
         return null;
      }
      
      internal nHT aI()
      {
         nHT link = tail.gH(null).gH(tail);
         if (link != null)
         {
            return link;
         }
         return null;
      }
      
      internal void gs(nHT link)
      {
         tail.gH(null).Ol(tail,link);
      }
      
      internal void gO(nHT link)
      {
         head.gH(null).Ol(head,link);
      }
      

      /// <summary>
      /// Edge must sit at one end of a non-empty list. Otherwise this throws. For a one-element
      /// list the same edge comes back.
      /// </summary>
      internal nHQ gi(nHQ edge)
      {
         if (!Y())
         {
            if (head.gH(null).S() == edge)
            {
               return tail.gH(null).S();
            }
            else
            {
               if (tail.gH(null).S() == edge)
               {
                  return head.gH(null).S();
               }
               else
               {
                  throw new Exception("Element " + edge + " is not at one of the ends of the list " + this + "!");
               }
            }
         }
         else
         {
            throw new Exception("Cannot search for the opposite element if list is empty!");
         }
      }
      
      /// <summary>
      /// False when the list is empty or when first and last hold the same edge, for example a
      /// single element.
      /// </summary>
      internal bool aM()
      {
         return ! Y() && !(head.gH(null).S() == tail.gH(null).S());
      }

    
      public override String ToString()
      {
         String s = "[";

         // Uses the iterator's J, which is not the HasNext property shown on AEv.
         for(DV iterator = N(); iterator.J;)
         {
            s = s + "(" + iterator.i() + ")";
            if(iterator.J)
               s = s + ", ";
         }
         return s+"]";
      }

      private nHT head;
      private nHT tail;

      /// <summary>
      /// Iterator state is the pair (previous, current), since links do not know their direction.
      /// i() advances first and then returns the new current.
      /// </summary>
      private sealed class AEv : DV
      {
         public AEv(nHU owner)
         {
            list = owner;
            previous = null;
            current = list.head;
         }

         public bool HasNext 
         {
            get
            { 
               return !(current.gH(previous) == list.tail);
            }
         }

         public object i()
         {
            nHT last = current;
            current = current.gH(previous);
            previous = last;
            return current.S();
         }

         /// <summary>
         /// Removes the element most recently returned by i() and steps back to the one before it,
         /// so iteration can continue.
         /// </summary>
         public void s()
         {
            nHT last = previous;
            previous = previous.gH(current);
            current = last;
            current.gH(previous).x();
         }
         internal nHT previous;
         internal nHT current;
         private readonly nHU list;
      }
   }
	
   internal partial class nHQ
   {
      /// <summary>
      /// Constructs a new edge between the given nodes that subsumes the given edge.
      /// </summary>
      internal nHQ(nHe sourceNode, nHe targetNode, Dp edge)
      {
         orientation=1;
         l = null;
         l = new nH();
         l.Add(edge);
         source = sourceNode;
         target = targetNode;
      }

      /// <summary>
      /// Constructs a new original edge with the given parameters.
      ///
      /// </summary>
      /// <param name="sourceNode"> the source of the edge.
      /// </param>
      /// <param name="targetNode"> the target of the edge.
      /// </param>
      internal nHQ(nHe sourceNode, nHe targetNode)
      {
         orientation=1;
         l = null;
         source=sourceNode;
         target=targetNode;
      }

      public override string ToString()
      {
         string s = source.OU()+"->"+target.OU();
         if (orientation<0)
            s = "-"+s;

         if (Og())
         {
            s+="*";
         }
         if (!RP())
         {
            s+=" (ne)";
         }
         
         return s;
      }
      /// <summary>
      /// Returns the list of edges which are subsumed by this edge, this is null if this
      /// edge is an original edge.
      ///
      /// </summary>
      internal virtual nH P()
      {
         return l;
      }
      
      /// <summary>
      /// Returns whether or not this edge is original, i.e. it is not subsumed by any other edge.
      ///
      /// </summary>
      /// <returns> whether or not this edge is original.
      /// </returns>
      internal virtual bool Og()
      {
         return l == null;
      }
      
      /// <summary>
      /// Returns whether or not this edge subsumes other edges.
      ///
      /// </summary>
      /// <returns> whether or not this edge subsumes other edges.
      /// </returns>
      internal virtual bool Ow()
      {
         // Edges flagged by RR() no longer count as subsuming, even though their subsumed list is
         // kept.
         return ((l != null) && ! flagged);
      }

      /// <summary>
      /// Returns the other (source or target) node of this edge than the node provided.
      ///
      /// </summary>
      /// <param name="node"> one of the end nodes of this edge.
      /// </param>
      /// <returns> Returns the other (source or target) node of this edge than the node provided.
      /// </returns>
      internal virtual nHe gM(nHe node)
      {
         // A source that reports OT() is replaced by its Oa() and cached. Comparisons then see the
         // resolved node.
         if (source.OT())
         {
            source = source.Oa();
         }

         if (source == node)
         {
            return target;
         }
         if (target == node)
         {
            return source;
         }
         throw new Exception("The edge " + this + " is not connected to the node " + node + "!");
      }
      
      internal virtual void S(nHe node)
      {
         source = node;
      }

      internal virtual nHe I()
      {
         if (source.OT())
         {
               source = source.Oa();
         }
         return source;
      }

      internal virtual nHe m()
      {
            return target;
      }

      /// <summary>
      /// Orient this edge the other way round.
      /// </summary>
      internal virtual void L()
      {
         this.orientation = -this.orientation;
      }

      internal virtual int t()
      {
         return this.orientation;
      }

      internal virtual void gM(Dp edge)
      {
         l.Add(edge);
      }
      
      internal virtual int k()
      {
         if (l == null)
         {
            return 0;
         }
         // Only valid for edges built with a subsumed edge. Original edges have a null l.
         return l.i;
      }
      
      internal virtual Dp RQ()
      {
         return (Dp) l.I;
      }
      
      internal virtual void RR()
      {
         flagged = true;
      }
      
      internal virtual bool RP()
      {
         return flagged;
      }
      
      internal virtual int OX()
      {
         return 1;
      }

      private nHe source;
      private nHe target;
      private bool flagged;
      private int orientation;
   }

   internal sealed class nHT
   {
      internal nHT(nHQ edge, nHT first, nHT second)
      {
         m = edge;
         l = first;
         J = second;
      }
      
      internal nHQ S()
      {
         return m;
      }

      /// <summary>
      /// Links keep no fixed direction. Given the neighbour you came from, this returns the other
      /// one. Passing null at a list end yields the single real neighbour.
      /// </summary>
      internal nHT gH(nHT link)
      {
         if (link == l)
         {
            return J;
         }
         if (link == J)
         {
            return l;
         }

         throw new Exception("Link not known!");
      }
      
      internal nHT gC(int side)
      {
         if (side == 0)
         {
            return l;
         }

         return J;
      }
      
      internal void OB(int side, nHT link)
      {
         if (side == 0)
         {
            this.l = link;
         }
         else
         {
            this.J = link;
         }
      }
      
      internal void Ol(nHT oldLink, nHT newLink)
      {
         if (oldLink == l)
         {
            this.l = newLink;
            return;
         }
         else if (oldLink == J)
         {
            this.J = newLink;
            return;
         }
         throw new Exception("Link not known!");
      }
      
      internal int gC(nHT link)
      {
         if (link == l)
         {
            return 0;
         }
         if (link == J)
         {
            return 1;
         }
	 throw new Exception("Element not adjacent to this element!");
      }
      
      /// <summary>
      /// Unlinks this element and joins its two neighbours directly. Both of its own links end up
      /// null, so calling it a second time changes nothing.
      /// </summary>
      internal nHT x()
      {
         if (this.l != null)
         {
            this.l.Ol(this,this.J);
         }
         if (J != null)
         {
            this.J.Ol(this,this.l);
         }
         this.l = null;
         this.J = null;
         return this;
      }
      
      /// <summary>
      /// Splices link in next to this one on the side facing away from neighbour. It is the link on
      /// the far side of neighbour that gets rewired, so neighbour must already be adjacent, or
      /// "Link not known!" is thrown.
      /// </summary>
      internal void OB(nHT neighbour, nHT link)
      {
         if (neighbour == l)
         {
            this.J.Ol(this,link);
            link.OB(1,this.J);
            this.J = link;
            link.OB(0,this);
            return;
         }
         else if (neighbour == J)
         {
            this.l.Ol(this,link);
            link.OB(0,this.l);
            this.l = link;
            link.OB(1,this);
            return;
         }
	 throw new Exception("Link not known!");
         
      }
      
      /// <summary>
      /// Moves all elements of list in next to this link, on the side away from neighbour. The
      /// donor's sentinels are then reset by list.I(), leaving list empty and reusable. An empty
      /// list is a no-op.
      /// </summary>
      internal void Ol(nHT neighbour, nHU list)
      {
         if (!list.Y())
         {
            if (neighbour == l)
            {
               this.J.Ol(this,list.q());
               list.gs(this.J);
               this.J = list.E();
               list.gO(this);
            }
            else if (neighbour == J)
            {
               this.l.Ol(this,list.q());
               list.gs(this.l);
               this.l = list.E();
               list.gO(this);
            }
            else
            {
               throw new Exception("Link not known!");
            }
            list.I();
         }
      }
      
      /// <summary>
      /// Inserts link on the given side (0 or 1) of this element. The current neighbour on that
      /// side must be non-null, because its back-pointer is rewritten.
      /// </summary>
      internal nHT Ol(int side, nHT link)
      {
         nHT neighbour = gC(side);
         link.OB(side, neighbour);
         link.OB(side ^ 1, this);
         neighbour.Ol(this, link);
         OB(side, link);
         return link;
      }
      
      internal nHT Ol(int side, nHQ edge)
      {
         return Ol(side, new nHT(edge, null, null));
      }
   internal nHQ m;
   internal nHT J;
   internal nHT l;
   }

   internal sealed partial class nHa : nHe
   {
      internal nHa(DH originalNode, int index, nHQ edge)
      {
         lowPoint = Int32.MaxValue;
         lowNumber = Int32.MaxValue;
         number = -1;
         node = null;
         // number, lowNumber and lowPoint all start at index, and treeEdge is the edge this node
         // was reached by.
         incidences = new nHg();
         O = new nH();
         cit = new nH();
         S = null;
         node = originalNode;
         number = index;
         lowPoint = index;
         lowNumber = index;
         treeEdge = edge;

      }

      public override string ToString()
      {
         if (y != null)
            return De.H(OQ(), 547,540) + ": " + gO.v<object>(y, 'ȴ', 619);
         else
            return System.Convert.ToString(OQ());
      }
      
      internal override String OU()
      {
         return De.H(OQ(), 435, 396);
      }
      
      internal override nHa Oa()
      {
         return this;
      }

      internal nHw gH(nHX element)
      {
         return incidences.gU(element);
      }
      internal nHw az(nHX element)
      {
         return incidences.gQ(element);
      }
   
      /// <summary>
      /// Returns the incidence list structure of this node.
      ///
      /// </summary>
      internal nHg x()
      {
         return incidences;
      }
      
      internal nH F()
      {
         return O;
      }

      /// <summary>
      /// Merges element's edge at reference with this node's edge at otherReference into a new edge
      /// between their far endpoints. The OX() weights are summed. A subsuming edge taken from
      /// oView's end is put back on the same side afterwards. element's edges are then moved onto
      /// this node's list, reversed first when both references match.
      /// </summary>
      internal nHQ Dz(nHX element, int reference, int otherReference)
      {
         nHQ edge = element.m(reference);
         if (edge == null)
         {
            nCX.G<System.IO.TextWriter, string>(DH.NE.E('ʘ', 'ʈ'), "Error!", 761, 763);
         }
         nHe oe = edge.gM((nHe) element);
         // Computed before any removal. reference ^ 1 picks the opposite end as the default when
         // oe's list has matching ends.
         int refOppEdge = oe.Oy(edge, reference ^ 1);
         nHQ nextEdge = m(otherReference);
         nHe oView = nextEdge.gM((nHe) this);
         nHQ shortcutEdge = oView.v();
         int refThisEdge = oView.Oy(nextEdge, otherReference ^ 1);
         nHQ latestEdge = nHp.Y(oe, oView, refOppEdge, refThisEdge, (edge.OX() + nextEdge.OX()));
         if (shortcutEdge != null)
         {
            if (refThisEdge == 0)
            {
               oView.gn(shortcutEdge);
            }
            else if (refThisEdge == 1)
            {
               oView.gf(shortcutEdge);
            }
         }
         element.F();
         if (reference == otherReference)
         {
            element.A();
         }
         if (otherReference == 0)
         {
            y.gs(element.m());
         }
         else
         {
            y.gp(element.m());
         }

         return latestEdge;
      }

      /// <summary>
      /// Adds an incidence element to the incidence list of this node.
      ///
      /// </summary>
      /// <param name="element"> the incidence element to add.
      /// </param>
      internal void ge(nHX element)
      {
         if (t == null)
         {
            t = new nH();
         }
         t.Add(element);
      }
      
      /// <summary>
      /// Appends the incident edges of all added incidence elements to this node's edge list.
      /// </summary>
      internal void W()
      {
         if (t != null)
         {
            DV iterator = t.n();
            while (iterator.J)
            {
               nHX oi = (nHX) iterator.i();
               y.gp(oi.m());
               oi.F();
            }
         }
      }

      /// <summary>
      /// Returns the list of incidence elements added to this node.
      /// </summary>
      internal nH J()
      {
         return t;
      }

      internal override int OQ()
      {
         return number;
      }

      internal void Oy(int index, nHQ edge)
      {
         number = index;
            lowNumber = index;
             lowPoint = index;
             treeEdge = edge;
      }

      internal DH Y()
      {
         return node;
      }

      internal nHQ L()
      {
         return treeEdge;
      }

      /// <summary>
      /// Returns the number of the parent along the tree edge, or -1 for a node without one.
      /// </summary>
      internal int E()
      {
         if (treeEdge == null)
         {
            return -1;
         }
         return treeEdge.gM((nHe) this).OQ();
      }
		
      internal void gD(int value)
      {
         // lowPoint is kept no greater than lowNumber.
         lowNumber=niH.b(lowNumber, value, 960, 'Κ');
         lowPoint=System.Math.Min(lowNumber, lowPoint);
      }
		
      internal void gn(int value)
      {
         lowPoint=niH.b(lowPoint, value, 596, 'Ȏ');
      }
      
      internal int v()
      {
         return lowPoint;
      }

      internal void ge(nHQ edge)
      {
         O.U(edge);
      }
      
      internal nH P()
      {
         return this.cit;
      }
      
      internal nHQ xg()
      {
         return (nHQ) O.o;
      }
      
      internal void gH(nHQ edge)
      {
         this.cit.U(edge);
      }
      
      /// <summary>
      /// Returns the number of the last crossing-list edge's source, or -1 when the list is empty.
      /// </summary>
      internal int xx()
      {
         if (cit.S)
            return -1;
         return ((nHQ) cit.o).I().OQ();
      }
      
      /// <summary>
      /// Returns the number of the first such source, or Int32.MaxValue when empty, so minimum
      /// comparisons ignore it.
      /// </summary>
      internal int xF()
      {
         if (cit.S)
            return Int32.MaxValue;
         else
            return ((nHQ) cit.I).I().OQ();
      }
      
      internal nHQ xa()
      {
         if (cit.S)
         {
            return null;
         }
         return (nHQ) cit.m();
      }
      
      internal nHQ xW()
      {
         if (cit.S)
         {
            return null;
         }
         return (nHQ) cit.o;
      }
      
      /// <summary>
      /// True when lowNumber is already below value. Otherwise the first incidence element decides,
      /// and an empty incidence list gives false.
      /// </summary>
      internal bool az(int value)
      {
         if (lowNumber >= value)
         {
            if (incidences.S() == null)
            {
               return false;
            }
            return incidences.S().gg(value);
         }
         return true;
      }
      
      internal bool gD(nHX element)
      {
         return incidences.S() == element;
      }
      
      internal bool gf(int value)
      {
         return ((incidences.L() != null) && incidences.L().P(value));
      }
      
      internal bool gH(int value)
      {
         return gf(value) || (xx() == value);
      }

      internal bool ge(int value)
      {
         return !gH(value) && !az(value);
      }
      
      /// <summary>
      /// Adds a crowning element to the crowning list of this node.
      ///
      /// </summary>
      /// <param name="edge"> the crowning element to add.
      /// </param>
      internal void ge(Dp edge)
      {
         if ((S == null))
         {
            S = new nH();
         }
         S.Add(edge);
      }
      
      /// <summary>
      /// Returns the LinkedList of crowning elements in this node's incidence list.
      ///
      /// </summary>
      /// <returns> a LinkedList containing the crowning elements.
      /// </returns>
      internal nH xJ()
      {
         return S;
      }

      internal void ge(nH list)
      {
         S = list;
      }
      private DH node;
      private int number;
      private int lowNumber;
      private int lowPoint;
      private nHg incidences;

      private nHQ treeEdge;
   }

   /// <summary>
   /// A circular list with one sentinel d. It is empty when d links to itself. j and r are the next
   /// and previous pointers, and S()/L() return null when empty because the sentinel holds no
   /// element.
   /// </summary>
   internal sealed class nHg
   {
      internal nHg()
      {
         // The sentinel points to itself in both directions.
         d = new nHw(null, null, null);
         d.gT(d);
         d.A(d);
      }

      internal bool Y()
      {
         return d.N() == d;
      }

      public DV G()
      {
         return new AEh(this);
      }
      internal nHw gU(nHX element)
      {
         return d.r.gT(element);
      }
      
      internal void gU(nHw item)
      {
         d.r.N(item);
      }
      
      internal nHw gQ(nHX element)
      {
         return d.gT(element);
      }
      
      internal void gQ(nHw item)
      {
         d.N(item);
      }
      
      internal void I(nHg list)
      {
         o().gT(list);
      }

      internal void gU(nHg list)
      {
         d.gT(list);
      }
      
      internal void gQ(nHg list)
      {
         // Reverses list and then links it in before the last element. list itself is modified.
         list.k();
         I(list);
      }

      internal void o(nHg list)
      {
         list.k();
         gU(list);
      }
      
      internal nHw m()
      {
         return d.j;
      }
      internal nHw o()
      {
         return d.r;
      }

      /// <summary>
      /// Removes and returns the first element from a list. Throws an error if the list is empty.
      ///
      /// </summary>
      /// <returns> the first element from this list.
      /// </returns>
      internal nHX v()
      {
         nHw item = d.j;
         if (item != d)
         {
            nHX element = item.A();
            item.q();
            return element;
         }
         throw new Exception("List is empty! Cannot remove any elements!");
      }

      /// <summary>
      /// Removes and returns the last element from a list. Throws an error if the list is empty.
      ///
      /// </summary>
      /// <returns> the element that was removed from the list.
      /// </returns>
      internal nHX W()
      {
         nHw item = d.r;
         if (item != d)
         {
            nHX element = item.A();
            item.q();
            return element;
         }
         throw new Exception("List is empty! Cannot remove any elements!");
      }

      /// <summary>
      /// Returns the first element in this list or <code>null</code> if the list is empty.
      ///
      /// </summary>
      /// <returns> the first element in this list.
      /// </returns>
      internal nHX S()
      {
         return d.j.A();
      }
      
      /// <summary>
      /// Returns the last element in this list or <code>null</code> if the list is empty.
      ///
      /// </summary>
      /// <returns> the last element in this list.
      /// </returns>
      internal nHX L()
      {
         return d.r.A();
      }
      
      /// <summary>
      /// Reverses the ring in place by swapping each node's neighbour pointers, visiting every node
      /// once and returning to d.
      /// </summary>
      internal void k()
      {
         nHw next = null;
         nHw current = d;
         do        {
            next = current.N();
            current.gT(current.L());
            current.A(next);
            current = current.L();
         }
         while (current != d);
      }
      
      /// <summary> 
      /// Returns a string representation (used for printing) of the current instance.
      /// </summary>
      public override String ToString()
      {
         String s = "[";

         for(DV iterator = G(); iterator.J;)
         {
            s = s + "(" + iterator.i() + ")";
            if(iterator.J)
               s = s + ", ";
         }
         return s+"]";
      }
      private sealed class AEh : DV
      {
         private readonly nHg list;
         public AEh(nHg owner)
         {
            list = owner;
            current = list.d;
         }

         public bool HasNext 
         {
            get 
            {
               return current.j != list.d;
            }
         }

         public object i()
         {
            current = current.j;
            return current.A();
         }

         /// <summary>
         /// Removes the element last returned by i() and steps back, so the next i() continues
         /// correctly.
         /// </summary>
         public void s()
         {
            nHw previous = current.r;
            current.q();
            current = previous;
         }
         internal nHw current;
      }

      #region Privates
      internal  nHw d;
      #endregion
   }
}
