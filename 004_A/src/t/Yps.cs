/*
 * Keeps per-edge and per-node layout data on top of a planar embedding of a graph and checks that
 * data for consistency. Each edge gets an integer angle, a shape string of direction characters,
 * an integer tag, a weight and two more integers, all kept in an edge map created from the graph.
 * Each node gets a type code of 0, 1 or 2, held either in a local node map or in the embedding
 * when that embedding is a YGi. Q derives shapes from per-edge turn strings by walking faces, Fw
 * splits an edge into one segment per shape character, and JR, Jl, Jw, JA and JS() throw on the
 * first rule they find broken. JD must be called at the end to give the maps back to the graph.
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	
	internal partial class Yps
	{
		
		/// <summary>
		/// Added to a double angle before it is turned into an int, so the value is shifted up by
		/// this amount first.
		/// </summary>
		private static double Epsilon = 0.001;
		
		private YYf embedding;
		
		/// <summary>
		/// Set only when the embedding is a YGi; while it is set, node type codes are read from and
		/// written to it instead of nodeData.
		/// </summary>
		private YGi extendedEmbedding;
		
		private fY edgeData;
		
		/// <summary>
		/// Created only when extendedEmbedding is null, and released in JD under that same
		/// condition.
		/// </summary>
		private fA nodeData;
		
		/// <summary>
		/// True only when the constructor taking a Graph built the embedding itself, which makes JD
		/// release that embedding as well.
		/// </summary>
		private bool ownsEmbedding;
		
		/// <summary>
		/// Builds a fresh YYf for the graph and marks it as owned, so JD will call Jm on it.
		/// </summary>
		public Yps(Graph graph) : this(new YYf(graph))
		{
			ownsEmbedding = true;
		}
		
		/// <summary>
		/// The embedding must already be set before p() is called here, because both maps are
		/// created from the graph that p() reads from the embedding.
		/// </summary>
		public Yps(YYf embedding)
		{
			this.embedding = embedding;
			if (this.embedding is YGi)
			{
				extendedEmbedding = (YGi) this.embedding;
			}
			else
			{
				extendedEmbedding = null;
				nodeData = p().xV();
			}
			// Collection that a(Yxx) adds to and that i() reads through f().
			b = new Yi();
			edgeData = p().xO();
		}
		
		public Yps(YGi embedding) : this((YYf) embedding)
		{
		}
		
		public virtual Graph p()
		{
			return embedding.k();
		}
		
		public virtual YYf o()
		{
			return embedding;
		}
		
		public virtual YZ Ng(YZ edge)
		{
			return embedding.F(edge);
		}
		
		public virtual void JS(YZ edge, YZ reverse)
		{
			embedding.Q(edge, reverse);
		}
		
		public virtual Yxc Y()
		{
			return embedding.Q();
		}
		
		public virtual Yxt y()
		{
			return embedding.s();
		}
		
		public virtual void a(Yxt face)
		{
			embedding.d(face);
		}
		
		public virtual int F()
		{
			return embedding.V();
		}
		
		public virtual Yxt F(YZ edge)
		{
			return embedding.Q(edge);
		}
		
		public virtual void P()
		{
			embedding.G();
		}
		
		public virtual void Q()
		{
			embedding.B();
		}
		
		public virtual Yxi G()
		{
			return embedding.O();
		}
		
		public virtual void a(Yxi faceMap)
		{
			embedding.a(faceMap);
		}
		
		public virtual bool c()
		{
			return embedding.p();
		}
		
		public virtual void NH(YZ edge)
		{
			embedding.E(edge);
		}
		
		public virtual bool Y(YZ edge)
		{
			return embedding.B(edge);
		}
		
		/// <summary>
		/// Stores a node's type code in the local node map, or hands it to the extended embedding
		/// when there is one.
		/// </summary>
		protected virtual void JS(fU node, int type)
		{
			if (extendedEmbedding == null)
			{
				NC(node).w(type);
				return ;
			}
			extendedEmbedding.LS(node, type);
		}
		
		/// <summary>
		/// Reads a node's type code. Without an extended embedding, a node that was never set gets
		/// a fresh bxx, so it reads as 0.
		/// </summary>
		protected virtual int NK(fU node)
		{
			if (extendedEmbedding == null)
			{
				return NC(node).P();
			}
			return extendedEmbedding.d(node);
		}
		
		/// <summary>
		/// Copies the flags of a YGi embedding into type codes: eo gives 0, eI gives 1 and ef gives
		/// 2. The checks run in that order, so a node matching several keeps the last one, 2.
		/// Nothing is done when the embedding is not a YGi.
		/// </summary>
		public virtual void Jt()
		{
			if (embedding is YGi)
			{
				YGi extended = (YGi) embedding;
				fN nodes = p().xG();
				while (nodes.X)
				{
					fU node = nodes.T;
					if (extended.eo(node))
					{
						NU(node);
					}
					if (extended.eI(node))
					{
						NW(node);
					}
					if (extended.ef(node))
					{
						Ng(node);
					}
					nodes.v();
				}
			}
		}
		
		/// <summary>
		/// Type code 1 is tested by NH and set by NW, code 0 by Nv and NU, and code 2 by NN and Ng.
		/// </summary>
		public virtual bool NH(fU node)
		{
			return NK(node) == 1;
		}
		
		public virtual void NW(fU node)
		{
			JS(node, 1);
		}
		
		public virtual bool Nv(fU node)
		{
			return NK(node) == 0;
		}
		
		public virtual void NU(fU node)
		{
			JS(node, 0);
		}
		
		/// <summary>
		/// Counts the nodes whose type code is 1, walking every node of the graph once.
		/// </summary>
		public virtual int JY()
		{
			var count = 0;
			var nodes = p().xG();
			while (nodes.X)
			{
				if (NH(nodes.T))
				{
					count++;
				}
				nodes.v();
			}
			return count;
		}
		
		public virtual void Ng(fU node)
		{
			JS(node, 2);
		}
		
		public virtual bool NN(fU node)
		{
			return NK(node) == 2;
		}
		
		public virtual bool Ne(fU node)
		{
			return NN(node) || NH(node);
		}
		
		public virtual void JT(YZ edge, int angle)
		{
			NN(edge).b(angle);
		}
		
		/// <summary>
		/// Stores a double angle as an int after adding Epsilon to it.
		/// </summary>
		public virtual void JT(YZ edge, double angle)
		{
			NN(edge).b(fR.G(Yts.U(angle + Epsilon, 790, '\u0327')));
		}
		
		public virtual int NW(YZ edge)
		{
			return NN(edge).d();
		}
		
		public virtual string Ny(YZ edge)
		{
			return NN(edge).b();
		}
		
		public virtual void JS(YZ edge, string shape)
		{
			NN(edge).a(shape);
		}
		
		public virtual void JS(YZ edge, char direction)
		{
			NN(edge).a(new string(direction, 1));
		}
		
		public virtual void JS(YZ edge, Yxv direction)
		{
			NN(edge).a(Bm.D<object>(direction, 161, 220));
		}
		
		/// <summary>
		/// Gives the reverse edge the reversed form of this edge's shape. A null shape is copied as
		/// null, so X never sees null here.
		/// </summary>
		public virtual void Nv(YZ edge)
		{
			YZ reverse = Ng(edge);
			string shape = Ny(edge);
			if (shape == null)
			{
				JS(reverse, (string) null);
				return ;
			}
			JS(reverse, X(shape));
		}
		
		/// <summary>
		/// Reads the shape from its last character to its first and passes each direction through
		/// d() before giving it to the builder. JR requires this result to match the reverse edge's
		/// shape, and the result has as many characters as the input. An empty shape gives an empty
		/// string.
		/// </summary>
		public static string X(string shape)
		{
			var result = new System.Text.StringBuilder();
			var i = shape.Length - 1;
			while (true)
			{
				if (i < 0)
				{
					break;
				}
				Yxv direction = Yxv.i(shape[i]);
				direction = direction.d();
				Ypt.boI.boM.m<StringBuilder, string>(result, Bm.D<object>(direction, 803, 862), '\u0380', 1011);
				i--;
			}
			return result.ToString();
		}
		
		/// <summary>
		/// Assigns a shape to every edge, face by face, from the stored angles and the turn strings
		/// in turns, which must hold a non-null string for each edge. Faces are first numbered
		/// through the face map. The face that contains the reverse of startEdge is seeded with
		/// that reverse edge as its entry edge. After that, any face not yet visited is processed
		/// once it has an entry edge. Processing a face sets the shape of each of its edges, and
		/// each edge hands its own reverse to the neighbouring face as that face's entry edge.
		/// </summary>
		public virtual void Q(fY turns, YZ startEdge, Yxv startDirection)
		{
			Yxt face;
			var visited = new bool[F()];
			var entryEdges = new YZ[F()];
			Yxi faceIndex = G();
			int index = 0;
			Yxc faces = Y();
			while (faces.X)
			{
				Yxt current = faces.hd();
				faceIndex.gp(current, index);
				entryEdges[index] = null;
				visited[index] = false;
				index++;
				faces.v();
			}
			Yxc faceCursor = Y();
			YZ firstEdge = Ng(startEdge);
			Yxt startFace = F(firstEdge);
			// Seeds the walk: the reverse of firstEdge gets startDirection as its shape, and the
			// start face reads its first incoming direction from that shape.
			JS(Ng(firstEdge), Bm.D<object>(startDirection, 657, 748));
			entryEdges[faceIndex.T(startFace)] = firstEdge;
			int processed = 0;
			face = startFace;
			// Runs until as many faces have been processed as F() reports; each pass handles
			// exactly one face and marks it visited.
			while (processed < F())
			{
				// Cycles the face cursor, starting again from the first face at the end, until it
				// reaches a face that is not yet visited and already has an entry edge.
				while (visited[faceIndex.T(face)] || entryEdges[faceIndex.T(face)] == null)
				{
					faceCursor.v();
					if (!faceCursor.X)
					{
						faceCursor = Y();
					}
					face = faceCursor.hd();
				}
				YZ edge = entryEdges[faceIndex.T(face)];
				// The incoming direction is the first character of the reverse edge's shape,
				// passed through d(). Because of this, that reverse edge must already have a
				// shape.
				Yxv previousDirection = Yxv.i(Ny(Ng(edge))[0]);
				previousDirection = previousDirection.d();
				fp edges = face.X();
				while ((object) edges.k != (object) edge)
				{
					edges.v();
				}
				firstEdge = edge;
				// Starts on the edge after the entry edge and stops after re-handling the entry
				// edge, so every edge of the face gets a shape once per visit.
				do
				{
					edges.mW();
					edge = edges.k;
					Yxv direction = previousDirection;
					direction = direction.d();
					// Turns the incoming direction with d() and then by this edge's stored angle
					// through NR, so the angles must be set before Q runs.
					direction = direction.NR(NW(edge));
					string turnString = (string) turns.S(edge);
					string shape = null;
					// An empty turn string gives a one-character shape. Otherwise each '<' applies
					// h(), each '>' applies c(), and the direction after each character is added,
					// so a turn string of length k gives a shape of k+1 characters; for example,
					// "<>" gives three.
					if (turnString.Length <= 0)
					{
						shape = Bm.D<object>(direction, 29, 96);
					}
					else
					{
						var builder = new StringBuilder(Bm.D<object>(direction, 22, 107));
						int i = 0;
						while (i < turnString.Length)
						{
							if (turnString[i] == '<')
							{
								direction = direction.h();
							}
							if (turnString[i] == '>')
							{
								direction = direction.c();
							}
							Ypt.boI.boM.m<StringBuilder, string>(builder, Bm.D<object>(direction, 934, 987), 'ϥ', 918);
							i++;
						}
						shape = Bm.D<object>(builder, 281, 356);
					}
					JS(edge, shape);
					// Overwrites the entry edge of the neighbouring face on every step; a face
					// that is already visited is skipped anyway by the visited check.
					entryEdges[faceIndex.T(F(Ng(edge)))] = Ng(edge);
					// The last direction of this shape becomes the incoming direction for the next
					// edge of the face.
					previousDirection = Yxv.i(shape[shape.Length - 1]);
				} while ((object) edge != (object) firstEdge);
				visited[faceIndex.T(face)] = true;
				processed++;
			}
			// Gives the face numbering map back to the embedding once all faces are done.
			a(faceIndex);
		}
		
		/// <summary>
		/// Counts the edges at a node by the B() index of the first direction in their shapes, so
		/// every incident edge needs a non-empty shape.
		/// </summary>
		public virtual int[] NI(fU node)
		{
			int[] counts;
			fp edges;
			YZ edge;
			Yxv direction;
			counts = new int[4];
			edges = node.V();
			while (edges.X)
			{
				edge = edges.k;
				direction = Yxv.i(Ny(edge)[0]);
				counts[direction.B()]++;
				edges.v();
			}
			return counts;
		}
		
		/// <summary>
		/// Sorts the edges at a node by first direction (row) and by a class (column). Column 1 is
		/// used when edge.m has type code 0 or 1, column 0 when the reverse edge's angle is 1, and
		/// column 2 when it is 3. Any other edge is only logged and not counted.
		/// </summary>
		public virtual int[][] Ny(fU node)
		{
			int[][] counts;
			fp edges;
			YZ edge;
			Yxv direction;
			counts = new int[4][];
			counts[0] = new int[3];
			counts[1] = new int[3];
			counts[2] = new int[3];
			counts[3] = new int[3];
			edges = node.V();
			while (edges.X)
			{
				edge = edges.k;
				direction = Yxv.i(Ny(edge)[0]);
				if (Nv(edge.m) || NH(edge.m))
				{
					counts[direction.B()][1]++;
				}
				else if (NW(Ng(edge)) == 1)
				{
					counts[direction.B()][0]++;
				}
				else if (NW(Ng(edge)) == 3)
				{
					counts[direction.B()][2]++;
				}
				else
				{
					fO.k("Cannot classify edge : " + edge);
				}
				edges.v();
			}
			return counts;
		}
		
		public virtual int M(YZ edge)
		{
			Yxv direction = Yxv.i(Ny(edge)[0]);
			return direction.B();
		}
		
		public virtual Yxv G(YZ edge)
		{
			return Yxv.i(Ny(edge)[0]);
		}
		
		public virtual int Ne(YZ edge)
		{
			Yps.bxA data = NN(edge);
			return data.e();
		}
		
		/// <summary>
		/// Int32.MinValue is the default tag of a new bxA, so it marks a tag that was never set.
		/// </summary>
		public virtual bool NI(YZ edge)
		{
			Yps.bxA data = NN(edge);
			return !(data.e() == System.Int32.MinValue);
		}
		
		public virtual void JS(YZ edge, int value)
		{
			Yps.bxA data = NN(edge);
			data.a(value);
		}
		
		public virtual double NC(YZ edge)
		{
			Yps.bxA data = NN(edge);
			return data.c();
		}
		
		public virtual void JS(YZ edge, double value)
		{
			Yps.bxA data = NN(edge);
			data.a(value);
		}
		
		public virtual void E(YZ edge, int value)
		{
			NN(edge).G = value;
		}
		
		public virtual void F(YZ edge, int value)
		{
			NN(edge).Q = value;
		}
		
		public virtual int P(YZ edge)
		{
			return NN(edge).G;
		}
		
		public virtual int B(YZ edge)
		{
			return NN(edge).Q;
		}
		
		public virtual void a(Yxx item)
		{
			b.Add(item);
		}
		
		public virtual YB i()
		{
			return b.f();
		}
		
		/// <summary>
		/// Replaces an edge whose shape has several characters with one segment per character,
		/// through the YGi that o() must be. It throws when embedding.B reports the edge, and
		/// returns at once for a one-character shape. Segment i takes shape[i], and its reverse
		/// takes the character at reverseShape.Length-1-i, so for length 3 segment 0 pairs with
		/// reverseShape[2]. Each inner bend node is given type code 2.
		/// </summary>
		public virtual void Fw(YZ edge)
		{
			if (embedding.B(edge))
			{
				throw new System.ArgumentException("Edge: " + edge + " is inserted !");
			}
			string shape = Ny(edge);
			if (shape.Length == 1)
			{
				return ;
			}
			YZ reverse = Ng(edge);
			string reverseShape = Ny(reverse);
			YGi extended = (YGi) o();
			fB segments = extended.LS(edge, shape.Length - 1);
			int i = 0;
			fp cursor = segments.X();
			while (cursor.X)
			{
				YZ segment = cursor.k;
				YZ reverseSegment = Ng(segment);
				fU bend = segment.m;
				// The first segment keeps the original edge's angle. Later segments get the turn
				// between the previous and the current direction through Yxv.w(previous -
				// current).B().
				if (i == 0)
				{
					JT(segment, NW(edge));
				}
				else
				{
					int previous = Yxv.i(shape[i - 1]).B();
					int current = Yxv.i(shape[i]).B();
					JT(segment, Yxv.w(previous - current).B());
				}
				// Every segment except the last ends in a new bend node, and the reverse angle
				// comes from the next pair of reverse-shape characters. The last reverse segment
				// keeps the original reverse edge's angle.
				if (i != shape.Length - 1)
				{
					int next = Yxv.i(reverseShape[reverseShape.Length - i - 2]).B();
					int currentReverse = Yxv.i(reverseShape[reverseShape.Length - i - 1]).B();
					JT(reverseSegment, Yxv.w(next - currentReverse).B());
					Ng(bend);
					extended.eq(bend);
				}
				else
				{
					JT(reverseSegment, NW(reverse));
				}
				// A '+' character is not copied, so that segment keeps whatever shape it already
				// has.
				if (shape[i] != '+')
				{
					JS(segment, shape[i]);
				}
				if (reverseShape[reverseShape.Length - i - 1] != '+')
				{
					JS(reverseSegment, reverseShape[reverseShape.Length - i - 1]);
				}
				i++;
				cursor.v();
			}
		}
		
		/// <summary>
		/// Throws on the first broken rule. Each shape must be non-null and non-empty, with an
		/// angle from 0 to 4. Each reversed shape must equal the shape of the reverse edge. The
		/// angles at each node must add up to 4. The turn between an edge and the next one around
		/// the node must match the next edge's angle modulo 4. The outer face must be one of the
		/// faces.
		/// </summary>
		public virtual void JR()
		{
			fO.Y(this, "Check if all necessary data is set..");
			fp edges = p().xx();
			while (edges.X)
			{
				YZ edge = edges.k;
				if (Ny(edge) == null)
				{
					throw new System.Exception("Null shape !");
				}
				if (Ny(edge).Length == 0)
				{
					throw new System.Exception("Empty shape !");
				}
				if (NW(edge) < 0)
				{
					throw new System.Exception("Angle out of bounds !");
				}
				if (NW(edge) > 4)
				{
					throw new System.Exception("Angle out of bounds !");
				}
				edges.v();
			}
			fO.a(this, 0, "Check if reverse directions are compatible..");
			fp reverseEdges = p().xx();
			while (reverseEdges.X)
			{
				YZ edge = reverseEdges.k;
				string shape = Ny(edge);
				string reversed = X(shape);
				if (!tN.s<string, string>(reversed, Ny(Ng(edge)), 356, 263))
				{
					throw new System.Exception("Shapes are not compatible for " + edge + " !");
				}
				reverseEdges.v();
			}
			fO.a(this, 0, "Check if sum of angles around a node is four..");
			fN nodes = p().xG();
			while (nodes.X)
			{
				fU node = nodes.T;
				int angleSum = 0;
				// When node.f is 0, the sum starts at 4, so such a node passes as long as it adds
				// no angles.
				if (node.f == 0)
				{
					angleSum = 4;
				}
				fp nodeEdges = node.V();
				while (nodeEdges.X)
				{
					angleSum += NW(nodeEdges.k);
					nodeEdges.v();
				}
				if (angleSum != 4)
				{
					throw new System.Exception("Node [" + node + "] has anglesum != 4 (" + angleSum + ") !");
				}
				nodes.v();
			}
			fO.a(this, 0, "Check if angles are compatible with shape..");
			fN shapeNodes = p().xG();
			while (shapeNodes.X)
			{
				fU node = shapeNodes.T;
				fp nodeEdges = node.V();
				while (nodeEdges.X)
				{
					YZ edge = nodeEdges.k;
					YZ next = embedding.vx(edge);
					int direction = M(edge);
					int nextDirection = M(next);
					int angle = NW(next);
					// The % operator in C# keeps the sign, so a negative result is shifted up. For
					// example, direction 3 and next direction 1 give (1-3)%4 = -2, which becomes
					// 2. An angle of 4 compares as 0.
					int turn = (nextDirection - direction) % 4;
					if (turn < 0)
					{
						turn += 4;
					}
					if (turn != angle % 4)
					{
						throw new System.Exception("Angle <-> shape inconsistency ( " + edge + "[" + Ny(edge) + "],  " + next + "[" + Ny(next) + "], angle field " + angle + ", shape: " + turn + " ) !");
					}
					nodeEdges.v();
				}
				shapeNodes.v();
			}
			fO.a(this, 0, "Check if outer face is set correctly..");
			if (y() == null)
			{
				throw new System.Exception("No outer face defined !");
			}
			Yxt outerFace = y();
			// The outer face is matched by reference, not by equality.
			bool found = false;
			Yxc faces = Y();
			while (faces.X)
			{
				Yxt face = faces.hd();
				if ((object) outerFace == (object) face)
				{
					found = true;
				}
				faces.v();
			}
			if (!found)
			{
				throw new System.Exception("Non existing face set to outer face : " + outerFace);
			}
		}
		
		/// <summary>
		/// Logs each node's edge shapes. For a neighbour of type code 2 it also logs the shape of
		/// one of that neighbour's edges, stepping past the reverse edge when the neighbour's
		/// cursor starts on it.
		/// </summary>
		public virtual void JP()
		{
			fN nodes = p().xG();
			while (nodes.X)
			{
				fU node = nodes.T;
				fO.k("node: " + node + " index: " + node.v);
				string text = "";
				fp edges = node.V();
				int i = 0;
				while (i < edges.p)
				{
					YZ edge = edges.k;
					text += Ny(edge);
					fU opposite = edge.M(node);
					if (this.NN(opposite))
					{
						fp oppositeEdges = opposite.V();
						if ((object) oppositeEdges.k == (object) Ng(edge))
						{
							oppositeEdges.mW();
						}
						text += Ny(oppositeEdges.k);
					}
					text += " , ";
					edges.mW();
					i++;
				}
				fO.k("\t" + text);
				nodes.v();
			}
		}
		
		/// <summary>
		/// Requires every edge to have a non-null shape of exactly one character, as after Fw has
		/// split every edge.
		/// </summary>
		public virtual void Jl()
		{
			fp edges = p().xx();
			while (edges.X)
			{
				YZ edge = edges.k;
				if (Ny(edge) == null)
				{
					throw new System.Exception("Null shape !");
				}
				if (Ny(edge).Length != 1)
				{
					throw new System.Exception("non-simple shape !");
				}
				edges.v();
			}
		}
		
		/// <summary>
		/// Runs Jl first, then checks the angle sum of each face against its edge count m. An inner
		/// face must sum to 2m-4, so a four-edge inner face with angle 1 on each edge gives 4. The
		/// outer face must sum to 2m+4.
		/// </summary>
		public virtual void Jw()
		{
			Jl();
			Yxc faces = Y();
			while (faces.X)
			{
				Yxt face = faces.hd();
				int angleSum = 0;
				int edgeCount = 0;
				fp edges = face.X();
				while (edges.X)
				{
					angleSum += NW(edges.k);
					edgeCount++;
					edges.v();
				}
				if (y() != face)
				{
					if (angleSum != 2 * edgeCount - 4)
					{
						throw new System.Exception("Inner Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount - 4) + " ) !");
					}
				}
				else if (angleSum != 2 * edgeCount + 4)
				{
					throw new System.Exception("Outer Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount + 4) + " ) !");
				}
				faces.v();
			}
		}
		
		/// <summary>
		/// Throws when c(), which is embedding.p(), returns false.
		/// </summary>
		public virtual void JA()
		{
			if (!c())
			{
				throw new System.Exception("Graph is not planar !");
			}
		}
		
		/// <summary>
		/// Reads the angle of the edge that follows the reverse of this edge around its node: 1
		/// gives true, 3 gives false, and any other value throws.
		/// </summary>
		protected virtual bool NK(YZ edge)
		{
			YZ next = embedding.vx(embedding.F(edge));
			int angle = NW(next);
			if (angle == 1)
			{
				return true;
			}
			if (angle == 3)
			{
				return false;
			}
			throw new System.Exception("Undefined Angle: " + angle);
		}
		
		/// <summary>
		/// Takes edge flags from JQ(), indexed by edge.a. At each node, it throws if any direction
		/// has more than one edge whose flag is false. At each node of type code 2, it throws if
		/// more than one edge from M() has its flag set.
		/// </summary>
		public virtual void JS()
		{
			bool[] flags = JQ();
			var buckets = new vv[4];
			int i = 0;
			while (i < 4)
			{
				buckets[i] = new vv();
				i++;
			}
			fN nodes = p().xG();
			while (nodes.X)
			{
				fU node = nodes.T;
				int j = 0;
				while (j < 4)
				{
					buckets[j].Clear();
					j++;
				}
				fp edges = node.V();
				YZ first = null;
				// Starts from an edge with a positive angle, and skips the node entirely when
				// there is no such edge.
				while (edges.X)
				{
					if (NW(edges.k) > 0)
					{
						first = edges.k;
						break;
					}
					edges.v();
				}
				if (first == null)
				{
					nodes.v();
					continue;
				}
				YZ current = first;
				// Walks the edges around the node with vx, beginning after first and ending on it,
				// so each edge goes into exactly one direction bucket; the buckets are cleared for
				// every node.
				do
				{
					current = embedding.vx(current);
					buckets[G(current).k()].Add(current);
				} while ((object) current != (object) first);
				int direction = 0;
				while (direction < 4)
				{
					int nonKandinsky = 0;
					int index = 0;
					while (index < buckets[direction].Count)
					{
						YZ edge = (YZ) buckets[direction].H(index);
						if (!flags[edge.a])
						{
							if (nonKandinsky > 0)
							{
								throw new System.Exception("More than one non Kandinsky edge !");
							}
							nonKandinsky++;
						}
						index++;
					}
					direction++;
				}
				nodes.v();
			}
			fN bendNodes = p().xG();
			while (bendNodes.X)
			{
				fU bend = bendNodes.T;
				if (this.NN(bend))
				{
					int count = 0;
					fp bendEdges = bend.M();
					while (bendEdges.X)
					{
						YZ edge = bendEdges.k;
						if (flags[edge.a])
						{
							count++;
						}
						bendEdges.v();
					}
					if (count > 1)
					{
						throw new System.Exception("Bend: " + bend + " is assigned to two zero-degree angles !");
					}
				}
				bendNodes.v();
			}
		}
		
		/// <summary>
		/// Gives the edge map back to the graph, and the node map only when this object created it.
		/// The embedding is released only when this object owns it, so none of the maps may be used
		/// afterwards.
		/// </summary>
		public virtual void JD()
		{
			p().WK(edgeData);
			if (extendedEmbedding == null)
			{
				p().WX(nodeData);
			}
			if (ownsEmbedding)
			{
				embedding.Jm();
			}
		}
		
		/// <summary>
		/// Adds up the characters beyond the first in every shape and halves the total. For
		/// example, shapes of length 3 on an edge and on its reverse give (2+2)/2 = 2.
		/// </summary>
		public virtual int q()
		{
			int count = 0;
			fp edges = p().xx();
			while (edges.X)
			{
				YZ edge = edges.k;
				count += Ny(edge).Length - 1;
				edges.v();
			}
			return count / 2;
		}
		
		/// <summary>
		/// Builds one line per edge, with its shape, grouping the edges by the node whose edge list
		/// they came from.
		/// </summary>
		public virtual string u()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			fN nodes = p().xG();
			while (nodes.X)
			{
				fp edges = nodes.T.V();
				while (edges.X)
				{
					YZ edge = edges.k;
					Ypt.boI.boM.m<StringBuilder, string>(builder, edge + ": " + Ny(edge) + "\n", '@', 51);
					edges.v();
				}
				nodes.v();
			}
			return builder.ToString();
		}
		
		/// <summary>
		/// Builds one line per edge of the graph with its stored angle.
		/// </summary>
		public virtual string n()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			fp edges = p().xx();
			while (edges.X)
			{
				YZ edge = edges.k;
				Ypt.boI.boM.m<StringBuilder, string>(builder, edge + ": " + NW(edge) + "\n", 'ŋ', 312);
				edges.v();
			}
			return builder.ToString();
		}
		
		/// <summary>
		/// Creates node data on first use and stores it in the node map. This is only valid while
		/// nodeData exists, that is, when there is no extended embedding.
		/// </summary>
		protected virtual Yps.bxx NC(fU node)
		{
			Yps.bxx data = (Yps.bxx) nodeData.S(node);
			if (data == null)
			{
				data = Jc();
				nodeData.U(node, data);
			}
			return data;
		}
		
		protected virtual Yps.bxx Jc()
		{
			return new Yps.bxx();
		}
		
		/// <summary>
		/// Creates edge data on first use, so every edge getter works on any edge, returning the
		/// defaults of bxA until a value is set.
		/// </summary>
		protected virtual Yps.bxA NN(YZ edge)
		{
			Yps.bxA data = (Yps.bxA) edgeData.S(edge);
			if (data == null)
			{
				data = Jo();
				edgeData.U(edge, data);
			}
			return data;
		}
		
		protected virtual Yps.bxA Jo()
		{
			return new Yps.bxA(this);
		}
		
		/// <summary>
		/// Holds a node's type code, which is 0 until it is set.
		/// </summary>
		public sealed class bxx
		{
			
			private int type;
			
			internal int P()
			{
				return type;
			}
			
			internal void w(int value)
			{
				type = value;
			}
		}
		
		/// <summary>
		/// Holds one edge's data. The angle is 0 and the shape null until they are set; G and Q are
		/// plain integers read and written directly by Yps.
		/// </summary>
		public class bxA : YGi.bAM
		{
			private int angle;
			
			private string shape;
			
			internal int G;
			
			internal int Q;
			
			private readonly Yps owner;
			
			public virtual int d()
			{
				return angle;
			}
			
			public virtual void b(int value)
			{
				angle = value;
			}
			
			public virtual string b()
			{
				return shape;
			}
			
			public virtual void a(string value)
			{
				shape = value;
			}
			
			public virtual int e()
			{
				return tag;
			}
			
			public virtual void a(int value)
			{
				tag = value;
			}
			
			public virtual double c()
			{
				return weight;
			}
			
			public virtual void a(double value)
			{
				weight = value;
			}
			
			/// <summary>
			/// Int32.MinValue means the tag is not set, as tested by NI(YZ).
			/// </summary>
			private int tag = System.Int32.MinValue;
			
			/// <summary>
			/// A new edge starts with weight 1.0.
			/// </summary>
			private double weight = 1.0;
			
			internal bxA(Yps owner)
			{
				this.owner = owner;
			}
		}
	}
}
