/*
 * Keeps per-edge shape strings of direction characters, angle values and a few numeric fields,
 * plus a per-node priority of 0, 1 or 2, for the embedding held by the wrapped representation, to
 * which most graph and face queries are forwarded. Edge records live in a map taken from the graph
 * and are created on first access by K(ABE). Node priorities go into a similar map, or into the
 * grid itself when the representation is an AGS. Shapes are assigned by a walk over the faces.
 * Edges are split at bends into chains of normal nodes or merged back, consistency checks throw on
 * the first broken rule, and S() hands the maps back.
 */
using System;
using System.Text;

namespace A
{
	/// <summary> Kandinsky orthogonal representation: stores shapes, angles and node
	/// priorities of an embedding.
	/// </summary>
	class KGS
	{
		
		//Corresponds to a node with special degree and lowest priority 
		//(straight line)
		private const int LowPriority = 0;
		
		//Corresponds to a node with special degree and highest priority 
		//(non smoothing at all)
		private const int HighPriority = 1;
		
		//Corresponds to a normal node with special degree
		private const int NormalPriority = 2;
		
		//Attributes
		private MBE priorityStructures;
		/// <summary>
		/// Every forwarding method goes through this object, so a KGS built on an AGS shares that
		/// grid with gridRepresentation.
		/// </summary>
		private EYS representation;
		/// <summary>
		/// Non-null exactly when the representation is an AGS, and then node priorities are read
		/// and written through it instead of through nodeData.
		/// </summary>
		private AGS gridRepresentation;
		/// <summary>
		/// Map from edge to RGS, filled lazily by K(ABE); S() returns it to the graph.
		/// </summary>
		private XBE edgeData;
		/// <summary>
		/// Created only when there is no grid, so O(KSE) is reached only on the branch where
		/// gridRepresentation is null.
		/// </summary>
		private IEE nodeData;
		/// <summary>
		/// S() releases the representation only when this flag is set, which happens only in the
		/// constructor that builds the EYS itself.
		/// </summary>
		private bool ownsRepresentation;
		
		//Constructors
		public KGS(zaldaNia.jalsaTro.Algorithms.Graph S) : this(new EYS(S))
		{
			// Set after the chained constructor has run, so only an EYS created here is released
			// by S().
			ownsRepresentation = true;
		}
		
		public KGS(EYS S)
		{
			// Must be assigned first, because Q() below forwards to it.
			representation = S;
			if (representation is AGS)
				gridRepresentation = (AGS) representation;
			else
			{
				gridRepresentation = null;
				nodeData = Q().XS();
			}
			priorityStructures = new MBE();
			edgeData = Q().BC();
		}
		public KGS(AGS S) : this((EYS) S)
		{
		}
		
		
		/// <summary>
		/// Tolerance added before flooring in P(ABE, double).
		/// </summary>
		private static double epsilon = 0.001;
		
		public virtual zaldaNia.jalsaTro.Algorithms.Graph Q()
		{
			return representation.Q();
		}
		
		public virtual EYS M()
		{
			return representation;
		}
		
		public virtual ABE D(ABE S)
		{
			return representation.U(S);
		}
		public virtual void  S(ABE S, ABE P)
		{
			representation.L(S, P);
		}
		
		public virtual QSC J()
		{
			return representation.J();
		}
		
		/// <summary>Returns current face that is outer face. </summary>
		public virtual ZSC H()
		{
			return representation.W();
		}
		
		public virtual void S(ZSC S)
		{
			representation.T(S);
		}
		
		public virtual int R()
		{
			return representation.I();
		}
		
		public virtual ZSC U(ABE S)
		{
			return representation.G(S);
		}
		
		public virtual void O()
		{
			representation.O();
		}
		
		//does only work in the case of orthogonal shapes!
		internal virtual void T(KSE S)
		{
			// A node where S.VE is 1 gets the full angle 4 on its single edge. Otherwise the loop
			// pairs each edge with the one visited just before it, starting with the edge found
			// before the first G() call, and stops when the cursor is back at the first edge. The
			// angle comes from the difference of the two direction indices returned by M(ABE),
			// passed through SGS.S(...).P(). Every edge must already have a non-empty shape,
			// because M reads its first character.
			if (S.VE == 1)
				P(S.AE, 4);
			if (S.VE > 1)
			{
				YBE edges = S.JE();
				ABE previous = edges.PE;
				edges.G();
				ABE first = edges.PE;
				do 
				{
					ABE current = edges.PE;
					int previousDirection = M(previous);
					int currentDirection = M(current);
					int angle = SGS.S(currentDirection - previousDirection).P();
					P(current, angle);
					previous = current;
					edges.LE();
				}
				while (edges.PE != first);
			}
		}
		
		public virtual void K()
		{
			representation.H();
		}
		
		public virtual YSC G()
		{
			return representation.G();
		}
		
		public virtual void S(YSC S)
		{
			representation.S(S);
		}
		
		public virtual bool L()
		{
			return representation.U();
		}
		
		public virtual void  I(ABE S)
		{
			representation.H(S);
		}
		
