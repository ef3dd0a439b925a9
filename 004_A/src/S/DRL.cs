/*
 * Keeps shape data for a planar graph reached through a DLq adapter. Each edge gets a direction
 * string (its shape), an angle, a position, a weight and two spare ints, and each node gets a type
 * code of 0, 1 or 2. Edge records are created on demand in a map taken from the graph, while node
 * types live in the DuC adapter when one is given and in a second map otherwise. F assigns shapes
 * face by face from a bend map, cc and H split edges into parts, and J and Z merge type-2 nodes
 * back. Pb, Pl, PN, PK and PO throw when the data breaks their rules, and Py marks edges for the
 * zero-angle checks. PA hands the maps back to the graph and releases an adapter that this object
 * built.
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;
namespace S
{
	internal partial class DRL
	{
        
		/// <summary>
		/// Added to a double angle in em(Dz, double) before it is turned into the int stored on the
		/// edge.
		/// </summary>
		private static double angleEpsilon = 0.001;

        /// <summary>
        /// Per-edge record kept in edgeInfos and created on first access by CC(Dz): the angle
        /// starts at 0, the shape at null, the position at Int32.MinValue, the weight at 1, and K
        /// and A at 0.
        /// </summary>
        public class NiG:S.DuC.NHj
        {
      
            private int angle;
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual int d()
			{
				return this.angle;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void b(int value)
			{
				this.angle = value;
			}
			private System.String shape;
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual System.String b()
			{
				return shape;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void a(System.String value)
			{
				shape = value;
			}
			/// <summary>
			/// Int32.MinValue marks a position that was never set; CV(Dz) tests for exactly this
			/// value.
			/// </summary>
			private int position = -2147483648;
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual int e()
			{
				return position;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void a(int value)
			{
				position = value;
			}
			/// <summary>
			/// K is written and read only through F(Dz,int) and Z(Dz), and A only through D(Dz,int)
			/// and cf(Dz).
			/// </summary>
			internal int K;
			internal int A;
			
			private double weight = 1;
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual double c()
			{
				return weight;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void a(double value)
			{
				weight = value;
			}
            private readonly DRL owner;

            internal NiG(DRL owner)
			{
                this.owner = owner;
			}
		}
		private DLq graphAdapter;
		
		private DuC bendAdapter;
		
		private eL edgeInfos;
		
		private eX nodeInfos;
		/// <summary>
		/// True only when the Graph constructor built the adapter itself; PA then releases it with
		/// eO().
		/// </summary>
		private bool ownsAdapter;
		
		public DRL(zaldaNia.jalsaTro.Algorithms.Graph graph) : this(new DLq(graph))
		{
			ownsAdapter = true;
		}
		/// <summary>
		/// With a DuC adapter, node types are read and written through the adapter and nodeInfos
		/// stays null; otherwise node types go into a map obtained from the graph with pN(). The
		/// edge map from pb() is taken in both cases.
		/// </summary>
		public DRL(DLq adapter)
		{
			graphAdapter = adapter;
			if (graphAdapter is DuC)
			{
				bendAdapter = (DuC) graphAdapter;
			}
			else
			{
				bendAdapter = null;
				nodeInfos = p().pN();
			}
			cjh = new DX();
			edgeInfos = p().pb();
		}
		public DRL(DuC adapter) : this((DLq) adapter)
		{
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual zaldaNia.jalsaTro.Algorithms.Graph p()
		{
			return graphAdapter.k();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DLq o()
		{
			return graphAdapter;
		}
		/// <summary>
		/// Forwards to the adapter's H. The rest of the class treats Cd(edge) as the partner edge
		/// whose shape must equal W of this edge's shape, as Pb checks.
		/// </summary>
		public virtual Dz Cd(Dz edge)
		{
			return graphAdapter.H(edge);
		}
		public virtual void eu(Dz edge, Dz reverse)
		{
			graphAdapter.L(edge, reverse);
		}
		public virtual DRa P()
		{
			return graphAdapter.K();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DRG y()
		{
			return graphAdapter.s();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(DRG face)
		{
			graphAdapter.d(face);
		}
		
		public virtual int K()
		{
			return graphAdapter.t();
		}
		public virtual DRG K(Dz edge)
		{
			return graphAdapter.v(edge);
		}
		public virtual void X()
		{
			graphAdapter.g();
		}
		public virtual void U()
		{
			graphAdapter.M();
		}
		public virtual DRC I()
		{
			return graphAdapter.E();
		}
		public virtual void a(DRC faceIndex)
		{
			graphAdapter.a(faceIndex);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool c()
		{
			return graphAdapter.p();
		}
		public virtual void Cf(Dz edge)
		{
			graphAdapter.U(edge);
		}
		public virtual bool P(Dz edge)
		{
			return graphAdapter.K(edge);
		}
		/// <summary>
		/// Stores a node type code: in the node's NiM record when no DuC was given, otherwise in
		/// the adapter through wu. Ci(eP) reads it back by the same route.
		/// </summary>
		protected virtual void eu(eP node, int type)
		{
			if (bendAdapter == null)
			{
				CT(node).o(type);
			}
			else
			{
				bendAdapter.wu(node, type);
			}
		}
		protected virtual int Ci(eP node)
		{
			if (bendAdapter == null)
			{
				return CT(node).s();
			}
			return bendAdapter.d(node);
		}
		
		/// <summary>
		/// Loads type codes from a DuC adapter's predicates. A node matching several of them keeps
		/// the last one set, so yx (type 2) beats yG (type 1), which beats yj (type 0). Does
		/// nothing for a plain DLq.
		/// </summary>
		public virtual void  D()
		{
			if (!(graphAdapter is DuC))
			{
				return;
			}
			DuC adapter = (DuC) graphAdapter;
			for (eR nodes = p().pL(); nodes.L; nodes.h())
			{
				eP node = nodes.A;
				if (adapter.yj(node))
				{
					Ch(node);
				}
				if (adapter.yG(node))
				{
					this.Cb(node);
				}
				if (adapter.yx(node))
				{
					Cd(node);
				}
			}
		}
		
		public virtual bool Cf(eP node)
		{
			return Ci(node) == 1;
		}
		
		public virtual void  Cb(eP node)
		{
			eu(node, 1);
		}
		
		public virtual bool CA(eP node)
		{
			return Ci(node) == 0;
		}
		
		public virtual void Ch(eP node)
		{
			eu(node, 0);
		}
		
		/// <summary>
		/// Counts nodes whose type code is 1; an empty graph gives 0.
		/// </summary>
		public virtual int E()
		{
			int count = 0;
			for (eR nodes = p().pL(); nodes.L; nodes.h())
			{
				if (Cf(nodes.A))
				{
					count++;
				}
			}
			return count;
		}
		
		public virtual void Cd(eP node)
		{
			eu(node, 2);
		}
		
		public virtual bool CC(eP node)
		{
			return Ci(node) == 2;
		}
		
		/// <summary>
		/// True for type 2 or type 1, false for type 0.
		/// </summary>
		public virtual bool Cy(eP node)
		{
			return this.CC(node) || this.Cf(node);
		}
		/// <summary>
		/// Sets the angle. eu(Dz,int), despite the similar signature, sets the position instead.
		/// </summary>
		public virtual void em(Dz edge, int angle)
		{
			this.CC(edge).b(angle);
		}
		/// <summary>
		/// angleEpsilon is added before the conversion through Pn.I and eC.De; J reaches this
		/// overload because it holds its angles as doubles.
		/// </summary>
		public virtual void  em(Dz edge, double angle)
		{
			this.CC(edge).b(eC.De(Pn.I(angle + angleEpsilon, 349, 'Ľ')));
		}
		public virtual int Cb(Dz edge)
		{
			return this.CC(edge).d();
		}
		public virtual System.String CG(Dz edge)
		{
			return this.CC(edge).b();
		}
		public virtual void eu(Dz edge, System.String shape)
		{
			this.CC(edge).a(shape);
		}
		/// <summary>
		/// Stores a one-character shape that holds only the given character.
		/// </summary>
		public virtual void eu(Dz edge, char direction)
		{
            char[] chars;
            char[] buffer = new char[1];
            buffer[0] = direction;
			chars = buffer;
			this.CC(edge).a(new System.String(chars));
		}
		public virtual void eu(Dz edge, DRs direction)
		{
			this.CC(edge).a(Kw.BL.F<object>(direction, 460, 425));
		}
		/// <summary>
		/// Gives the partner edge from Cd the shape that W derives from this edge's shape, or null
		/// when this edge has none; Pb later checks exactly this pairing.
		/// </summary>
		public virtual void CA(Dz edge)
		{
			Dz reverse;
			System.String shape;
			reverse = Cd(edge);
			shape = this.CG(edge);
			if (shape == null)
			{
				eu(reverse, (System.String) null);
			}
			else
			{
				eu(reverse, W(shape));
			}
		}
		
		/// <summary>
		/// Walks index i down from DqR.h(shape) − 1 to 0. At each step it maps the value GR.jV.Q
		/// reads at i through DRs.M, applies d() and appends the result, so the output runs in the
		/// opposite order to the input.
		/// </summary>
		public static System.String W(System.String shape)
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			for (int i = DqR.h<System.String>(shape, 'ʹ', 654) - 1; i >= 0; i--)
			{
				DRs direction = DRs.M(GR.jV.Q<System.String>(shape, i, '=', '\u0003'));
				direction = direction.d();
                DLP.NXB.q<String, StringBuilder>(result, Kw.BL.F<object>(direction, 247, 146), 519, 520);
			}
			return result.ToString();
		}
		
		/// <summary>
		/// Assigns a shape to each edge, face by face, spreading out from the face of the edge Cd
		/// gives for startEdge. A face is processed once, starting from an entry edge whose partner
		/// already has a shape. Each edge's shape is built from the incoming direction, the edge's
		/// angle and its bend string in bendMap.
		/// </summary>
		public virtual void F(eL bendMap, Dz startEdge, DRs startDirection)
		{
			// Both arrays are indexed by the number faceIndex assigns to each face, counting from
			// 0 in the order P() lists the faces, so K() must be at least the number of faces
			// listed.
			var done = new System.Boolean[K()];
			var entryEdges = new Dz[K()];
			DRC faceIndex = I();
			var index = 0;
			for (DRa faces = P(); faces.L; faces.h())
			{
				DRG face = faces.hd();
				faceIndex.dp(face, index);
				entryEdges[index] = null;
				done[index] = false;
				index++;
			}
			DRa cursor = P();
			Dz first = Cd(startEdge);
			DRG current = K(first);
			// Seeds the walk: the partner of first gets startDirection as its shape, so the face
			// holding first can read its starting direction from that partner.
			eu(Cd(first), Kw.BL.F<object>(startDirection, 391, 482));
			entryEdges[faceIndex.m(current)] = first;
			int finished = 0;
			// Runs until K() faces are done; with 3 faces the outer body runs three times, once
			// per face.
			while (finished < K())
			{
				// Cycles through the faces, wrapping to a fresh P() at the end, until it finds a
				// face not yet done that an already processed edge has reached.
				while (done[faceIndex.m(current)] || entryEdges[faceIndex.m(current)] == null)
				{
					cursor.h();
					if (!cursor.L)
					{
						cursor = P();
					}
					current = cursor.hd();
				}
				Dz edge = entryEdges[faceIndex.m(current)];
				// The starting direction comes from the first character of the partner edge's
				// shape, passed through d().
				DRs direction = DRs.M(GR.jV.Q<System.String>(this.CG(Cd(edge)), 0, '&', '\u0018'));
				direction = direction.d();
				eD faceEdges = current.Q();
				// Places the face cursor on the entry edge. The do loop then moves it with Ob()
				// before each edge, so the entry edge is handled last.
				while (faceEdges.h != edge)
				{
					((Df) faceEdges).h();
				}
				first = edge;
				do
				{
					faceEdges.Ob();
					edge = faceEdges.h;
					DRs bendDirection = direction;
					bendDirection = bendDirection.d();
					// Turns the carried direction by d() and then by Cl with this edge's angle.
					bendDirection = bendDirection.Cl(this.Cb(edge));
					System.String bends = (System.String) bendMap.u(edge);
					System.String shape = null;
					// When DqR.h gives 0 or less for the bend string, the shape is that single
					// direction. Otherwise the shape starts with the direction and gains one more
					// after each bend character: '<' applies h() and '>' applies c().
					if (DqR.h<System.String>(bends, 'ķ', 256) <= 0)
					{
						shape = Kw.BL.F<object>(bendDirection, 703, 730);
					}
					else
					{
						var builder = new System.Text.StringBuilder(Kw.BL.F<object>(bendDirection, 914, 1015));
						for (int i = 0; i < bends.Length; i++)
						{
							if (bends[i] == '<')
							{
								bendDirection = bendDirection.h();
							}
							if (GR.jV.Q<System.String>(bends, i, '˖', '˨') == '>')
							{
								bendDirection = bendDirection.c();
							}
							DLP.NXB.q<String, StringBuilder>(builder, Kw.BL.F<object>(bendDirection, 85, 48), 610, 621);
						}
						shape = Kw.BL.F<object>(builder, 11, 110);
					}
					eu(edge, shape);
					// Registers the partner edge as the entry edge of the face on its side; if
					// that face is already done, the done check skips it later.
					entryEdges[faceIndex.m(K(Cd(edge)))] = Cd(edge);
					// The direction read at DqR.h(shape) − 1 of the new shape is carried on to the
					// next edge of the face.
					direction = DRs.M(GR.jV.Q<System.String>(shape, DqR.h<System.String>(shape, 'Ɏ', 633) - 1, '£', '\u009D'));
				}
				while (edge != first);
				done[faceIndex.m(current)] = true;
				finished++;
			}
			// Hands the filled face index back to the adapter.
			a(faceIndex);
		}
		
		/// <summary>
		/// Counts the edges from node.I() by the B() value of the first direction in their shape;
		/// B() must lie in 0..3 to fit the array of four.
		/// </summary>
		public virtual int[] CV(eP node)
		{
			int[] counts = new int[4];
			eD edges = node.I();
			while (edges.L)
			{
				Dz edge = edges.h;
				DRs direction = DRs.M(GR.jV.Q<System.String>(this.CG(edge), 0, 'ȉ', 'ȷ'));
				counts[direction.B()]++;
                ((Df)edges).h();
			}
			return counts;
		}
		
		/// <summary>
		/// Buckets edges by first direction, as CV(eP) does, and splits each bucket three ways.
		/// Column 1 counts edges whose J node has type 0 or 1, column 0 those whose partner's angle
		/// is 1, and column 2 those whose partner's angle is 3. Any other edge is only logged
		/// through eH.L and not counted.
		/// </summary>
		public virtual int[][] CG(eP node)
		{
			int[][] counts = new int[4][];
			counts[0] = new int[3];
			counts[1] = new int[3];
			counts[2] = new int[3];
			counts[3] = new int[3];
			for (eD edges = node.I(); edges.L; ((Df) edges).h())
			{
				Dz edge = edges.h;
				DRs direction = DRs.M(GR.jV.Q<System.String>(this.CG(edge), 0, 'Η', 'Ω'));
				if (CA(edge.J) || this.Cf(edge.J))
				{
					counts[direction.B()][1]++;
				}
				else if (this.Cb(Cd(edge)) == 1)
				{
					counts[direction.B()][0]++;
				}
				else if (this.Cb(Cd(edge)) == 3)
				{
					counts[direction.B()][2]++;
				}
				else
				{
					eH.L((System.Object) XR.I<System.Object, System.Object>("Cannot classify edge : ", edge, 922, 984));
				}
			}
			return counts;
		}
		
		public virtual int L(Dz edge)
		{
			DRs direction = DRs.M(GR.jV.Q<System.String>(this.CG(edge), 0, 'ȃ', 'Ƚ'));
			return direction.B();
		}
		public virtual DRs X(Dz edge)
		{
			return DRs.M(GR.jV.Q<System.String>(this.CG(edge), 0, 'ƃ', 'ƽ'));
		}
		
		/// <summary>
		/// Returns Int32.MinValue when no position was set, so call CV(Dz) first.
		/// </summary>
		public virtual int Cy(Dz edge)
		{
			DRL.NiG info = this.CC(edge);
			return info.e();
		}
		
		public virtual bool CV(Dz edge)
		{
			DRL.NiG info = this.CC(edge);
			return !(info.e() == System.Int32.MinValue);
		}
		
		/// <summary>
		/// Sets the position, not the angle; em(Dz,int) sets the angle.
		/// </summary>
		public virtual void eu(Dz edge, int position)
		{
			DRL.NiG info = this.CC(edge);
			info.a(position);
		}
		
		public virtual double CT(Dz edge)
		{
			DRL.NiG info = this.CC(edge);
			return info.c();
		}
		
		/// <summary>
		/// Sets the weight, not the angle; em(Dz,double) sets the angle.
		/// </summary>
		public virtual void eu(Dz edge, double weight)
		{
			DRL.NiG info = this.CC(edge);
			info.a(weight);
		}
		
		public virtual void F(Dz edge, int value)
		{
			this.CC(edge).K = value;
		}
		
		public virtual void D(Dz edge, int value)
		{
			this.CC(edge).A = value;
		}
		
		public virtual int Z(Dz edge)
		{
			return this.CC(edge).K;
		}
		
		public virtual int cf(Dz edge)
		{
			return this.CC(edge).A;
		}
		
		/// <summary>
		/// Listeners are kept in cjh, and i() returns what cjh.H() gives over them.
		/// </summary>
		public virtual void a(DRO listener)
		{
			cjh.Add(listener);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual Df i()
		{
			return cjh.H();
		}
		/// <summary>
		/// Splits an edge whose shape has a DqR.h count of 1 into the parts that adapter.wu
		/// returns, and throws when the count is not 1. Each part and its partner get the same
		/// direction pair as the old edge.
		/// </summary>
		public virtual eM H(Dz edge, int count)
		{
			DuC adapter = (DuC) o();
			if (DqR.h<System.String>(this.CG(edge), '˙', 750) != 1)
			{
				throw new System.Exception(Dus.N<System.String, System.String>("Shape not simple: ", this.CG(edge), 862, 'Ͱ'));
			}
			DRs direction = X(edge);
			DRs reverseDirection = direction.d();
			int sourceAngle = this.Cb(edge);
			int targetAngle = this.Cb(Cd(edge));
			eM parts = adapter.wu(edge, count);
			for (eD cursor = parts.c(); cursor.L; ((Df) cursor).h())
			{
				Dz part = cursor.h;
				eu(part, direction);
				eu(Cd(part), reverseDirection);
				// A part ending at the old edge's J keeps the old target angle, and one starting
				// at the old edge's c keeps the old source angle. Every other side gets 2, so with
				// three parts both inner joints read 2 on each side and sum to 4.
				if (part.J == edge.J)
				{
					em(Cd(part), targetAngle);
				}
				else
				{
					em(Cd(part), 2);
				}
				if (part.c == edge.c)
				{
					em(part, sourceAngle);
				}
				else
				{
					em(part, 2);
				}
				// Every new split node is marked convex, not as a bend.
				if (part.J != edge.J)
				{
					Ch(part.J);
				}
			}
			return parts;
		}
		
		/// <summary>
		/// Splits an edge with a multi-character shape into wu parts, asking wu for DqR.h(shape) −
		/// 1, and sets the angles on both sides of each new node from consecutive directions.
		/// Throws ArgumentException when the adapter's K reports the edge, and returns at once when
		/// the count is 1.
		/// </summary>
		public virtual void cc(Dz edge)
		{
			if (graphAdapter.K(edge))
			{
				throw new System.ArgumentException(DLP.NXB.c<object, object, object>("Edge: ", edge, " is inserted !", 584, 583));
			}
			System.String shape = this.CG(edge);
			if (DqR.h<System.String>(shape, '͜', 875) == 1)
			{
				return;
			}
			Dz reverse = Cd(edge);
			System.String reverseShape = this.CG(reverse);
			DuC adapter = (DuC) o();
			eM parts = adapter.wu(edge, DqR.h<System.String>(shape, '¹', 142) - 1);
			int i = 0;
			for (eD cursor = parts.c(); cursor.L; ((Df) cursor).h())
			{
				Dz part = cursor.h;
				Dz partReverse = Cd(part);
				eP bend = part.J;
				// Part 0 keeps the edge's original angle. Later parts take DRs.H(previous −
				// next).B() of the shape characters at i − 1 and i.
				if (i == 0)
				{
					em(part, this.Cb(edge));
				}
				else
				{
					var previous = DRs.M(GR.jV.Q<System.String>(shape, i - 1, 'Ɲ', 'ƣ')).B();
					var next = DRs.M(GR.jV.Q<System.String>(shape, i, 'Ǡ', 'Ǟ')).B();
					em(part, DRs.H(previous - next).B());
				}
				// Each part except the last gets a new node at its J. Its reverse angle comes from
				// reverseShape at Length − i − 2 and Length − i − 1; for a 3-character reverse
				// shape and i = 0 these are indexes 1 and 2. The node is then set to type 2 and
				// passed to adapter.yT.
				if (i != DqR.h<System.String>(shape, '³', 132) - 1)
				{
					var previous = DRs.M(reverseShape[reverseShape.Length - i - 2]).B();
					var next = DRs.M(reverseShape[reverseShape.Length - i - 1]).B();
					em(partReverse, DRs.H(previous - next).B());
					Cd(bend);
					adapter.yT(bend);
				}
				else
				{
					// The last part's reverse side keeps the partner edge's old angle.
					em(partReverse, this.Cb(reverse));
				}
				// A '+' character leaves the part's shape as it was; any other character becomes
				// the part's one-character shape.
				if (GR.jV.Q<System.String>(shape, i, 'u', 'K') != '+')
				{
					eu(part, GR.jV.Q<System.String>(shape, i, 'Ž', 'Ń'));
				}
				if (GR.jV.Q<System.String>(reverseShape, DqR.h<System.String>(reverseShape, 'ϲ', 965) - i - 1, 'ΐ', 'ή') != '+')
				{
					eu(partReverse, GR.jV.Q<System.String>(reverseShape, DqR.h<System.String>(reverseShape, 'Ĭ', 283) - i - 1, 'ͨ', '͖'));
				}
				i++;
			}
		}
		
		/// <summary>
		/// Merges each type-2 node whose first two edges satisfy X(first).d().Cl(X(second)) into
		/// one edge through adapter.yl. It joins the shapes of both halves, carries over the two
		/// outer angles and keeps the outer face on the matching side. On a KX graph it also copies
		/// the end points and sets the point list to eT.gm.
		/// </summary>
		public virtual void  J()
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = p();
			DuC adapter = (DuC) o();
			for (eR nodes = graph.pL(); nodes.L; nodes.h())
			{
				eP node = nodes.A;
				if (!this.CC(node))
				{
					continue;
				}
				eD edges = node.I();
				Dz firstEdge = edges.h;
				((Df) edges).h();
				Dz secondEdge = edges.h;
				if (!this.X(firstEdge).d().Cl(this.X(secondEdge)))
				{
					continue;
				}
				Dz firstReverse = ((DLq) adapter).H(firstEdge);
				Dz secondReverse = ((DLq) adapter).H(secondEdge);
				System.String shape = this.CG(firstReverse);
				shape = Dus.N<System.String, System.String>(shape, eC.D(this.CG(secondEdge), 1), 1000, 'φ');
				// The angles are held as doubles, so em(Dz,double) with angleEpsilon applies them
				// to the merged pair.
				double firstAngle = this.Cb(firstReverse);
				double secondAngle = this.Cb(secondReverse);
				// Outer-face membership is read before yl replaces the edges, so the outer face
				// can be reassigned to the face on the matching side of the merged edge.
				bool firstOnOuterFace = (adapter.v(firstEdge) == adapter.s());
				bool reverseOnOuterFace = (adapter.v(firstReverse) == adapter.s());
				Dz merged = adapter.yl(node);
				Dz mergedReverse = ((DLq) adapter).H(merged);
				// yl may return the merged edge in either orientation. This branch handles the one
				// running from firstReverse's c to secondEdge's J, and the code below handles the
				// mirrored one; any other result throws.
				if (merged.c == firstReverse.c && merged.J == secondEdge.J)
				{
					eu(merged, shape);
					CA(merged);
					em(merged, firstAngle);
					em(mergedReverse, secondAngle);
					if (reverseOnOuterFace)
					{
						adapter.d(adapter.v(merged));
					}
					if (firstOnOuterFace)
					{
						adapter.d(adapter.v(mergedReverse));
					}
					if (graph is KX)
					{
						KX layoutGraph = (KX) graph;
						layoutGraph.K(merged, layoutGraph.Ux(firstReverse));
						layoutGraph.l(merged, layoutGraph.Ug(secondEdge));
						layoutGraph.j(merged, eT.gm);
					}
					continue;
				}
				if (merged.c != secondReverse.c || merged.J != firstEdge.J)
				{
					throw new System.Exception("Error in remove 180 degree bends");
				}
				eu(mergedReverse, shape);
				CA(mergedReverse);
				em(merged, secondAngle);
				em(mergedReverse, firstAngle);
				if (firstOnOuterFace)
				{
					adapter.d(adapter.v(merged));
				}
				if (reverseOnOuterFace)
				{
					adapter.d(adapter.v(mergedReverse));
				}
				if (graph is KX)
				{
					KX layoutGraph = (KX) graph;
					layoutGraph.K(merged, layoutGraph.Ux(secondReverse));
					layoutGraph.l(merged, layoutGraph.Ug(firstEdge));
					layoutGraph.j(merged, eT.gm);
				}
			}
			// Like Z, ends with a single adapter.g() call after every node has been handled.
			adapter.g();
		}
		
		/// <summary>
		/// Counterpart of J for geometry on a KX graph; the cast throws InvalidCastException
		/// otherwise. Every type-2 node is merged whatever its directions. The kept edge gets
		/// firstReverse's source point, secondEdge's target point, and a point list made of
		/// firstReverse's points, then the node's point, then secondEdge's points.
		/// </summary>
		public virtual void  Z()
		{
			KX graph = (KX) p();
			DuC adapter = (DuC) o();
			for (eR nodes = graph.pL(); nodes.L; nodes.h())
			{
				eP node = nodes.A;
				if (!this.CC(node))
				{
					continue;
				}
				eD edges = node.I();
				Dz firstEdge = edges.h;
				((Df) edges).h();
				Dz secondEdge = edges.h;
				Dz firstReverse = ((DLq) adapter).H(firstEdge);
				Dz secondReverse = ((DLq) adapter).H(secondEdge);
				DR sourcePoint = graph.Ux(firstReverse);
				DR targetPoint = graph.Ug(secondEdge);
				DR bendPoint = graph.H(node);
				DX points = graph.UU(firstReverse);
				points.Add(bendPoint);
				points.v(graph.UU(secondEdge));
				Dz merged = adapter.yl(node);
				Dz mergedReverse = ((DLq) adapter).H(merged);
				if (merged.c == firstReverse.c && merged.J == secondEdge.J)
				{
					graph.K(merged, sourcePoint);
					graph.l(merged, targetPoint);
					graph.j(merged, points);
					RG.X(graph, mergedReverse, merged);
					continue;
				}
				if (merged.c != secondReverse.c || merged.J != firstEdge.J)
				{
					throw new System.Exception("Error in remove bend");
				}
				graph.K(mergedReverse, sourcePoint);
				graph.l(mergedReverse, targetPoint);
				graph.j(mergedReverse, points);
				RG.X(graph, merged, mergedReverse);
			}
			adapter.g();
		}
		
		/// <summary>
		/// Validates in a fixed order and throws on the first failure. Each edge needs a non-empty
		/// shape and an angle of 0..4, and each partner's shape must equal W of the edge's shape.
		/// Angles around a node must add to 4, and each angle must match the turn between
		/// consecutive directions. The outer face must be set and listed.
		/// </summary>
		public virtual void  Pb()
		{
			eH.Q(this, "Check if all necessary data is set..");
			for (eD edges = p().pj(); edges.L; ((Df) edges).h())
			{
				Dz edge = edges.h;
				if (this.CG(edge) == null)
				{
					throw new System.Exception("Null shape !");
				}
				if (DqR.h<System.String>(this.CG(edge), 'ɫ', 604) == 0)
				{
					throw new System.Exception("Empty shape !");
				}
				if (this.Cb(edge) < 0 || this.Cb(edge) > 4)
				{
					throw new System.Exception("Angle out of bounds !");
				}
			}
			eH.E(this, 0, "Check if reverse directions are compatible..");
			for (eD edges = p().pj(); edges.L; ((Df) edges).h())
			{
				Dz edge = edges.h;
				System.String shape = this.CG(edge);
				System.String reversed = W(shape);
				if (!DC.NM.J<System.String, System.String>(reversed, this.CG(Cd(edge)), 64, 'u'))
				{
					throw new System.Exception(DLP.NXB.c<object, object, object>("Shapes are not compatible for ", edge, " !", 445, 434));
				}
			}
			eH.E(this, 0, "Check if sum of angles around a node is four..");
			for (eR nodes = p().pL(); nodes.L; nodes.h())
			{
				eP node = nodes.A;
				int sum = 0;
				// A node whose e is 0 is credited 4 up front, so it passes with no angles counted.
				if (node.e == 0)
				{
					sum = 4;
				}
				for (eD edges = node.I(); edges.L; ((Df) edges).h())
				{
					sum += this.Cb(edges.h);
				}
				if (sum != 4)
				{
					var message = new System.Object[5];
					message[0] = "Node [";
					message[1] = node;
					message[2] = "] has anglesum != 4 (";
					message[3] = sum;
					message[4] = ") !";
					throw new System.Exception(DLP.NXB.n(message, 968, 967));
				}
			}
			eH.E(this, 0, "Check if angles are compatible with shape..");
			for (eR nodes = p().pL(); nodes.L; nodes.h())
			{
				eP node = nodes.A;
				for (eD edges = node.I(); edges.L; ((Df) edges).h())
				{
					Dz edge = edges.h;
					Dz next = graphAdapter.AS(edge);
					int direction = this.L(edge);
					int nextDirection = this.L(next);
					int angle = this.Cb(next);
					// C# % keeps the sign, so the result is corrected. Going from direction 3 to
					// next direction 1 gives −2, then 2, so the next edge's angle must be 2. Both
					// 0 and 4 match a turn of 0.
					int turn = (nextDirection - direction) % 4;
					if (turn < 0)
					{
						turn += 4;
					}
					if (turn != angle % 4)
					{
						var message = new System.Object[13];
						message[0] = "Angle <-> shape inconsistency ( ";
						message[1] = edge;
						message[2] = "[";
						message[3] = this.CG(edge);
						message[4] = "],  ";
						message[5] = next;
						message[6] = "[";
						message[7] = this.CG(next);
						message[8] = "], angle field ";
						message[9] = angle;
						message[10] = ", shape: ";
						message[11] = turn;
						message[12] = " ) !";
						throw new System.Exception(DLP.NXB.n(message, 710, 713));
					}
				}
			}
			eH.E(this, 0, "Check if outer face is set correctly..");
			if (this.y() == null)
			{
				throw new System.Exception("No outer face defined !");
			}
			DRG outerFace = this.y();
			bool found = false;
			for (DRa faces = this.P(); faces.L; faces.h())
			{
				if (outerFace == faces.hd())
				{
					found = true;
				}
			}
			if (!found)
			{
				throw new System.Exception(XR.I<System.Object, System.Object>("Non existing face set to outer face : ", outerFace, 325, 263));
			}
		}
		
		/// <summary>
		/// Logs each node and the shapes of its edges. For a type-2 neighbour it also appends the
		/// shape of that neighbour's first edge other than the partner, stepping past the partner
		/// with Ob().
		/// </summary>
		public virtual void PP()
		{
			for (eR nodes = p().pL(); nodes.L; nodes.h())
			{
				eP node = nodes.A;
				var header = new System.Object[4];
				header[0] = "node: ";
				header[1] = node;
				header[2] = " index: ";
				header[3] = node.K;
				eH.L((System.Object) System.String.Concat(header));
				System.String text = System.String.Empty;
				eD edges = node.I();
				for (int i = 0; i < edges.D; i++)
				{
					Dz edge = edges.h;
					text = Dus.N<System.String, System.String>(text, this.CG(edge), 182, '\u0098');
					eP other = edge.L(node);
					if (this.CC(other))
					{
						eD otherEdges = other.I();
						if (otherEdges.h == Cd(edge))
						{
							otherEdges.Ob();
						}
						text = Dus.N<System.String, System.String>(text, this.CG(otherEdges.h), 867, '͍');
					}
					text = Dus.N<System.String, System.String>(text, " , ", 502, 'ǘ');
					edges.Ob();
				}
				eH.L((System.Object) Dus.N<System.String, System.String>("\t", text, 833, 'ͯ'));
			}
		}
		
		/// <summary>
		/// Throws unless every edge has a shape whose DqR.h count is exactly 1.
		/// </summary>
		public virtual void  Pl()
		{
			for (eD edges = p().pj(); edges.L; ((Df) edges).h())
			{
				Dz edge = edges.h;
				if (this.CG(edge) == null)
				{
					throw new System.Exception("Null shape !");
				}
				if (DqR.h<System.String>(this.CG(edge), 'ŷ', 320) != 1)
				{
					throw new System.Exception("non-simple shape !");
				}
			}
		}
		
		/// <summary>
		/// Checks face angle sums after Pl: the outer face needs 2·count + 4 and each inner face
		/// 2·count − 4. An inner square with four angles of 1 sums to 4 = 2·4 − 4, and its outer
		/// side needs four angles of 3, giving 12 = 2·4 + 4.
		/// </summary>
		public virtual void  PN()
		{
			Pl();
			for (DRa faces = this.P(); faces.L; faces.h())
			{
				DRG face = faces.hd();
				int sum = 0;
				int count = 0;
				for (eD edges = face.Q(); edges.L; ((Df) edges).h())
				{
					sum += this.Cb(edges.h);
					count++;
				}
				if (this.y() == face)
				{
					if (sum != 2 * count + 4)
					{
						var message = new System.Object[7];
						message[0] = "Outer Face ( ";
						message[1] = face;
						message[2] = " ) has wrong angle sum (";
						message[3] = sum;
						message[4] = " != ";
						message[5] = 2 * count + 4;
						message[6] = " ) !";
						throw new System.Exception(DLP.NXB.n(message, 780, 771));
					}
				}
				else if (sum != 2 * count - 4)
				{
					var message = new System.Object[7];
					message[0] = "Inner Face ( ";
					message[1] = face;
					message[2] = " ) has wrong angle sum (";
					message[3] = sum;
					message[4] = " != ";
					message[5] = 2 * count - 4;
					message[6] = " ) !";
					throw new System.Exception(DLP.NXB.n(message, 730, 725));
				}
			}
		}
		
		/// <summary>
		/// Throws when c(), the adapter's p(), is false.
		/// </summary>
		public virtual void  PO()
		{
			if (!this.c())
			{
				throw new System.Exception("Graph is not planar !");
			}
		}
		
		/// <summary>
		/// Reads the angle of the edge that AS gives for edge's partner: 1 returns true, 3 returns
		/// false, and any other value throws, so callers may pass only edges where one of the two
		/// holds.
		/// </summary>
		protected virtual bool Ci(Dz edge)
		{
			Dz next = graphAdapter.AS(graphAdapter.H(edge));
			int angle = this.Cb(next);
			if (angle == 1)
			{
				return true;
			}
			if (angle == 3)
			{
				return false;
			}
			throw new System.Exception(XR.I<System.Object, System.Object>("Undefined Angle: ", angle, 166, 228));
		}
		
		/// <summary>
		/// True only when edge starts at a type-0 node, edge and the edge F gives after it both end
		/// at type-2 nodes, edge's angle is 0, Ci(next) holds and Ci(edge) does not.
		/// </summary>
		protected virtual bool Ch(Dz edge)
		{
			Dz next = graphAdapter.F(edge);
			if (!CA(edge.c))
			{
				return false;
			}
			if (!this.CC(edge.J) || !this.CC(next.J))
			{
				return false;
			}
			if (this.Cb(edge) != 0)
			{
				return false;
			}
			if (!this.Ci(next))
			{
				return false;
			}
			return !this.Ci(edge);
		}
		
		/// <summary>
		/// Builds flags indexed by edge.h and sized by p().T. The node pass marks edges that run
		/// from type-0 nodes to type-2 nodes next to a 0 angle, and the face pass then settles the
		/// chains that Ch finds.
		/// </summary>
		public virtual bool[] Py()
		{
			var kandinsky = new System.Boolean[p().T];
			for (eR nodes = p().pL(); nodes.L; nodes.h())
			{
				eP node = nodes.A;
				if (!this.CA(node))
				{
					continue;
				}
				for (eD edges = node.I(); edges.L; ((Df) edges).h())
				{
					Dz edge = edges.h;
					if (!this.CC(edge.J))
					{
						continue;
					}
					Dz previous = graphAdapter.AS(edge);
					Dz next = graphAdapter.F(edge);
					// A 0 angle on the previous edge marks this edge when the previous edge leads
					// to a node that is not type 2, or when both the previous edge and this one
					// satisfy Ci. The next-edge case below instead needs both Ci calls to fail.
					if (this.Cb(previous) == 0)
					{
						if (this.CC(previous.J))
						{
							if (Ci(previous) && Ci(edge))
							{
								kandinsky[edge.h] = true;
							}
						}
						else
						{
							kandinsky[edge.h] = true;
						}
					}
					if (this.Cb(edge) == 0)
					{
						if (this.CC(next.J))
						{
							if (!Ci(next) && !Ci(edge))
							{
								kandinsky[edge.h] = true;
							}
						}
						else
						{
							kandinsky[edge.h] = true;
						}
					}
				}
			}
			for (DRa faces = graphAdapter.K(); faces.L; faces.h())
			{
				DRG face = faces.hd();
				Dz stop = null;
				eD cursor = face.Q();
				// Looks for a stop edge: one from a type-0 node that fails Ch, or one with neither
				// end of type 0. If none is found, stop is the last edge examined and the cursor
				// is reset with y().
				while (cursor.L)
				{
					stop = cursor.h;
					if (CA(stop.c))
					{
						if (!this.Ch(stop))
						{
							break;
						}
					}
					else if (!CA(stop.J))
					{
						break;
					}
					((Df) cursor).h();
				}
				if (cursor.L)
				{
					cursor.Ob();
				}
				else
				{
					cursor.y();
				}
				// Walks the face back around to stop. For each edge passing Ch, the edge reached
				// by H, AS, H from next decides the outcome: if it is marked, this edge is marked,
				// otherwise next is.
				while (cursor.h != stop)
				{
					Dz edge = cursor.h;
					Dz next = graphAdapter.F(edge);
					if (this.Ch(edge))
					{
						Dz opposite = graphAdapter.H(graphAdapter.AS(graphAdapter.H(next)));
						if (kandinsky[opposite.h])
						{
							kandinsky[edge.h] = true;
						}
						else
						{
							kandinsky[next.h] = true;
						}
					}
					cursor.Ob();
				}
			}
			return kandinsky;
		}
		
		/// <summary>
		/// Checks the Py flags. Around each node, with edges grouped by X(edge).Y(), at most one
		/// edge per direction may be unmarked, and nodes with no positive angle are skipped. No
		/// type-2 node may have more than one marked edge among bend.v().
		/// </summary>
		public virtual void  PK()
		{
			var kandinsky = this.Py();
			var edgesByDirection = new KD[4];
			for (int i = 0; i < 4; i++)
			{
				edgesByDirection[i] = new KD();
			}
			for (eR nodes = p().pL(); nodes.L; nodes.h())
			{
				eP node = nodes.A;
				for (int i = 0; i < 4; i++)
				{
					edgesByDirection[i].Clear();
				}
				eD edges = node.I();
				Dz start = null;
				while (edges.L)
				{
					if (this.Cb(edges.h) > 0)
					{
						start = edges.h;
						break;
					}
					((Df) edges).h();
				}
				if (start == null)
				{
					continue;
				}
				Dz edge = start;
				// Walks AS from start until it returns to start, so each edge met is grouped once,
				// start included.
				do 
				{
					edge = graphAdapter.AS(edge);
					edgesByDirection[this.X(edge).Y()].Add(edge);
				}
				while (edge != start);
				for (int direction = 0; direction < 4; direction++)
				{
					int count = 0;
					for (int i = 0; i < edgesByDirection[direction].Count; i++)
					{
						Dz current = (Dz) edgesByDirection[direction].A(i);
						if (!kandinsky[current.h])
						{
							if (count > 0)
							{
								throw new System.Exception("More than one non Kandinsky edge !");
							}
							count++;
						}
					}
				}
			}
			for (eR nodes = p().pL(); nodes.L; nodes.h())
			{
				eP bend = nodes.A;
				if (!this.CC(bend))
				{
					continue;
				}
				int marked = 0;
				for (eD edges = bend.v(); edges.L; ((Df) edges).h())
				{
					Dz edge = edges.h;
					if (kandinsky[edge.h])
					{
						marked++;
					}
				}
				if (marked > 1)
				{
					throw new System.Exception(DLP.NXB.c<object, object, object>("Bend: ", bend, " is assigned to two zero-degree angles !", 167, 168));
				}
			}
		}
		
		/// <summary>
		/// Hands the edge map, and the node map when this object kept one, back to the graph
		/// through DQ and DX. The adapter is released with eO() only when this object built it.
		/// </summary>
		public virtual void  PA()
		{
			p().DQ(edgeInfos);
			if (bendAdapter == null)
			{
				p().DX(nodeInfos);
			}
			if (ownsAdapter)
			{
				graphAdapter.eO();
			}
		}
		
		/// <summary>
		/// Adds DqR.h(shape) − 1 over every edge of pj() and halves the total with integer
		/// division.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int q()
		{
			int count = 0;
			eD edges = p().pj();
			while (edges.L)
			{
				Dz edge = edges.h;
				count += DqR.h<System.String>(this.CG(edge), 'ʧ', 656) - 1;
				((Df)edges).h();
			}
			return count / 2;
		}
		
		/// <summary>
		/// Writes one line per edge taken from node.I() of each node: the edge, ": " and its shape.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual System.String u()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			for (eR nodes = p().pL(); nodes.L; nodes.h())
			{
				for (eD edges = nodes.A.I(); edges.L; ((Df) edges).h())
				{
					Dz edge = edges.h;
					var line = new System.Object[4];
					line[0] = edge;
					line[1] = ": ";
					line[2] = this.CG(edge);
					line[3] = "\n";
					DLP.NXB.q<String, StringBuilder>(result, DLP.NXB.n(line, 880, 895), 704, 719);
				}
			}
			return result.ToString();
		}
		
		/// <summary>
		/// Writes one line per edge of pj() with its angle.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual System.String n()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			eD edges = p().pj();
			while (edges.L)
			{
				Dz edge = edges.h;
				var line = new System.Object[4];
				line[0] = edge;
				line[1] = ": ";
				line[2] = this.Cb(edge);
				line[3] = "\n";
                DLP.NXB.q<String, StringBuilder>(result, DLP.NXB.n(line, 852, 859), 688, 703);
				((Df)edges).h();
			}
			return result.ToString();
		}
		/// <summary>
		/// Creates the NiM through Pq on first use and stores it, so later reads see the same
		/// record. Reached only when no DuC was given, since nodeInfos is null otherwise.
		/// </summary>
		protected virtual NiM CT(eP node)
		{
			NiM info = (NiM) nodeInfos.u(node);
			if (info == null)
			{
				info = this.Pq();
				nodeInfos.h(node, info);
			}
			return info;
		}
		protected virtual NiM Pq()
		{
			return new NiM();
		}
		public sealed class NiM
		{
			private int type;
			internal int s()
			{
				return type;
			}
			internal void  o(int value)
			{
				type = value;
			}
		}
		
		/// <summary>
		/// Creates edge records on demand through el(), the same way CT does for nodes. Every edge
		/// getter and setter above goes through here, so even reading an edge's data creates its
		/// record. CC(eP), by contrast, tests a node's type.
		/// </summary>
		protected virtual NiG CC(Dz edge)
		{
			NiG info = (NiG) edgeInfos.u(edge);
			if (info == null)
			{
				info = this.el();
				edgeInfos.h(edge, info);
			}
			return info;
		}
		protected virtual NiG el()
		{
			return new NiG(this);
		}
	}
}
