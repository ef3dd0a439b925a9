/*
 * Turns the graph bhg, whose edges carry a side value from bhh, into a second network graph bhj,
 * and later maps grid coordinates computed for that network back onto node and edge positions. D
 * builds the network. Each node for which bhi.O holds becomes four corner nodes (YVB), and every
 * other node becomes one node (IVB); both kinds are stored in bhq. Each edge end gets a port node,
 * kept in bhr and T. Side edges chain ports and corners around each box, and size and port-spacing
 * constraints are added to bhl. G(coordinates, layout) must run after D, because it reads bhq,
 * bhr, T and Z; only after it do F, O and K report results.
 */
namespace A
{
   using System;
   using zaldaNia.jalsaTro.Algorithms;
   internal class PVB
   {
      /// <summary>
      /// Set to 1 or 0 by the static G(bool). D passes it as the weight argument of every side
      /// edge, so switching debug on also changes those weights.
      /// </summary>
      private static int debugValue;
      /// <summary>
      /// Static, so it affects all instances. D reads it to create bhk, and G(coordinates, layout)
      /// reads it to place and label network nodes in bhk.
      /// </summary>
      private static bool debugMode;
      /// <summary>
      /// The input graph, taken from the representation in the constructor. All per-node and
      /// per-edge maps below are created on it.
      /// </summary>
      protected zaldaNia.jalsaTro.Algorithms.Graph bhg;
      protected OQB bhh;
      protected CXB bhi;
      /// <summary>
      /// The network graph that D builds from scratch; coordinates passed to G(coordinates, layout)
      /// are looked up for its nodes.
      /// </summary>
      protected zaldaNia.jalsaTro.Algorithms.Graph bhj;
      protected DAC bhk;
      /// <summary>
      /// Wraps bhj and collects every constraint, edge value, face and marker that D produces.
      /// </summary>
      protected RXB bhl;
      /// <summary>
      /// Collects the faces of bhl that lie inside box nodes, as found after the outer face is set.
      /// </summary>
      protected TGC bhn;
      /// <summary>
      /// Grid distance, at least 1 by constructor check; it scales cell coordinates to layout
      /// coordinates.
      /// </summary>
      protected int bho;
      /// <summary>
      /// When true, G(coordinates, layout) runs AlignMergedEdges after node placement.
      /// </summary>
      private bool postProcess;
      /// <summary>
      /// Maps each original node to its MVB: a YVB with four corners for box nodes, an IVB with one
      /// node otherwise.
      /// </summary>
      protected OCC bhq;
      /// <summary>
      /// Maps each original edge to the network node at its own end, filled by CreatePortNodes.
      /// </summary>
      protected MCC bhr;
      /// <summary>
      /// Maps each original edge to the network node at its far end, which is the bhr entry of its
      /// bhh.O partner.
      /// </summary>
      protected MCC T;
      /// <summary>
      /// Per original edge offset in sub-grid steps. It starts at 0 in D and is turned into a
      /// layout shift of Z * bho / bhi.S() in G(coordinates, layout).
      /// </summary>
      protected MCC Z;
      /// <summary>
      /// Sum over original edges of cell differences along bdb and bdc edges, computed in
      /// G(coordinates, layout).
      /// </summary>
      protected int V;
      /// <summary>
      /// Copied from bhi.H(). When true, node sizes come from the corner box; when false, edge end
      /// points are moved onto node borders instead.
      /// </summary>
      protected bool bhm = true;
      /// <summary>
      /// Width and height of the bhj cell extent; both stay -1 until G(coordinates, layout) runs.
      /// </summary>
      protected int J = -1;
      protected int Q = - 1;
      /// <summary>
      /// bho is stored before G(nodeModel) because three of the node models take it. A grid
      /// distance below 1, or a code G does not map, raises ArgumentException.
      /// </summary>
      public PVB(OQB representation, short nodeModel, int gridDistance)
      {
         this.bhg = representation.F();
         this.bhh = representation;
         this.bho = gridDistance;
         if (this.bho < 1)
         {
            throw new System.ArgumentException(((string)"Invalid grid distance !"));
         }
         this.bhi = this.G(nodeModel);
         if (this.bhi == null)
         {
            throw new System.ArgumentException(((string)"Invalid node model !"));
         }
         this.bhm = this.bhi.H();
      }
      static PVB()
      {
      }
      /// <summary>
      /// Codes 0 to 2 build models that receive the grid distance, and 3 and 4 build models without
      /// it. Any other code gives null, which the constructor rejects.
      /// </summary>
      protected virtual CXB G(short modelType)
      {
         
         switch (modelType)
         {
            
            case 0:
            {
               return new UVB(this.bho);
            }
            
            case 1:
            {
               return new AXB(this.bho);
            }
            
            case 2:
            {
               return new BXB(this.bho);
            }
            
            case 3:
            {
               return new YXB();
            }
            
            case 4:
            {
               return new EVB();
            }
            
            default:
            {
               return null;
            }
         
         }
      }
      /// <summary>
      /// Sets both static debug fields together; call it before D, since D reads them.
      /// </summary>
      public static void G(bool enabled)
      {
         if (enabled)
         {
            A.PVB.debugValue = 1;
            A.PVB.debugMode = true;
         }
         else
         {
            A.PVB.debugValue = 0;
            A.PVB.debugMode = false;
         }
      }
      public virtual bool S()
      {
         return this.postProcess;
      }
      public virtual void M(bool value)
      {
         this.postProcess = value;
      }
      public virtual RXB L()
      {
         return this.bhl;
      }
      public virtual TGC H()
      {
         return this.bhn;
      }
      /// <summary>
      /// Builds the network in an order where each stage reads what earlier ones filled. Corner
      /// nodes go into bhq first, then ports into bhr and T, then copied constraints, side edges
      /// and net edges, reverse pairing, faces, angles, the outer face, box faces, size constraints
      /// and edge offsets. Moving a stage ahead of the map it reads breaks the MVB casts and
      /// lookups.
      /// </summary>
      public virtual void D()
      {
         this.bhi.L(this.bhh);
         // Per node, the last value stored from CreateSideEdges. It may be null when a side edge
         // joins a node to itself. Its face is later taken as the box interior.
         A.OCC nodeEdges = this.bhg.CM();
         A.QBM outerFace = this.bhh.T();
         // The first edge on the outer face's cursor; its net edge identifies the outer face of
         // bhl later.
         A.KGC outerEdge = outerFace.G().EC;
         double edgeCost = 30;
         // Maps each original edge to the net edge created between its two port nodes.
         A.MCC edgeMapping = this.bhg.BM();
         this.bhj = new zaldaNia.jalsaTro.Algorithms.Graph();
         if (A.PVB.debugMode)
         {
            this.bhk = new A.DAC();
         }
         this.bhl = new RXB(this.bhj);
         this.bhq = this.bhg.CM();
         // Fills bhq, which CreatePortNodes, CopyConstraints and the loop below cast to MVB.
         this.CreateNetworkNodes();
         this.bhr = this.bhg.BM();
         this.T = this.bhg.BM();
         this.CreatePortNodes();
         // Runs only after bhq is complete, because TranslateConstraint looks up corners for both
         // ends of each constraint.
         this.CopyConstraints(this.bhh, ((A.OQB)(this.bhl)));
         bool[] markedEdges = this.bhh.BC();
         A.GNM.P(this, 3, ((object)("-----> Create edges for nodes:")));
         // For each node, walks its edges cyclically from G(node). For sides 0 to 3, it links the
         // side's corner through each port on that side to the next corner, one CreateSideEdges
         // call per gap.
         for (A.SCC nodeCursor = this.bhg.AB(); nodeCursor.J; nodeCursor.Q())
         {
            A.VGC edgeCursor = null;
            A.DBC node = nodeCursor.LC;
            // Order U, H, L, R. For a YVB these are the first, second, third and fourth corners
            // created, so side k runs from corners[k] to corners[k+1]. For an IVB all four are the
            // same node.
            A.DBC[] corners = new A.DBC[4];
            A.PVB.MVB nodeCorners = ((A.PVB.MVB)(this.bhq.F(node)));
            corners[0] = nodeCorners.U();
            corners[1] = nodeCorners.H();
            corners[2] = nodeCorners.L();
            corners[3] = nodeCorners.R();
            // Null when node.DC is 0. The side loop then only links corner to corner, and the
            // closing edge is stored for the node.
            A.KGC firstEdge = this.G(node);
            if (firstEdge != null)
            {
               edgeCursor = node.TC(firstEdge);
            }
            // edge carries over from one side to the next, so each side continues where the
            // previous side's run of edges stopped.
            A.KGC edge = firstEdge;
            for (int side = 0; side < 4; side++)
            {
               bool proceed = firstEdge != null;
               A.DBC previous = corners[side];
               int weight = A.PVB.debugValue;
               // Consumes consecutive edges whose bhh.K equals the current side. It stops at the
               // first edge on another side, or when the cyclic step returns to firstEdge.
               while (proceed)
               {
                  if (this.bhh.K(edge) != side)
                  {
                     break;
                  }
                  A.DBC source = ((A.DBC)(this.bhr.F(edge)));
                  A.DBC target = ((A.DBC)(this.T.F(edge)));
                  // Side edge from the previous corner or port to this edge's port; for an IVB
                  // node start and end match and null is returned.
                  A.KGC sideEdge = this.CreateSideEdges(node, previous, source, side, edgeCost, weight);
                  nodeEdges.T(node, sideEdge);
                  previous = ((A.DBC)(this.bhr.F(edge)));
                  // Net edge between the two ports of the original edge, which carries the
                  // original edge's values into bhl.
                  A.KGC netEdge = this.bhj.KC(source, target);
                  if (markedEdges[edge.Z])
                  {
                     this.bhl.M(netEdge);
                  }
                  this.bhl.G(netEdge, this.bhh.I(edge));
                  this.bhl.G(netEdge, 1d);
                  // When bhh.J holds, the value from bhh.L is raised to at least 1; otherwise 1 is
                  // used.
                  if (this.bhh.J(edge))
                  {
                     this.bhl.G(netEdge, System.Math.Max(this.bhh.L(edge), 1));
                  }
                  else
                  {
                     this.bhl.G(netEdge, 1);
                  }
                  this.bhl.U(netEdge, this.bhh.IC(edge));
                  this.bhl.P(netEdge, this.bhh.V(edge));
                  edgeMapping.T(edge, netEdge);
                  // UC steps the cursor cyclically, which lets the run wrap past the end of the
                  // edge list back to firstEdge.
                  edgeCursor.UC();
                  edge = edgeCursor.EC;
                  if (edge == firstEdge)
                  {
                     proceed = false;
                  }
               }
               // Side 3 closes the ring back to corners[0]. Its edge is stored only for edgeless
               // nodes, because otherwise a stored edge already exists.
               if (side == 3)
               {
                  A.KGC closingEdge = this.CreateSideEdges(node, previous, corners[0], 3, edgeCost, A.PVB.debugValue);
                  if (firstEdge == null)
                  {
                     nodeEdges.T(node, closingEdge);
                  }
               }
               else
               {
                  this.CreateSideEdges(node, previous, corners[side + 1], side, edgeCost, A.PVB.debugValue);
               }
            }
         }
         // Pairs the net edges of each original edge and its bhh.O partner. The index comparison
         // handles each pair from one direction only.
         A.VGC allEdges = this.bhg.KB();
         while (allEdges.J)
         {
            A.KGC current = allEdges.EC;
            if (current.Q.Z < current.J.Z)
            {
               A.KGC reverse = this.bhh.O(current);
               this.bhl.G(((A.KGC)(edgeMapping.F(current))), ((A.KGC)(edgeMapping.F(reverse))));
            }
            allEdges.Q();
         }
         A.GNM.P(this, 3, ((object)("Create Faces:")));
         // AssignAngles walks the faces of bhl, so bhl.R must come first.
         this.bhl.R();
         this.AssignAngles();
         A.KGC outerNetEdge = ((A.KGC)(edgeMapping.F(outerEdge)));
         // The outer face of bhl is the face on the net edge of the original outer face's first
         // edge.
         this.bhl.G(this.bhl.Z(outerNetEdge));
         this.bhn = new TGC();
         // For each box node, the face on its stored side edge is added to bhn.
         for (A.SCC faceCursor = this.bhg.AB(); faceCursor.J; faceCursor.Q())
         {
            A.DBC faceNode = faceCursor.LC;
            if (this.bhi.O(faceNode))
            {
               A.KGC nodeEdge = ((A.KGC)(nodeEdges.F(faceNode)));
               A.QBM face = this.bhl.Z(nodeEdge);
               this.bhn.K(face);
            }
         }
         this.AddSizeConstraints();
         // Net edges whose two ends both satisfy bhl.L, and for which bhl.J is false, get the
         // value 0.
         for (A.VGC netEdges = this.bhj.KB(); netEdges.J; netEdges.Q())
         {
            A.KGC networkEdge = netEdges.EC;
            if (this.bhl.L(networkEdge.J) && this.bhl.L(networkEdge.Q) && !this.bhl.J(networkEdge))
            {
               this.bhl.G(networkEdge, 0);
            }
         }
         A.GNM.P(this, 3, ((object)("-----> Center Edges:")));
         // Every original edge starts with offset 0; W then sets offsets only for edges it
         // distributes along box sides.
         this.Z = this.bhg.BM();
         for (A.VGC offsetCursor = this.bhg.KB(); offsetCursor.J; offsetCursor.Q())
         {
            this.Z.J(offsetCursor.EC, 0d);
         }
         this.W();
         this.bhg.YM(edgeMapping);
         this.bhg.MM(nodeEdges);
      }
      /// <summary>
      /// Each constraint of source is rebuilt between corner nodes and added to target; source's
      /// constraints are not changed.
      /// </summary>
      private void CopyConstraints(A.OQB source, A.OQB target)
      {
         A.JT cursor = source.S();
         while (cursor.J)
         {
            A.HQB constraint = ((A.HQB)(cursor.YC));
            target.G(this.TranslateConstraint(constraint));
            cursor.Q();
         }
      }
      /// <summary>
      /// Picks the corner pair by direction: bda uses source U to target R, bdb uses H to U, bdc
      /// uses R to U, and any other direction uses U to H. Values P and G are copied unchanged.
      /// </summary>
      private A.HQB TranslateConstraint(A.HQB constraint)
      {
         A.DBC source = constraint.U();
         A.DBC target = constraint.M();
         A.PVB.MVB sourceCorners = ((A.PVB.MVB)(this.bhq.F(source)));
         A.PVB.MVB targetCorners = ((A.PVB.MVB)(this.bhq.F(target)));
         A.LQB direction = constraint.I();
         A.HQB result;
         if (direction == A.LQB.bda)
         {
            result = new A.HQB(sourceCorners.U(), targetCorners.R(), constraint.P(), constraint.G(), direction);
         }
         else if (direction == A.LQB.bdb)
         {
            result = new A.HQB(sourceCorners.H(), targetCorners.U(), constraint.P(), constraint.G(), direction);
         }
         else if (direction == A.LQB.bdc)
         {
            result = new A.HQB(sourceCorners.R(), targetCorners.U(), constraint.P(), constraint.G(), direction);
         }
         else
         {
            result = new A.HQB(sourceCorners.U(), targetCorners.H(), constraint.P(), constraint.G(), direction);
         }
         return result;
      }
      /// <summary>
      /// Virtual, so subclasses can replace the choice; bhi.F() selects centred or uncentred
      /// spacing.
      /// </summary>
      protected virtual void W()
      {
         if (this.bhi.F())
         {
            this.CreateCenteredConstraints();
         }
         else
         {
            this.CreateUncenteredConstraints();
         }
      }
      /// <summary>
      /// Box nodes get four fresh nodes, each passed to bhl.M and stored through G, P, M and I, so
      /// U, H, L and R return them in creation order. Other nodes get one node, flagged through
      /// bhl.S when bhh.U or bhh.D holds, and through bhl.BC when bhh.L holds.
      /// </summary>
      private void CreateNetworkNodes()
      {
         A.SCC cursor = this.bhg.AB();
         while (cursor.J)
         {
            A.DBC node = cursor.LC;
            if (this.bhi.O(node))
            {
               A.PVB.YVB corners = new A.PVB.YVB();
               A.DBC first = this.bhj.AC();
               this.bhl.M(first);
               corners.G(first);
               A.DBC second = this.bhj.AC();
               this.bhl.M(second);
               corners.P(second);
               A.DBC third = this.bhj.AC();
               this.bhl.M(third);
               corners.M(third);
               A.DBC fourth = this.bhj.AC();
               this.bhl.M(fourth);
               corners.I(fourth);
               this.bhq.T(node, corners);
            }
            else
            {
               A.DBC single = this.bhj.AC();
               if (this.bhh.U(node))
               {
                  this.bhl.S(single);
               }
               if (this.bhh.L(node))
               {
                  this.bhl.BC(single);
               }
               if (this.bhh.D(node))
               {
                  this.bhl.S(single);
               }
               this.bhq.T(node, new A.PVB.IVB(single));
            }
            cursor.Q();
         }
      }
      /// <summary>
      /// Chooses where the cyclic walk round node starts, recording side values from bhh.K, which
      /// must be 0 to 3 to index sides. With several sides, it steps past the run of minSide edges,
      /// then on to the next minSide edge, so the result opens a minSide run. Example: sides in
      /// cursor order 0, 0, 1, 0 give minSide 0. The first loop passes the two 0 edges and stops at
      /// the side-1 edge; the second stops at the last edge, which begins the cyclic run 0, 0, 0.
      /// </summary>
      protected virtual A.KGC G(A.DBC node)
      {
         if (node.DC != 0)
         {
            short[] sides = new short[4];
            int minSide = 4;
            A.KGC result = null;
            A.VGC cursor = node.TC();
            while (cursor.J)
            {
               result = cursor.EC;
               int side = this.bhh.K(result);
               sides[side] = 1;
               if (side < minSide)
               {
                  minSide = side;
               }
               cursor.Q();
            }
            bool searching = true;
            if (sides[0] + sides[1] + sides[2] + sides[3] != 1)
            {
               A.VGC cyclic = node.TC();
               while (searching)
               {
                  result = cyclic.EC;
                  if (this.bhh.K(result) != minSide)
                  {
                     searching = false;
                  }
                  cyclic.UC();
               }
               searching = true;
               while (searching)
               {
                  result = cyclic.EC;
                  if (this.bhh.K(result) == minSide)
                  {
                     searching = false;
                  }
                  cyclic.UC();
               }
            }
            else
            {
               // With a single side value, the walk instead stops at the first edge for which
               // bhh.H returns 4.
               A.VGC cyclic = node.TC();
               while (searching)
               {
                  result = cyclic.EC;
                  if (this.bhh.H(result) == 4)
                  {
                     searching = false;
                  }
                  cyclic.UC();
               }
            }
            return result;
         }
         return null;
      }
      /// <summary>
      /// Returns null without creating anything when start equals end. Otherwise it creates start
      /// to end and end to start edges, labelled with LQB.G(side).I() and .H() strings, giving both
      /// the same cost and weight. It pairs them in bhl and returns the end to start edge.
      /// </summary>
      private A.KGC CreateSideEdges(A.DBC node, A.DBC start, A.DBC end, int side, double cost, int weight)
      {
         if (start.Equals(end))
         {
            return null;
         }
         A.LQB forward = A.LQB.G(side).I();
         A.LQB backward = A.LQB.G(side).H();
         A.KGC edge = this.bhj.KC(start, end);
         this.bhl.G(edge, forward.ToString());
         this.bhl.G(edge, cost);
         this.bhl.G(edge, weight);
         A.KGC reverse;
         A.VGC cursor = end.TC();
         // When end already has edges, the reverse edge is inserted relative to the second edge on
         // end's cursor, using ICC.G and ICC.M.
         if (cursor.J)
         {
            cursor.Q();
            A.KGC reference = cursor.EC;
            reverse = this.bhj.KC(end, reference, start, ((A.KGC)null), A.ICC.G, A.ICC.M);
         }
         else
         {
            reverse = this.bhj.KC(end, start);
         }
         this.bhl.G(reverse, backward.ToString());
         this.bhl.G(reverse, cost);
         this.bhl.G(reverse, weight);
         this.bhl.G(edge, reverse);
         return reverse;
      }
      /// <summary>
      /// For each node, bhh.MC(node) gives the number of edges per side. Starting at G(node) and
      /// following bhh.K().F, it gives that many edges port nodes in side order. Example: counts 2,
      /// 0, 1, 0 assign ports to the three edges reached from G(node).
      /// </summary>
      private void CreatePortNodes()
      {
         A.SCC cursor = this.bhg.AB();
         while (cursor.J)
         {
            A.DBC node = cursor.LC;
            int[] counts = this.bhh.MC(node);
            A.KGC edge = this.G(node);
            for (int side = 0; side < 4; side++)
            {
               for (int index = 0; index < counts[side]; index++)
               {
                  A.DBC portNode = this.GetPortNode(edge);
                  this.bhr.T(edge, portNode);
                  edge = this.bhh.K().F(edge);
               }
            }
            cursor.Q();
         }
         // T is filled from the partner's bhr entry, so T.F(e) is the port at the far end of e.
         A.VGC edges = this.bhg.KB();
         while (edges.J)
         {
            A.KGC current = edges.EC;
            A.KGC reverse = this.bhh.O(current);
            this.T.T(current, this.bhr.F(reverse));
            this.T.T(reverse, this.bhr.F(current));
            edges.Q();
         }
      }
      /// <summary>
      /// A box source gets a new network node passed to bhl.O; a single node reuses its only node,
      /// so all its edges share one port.
      /// </summary>
      private A.DBC GetPortNode(A.KGC edge)
      {
         A.DBC portNode;
         if (this.bhi.O(edge.J))
         {
            portNode = this.bhj.AC();
            this.bhl.O(portNode);
         }
         else
         {
            A.PVB.MVB corners = ((A.PVB.MVB)(this.bhq.F(edge.J)));
            portNode = corners.U();
         }
         return portNode;
      }
      /// <summary>
      /// Two constraints per box from corner U to corner L, one with bhi.T(node) and bdb, one with
      /// bhi.Z(node) and bdc. Mode is 0 when bhi.W holds, else 1.
      /// </summary>
      private void AddSizeConstraints()
      {
         A.SCC cursor = this.bhg.AB();
         while (cursor.J)
         {
            A.DBC node = cursor.LC;
            if (this.bhi.O(node))
            {
               A.PVB.MVB corners = ((A.PVB.MVB)(this.bhq.F(node)));
               A.DBC first = corners.U();
               A.DBC opposite = corners.L();
               int mode;
               if (this.bhi.W(node))
               {
                  mode = 0;
               }
               else
               {
                  mode = 1;
               }
               A.HQB width = new A.HQB(first, opposite, this.bhi.T(node), mode, A.LQB.bdb);
               this.bhl.G(width);
               A.HQB height = new A.HQB(first, opposite, this.bhi.Z(node), mode, A.LQB.bdc);
               this.bhl.G(height);
            }
            cursor.Q();
         }
      }
      /// <summary>
      /// For each face of bhl, sets on each edge LQB.G(currentAngle - previousAngle).M(). Here
      /// currentAngle is bhl.K(current), and previousAngle comes from the P() direction of the edge
      /// before it. The walk begins with the second edge and stops on returning to it, so the first
      /// edge is handled last and each edge once.
      /// </summary>
      private void AssignAngles()
      {
         A.XBM faces = this.bhl.W();
         while (faces.J)
         {
            A.QBM face = faces.SC();
            A.VGC cursor = face.G();
            A.KGC previous = cursor.EC;
            cursor.Q();
            A.KGC first = cursor.EC;
            while (true)
            {
               A.KGC current = cursor.EC;
               A.LQB direction = this.bhl.YC(previous).P();
               int previousAngle = direction.M();
               int currentAngle = this.bhl.K(current);
               this.bhl.M(current, A.LQB.G(currentAngle - previousAngle).M());
               previous = current;
               cursor.UC();
               if (cursor.EC == first)
               {
                  break;
               }
            }
            faces.Q();
         }
      }
      /// <summary>
      /// Per box side with at least one edge, orders the ports as before, middle, after and chains
      /// consecutive ports with value 1. For ports a, b, c this adds a to b and b to c; the
      /// direction is LQB.G('&gt;') when direction.L() holds, else LQB.G('_').
      /// </summary>
      private void CreateUncenteredConstraints()
      {
         A.GNM.P(this, 1, ((object)("Do not center edges !")));
         A.SCC cursor = this.bhg.AB();
         while (cursor.J)
         {
            A.DBC node = cursor.LC;
            if (this.bhi.O(node))
            {
               int[][] counts = this.bhh.I(node);
               for (int side = 0; side < 4; side++)
               {
                  A.LQB direction = A.LQB.G(side);
                  int[] sideCounts = counts[side];
                  // Sides whose three counts sum to zero have no edges and are skipped.
                  int total = sideCounts[0] + sideCounts[1] + sideCounts[2];
                  if (total == 0)
                  {
                     continue;
                  }
                  A.XGC before = new A.XGC();
                  A.XGC after = new A.XGC();
                  A.KGC middle = this.G(node, direction, before, after, sideCounts);
                  A.XGC ordered = new A.XGC();
                  ordered.O(((A.JT)(before.WB())));
                  ordered.K(middle);
                  ordered.O(((A.JT)(after.WB())));
                  char orientation;
                  if (direction.L())
                  {
                     orientation = '>';
                  }
                  else
                  {
                     orientation = '_';
                  }
                  A.KGC current = null;
                  for (A.VGC edges = ordered.WB(); edges.J; edges.Q())
                  {
                     A.KGC previous = current;
                     current = edges.EC;
                     if (previous == null)
                     {
                        continue;
                     }
                     A.DBC source = ((A.DBC)(this.bhr.F(previous)));
                     A.DBC target = ((A.DBC)(this.bhr.F(current)));
                     A.HQB constraint = new A.HQB(source, target, 1, 1, A.LQB.G(orientation));
                     this.bhl.G(constraint);
                  }
               }
            }
            cursor.Q();
         }
      }
      /// <summary>
      /// Port data from STB.L is used only when bhi is a UVB and that data exists; insets from
      /// GVB.bgs shift the margins of nodes where bhh.U holds.
      /// </summary>
      private void CreateCenteredConstraints()
      {
         A.GCC portData = this.bhh.F().LC(A.STB.L);
         A.GCC insetsData = this.bhh.F().LC(A.GVB.bgs);
         bool usePortData = false;
         if (this.bhi is A.UVB)
         {
            usePortData = portData != null;
         }
         A.SCC cursor = this.bhg.AB();
         while (cursor.J)
         {
            A.DBC node = cursor.LC;
            if (this.bhi.O(node))
            {
               A.PVB.MVB corners = ((A.PVB.MVB)(this.bhq.F(node)));
               int[][] counts = this.bhh.I(node);
               for (int side = 0; side < 4; side++)
               {
                  A.LQB direction = A.LQB.G(side);
                  int[] sideCounts = counts[side];
                  int total = sideCounts[0] + sideCounts[1] + sideCounts[2];
                  if (total == 0)
                  {
                     continue;
                  }
                  A.XGC before = new A.XGC();
                  A.XGC after = new A.XGC();
                  A.KGC middle = this.G(node, direction, before, after, sideCounts);
                  // after passes through GB before DistributeEdges handles it with forward false.
                  after.GB();
                  int sideLength = 0;
                  int gridLength = 0;
                  if (direction.L())
                  {
                     gridLength = this.bhi.J(node);
                     sideLength = this.bhi.T(node);
                  }
                  if (direction.G())
                  {
                     gridLength = this.bhi.Q(node);
                     sideLength = this.bhi.Z(node);
                  }
                  // Cell lengths are converted to grid units with ceiling. Example: gridLength 5
                  // with subdivision 2 gives gridUnits 3.
                  int subdivision = A.VSM.G(this.bhi.S());
                  int gridUnits = A.VSM.G(System.Math.Ceiling(((double)gridLength) / ((double)subdivision)));
                  int startSpace = gridLength;
                  int endSpace = gridLength;
                  int startMargin = gridUnits;
                  int endMargin = gridUnits;
                  if (insetsData != null && this.bhh.U(node))
                  {
                     A.GVB.VXB insets = ((A.GVB.VXB)(insetsData.F(node)));
                     if (insets != null)
                     {
                        // Insets count in whole sub-cells of bho / subdivision. Example: bho 10
                        // with subdivision 2 gives unit 5, and an inset of 12 adds 2.
                        double unit = ((double) this.bho)/((double) subdivision);
                        if (direction.L())
                        {
                           startSpace = startSpace + A.VSM.G(System.Math.Floor(insets.I()/unit));
                           endSpace = endSpace + A.VSM.G(System.Math.Floor(insets.M()/unit));
                        }
                        else if (direction.G())
                        {
                           startSpace = startSpace + A.VSM.G(System.Math.Floor(insets.G()/unit));
                           endSpace = endSpace + A.VSM.G(System.Math.Floor(insets.H()/unit));
                        }
                     }
                     // Recomputed whenever insets data exists for a node where bhh.U holds;
                     // without a record for the node, this equals gridUnits.
                     startMargin = A.VSM.G(System.Math.Ceiling(((double)startSpace) / ((double)subdivision)));
                     endMargin = A.VSM.G(System.Math.Ceiling(((double)endSpace) / ((double)subdivision)));
                  }
                  // Free slots before each margin, halved and never below 0. Example: sideLength
                  // 10 with margins 3 and 3 gives offset 2.
                  int offset = System.Math.Max(0, A.VSM.G(System.Math.Floor((sideLength - startMargin - endMargin) * 0.5)));
                  this.DistributeEdges(before, corners, sideLength, offset, subdivision, endSpace + startSpace, startMargin, true);
                  if (middle != null)
                  {
                     if (usePortData && portData.F(node) != null)
                     {
                        A.ZOC nodePortData = ((A.ZOC)(portData.F(node)));
                        A.WWC portConstraint = nodePortData.F;
                        A.LQB effective;
                        if (this.bhh.F(middle))
                        {
                           effective = direction.P();
                        }
                        else
                        {
                           effective = direction;
                        }
                        // leading holds for an effective direction of bda or bdb; effective is
                        // flipped via P() when bhh.F(middle) holds.
                        bool leading;
                        if (effective == A.LQB.bda)
                        {
                           leading = true;
                        }
                        else
                        {
                           leading = effective == A.LQB.bdb;
                        }
                        int startGap = offset + gridUnits;
                        int endGap = offset + gridUnits;
                        // Both gaps start at offset + gridUnits. With RC set and LC unset, a
                        // leading side doubles the start gap and zeroes the end gap, and a
                        // trailing side does the reverse. With both unset the roles swap, and with
                        // LC set both gaps stay. Example: offset 2 with gridUnits 3 gives 5 and 5,
                        // or 10 and 0.
                        if (portConstraint.RC && !portConstraint.LC)
                        {
                           if (leading)
                           {
                              startGap = 2 * startGap;
                           }
                           else
                           {
                              startGap = 0;
                           }
                           if (leading)
                           {
                              endGap = 0;
                           }
                           else
                           {
                              endGap = 2 * endGap;
                           }
                        }
                        else if (!portConstraint.RC && !portConstraint.LC)
                        {
                           if (leading)
                           {
                              startGap = 0;
                           }
                           else
                           {
                              startGap = 2 * startGap;
                           }
                           if (leading)
                           {
                              endGap = 2 * endGap;
                           }
                           else
                           {
                              endGap = 0;
                           }
                        }
                        this.AddPortConstraints(middle, corners, startGap, endGap);
                     }
                     else
                     {
                        // Without port data, the middle port sits offset past each margin; the
                        // example values give 5 and 5.
                        this.AddPortConstraints(middle, corners, offset + startMargin, offset + endMargin);
                     }
                  }
                  this.DistributeEdges(after, corners, sideLength, offset, subdivision, endSpace + startSpace, startMargin, false);
               }
            }
            cursor.Q();
         }
      }
      /// <summary>
      /// Splits edges into slots + 1 groups placed at consecutive distances from the margin, and
      /// spreads each group's offsets by step.
      /// </summary>
      private void DistributeEdges(A.XGC edges, A.PVB.MVB corners, int sideLength, int slots, int subdivision, int reserved, int margin, bool forward)
      {
         int count = edges.Count;
         if (count == 0)
         {
            return;
         }
         int sign;
         if (forward)
         {
            sign = 1;
         }
         else
         {
            sign = -1;
         }
         int[] groupSizes = new int[slots + 1];
         double step = 1d;
         // With no slots, all edges form one group whose step shares sideLength * subdivision -
         // reserved over 2 * count; a zero sideLength gives step 0.
         if (slots <= 0)
         {
            groupSizes[0] = count;
            if (sideLength != 0)
            {
               step = (sideLength * subdivision - reserved) / (count * 2d);
            }
            else
            {
               step = 0d;
            }
         }
         else
         {
            // Groups sum to count: the first takes ceil(perGroup / 2), the last floor(perGroup /
            // 2), and inner ones perGroup, with surplus, always below slots, removed from the
            // first groups. Example: count 5 with slots 2 gives perGroup 3, surplus 1 and sizes 1,
            // 3, 1.
            int perGroup = A.VSM.G(System.Math.Ceiling(((double)count) / ((double)slots)));
            int surplus = perGroup * slots - count;
            groupSizes[0] = A.VSM.G(System.Math.Ceiling(perGroup * 0.5));
            groupSizes[slots] = A.VSM.G(System.Math.Floor(perGroup * 0.5));
            for (int index = 1; index < slots; index++)
            {
               groupSizes[index] = perGroup;
            }
            for (int index = 0; index < surplus; index++)
            {
               groupSizes[index]--;
            }
            step = ((double)subdivision) / ((double)perGroup);
         }
         A.VGC cursor = edges.WB();
         // Forward sides place group g at margin + g. Backward sides place it at margin + 2 *
         // slots - g. Example: margin 3 with slots 2 gives 3, 4, 5 forward and 7, 6, 5 backward.
         int limit = margin + slots;
         for (int group = 0; group < groupSizes.Length; group++)
         {
            double position = 0d;
            if (group > 0)
            {
               // Inner groups start half their size before the slot. The last group, which is
               // group 0 when slots is 0, starts its full size before it, so its offsets end just
               // below zero.
               position = -A.VSM.G(System.Math.Ceiling((groupSizes[group] - 1) / 2d)) * step;
            }
            if (group == groupSizes.Length - 1)
            {
               position = -groupSizes[group] * step;
            }
            for (int member = 0; member < groupSizes[group]; member++)
            {
               A.KGC edge = cursor.EC;
               int distance = limit - sign * (slots - group);
               this.AddPortConstraints(edge, corners, distance, sideLength - distance);
               cursor.Q();
               // Both the edge and its partner get the same signed offset so they run along one
               // line.
               this.Z.J(edge, sign * position);
               this.Z.J(this.bhh.O(edge), sign * position);
               position += step;
            }
         }
      }
      /// <summary>
      /// Places the edge's port between two corners of its side according to bhh.YC(edge), with
      /// startDistance to the first corner and endDistance to the second. bdd and bdb use bdc
      /// constraints between U and R or between H and L; bda and bdc use bdb constraints between U
      /// and H or between R and L.
      /// </summary>
      private void AddPortConstraints(A.KGC edge, A.PVB.MVB corners, int startDistance, int endDistance)
      {
         A.HQB first = null;
         A.HQB second = null;
         A.DBC portNode = ((A.DBC)(this.bhr.F(edge)));
         A.LQB direction = this.bhh.YC(edge);
         if (direction.M(A.LQB.bdd))
         {
            first = new A.HQB(corners.U(), portNode, startDistance, 1, A.LQB.bdc);
            second = new A.HQB(portNode, corners.R(), endDistance, 1, A.LQB.bdc);
         }
         if (direction.M(A.LQB.bdb))
         {
            first = new A.HQB(corners.H(), portNode, startDistance, 1, A.LQB.bdc);
            second = new A.HQB(portNode, corners.L(), endDistance, 1, A.LQB.bdc);
         }
         if (direction.M(A.LQB.bda))
         {
            first = new A.HQB(corners.U(), portNode, startDistance, 1, A.LQB.bdb);
            second = new A.HQB(portNode, corners.H(), endDistance, 1, A.LQB.bdb);
         }
         if (direction.M(A.LQB.bdc))
         {
            first = new A.HQB(corners.R(), portNode, startDistance, 1, A.LQB.bdb);
            second = new A.HQB(portNode, corners.L(), endDistance, 1, A.LQB.bdb);
         }
         this.bhl.G(first);
         this.bhl.G(second);
      }
      /// <summary>
      /// Walks from G(node) until total edges with direction side are found, so counts must match
      /// the node's edges or the walk does not end. The first counts[2] go to leading; the next
      /// becomes middle when counts[1] is 1; the rest go to trailing.
      /// </summary>
      protected virtual A.KGC G(A.DBC node, A.LQB side, A.XGC first, A.XGC second, int[] counts)
      {
         first.Clear();
         second.Clear();
         A.KGC middle = null;
         A.VGC cursor = node.TC(this.G(node));
         int found = 0;
         int total = counts[0] + counts[1] + counts[2];
         if (total == 0)
         {
            return null;
         }
         A.XGC leading = new A.XGC();
         A.XGC trailing = new A.XGC();
         while (found < total)
         {
            A.KGC edge = cursor.EC;
            if (this.bhh.YC(edge).M(side))
            {
               if (found < counts[2])
               {
                  leading.K(edge);
               }
               else if (found == counts[2] && counts[1] == 1)
               {
                  middle = edge;
               }
               else
               {
                  trailing.K(edge);
               }
               found++;
            }
            cursor.UC();
         }
         // For bdd and bdc sides, both lists pass through GB and swap roles, so trailing fills
         // first.
         if (side.M(A.LQB.bdd) || side.M(A.LQB.bdc))
         {
            leading.GB();
            trailing.GB();
            first.O(((A.JT)(trailing.WB())));
            second.O(((A.JT)(leading.WB())));
         }
         else
         {
            first.O(((A.JT)(leading.WB())));
            second.O(((A.JT)(trailing.WB())));
         }
         // Without an explicit middle, it is taken from first via ZB when first is strictly
         // larger, and otherwise from second via TB, then removed from that list via NC.
         if (middle == null)
         {
            if (first.Count > second.Count)
            {
               middle = first.ZB();
               first.NC(first.RC);
            }
            else
            {
               middle = second.TB();
               second.NC(second.UC);
            }
         }
         return middle;
      }
      /// <summary>
      /// Needs a cell for every bhj node in coordinates. It computes the extents J and Q and the
      /// sum V, then scales corner boxes by bho to size and centre each original node, then sets
      /// edge end points from port cells plus the Z offset.
      /// </summary>
      public virtual void G(A.OCC coordinates, A.OFC layout)
      {
         A.GNM.P(this, ((object)("Grid: " + this.bho)));
         double cellWidth = this.bho;
         double cellHeight = this.bho;
         int minX = int.MaxValue;
         int maxX = int.MinValue;
         int minY = int.MaxValue;
         int maxY = int.MinValue;
         A.SCC gridCursor = this.bhj.AB();
         while (gridCursor.J)
         {
            A.DBC gridNode = gridCursor.LC;
            A.SZ cell = ((A.SZ)(coordinates.F(gridNode)));
            minX = System.Math.Min(minX, A.VSM.G(cell.P));
            maxX = System.Math.Max(maxX, A.VSM.G(cell.P));
            minY = System.Math.Min(minY, A.VSM.G(cell.U));
            maxY = System.Math.Max(maxY, A.VSM.G(cell.U));
            gridCursor.Q();
         }
         this.J = maxX - minX;
         this.Q = maxY - minY;
         this.V = 0;
         A.VGC lengthCursor = this.bhg.KB();
         while (lengthCursor.J)
         {
            A.KGC lengthEdge = lengthCursor.EC;
            A.SZ sourceCell = ((A.SZ)(coordinates.F(this.bhr.F(lengthEdge))));
            A.SZ targetCell = ((A.SZ)(coordinates.F(this.T.F(lengthEdge))));
            // Only bdb edges add their P difference and only bdc edges add their U difference;
            // other directions add nothing to V.
            if (this.bhh.YC(lengthEdge).M(A.LQB.bdb))
            {
               this.V = (int)(this.V + (targetCell.P - sourceCell.P));
            }
            if (this.bhh.YC(lengthEdge).M(A.LQB.bdc))
            {
               this.V = (int)(this.V + (targetCell.U - sourceCell.U));
            }
            lengthCursor.Q();
         }
         if (A.PVB.debugMode)
         {
            A.OCC labels = this.bhj.CM();
            A.SCC debugCursor = this.bhj.AB();
            while (debugCursor.J)
            {
               A.DBC debugNode = debugCursor.LC;
               A.SZ debugCell = ((A.SZ)(coordinates.F(debugNode)));
               A.SZ debugLocation = new A.SZ(debugCell.P * cellWidth, debugCell.U * cellHeight);
               A.NAC debugLayout = new A.NAC();
               debugLayout.D(20d, 20d);
               debugLayout.F(debugLocation.P, debugLocation.U);
               this.bhk.DI(debugNode, debugLayout);
               labels.T(debugNode, string.Empty + debugNode.Z);
               debugCursor.Q();
            }
            this.bhj.MM(labels);
         }
         A.GNM.P(this, 3, ((object)("Merging nodes:")));
         A.SCC nodeCursor = this.bhg.AB();
         while (nodeCursor.J)
         {
            A.DBC node = nodeCursor.LC;
            // A box spans corner U to corner L. Example: cells (2, 1) and (4, 2) with bho 10 give
            // width 20 and height 10; with bhm the size becomes 25 by 15, and x = 20 + (20 - 25) /
            // 2 = 17.5, y = 7.5.
            A.PVB.MVB corners = ((A.PVB.MVB)(this.bhq.F(node)));
            A.SZ firstCorner = ((A.SZ)(coordinates.F(corners.U())));
            A.SZ oppositeCorner = ((A.SZ)(coordinates.F(corners.L())));
            double width = (oppositeCorner.P - firstCorner.P) * cellWidth;
            double height = (oppositeCorner.U - firstCorner.U) * cellHeight;
            // Nodes where bhh.U does not hold get size 0 by 0 before any bhm resize.
            if (!this.bhh.U(node))
            {
               layout.EY(node, 0d, 0d);
            }
            if (this.bhm)
            {
               layout.EY(node, new A.LZ(width + cellWidth / 2d, height + cellHeight / 2d));
            }
            A.LZ size = layout.YY(node);
            double actualWidth = size.ZC;
            double actualHeight = size.JC;
            double x = firstCorner.P * cellWidth + (width - actualWidth) / 2d;
            double y = firstCorner.U * cellHeight + (height - actualHeight) / 2d;
            layout.UY(node, new A.SZ(x, y));
            nodeCursor.Q();
         }
         if (this.postProcess)
         {
            this.AlignMergedEdges(layout);
         }
         A.VGC edgeCursor = this.bhg.KB();
         while (edgeCursor.J)
         {
            A.KGC edge = edgeCursor.EC;
            A.DBC source = edge.J;
            A.DBC target = edge.Q;
            double offsetX = 0d;
            double offsetY = 0d;
            // The Z offset moves the end points across the edge: along x when direction.L() holds,
            // else along y.
            if (this.bhh.YC(edge).L())
            {
               offsetX = this.Z.O(edge) * this.bho / this.bhi.S();
            }
            else
            {
               offsetY = this.Z.O(edge) * this.bho / this.bhi.S();
            }
            A.SZ sourceCell = ((A.SZ)(coordinates.F(this.bhr.F(edge))));
            A.SZ sourcePoint = new A.SZ(sourceCell.P * cellWidth + offsetX, sourceCell.U * cellHeight + offsetY);
            A.SZ targetCell = ((A.SZ)(coordinates.F(this.T.F(edge))));
            A.SZ targetPoint = new A.SZ(targetCell.P * cellWidth + offsetX, targetCell.U * cellHeight + offsetY);
            // Without bhm, one coordinate of each end is replaced from the layout's VM or GY
            // values of the node, with BY or MY added at one end depending on direction.
            if (!this.bhm)
            {
               if (this.bhh.YC(edge).M(A.LQB.bdd))
               {
                  sourcePoint = new A.SZ(layout.VM(source), sourcePoint.U);
                  targetPoint = new A.SZ(layout.VM(target) + layout.BY(target), targetPoint.U);
               }
               if (this.bhh.YC(edge).M(A.LQB.bdb))
               {
                  sourcePoint = new A.SZ(layout.VM(source) + layout.BY(source), sourcePoint.U);
                  targetPoint = new A.SZ(layout.VM(target), targetPoint.U);
               }
               if (this.bhh.YC(edge).M(A.LQB.bda))
               {
                  sourcePoint = new A.SZ(sourcePoint.P, layout.GY(source));
                  targetPoint = new A.SZ(targetPoint.P, layout.GY(target) + layout.MY(target));
               }
               if (this.bhh.YC(edge).M(A.LQB.bdc))
               {
                  sourcePoint = new A.SZ(sourcePoint.P, layout.GY(source) + layout.MY(source));
                  targetPoint = new A.SZ(targetPoint.P, layout.GY(target));
               }
            }
            // Ends at nodes where bhh.U holds are stored on the edge via QY or XY; other ends go
            // to the node through PY.
            if (this.bhh.U(source))
            {
               layout.QY(edge, sourcePoint);
            }
            else
            {
               layout.PY(source, sourcePoint);
            }
            if (this.bhh.U(target))
            {
               layout.XY(edge, targetPoint);
            }
            else
            {
               layout.PY(target, targetPoint);
            }
            edgeCursor.Q();
         }
         this.bhg.MM(this.bhq);
         this.bhg.YM(this.Z);
         this.bhg.YM(this.bhr);
         this.bhg.YM(this.T);
         this.bhi.K();
      }
      /// <summary>
      /// Collects edges not marked by helper.V whose two end nodes share a layout position and both
      /// satisfy helper.R. For each, it looks at an edge beside each end and continues only when
      /// helper.I differs between them. It merges through helper.U and helper.H, copying offset,
      /// bhh values and ports from the inner side's edge to the merged edge and its partner.
      /// </summary>
      private void AlignMergedEdges(A.OFC layout)
      {
         A.XGC candidates = new A.XGC();
         A.TQB helper = ((A.TQB)((object)(this.bhh.K())));
         A.VGC edgeCursor = this.bhg.KB();
         while (edgeCursor.J)
         {
            A.KGC edge = edgeCursor.EC;
            if (!helper.V(edge) && this.HasSameLocation(edge, layout) && helper.R(edge.J) && helper.R(edge.Q))
            {
               candidates.K(edge);
            }
            edgeCursor.Q();
         }
         for (A.VGC candidateCursor = candidates.WB(); candidateCursor.J; candidateCursor.Q())
         {
            A.KGC candidate = candidateCursor.EC;
            A.VGC around = candidate.J.WC();
            // A cursor without a current edge means no neighbour on that side, so the candidate is
            // skipped.
            if (around.EC == null)
            {
               continue;
            }
            if (helper.V(around.EC))
            {
               around.UC();
            }
            A.KGC first = around.EC;
            A.KGC firstPartner = helper.Z(first);
            around = candidate.Q.TC();
            if (around.EC == null)
            {
               continue;
            }
            if (helper.V(around.EC))
            {
               around.UC();
            }
            A.KGC second = around.EC;
            A.KGC secondPartner = helper.Z(second);
            bool firstInner = helper.I(first.J);
            bool secondInner = helper.I(second.Q);
            // Equal helper.I results give no inner side to copy from, so nothing is merged.
            if (firstInner == secondInner)
            {
               continue;
            }
            if (!firstInner)
            {
               first = second;
               firstPartner = secondPartner;
            }
            helper.U(candidate.J);
            A.KGC merged = helper.U(candidate.Q);
            helper.H(merged);
            A.KGC mergedPartner = helper.Z(merged);
            this.Z.J(merged, this.Z.O(first));
            this.Z.J(mergedPartner, this.Z.O(first));
            this.bhh.G(merged, this.bhh.I(first));
            this.bhh.G(mergedPartner, this.bhh.I(firstPartner));
            this.bhr.T(merged, this.bhr.F(first));
            this.T.T(merged, this.T.F(first));
            this.T.T(mergedPartner, this.bhr.F(first));
            this.bhr.T(mergedPartner, this.T.F(first));
            A.KGC current = merged;
            // Spreads the copied offset along chains of edges while helper.S holds at the reached
            // node, following partners from the source end and edges from the target end.
            while (helper.S(current.J))
            {
               A.KGC chainStart = helper.U(current);
               A.VGC chain = current.J.TC(current);
               chain.UC();
               A.KGC next = chain.EC;
               while (helper.U(helper.Z(next)) != chainStart)
               {
                  chain.UC();
                  next = chain.EC;
               }
               A.KGC nextPartner = helper.Z(next);
               this.Z.J(nextPartner, this.Z.O(first));
               this.Z.J(next, this.Z.O(first));
               current = nextPartner;
            }
            current = merged;
            while (helper.S(current.Q))
            {
               A.KGC chainStart = helper.U(current);
               A.VGC chain = current.Q.TC(current);
               chain.UC();
               A.KGC next = chain.EC;
               while (helper.U(next) != chainStart)
               {
                  chain.UC();
                  next = chain.EC;
               }
               A.KGC nextPartner = helper.Z(next);
               this.Z.J(next, this.Z.O(first));
               this.Z.J(nextPartner, this.Z.O(first));
               current = next;
            }
         }
      }
      /// <summary>
      /// Exact equality of both VM and GY values; positions that differ by any rounding do not
      /// count.
      /// </summary>
      private bool HasSameLocation(A.KGC edge, A.OFC layout)
      {
         return layout.VM(edge.J) == layout.VM(edge.Q) && layout.GY(edge.J) == layout.GY(edge.Q);
      }
      /// <summary>
      /// Cell width of the network, or -1 before G(coordinates, layout).
      /// </summary>
      public virtual int F()
      {
         return this.J;
      }
      /// <summary>
      /// Cell height of the network, or -1 before G(coordinates, layout).
      /// </summary>
      public virtual int O()
      {
         return this.Q;
      }
      /// <summary>
      /// The V sum, which is 0 until G(coordinates, layout) computes it.
      /// </summary>
      public virtual int K()
      {
         return this.V;
      }
      /// <summary>
      /// Corner access used for every original node; both implementations are stored in bhq and
      /// cast back to this interface.
      /// </summary>
      internal interface MVB
      {
         A.DBC U();
         A.DBC R();
         A.DBC L();
         A.DBC H();
      }
      internal class YVB : A.PVB.MVB
      {
         internal A.DBC bhs;
         internal A.DBC bht;
         internal A.DBC bhu;
         internal A.DBC bhv;
         public YVB()
         {
         }
         internal virtual void G(A.DBC node)
         {
            this.bhs = node;
         }
         internal virtual void I(A.DBC node)
         {
            this.bht = node;
         }
         internal virtual void M(A.DBC node)
         {
            this.bhu = node;
         }
         internal virtual void P(A.DBC node)
         {
            this.bhv = node;
         }
         public virtual A.DBC U()
         {
            return this.bhs;
         }
         public virtual A.DBC R()
         {
            return this.bht;
         }
         public virtual A.DBC L()
         {
            return this.bhu;
         }
         public virtual A.DBC H()
         {
            return this.bhv;
         }
      }
      /// <summary>
      /// Returns the same node for all four corners, so code written for boxes treats a single node
      /// as a box of zero size.
      /// </summary>
      internal class IVB : A.PVB.MVB
      {
         internal A.DBC G;
         internal IVB(A.DBC node)
         {
            this.G = node;
         }
         public virtual A.DBC U()
         {
            return this.G;
         }
         public virtual A.DBC R()
         {
            return this.G;
         }
         public virtual A.DBC L()
         {
            return this.G;
         }
         public virtual A.DBC H()
         {
            return this.G;
         }
      }
   }
}