		public virtual bool Q(ABE S)
		{
			return representation.W(S);
		}
		
		
		protected virtual void  S(KSE S, int P)
		{
			// Without a grid the priority is kept in a TGS record that O(KSE) creates on demand.
			if (gridRepresentation == null)
			{
				O(S).S(P);
			}
			else
			{
				// only for AGS graph the node data are stored into the attribute
				gridRepresentation.S(S, P);
			}
		}
		
		protected virtual int K(KSE S)
		{
			if (gridRepresentation == null)
			{
				// A node never given a priority reads as 0 here, which is the value Z/R/F treat as
				// low priority.
				return O(S).S();
			}
			else
				// only for AGS graph the node data are stored into the attribute
				return gridRepresentation.T(S);
		}
		
		public virtual void  F()
		{
			if (representation is AGS)
			{
				AGS grid = (AGS) representation;
				REE nodes = Q().IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					if (grid.L(node))
						D(node);
					if (grid.I(node))
						I(node);
					if (grid.K(node))
						BE(node);
					nodes.G();
				}
			}
		}
		
		/// <summary>Determines whether the specified node is special </summary>
		public virtual bool Z(KSE S)
		{
			// Priority 1 matches HighPriority.
			return K(S) == 1;
		}
		
		/// <summary>Marks a node as special with high priority. </summary>
		public virtual void  I(KSE S)
		{
			this.S(S, 1);
		}
		
		/// <summary>Determines whether the specified node is special </summary>
		public virtual bool R(KSE S)
		{
			// Priority 0 matches LowPriority.
			return K(S) == 0;
		}
		
		/// <summary>Marks a node as special with low priority. </summary>
		public virtual void  D(KSE S)
		{
			this.S(S, 0);
		}
		
		/// <summary>Returns the amount of special nodes that have high priority. </summary>
		public virtual int W()
		{
			// Counts nodes with priority 1. Unset nodes read as 0 and are therefore not counted.
			int count = 0;
			REE nodes = Q().IS();
			while (nodes.O)
			{
				if (Z(nodes.RE))
					count++;
				nodes.G();
			}
			return count;
		}
		
		/// <summary>Marks a node as normal. </summary>
		public virtual void  BE(KSE S)
		{
			// Priority 2 matches NormalPriority.
			this.S(S, 2);
		}
		
		/// <summary>Determines whether the specified node is not been treated as special node. </summary>
		public virtual bool F(KSE S)
		{
			return K(S) == 2;
		}
		
		/// <summary>Determines whether the specified node is special </summary>
		public virtual bool V(KSE S)
		{
			// Special means a priority of 0 or 1, so only nodes with priority 2 are excluded.
			return R(S) || Z(S);
		}
		
		/// <summary>Assigns an angle information to an edge </summary>
		public virtual void P(ABE S, int P)
		{
			K(S).P(P);
		}
		
		/// <summary>Assigns an angle information to an edge </summary>
		public virtual void P(ABE S, double P)
		{
			// The epsilon absorbs rounding before the floor: 0.9995 becomes 1.0005 and floors to
			// 1, while 0.998 becomes 0.999 and still floors to 0.
			K(S).P(MAC.S(System.Math.Floor(P + epsilon)));
		}
		
		/// <summary>Returns the angle information of an edge </summary>
		public virtual int V(ABE S)
		{
			return K(S).T();
		}
		
		/// <summary>Returns the shape (direction sequence) of an edge </summary>
		public virtual string L(ABE S)
		{
			return K(S).P();
		}
		
		/// <summary>
		/// Assigns a shape (direction sequence) to an edge
		/// </summary>
		public virtual void  S(ABE S, string P)
		{
			K(S).S(P);
		}
		
		/// <summary>
		/// Assigns a shape (direction sequence) to an edge.
		/// </summary>
		public virtual void  S(ABE S, char P)
		{
			// A single direction character is stored as a one-character shape string.
			char[] du = new char[1]{P};
			K(S).S(new string(du));
		}
		
		/// <summary> Assigns a shape (direction sequence) to an edge. </summary>
		public virtual void  S(ABE S, SGS P)
		{
			K(S).S(P.ToString());
		}
		
		/// <summary> Reverses shape of edge and assignes it correctly to the opposite edge. </summary>
		public virtual void  T(ABE S)
		{
			// A null shape is copied as null, because the static reversal below cannot take null.
			// Otherwise the reversed string is written onto the opposite edge returned by D.
			ABE reverse = D(S);
			string shape = L(S);
			
			if (shape == null)
				this.S(reverse, (string) null);
			else
				this.S(reverse, KGS.S(shape));
		}
		
		/// <summary>
		/// Returns the reverse of an input String e.g., the reverse of "SRR" would be LLS.
		/// </summary>
		public static string S(string S)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			int idx;
			// Walks the characters from last to first and maps each through SGS.S(...).T(), so the
			// output has the same length as the input. An empty string gives an empty string, and
			// null throws on S.Length.
			for (idx = S.Length - 1; idx >= 0; idx--)
			{
				SGS direction = SGS.S(S[idx]);
				direction = direction.T();
				builder.Append(direction.ToString());
			}
			return builder.ToString();
		}
		
		
		/// <summary>Fills the shapes of all faces with directions, beginning from
		/// the source of edge <code>P</code>
		/// </summary>
		public virtual void S(XBE S, ABE P, SGS L)
		{
			// whether a face has been completely handled
			bool[] visited = new bool[R()];
			
			// the edge from which a face can be traversed
			ABE[] startEdges = new ABE[R()];
			
			// assigns a number to every face
			YSC faceIndex = G();
			
			// First pass: numbers the faces in cursor order and clears both arrays. The arrays
			// have R() slots, so the cursor must yield no more than R() faces.
			int index = 0;
			QSC faces = J();
			while (faces.O)
			{
				ZSC face = faces.FE();
				faceIndex.NE(face, index);
				startEdges[index] = null;
				visited[index] = false;
				index++;
				faces.G();
			}
			
			QSC faceCursor = J();
			// Seeds the walk: the edge opposite firstEdge gets the one-character shape L and
			// becomes the start edge of firstEdge's face.
			ABE firstEdge = D(P);
			ZSC firstFace = U(firstEdge);
			this.S(D(firstEdge), L.ToString());
			startEdges[faceIndex.J(firstFace)] = firstEdge;
			int finished = 0;
			ZSC current = firstFace;
			// Visits the faces round-robin and processes a face only once it has a start edge and
			// has not been visited. The cursor restarts from J() after its end. The loop ends only
			// when all R() faces are done, so every face must be reachable from the first one
			// through shared edges.
			while (finished < R())
			{
				if (visited[faceIndex.J(current)] || startEdges[faceIndex.J(current)] == null)
				{
					faceCursor.G();
					if (!faceCursor.O)
						faceCursor = J();
					current = faceCursor.FE();
					continue;
				}
				
				ABE edge = startEdges[faceIndex.J(current)];
				// The entry direction is the first shape character of the edge opposite the start
				// edge, turned by T().
				SGS direction = SGS.S(this.L(D(edge))[0]);
				direction = direction.T();
				YBE edgeCursor = current.S();
				// Moves the face cursor onto the start edge, so that the walk below begins right
				// after it.
				while (edgeCursor.PE != edge)
					edgeCursor.G();
				ABE stopEdge = edge;
				do
				{
					edgeCursor.LE();
					edge = edgeCursor.PE;
					// The first direction of each edge is the previous direction turned by T() and
					// then by the edge's angle through P(V(edge)). Each '<' in the pattern applies
					// V() and each '>' applies L(), and a direction is appended for every pattern
					// character. Example: pattern "<>" starting at X gives the three characters X,
					// V(X), L(V(X)), so the shape is one longer than the pattern.
					SGS next = direction.T();
					next = next.P(V(edge));
					string pattern = (string) S.Q(edge);
					string shape;
					if (pattern.Length > 0)
					{
						System.Text.StringBuilder builder = new System.Text.StringBuilder(next.ToString());
						for (int i = 0; i < pattern.Length; i++)
						{
							if (pattern[i] == '<')
								next = next.V();
							if (pattern[i] == '>')
								next = next.L();
							builder.Append(next.ToString());
						}
						shape = builder.ToString();
					}
					else
						shape = next.ToString();
					
					this.S(edge, shape);
					// The opposite edge becomes the start edge of the neighbouring face and
					// overwrites any earlier entry there.
					startEdges[faceIndex.J(U(D(edge)))] = D(edge);
					// The last character carries over as the incoming direction for the next edge
					// around the face.
					direction = SGS.S(shape[shape.Length - 1]);
				}
				while (edge != stopEdge);
				
				visited[faceIndex.J(current)] = true;
				finished++;
			}
			
			// The face numbering is handed back through S(YSC) once all faces are done.
			this.S(faceIndex);
		}
		
		
		
		public virtual int[] EE(KSE S)
		{
			// Four counters indexed by direction.P(), so that value must lie in 0..3 for every
			// edge.
			int[] counts = new int[4];
			
			YBE edges = S.JE();
			while (edges.O)
			{
				ABE edge = edges.PE;
				SGS direction = SGS.S(L(edge)[0]);
				counts[direction.P()]++;
				edges.G();
			}
			
			return counts;
		}
		
		public virtual int[][] L(KSE S)
		{
			// Rows are directions. Column 0 counts edges whose opposite edge has angle 1, column 2
			// counts those with angle 3, and column 1 counts edges whose node edge.G is special.
			// Any other angle is only logged and not counted.
			int[][] counts = new int[4][];
			counts[0] = new int[3];
			counts[1] = new int[3];
			counts[2] = new int[3];
			counts[3] = new int[3];
			
			YBE edges = S.JE();
			while (edges.O)
			{
				ABE edge = edges.PE;
				SGS direction = SGS.S(L(edge)[0]);
				if (R(edge.G))
				{
					counts[direction.P()][1]++;
				}
				else if (Z(edge.G))
				{
					counts[direction.P()][1]++;
				}
				else if (V(D(edge)) == 1)
				{
					counts[direction.P()][0]++;
				}
				else if (V(D(edge)) != 3)
				{
					HDC.T("Cannot classify edge : " + edge);
				}
				else
				{
					counts[direction.P()][2]++;
				}
				edges.G();
			}
			
			return counts;
		}
		
		public virtual int M(ABE S)
		{
			// Reads only the first shape character, so the shape must be non-null and non-empty.
			SGS du = SGS.S(L(S)[0]);
			return du.P();
		}
		
		public virtual SGS SE(ABE S)
		{
			return SGS.S(L(S)[0]);
		}
		
		public virtual int F(ABE S)
		{
			KGS.RGS du = K(S);
			return du.R();
		}
		
		public virtual bool O(ABE S)
		{
			KGS.RGS du = K(S);
			// RGS starts this value at Int32.MinValue, so this tells whether S(ABE, int) has ever
			// set it.
			return !(du.R() == System.Int32.MinValue);
		}
		
		public virtual void  S(ABE S, int P)
		{
			KGS.RGS du = K(S);
			du.S(P);
		}
		
		public virtual double BE(ABE S)
		{
			KGS.RGS du = K(S);
			// Defaults to 1 until S(ABE, double) sets it.
			return du.L();
		}
		
		public virtual void  S(ABE S, double P)
		{
			KGS.RGS du = K(S);
			du.S(P);
		}
		
		public virtual void  R(ABE S, int P)
		{
			// bee and K are stored and returned unchanged; this class never reads them itself.
			K(S).bee = P;
		}
		
		public virtual void  T(ABE S, int P)
		{
			K(S).K = P;
		}
		
		public virtual int CE(ABE S)
		{
			return K(S).bee;
		}
		
		public virtual int W(ABE S)
		{
			return K(S).K;
		}
		
		public virtual void  S(CGS S)
		{
			priorityStructures.M(S);
		}
		
		/// <summary>Gives back the priorityStructure </summary>
		public virtual JU I()
		{
			return priorityStructures.JE();
		}
		
		/// <summary>Splits an edge with a simple shape into <code>P</code> + 1 parts. </summary>
		public virtual UBE L(ABE S, int P)
		{
			// The cast throws unless the representation is an AGS, and only one-character shapes
			// are accepted.
			AGS grid = (AGS) M();
			if (L(S).Length != 1)
				throw new System.Exception("Shape not simple: " + L(S));
			
			SGS direction = SE(S);
			SGS reverseDirection = direction.T();
			int edgeAngle = V(S);
			int reverseAngle = V(D(S));
			UBE parts = grid.S(S, P);
			// Every part keeps the original direction forward and its reverse backward. Part ends
			// at the original nodes keep the original angles, and all other ends get 2, half of
			// the per-node sum of 4 that D() checks. Nodes that are not S.G are given low
			// priority.
			for (YBE cursor = parts.DS(); cursor.O; cursor.G())
			{
				ABE part = cursor.PE;
				this.S(part, direction);
				this.S(D(part), reverseDirection);
				if (part.G == S.G)
					this.P(D(part), reverseAngle);
				else
					this.P(D(part), 2);
				if (part.O == S.O)
					this.P(part, edgeAngle);
				else
					this.P(part, 2);
				if (part.G != S.G)
					D(part.G);
			}
			
			return parts;
		}
		
		/// <summary>Replaces every bend of an edge by a bend node. </summary>
		public virtual void EE(ABE S)
		{
			// Edges for which representation.W is true are rejected. A one-character shape needs
			// no split.
			if (representation.W(S))
				throw new System.ArgumentException("Edge: " + S + " is inserted !");
			
			string shape = L(S);
			if (shape.Length == 1)
				return;
			
			ABE reverse = D(S);
			string reverseShape = L(reverse);
			AGS grid = (AGS) M();
			// A shape of n characters is split into n parts. For n = 3 there are three parts: part
			// 0 keeps V(S), and part 1 gets the turn computed from shape[0] and shape[1].
			UBE parts = grid.S(S, shape.Length - 1);
			int index = 0;
			for (YBE cursor = parts.DS(); cursor.O; cursor.G())
			{
				ABE part = cursor.PE;
				ABE partReverse = D(part);
				KSE source = part.G;
				if (index == 0)
					P(part, V(S));
				else
				{
					// The forward angle is the turn between the previous and the current shape
					// character, taken through SGS.S(...).P().
					int previous = SGS.S(shape[index - 1]).P();
					int current = SGS.S(shape[index]).P();
					P(part, SGS.S(previous - current).P());
				}
				
				if (index == shape.Length - 1)
					P(partReverse, V(reverse));
				else
				{
					// The reverse shape is indexed from its end, so part i pairs with character
					// length - i - 1. For every part except the last, its node part.G is marked
					// normal and passed to grid.Z.
					int next = SGS.S(reverseShape[reverseShape.Length - index - 2]).P();
					int current = SGS.S(reverseShape[reverseShape.Length - index - 1]).P();
					P(partReverse, SGS.S(next - current).P());
					BE(source);
					grid.Z(source);
				}
				
				// '+' characters are not copied onto the parts.
				if (shape[index] != '+')
					this.S(part, shape[index]);
				if (reverseShape[reverseShape.Length - index - 1] != '+')
					this.S(partReverse, reverseShape[reverseShape.Length - index - 1]);
				index++;
			}
		}
		
		
		/// <summary> 
		/// Removes 180-degree angles at bend nodes by merging the two adjacent edges.
		///</summary>
		public virtual void T()
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = Q();
			AGS grid = (AGS) M();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				// Only nodes with priority 2 are candidates. The first two edges of the node are
				// tested with SE(first).T().P(SE(second)) to decide whether to merge.
				if (F(node))
				{
					YBE edges = node.JE();
					ABE first = edges.PE;
					edges.G();
					ABE second = edges.PE;
					if (SE(first).T().P(SE(second)))
					{
						ABE firstReverse = grid.U(first);
						ABE secondReverse = grid.U(second);
						string shape = L(firstReverse);
						// The merged shape is the shape of firstReverse followed by
						// MAC.S(L(second), 1).
						shape += MAC.S(L(second), 1);
						double firstAngle = V(firstReverse);
						double secondAngle = V(secondReverse);
						// Angles and outer-face membership are read before grid.R(node) is called,
						// because the results below are written onto the edge that R returns.
						bool firstOnOuterFace = grid.G(first) == grid.W();
						bool reverseOnOuterFace = grid.G(firstReverse) == grid.W();
						ABE merged = grid.R(node);
						ABE mergedReverse = grid.U(merged);
						
						// Which branch runs depends on the orientation of the returned edge. The
						// shape goes onto the edge running from firstReverse.O to second.G, and
						// T(ABE) fills its reverse. Any other orientation throws.
						if (merged.O == firstReverse.O && merged.G == second.G)
						{
							this.S(merged, shape);
							T(merged);
							P(merged, firstAngle);
							P(mergedReverse, secondAngle);
							if (reverseOnOuterFace)
								grid.T(grid.G(merged));
							if (firstOnOuterFace)
								grid.T(grid.G(mergedReverse));
							if (graph is FZE)
							{
								FZE data = (FZE) graph;
								data.GN(merged, data.YN(firstReverse));
								data.WN(merged, data.ON(second));
								data.QN(merged, VY.S);
							}
						}
						else if (merged.O == secondReverse.O && merged.G == first.G)
						{
							this.S(mergedReverse, shape);
							T(mergedReverse);
							P(merged, secondAngle);
							P(mergedReverse, firstAngle);
							if (firstOnOuterFace)
								grid.T(grid.G(merged));
							if (reverseOnOuterFace)
								grid.T(grid.G(mergedReverse));
							if (graph is FZE)
							{
								FZE data = (FZE) graph;
								data.GN(merged, data.YN(secondReverse));
								data.WN(merged, data.ON(first));
								data.QN(merged, VY.S);
							}
						}
						else
						{
							throw new System.Exception("Error in remove 180 degree bends");
						}
					}
				}
				
				nodes.G();
			}
			
			// grid.O() runs once, after all nodes have been handled.
			grid.O();
		}
		
		/// <summary>Removes all bend nodes and restores the original edges with their bend points. </summary>
		public virtual void Z()
		{
			// Both casts throw unless the graph is an FZE and the representation is an AGS.
			FZE graph = (FZE) Q();
			AGS grid = (AGS) M();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (F(node))
				{
					YBE edges = node.JE();
					ABE first = edges.PE;
					edges.G();
					ABE second = edges.PE;
					ABE firstReverse = grid.U(first);
					ABE secondReverse = grid.U(second);
					RY sourcePoint = graph.YN(firstReverse);
					RY targetPoint = graph.ON(second);
					RY bendPoint = graph.WC(node);
					// The restored point list is firstReverse's points, then the node's own point,
					// then second's points, in that order.
					MBE points = graph.VN(firstReverse);
					points.M(bendPoint);
					points.BS(graph.VN(second));
					ABE merged = grid.R(node);
					ABE mergedReverse = grid.U(merged);
					
					// The merged edge gets the source point, target point and point list in
					// whichever orientation matches, and EJE.JE is then called with the edge pair
					// in that orientation.
					if (merged.O == firstReverse.O && merged.G == second.G)
					{
						graph.GN(merged, sourcePoint);
						graph.WN(merged, targetPoint);
						graph.QN(merged, points);
						EJE.JE(graph, mergedReverse, merged);
					}
					else if (merged.O == secondReverse.O && merged.G == first.G)
					{
						graph.GN(mergedReverse, sourcePoint);
						graph.WN(mergedReverse, targetPoint);
						graph.QN(mergedReverse, points);
						EJE.JE(graph, merged, mergedReverse);
					}
					else
					{
						throw new System.Exception("Error in remove bend");
					}
				}
				nodes.G();
			}
			
			grid.O();
		}
		
		/// <summary>Checks the consistency of shapes, angles and the outer face. </summary>
		public virtual void D()
		{
			// Checks run in order and throw on the first failure: every shape is non-empty and
			// every angle lies in 0..4, each shape is the reversal of its opposite edge's shape,
			// each node's angles sum to 4, angles agree with shapes, and the outer face is set and
			// exists.
			HDC.T(this, "Check if all necessary data is set..");
			YBE edges = Q().ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (L(edge) == null)
					throw new System.Exception("Null shape !");
				if (L(edge).Length == 0)
					throw new System.Exception("Empty shape !");
				if (V(edge) < 0 || V(edge) > 4)
					throw new System.Exception("Angle out of bounds !");
				edges.G();
			}
			
			HDC.T(this, 0, "Check if reverse directions are compatible..");
			YBE reverseCursor = Q().ZS();
			while (reverseCursor.O)
			{
				ABE edge = reverseCursor.PE;
				string shape = L(edge);
				string reversed = S(shape);
				if (!reversed.Equals(L(D(edge))))
					throw new System.Exception("Shapes are not compatible for " + edge + " !");
				reverseCursor.G();
			}
			
			HDC.T(this, 0, "Check if sum of angles around a node is four..");
			REE nodes = Q().IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				int angleSum = 0;
				// A node whose VE is 0 has no edges to sum, so it starts at 4 and passes.
				if (node.VE == 0)
					angleSum = 4;
				YBE nodeEdges = node.JE();
				while (nodeEdges.O)
				{
					angleSum += V(nodeEdges.PE);
					nodeEdges.G();
				}
				if (angleSum != 4)
					throw new System.Exception("Node [" + node + "] has anglesum != 4 (" + angleSum + ") !");
				nodes.G();
			}
			
			HDC.T(this, 0, "Check if angles are compatible with shape..");
			REE angleNodes = Q().IS();
			while (angleNodes.O)
			{
				KSE node = angleNodes.RE;
				YBE nodeEdges = node.JE();
				while (nodeEdges.O)
				{
					ABE edge = nodeEdges.PE;
					ABE other = representation.Q(edge);
					int edgeDirection = M(edge);
					int otherDirection = M(other);
					int angle = V(other);
					// C# % keeps the sign, so negatives are shifted up. Example: other direction 0
					// and edge direction 3 give -3, which becomes 1, so the angle must be 1. Angle
					// 4 matches a difference of 0.
					int shapeAngle = (otherDirection - edgeDirection) % 4;
					if (shapeAngle < 0)
						shapeAngle += 4;
					if (shapeAngle != angle % 4)
						throw new System.Exception("Angle <-> shape inconsistency ( " + edge + "[" + L(edge) + "],  " + other + "[" + L(other) + "], angle field " + angle + ", shape: " + shapeAngle + " ) !");
					nodeEdges.G();
				}
				angleNodes.G();
			}
			
			HDC.T(this, 0, "Check if outer face is set correctly..");
			if (H() == null)
				throw new System.Exception("No outer face defined !");
			ZSC outerFace = H();
			bool found = false;
			QSC faces = J();
			while (faces.O)
			{
				ZSC face = faces.FE();
				if (outerFace == face)
					found = true;
				faces.G();
			}
			if (!found)
				throw new System.Exception("Non existing face set to outer face : " + outerFace);
		}
		
		/// <summary>Writes the shapes around every node to the log. </summary>
		public virtual void SE()
		{
			REE nodes = Q().IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				HDC.T("node: " + node + " index: " + node.U);
				string text = string.Empty;
				YBE edges = node.JE();
				// For each edge, the shape of the next edge through a neighbouring normal node is
				// also appended, so a chain of split parts can be read in one line.
				for (int i = 0; i < edges.CE; i++)
				{
					ABE edge = edges.PE;
					text += L(edge);
					KSE opposite = edge.W(node);
					if (F(opposite))
					{
						YBE bendEdges = opposite.JE();
						if (bendEdges.PE == D(edge))
							bendEdges.LE();
						text += L(bendEdges.PE);
					}
					text += " , ";
					edges.LE();
				}
				HDC.T("\t" + text);
				nodes.G();
			}
		}
		
		/// <summary>Checks that every edge has a simple shape. </summary>
		public virtual void NE()
		{
			// Requires every shape to be exactly one character, the state reached after EE(ABE)
			// has split all bends.
			YBE edges = Q().ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (L(edge) == null)
					throw new System.Exception("Null shape !");
				if (L(edge).Length != 1)
					throw new System.Exception("non-simple shape !");
				edges.G();
			}
		}
		
		/// <summary>Checks the angle sums of all faces. </summary>
		public virtual void P()
		{
			// With simple shapes, an inner face of n edges must have angle sum 2n - 4, and the
			// outer face 2n + 4. Example: a square inner face with four angles of 1 sums to 4 =
			// 2*4 - 4.
			NE();
			QSC faces = J();
			while (faces.O)
			{
				ZSC face = faces.FE();
				int angleSum = 0;
				int edgeCount = 0;
				YBE edges = face.S();
				while (edges.O)
				{
					angleSum += V(edges.PE);
					edgeCount++;
					edges.G();
				}
				if (H() == face)
				{
					if (angleSum != 2 * edgeCount + 4)
						throw new System.Exception("Outer Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount + 4) + " ) !");
				}
				else if (angleSum != 2 * edgeCount - 4)
				{
					throw new System.Exception("Inner Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount - 4) + " ) !");
				}
				faces.G();
			}
		}
		
		public virtual void CE()
		{
			// L() forwards to representation.U(); a false result throws.
			if (!L())
				throw new System.Exception("Graph is not planar !");
		}
		
		protected virtual bool R(ABE S)
		{
			// Reads the angle at representation.Q(representation.U(S)). Only 1 or 3 is accepted: 1
			// gives true, 3 gives false, and anything else throws.
			ABE other = representation.Q(representation.U(S));
			int angle = V(other);
			if (angle == 1)
				return true;
			if (angle == 3)
				return false;
			throw new System.Exception("Undefined Angle: " + angle);
		}
		
		protected virtual bool Z(ABE S)
		{
			// True only when every condition holds: S.O has low priority, both S.G and next.G are
			// normal, S has angle 0, R(next) is true and R(S) is false.
			ABE next = representation.M(S);
			if (!R(S.O))
				return false;
			if (!F(S.G))
				return false;
			if (!F(next.G))
				return false;
			if (V(S) != 0)
				return false;
			if (!R(next))
				return false;
			return !R(S);
		}
		
		/// <summary>Marks the edges that are attached to zero-degree angles. </summary>
		public virtual bool[] BE()
		{
			// The array is indexed by edge.U and sized by Q().ES, so every edge index must lie
			// below that count.
			bool[] marked = new bool[Q().ES];
			REE nodes = Q().IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				// First pass: around each low-priority node, an edge to a normal node is marked
				// when it borders a zero angle, using R(ABE) to decide on the side facing a normal
				// neighbour.
				if (R(node))
				{
					YBE edges = node.JE();
					while (edges.O)
					{
						ABE edge = edges.PE;
						if (F(edge.G))
						{
							ABE before = representation.Q(edge);
							ABE after = representation.M(edge);
							if (V(before) == 0)
							{
								if (F(before.G))
								{
									if (R(before) && R(edge))
										marked[edge.U] = true;
								}
								else
								{
									marked[edge.U] = true;
								}
							}
							if (V(edge) == 0)
							{
								if (F(after.G))
								{
									if (!R(after) && !R(edge))
										marked[edge.U] = true;
								}
								else
								{
									marked[edge.U] = true;
								}
							}
						}
						edges.G();
					}
				}
				nodes.G();
			}
			
			QSC faces = representation.J();
			while (faces.O)
			{
				ZSC face = faces.FE();
				ABE start = null;
				YBE cursor = face.S();
				while (cursor.O)
				{
					start = cursor.PE;
					// The start edge is the first edge where the test breaks. If none is found,
					// the cursor is reset with BE(); otherwise it is advanced once. The walk below
					// then runs until it returns to that start edge.
					if (R(start.O) ? !Z(start) : !R(start.G))
						break;
					cursor.G();
				}
				if (!cursor.O)
					cursor.BE();
				else
					cursor.LE();
				
				while (cursor.PE != start)
				{
					ABE edge = cursor.PE;
					ABE next = representation.M(edge);
					if (Z(edge))
					{
						// For a matching edge, the mark goes on next unless the edge found through
						// this chain of U/Q calls is already marked; in that case the current edge
						// is marked instead.
						ABE opposite = representation.U(representation.Q(representation.U(next)));
						if (!marked[opposite.U])
							marked[next.U] = true;
						else
							marked[edge.U] = true;
					}
					cursor.LE();
				}
				faces.G();
			}
			return marked;
		}
		
		/// <summary>Checks that the zero-degree angles fit the Kandinsky model. </summary>
		public virtual void PE()
		{
			// Uses the marks from BE(). Around each node, the edges in each direction may include
			// at most one unmarked edge. A normal node may have at most one marked edge among
			// those returned by DE().
			bool[] marked = BE();
			IES[] byDirection = new IES[4];
			for (int i = 0; i < 4; i++)
				byDirection[i] = new IES();
			
			REE nodes = Q().IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				for (int i = 0; i < 4; i++)
					byDirection[i].Clear();
				
				YBE edges = node.JE();
				ABE start = null;
				while (edges.O)
				{
					if (V(edges.PE) > 0)
					{
						start = edges.PE;
						break;
					}
					edges.G();
				}
				
				// A node where every edge has angle 0 has no start edge and is skipped.
				if (start == null)
				{
					nodes.G();
					continue;
				}
				ABE edge = start;
				// Steps with representation.Q from the start edge until it comes back, grouping
				// each edge by SE(edge).K().
				do
				{
					edge = representation.Q(edge);
					byDirection[SE(edge).K()].M(edge);
				}
				while (edge != start);
				
				for (int direction = 0; direction < 4; direction++)
				{
					int nonKandinsky = 0;
					for (int i = 0; i < byDirection[direction].Count; i++)
					{
						ABE current = (ABE) byDirection[direction].NS(i);
						if (!marked[current.U])
						{
							if (nonKandinsky > 0)
								throw new System.Exception("More than one non Kandinsky edge !");
							nonKandinsky++;
						}
					}
				}
				nodes.G();
			}
			
			REE bends = Q().IS();
			while (bends.O)
			{
				KSE bend = bends.RE;
				if (F(bend))
				{
					int zeroAngles = 0;
					YBE incoming = bend.DE();
					while (incoming.O)
					{
						ABE incomingEdge = incoming.PE;
						if (marked[incomingEdge.U])
							zeroAngles++;
						incoming.G();
					}
					if (zeroAngles > 1)
						throw new System.Exception("Bend: " + bend + " is assigned to two zero-degree angles !");
				}
				bends.G();
			}
		}
		
		/// <summary>Releases the data attached to the graph. </summary>
		public virtual void S()
		{
			// Hands the edge map, and the node map if one was created, back to the graph.
			// Afterwards K(ABE) and O(KSE) must not be used.
			Q().SC(edgeData);
			if (gridRepresentation == null)
				Q().EC(nodeData);
			if (ownsRepresentation)
				representation.LE();
		}
		
		/// <summary>
		/// Each edge contributes its shape length minus one. If an edge and its reverse both appear
		/// in ZS(), each bend is counted twice, hence the halving: two edges with 3-character
		/// shapes give 2 + 2 = 4, which yields 2.
		/// </summary>
		public virtual int U()
		{
			int bends = 0;
			YBE it = Q().ZS();
			while (it.O)
			{
				ABE o = it.PE;
				bends += L(o).Length - 1;
				it.G();
			}
			return bends / 2;
		}

        
        
        
        /////////////////////////////////////////////////////////
		// auxilliary functions
		////////////////////////////////////////////////////////////////////////
		public virtual string LE()
		{
			// Debug text with one "edge: shape" line per edge, grouped by node.
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();
			
			REE it = Q().IS();
			while (it.O)
			{
				YBE it2 = it.RE.JE();
				while (it2.O)
				{
					ABE o = it2.PE;
					buffer.Append(o + ": " + L(o) + "\n");
					it2.G();
				}
				it.G();
			}
			return buffer.ToString();
		}
		
		
		public virtual string EE()
		{
			// Debug text with one "edge: angle" line per edge.
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();
			
			YBE it = Q().ZS();
			while (it.O)
			{
				ABE o = it.PE;
				buffer.Append(o + ": " + V(o) + "\n");
				it.G();
			}
			return buffer.ToString();
		}
		
		protected virtual KGS.TGS O(KSE S)
		{
			// Lazily creates the node record through V(), so a subclass can supply its own TGS.
			KGS.TGS data = (KGS.TGS) nodeData.Q(S);
			if (data == null)
			{
				data = V();
				nodeData.H(S, data);
			}
			return data;
		}
		
		protected virtual KGS.TGS V()
		{
			return new KGS.TGS();
		}
		
		protected virtual KGS.RGS K(ABE S)
		{
			// Lazily creates the edge record through TE(), so a subclass can supply its own RGS.
			KGS.RGS data = (KGS.RGS) edgeData.Q(S);
			if (data == null)
			{
				data = TE();
				edgeData.H(S, data);
			}
			return data;
		}
		
		protected virtual KGS.RGS TE()
		{
			return new KGS.RGS(this);
		}
		
		public class TGS {
			/// <summary>
			/// Defaults to 0, so new nodes read as low priority.
			/// </summary>
			private int priority;
			
			public TGS()
			{

			}
			
			
			internal virtual int S()
			{
				return priority;
			}
			
			internal virtual void  S(int S)
			{
				priority = S;
			}
		}

		public class RGS : AGS.FGS {
			private int angle;
			private string shape;
			internal int bee;
			internal int K;
			private readonly KGS owner;
			/// <summary>
			/// Int32.MinValue marks "not set", which is what O(ABE) tests for.
			/// </summary>
			private int value = System.Int32.MinValue;
			/// <summary>
			/// Defaults to 1 until S(ABE, double) sets it.
			/// </summary>
			private double length = 1d;
			
			internal RGS(KGS S)
			{
				owner = S;
			}
			
			public virtual int T()
			{
				return angle;
			}
			
			public virtual void  P(int S)
			{
				angle = S;
			}
			
			/// <summary> a value for the shape</summary>
			public virtual string P()
			{
				return shape;
			}
			
			public virtual void  S(string S)
			{
				shape = S;
			}
			
			public virtual int R()
			{
				return value;
			}
			
			public virtual void  S(int S)
			{
				value = S;
			}
			
			public virtual double L()
			{
				return length;
			}
			
			public virtual void S(double S)
			{
				length = S;
			}
		}
	}
}
