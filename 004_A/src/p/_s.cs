namespace p {
	using System;
	
	internal sealed class Gue : WQ {
		
		internal int A;
		internal System.String j;
		internal bool u;
		internal Pk n;
		
		internal Gue(int index, System.String name, Pk provider)
		{
			A = index;
			j = name;
			n = provider;
		}
		
		public void V(System.Object owner, System.Object value)
		{
			try 
			{
				// Storage grows on demand: when the owner's slot array is shorter than this index,
				// the provider resizes it and the call retries, so a write never fails for lack of
				// room.
				if (((Pc) owner).X.Length <= A)
				{
					Pc record = (Pc) owner;
					n.V(record, record.X.Length, n.X);
					V(owner, value);
					return ;
				}
				((Pc) owner).X[A] = value;
			}
			catch (System.IndexOutOfRangeException)
			{
				Pc record = (Pc) owner;
				n.V(record, record.X.Length, n.X);
				V(owner, value);
			}
		}
		
		public System.Object g(System.Object owner)
		{
			Pc record;
			try 
			{
				// Reading a slot beyond the array returns null without growing it, so reads of
				// unset values stay cheap.
				if (((Pc) owner).X.Length <= A)
					return null;
				return ((Pc) owner).X[A];
			}
			catch (System.IndexOutOfRangeException)
			{
				record = (Pc) owner;
				// After growing on an index error, the read still returns null, because a freshly
				// grown slot holds no value yet.
				n.V(record, record.X.Length, n.X);
				return null;
			}
		}
		
		public void Y(System.Object owner, bool value)
		{
			try 
			{
				if (((Pc) owner).X.Length <= A)
				{
					Pc record = (Pc) owner;
					n.V(record, record.X.Length, n.X);
					Y(owner, value);
					return ;
				}
				((Pc) owner).X[A] = value;
			}
			catch (System.IndexOutOfRangeException)
			{
				Pc record = (Pc) owner;
				n.V(record, record.X.Length, n.X);
				Y(owner, value);
			}
		}
		
		public bool z(System.Object owner)
		{
			System.Object stored;
			Pc record;
			try 
			{
				if (((Pc) owner).X.Length > A)
				{
					// A null slot reads as false, so unset entries behave as false.
					if ((stored = ((Pc) owner).X[A]) != null)
						return We.o((System.IConvertible) (System.Boolean?) stored);
					return false;
				}
				return false;
			}
			catch (System.IndexOutOfRangeException)
			{
				record = (Pc) owner;
				n.V(record, record.X.Length, n.X);
				// Retries after growing; the grown slot then reads as null, which gives false, so
				// the recursion ends after one growth.
				return z(owner);
			}
		}
		
		public void J(System.Object owner, int value)
		{
			try 
			{
				if (((Pc) owner).X.Length <= A)
				{
					Pc record = (Pc) owner;
					n.V(record, record.X.Length, n.X);
					J(owner, value);
				}
				else if (value < 0)
				{
					// Negative values whose magnitude is less than the length of x are taken from
					// the shared table x at index -value; other values are stored as they are. For
					// example, -3 reads x[3] when x has more than 3 entries.
					if (value > -x.Length)
						((Pc) owner).X[A] = x[-value];
					else
						((Pc) owner).X[A] = value;
				}
				else if (value >= K.Length)
					((Pc) owner).X[A] = value;
				else
					((Pc) owner).X[A] = K[value];
			}
			catch (System.IndexOutOfRangeException)
			{
				Pc record = (Pc) owner;
				n.V(record, record.X.Length, n.X);
				J(owner, value);
			}
		}
		
		public int U(System.Object owner)
		{
			System.Object stored;
			Pc record;
			try 
			{
				if (((Pc) owner).X.Length > A)
				{
					// Unset slots read as 0, the same as slots beyond the array.
					if ((stored = ((Pc) owner).X[A]) != null)
						return We.I((System.IConvertible) stored);
					return 0;
				}
				return 0;
			}
			catch (System.IndexOutOfRangeException)
			{
				record = (Pc) owner;
				n.V(record, record.X.Length, n.X);
				return U(owner);
			}
		}
		
		public void N(System.Object owner, double value)
		{
			try 
			{
				if (((Pc) owner).X.Length <= A)
				{
					Pc record = (Pc) owner;
					n.V(record, record.X.Length, n.X);
					N(owner, value);
				}
				else
					((Pc) owner).X[A] = value;
			}
			catch (System.IndexOutOfRangeException)
			{
				Pc record = (Pc) owner;
				n.V(record, record.X.Length, n.X);
				N(owner, value);
			}
		}
		
		public double T(System.Object owner)
		{
			System.Object stored;
			Pc record;
			try 
			{
				if (((Pc) owner).X.Length > A)
				{
					// Unset slots read as 0.0.
					if ((stored = ((Pc) owner).X[A]) != null)
						return We.A((System.IConvertible) stored);
					return 0;
				}
				return 0;
			}
			catch (System.IndexOutOfRangeException)
			{
				record = (Pc) owner;
				n.V(record, record.X.Length, n.X);
				return T(owner);
			}
		}
		
		public override System.String ToString()
		{
			return GQt.N<System.Object>(this, 511, 448) + " : " + j + " : " + A;
		}
		
		public bool b()
		{
			return u;
		}
		
		public void M()
		{
			u = true;
		}
		
		internal static readonly System.Int32?[] K = GWM.bzt;
		
		internal static readonly System.Int32?[] x = GWM.bzu;
	}
	
	public partial class Gul : kZ {
		
		private WQ map;
		private bool ownsMap;
		private zaldaNia.jalsaTro.Algorithms.Graph ownerGraph;
		private GuX queue;
		
		public Gul(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			map = null;
			queue = null;
			ownerGraph = graph;
			// The priority map is borrowed from the graph here, so XJ must hand it back through
			// Uj.
			map = ownerGraph.Uk();
			Initialize(map);
			ownsMap = true;
		}
		
		public Gul(zaldaNia.jalsaTro.Algorithms.Graph graph, Gt priorities) : this(graph)
		{
			Wu nodes = ownerGraph.Ug();
			while (nodes.e)
			{
				// Each node is inserted with its initial priority; the map entry is written before
				// the queue insert in lW.
				this.lW(nodes.h, priorities.U(nodes.h));
				nodes.V();
			}
		}
		
		public Gul(WQ priorityMap)
		{
			map = null;
			queue = null;
			Initialize(priorityMap);
			ownerGraph = null;
			ownsMap = false;
		}
		
		private void Initialize(WQ priorityMap)
		{
			map = priorityMap;
			// The tree orders nodes by comparing their priorities in the map, so a node's priority
			// must not change while it sits in the tree.
			queue = new GuX(new Gul.jvP(priorityMap));
		}
		
		public virtual bool t
		{
			get
			{
				return queue.b();
			}
		}
		
		public virtual bool Xp(Wc node)
		{
			return ((GuA) queue).Wb(node);
		}
		
		public virtual void lW(Wc node, int priority)
		{
			map.J(node, priority);
			queue.WV(node);
		}
		
		public virtual void Wr(Wc node)
		{
			queue.WW(node);
		}
		
		public virtual Wc c
		{
			get
			{
				return (Wc) queue.i();
			}
		}
		
		public virtual Wc XY()
		{
			Wc node = c;
			Wr(node);
			return node;
		}
		
		public virtual void lV(Wc node, int priority)
		{
			// Remove, update, reinsert: changing the map value while the node is still in the tree
			// would break the tree's ordering, and later removal could miss it.
			queue.WW(node);
			map.J(node, priority);
			queue.WV(node);
		}
		
		public virtual void XN()
		{
			queue.t();
		}
		
		public virtual int Xg(Wc node)
		{
			return map.U(node);
		}
		
		public virtual void XJ()
		{
			queue.t();
			// Only a map obtained from the graph is returned to it; a map supplied by the caller
			// stays with the caller.
			if (ownsMap)
			{
				ownerGraph.Uj(map);
			}
		}
		
		internal static System.String[] X<T0>(T0 assembly, int seed, char check) where T0 : System.Reflection.Assembly
		{
			System.Array names = null;
			int first = 0, second = 0;
			char[] startTable = PR.qv;
			int[] fallbackTable = Rn.Qo.qX;
			byte[] matchTable = Gcy.S;
			char[] nextTable = Ay.qS;
			byte[] limitTable = GiQ.qU;
			int[] finalTable = lR.H;
			int counter = 0;
			int state = startTable[435] - 6026;
			while (true)
			{
				switch (state)
				{
					case 0:
						if (((check ^ seed) - 107 ^ counter) == 0)
							state = matchTable[140] - 129;
						else
							state = fallbackTable[521] - 2973;
						break;
					case 1:
						state = 7;
						break;
					case 3:
						names = null;
						state = 7;
						break;
					case 5:
						state = 1941 > first - second * 3 ? limitTable[8] : 8;
						break;
					case 6:
					case 7:
						counter++;
						second = 278;
						first = 647;
						state = 1941 > first - second * 3 ? limitTable[8] : 8;
						break;
					case 8:
						state = finalTable[80] - 5194;
						break;
					case 9:
						return (System.String[]) names;
					case 10:
						state = 0;
						break;
					case 11:
						names = assembly.GetManifestResourceNames();
						state = nextTable[49] - 63490;
						break;
					default:
						counter = 0;
						state = startTable[435] - 6026;
						break;
				}
			}
		}
		
		private sealed partial class jvP : System.Collections.IComparer {
			
			private readonly WQ U;

			public jvP(WQ priorityMap)
			{
				U = priorityMap;
			}
		}
	}
	
	internal sealed class Gub {
		
		internal static int[] gF;
		

		public Gub()
		{
		}
		
		public jvU Wm(System.Object value)
		{
			jvU element = new jvU(value);
			return element;
		}
		
		public jvU Wm(jvU element)
		{
			// Find with path compression: first locate the root, then repoint every element on the
			// path straight at it.
			jvU root = element;
			jvU next;
			// An element with no parent is its own root.
			if ((next = element.V) != null)
			{
				while (root.V != null)
				{
					root = root.V;
				}
				while (next != root)
				{
					element.V = root;
					element = next;
					next = element.V;
				}
				return root;
			}
			return element;
		}
		
		public bool Q(jvU first, jvU second)
		{
			return Wm(first) == Wm(second);
		}
		
		public void j(jvU first, jvU second)
		{
			first = Wm(first);
			second = Wm(second);
			if (first != second)
			{
				// Union by size: the smaller set is hung under the larger and the sizes are added;
				// on a tie, first goes under second. For example, sizes 3 and 5 give a root of
				// size 8 belonging to the second set.
				if (first.s > second.s)
				{
					second.V = first;
					first.s += second.s;
				}
				else
				{
					first.V = second;
					second.s += first.s;
				}
			}
		}
		
		internal void D(jvU element)
		{
			// Detaches the element from its parent and sets that parent's size back to 1. This
			// only gives a consistent result when the whole set is being reset, as Wm(WP) does.
			jvU parent = element.V;
			if (parent != null)
			{
				parent.s = 1;
				element.V = null;
			}
		}
		
		public void Wm(WP elements)
		{
			WA cursor = elements.l();
			while (cursor.d)
			{
				jvU element = (jvU) cursor.m();
				D(element);
			}
		}
		
		public System.Object u(jvU element)
		{
			return element.d;
		}
		
		internal sealed class jvU {
			internal jvU V;
			internal int s;
			internal System.Object d;
			
			internal jvU(System.Object value)
			{
				// A new element is a singleton root of size 1.
				s = 1;
				V = null;
				d = value;
			}
		}
	}
	
	internal sealed partial class Gus {
		
		internal Wc w;
		
		internal Gus()
		{
			O = new WW();
			J = new Wf();
		}
		
		internal void Wr(Wc node)
		{
			w = node;
		}
		
		internal Wc s()
		{
			return w;
		}
		
		internal void WH(Wc node)
		{
			O.U(node);
		}
		
		internal void WH(GZ edge)
		{
			J.U(edge);
		}
		
		internal void WH(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Edges are handled before nodes, so no edge is left pointing at a node that has
			// already been handled.
			WG edges = J.I();
			while (((GA) edges).e)
			{
				graph.d(edges.e);
				edges.V();
			}
			Wu nodes = O.s();
			while (nodes.e)
			{
				graph.d(nodes.h);
				nodes.V();
			}
		}
		
		internal void Wr(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Nodes are handled before edges, the reverse of WH, so that each edge's end nodes are
			// present when the edge is handled.
			Wu nodes = O.s();
			while (nodes.e)
			{
				graph.lC(nodes.h);
				nodes.V();
			}
			WG edges = J.I();
			while (((GA) edges).e)
			{
				graph.lC(edges.e);
				edges.V();
			}
		}
		
		internal bool R()
		{
			// True when there is exactly one more edge than there are nodes.
			return O.w + 1 == J.w;
		}
		
		internal void u(WQ marks, WV visitor)
		{
			WG edges = J.I();
			while (((GA) edges).e)
			{
				GZ edge = edges.e;
				// The visitor is called for each edge that has either end node marked true.
				if (marks.z(edge.X) || marks.z(edge.s))
				{
					visitor.V(edge, this);
				}
				edges.V();
			}
		}
		
		internal WG n()
		{
			return J.I();
		}
	}
	
	public partial class Gui : kZ {
		
		private WQ v;
		private bool T;
		private Gui.jvK[] W;
		private Wc w;
		private int car;
		private zaldaNia.jalsaTro.Algorithms.Graph o;
		
		public Gui(zaldaNia.jalsaTro.Algorithms.Graph graph, int maxPriority)
		{
			v = null;
			n = null;
			caq = null;
			W = null;
			w = null;
			WQ map = graph.Uk();
			E(graph, map, maxPriority);
			T = true;
		}
		
		public Gui(zaldaNia.jalsaTro.Algorithms.Graph graph, Gt priorities)
		{
			v = null;
			n = null;
			caq = null;
			W = null;
			w = null;
			v = graph.Uk();
			// The bucket array is sized from the largest priority found, so every priority must be
			// between 0 and that maximum.
			int maxPriority = 0;
			Wu nodes = graph.Ug();
			while (nodes.e)
			{
				int priority = priorities.U(nodes.h);
				// The loop computes the largest priority over all nodes.
				maxPriority = Xd.F(priority, maxPriority, '\u0350', '\u0372');
				nodes.V();
			}
			E(graph, v, maxPriority);
			nodes = o.Ug();
			while (nodes.e)
			{
				this.lW(nodes.h, priorities.U(nodes.h));
				nodes.V();
			}
			T = true;
		}
		
		public Gui(zaldaNia.jalsaTro.Algorithms.Graph graph, WQ map, int maxPriority)
		{
			v = null;
			n = null;
			caq = null;
			W = null;
			w = null;
			E(graph, map, maxPriority);
			T = false;
		}
		
		private void E(zaldaNia.jalsaTro.Algorithms.Graph graph, WQ map, int maxPriority)
		{
			o = graph;
			v = map;
			// One bucket for each priority from 0 to maxPriority, inclusive.
			n = new Gd[maxPriority + 1];
			w = null;
			caq = new Gd();
			// One entry per node, made in the order the graph lists its nodes.
			W = new jvK[o.l];
			int index = 0;
			Gd scratch = new Gd();
			Wu nodes = o.Ug();
			while (nodes.e)
			{
				W[index] = new jvK(nodes.h, scratch);
				index++;
				nodes.V();
			}
		}
		
		public virtual bool t
		{
			get
			{
				return caq.w == 0;
			}
		}
		
		public virtual Wc c
		{
			get
			{
				return w;
			}
		}
		
		public virtual void R(Wc node, int priority)
		{
			int current = Xg(node);
			// Raises or lowers the priority according to which way it changes; an equal priority
			// leaves the node where it is.
			if (priority >= current)
			{
				if (current > priority)
					t(node, priority);
			}
			else
				this.lV(node, priority);
		}
		
		public virtual Wc XY()
		{
			Wc node = w;
			R(node);
			return node;
		}
		
		public virtual int Xg(Wc node)
		{
			return v.U(node);
		}
		
		public virtual void XJ()
		{
			if (T)
			{
				o.Uj(v);
			}
		}
		
		protected virtual Gd Q(int priority)
		{
			// Buckets are created on first use, so empty priorities take no list.
			if (n[priority] == null)
			{
				n[priority] = new Gd();
			}
			return n[priority];
		}
		
		internal sealed class jvK {
			internal Gk e;
			internal Gk x;
			internal bool n;
			
			internal jvK(Wc node, Gd scratch)
			{
				e = null;
				x = null;
				// The two list cells are taken out of the shared scratch list again straight away,
				// so each node owns its own cells for reuse in the bucket lists; clearing the
				// scratch list lets the next node use it.
				x = scratch.U(node);
				e = scratch.U(node);
				scratch.c(x);
				scratch.c(e);
				scratch.Clear();
			}
		}
	}
	
	internal abstract class GuA {
		
		private System.Collections.IComparer comparer;
		protected GuP s;
		protected int O;
		
		public GuA(System.Collections.IComparer itemComparer)
		{
			comparer = itemComparer;
		}
		
		virtual public GuP e()
		{
			return s;
		}
		
		public virtual void t()
		{
			s = null;
		}
		
		virtual public bool b()
		{
			return s == null;
		}
		
		virtual public System.Object i()
		{
			if (!b())
			{
				return x(s).cas;
			}
			return null;
		}
		
		public virtual System.Object x()
		{
			if (!b())
			{
				System.Object item = x(s).cas;
				this.WW(item);
				return item;
			}
			return null;
		}
		
		public virtual bool Wb(System.Object item)
		{
			return !(WY(item) == null);
		}
		
		public virtual int G()
		{
			return O;
		}
		
		public abstract void WW(System.Object p0);
		public abstract void WV(System.Object p0);
		
		protected virtual int iU(System.Object first, System.Object second)
		{
			return comparer.Compare(first, second);
		}
		
		protected virtual GuP WY(System.Object item)
		{
			GuP node = s;
			while (node != null)
			{
				// Descends the tree by comparator; if the comparator says 0, that node is treated
				// as the match. Items that compare equal are therefore not told apart.
				if (iU(item, node.cas) >= 0)
				{
					if (iU(item, node.cas) <= 0)
					{
						return node;
					}
					node = node.V;
				}
				else
				{
					node = node.n;
				}
			}
			// Returns null when no node compares equal.
			return node;
		}
		
		protected static void t(GuP first, GuP second)
		{
			System.Object swap = first.cas;
			first.cas = second.cas;
			second.cas = swap;
		}
		
		protected virtual GuP x(GuP node)
		{
			// The leftmost node of a subtree holds its smallest item.
			while (node.n != null)
			{
				node = node.n;
			}
			return node;
		}
		
		/// <summary>
		/// In-order successor: the leftmost node of the right subtree if there is one, otherwise
		/// the first ancestor reached from a left child. Returns null after the largest node.
		/// </summary>
		protected virtual GuP G(GuP node)
		{
			if (node.V != null)
			{
				return x(node.V);
			}
			GuP parent = node.q;
			while (parent != null && node == parent.V)
			{
				node = parent;
				parent = parent.q;
			}
			return parent;
		}
		
		public virtual GA A()
		{
			return P().S();
		}
		
		public virtual Gd P()
		{
			Gd items = new Gd();
			if (e() != null)
			{
				AddInOrder(e(), items);
			}
			return items;
		}
		
		/// <summary>
		/// In-order walk, so items come out in ascending comparator order. The recursion depth
		/// equals the tree height.
		/// </summary>
		private void AddInOrder(GuP node, Gd items)
		{
			if (node.E() == null)
			{
				items.Add(node.cas);
				if (node.A() != null)
				{
					AddInOrder(node.A(), items);
				}
			}
			else
			{
				AddInOrder(node.E(), items);
				items.Add(node.cas);
				if (node.A() != null)
				{
					AddInOrder(node.A(), items);
				}
			}
		}
		
		internal static System.Reflection.AssemblyName c<T0>(T0 assembly, int seed, char check) where T0 : System.Reflection.Assembly
		{
			System.Object result = null;
			int square = 0;
			int[] offsetTable = GWl.gC;
			char[] nextTable = Ay.qS;
			byte[] limitTable = GiQ.qU;
			int counter = 0;
			int state = 0;
			while (true)
			{
				switch (state)
				{
					case 0:
						state = ((seed ^ check) - 40 ^ counter) == 0 ? 2 : 3;
						break;
					case 1:
						state = 0;
						break;
					case 2:
						result = assembly.GetName();
						state = 4;
						break;
					case 3:
						result = null;
						state = nextTable[39] - 53837;
						break;
					case 4:
						counter++;
						square = check * check;
						square = check + square;
						state = offsetTable[270] - 58510;
						break;
					case 5:
						counter = 0;
						state = 0;
						break;
					case 6:
					case 9:
					case 11:
						state = square % 2 != 0 ? limitTable[128] - 108 : 8;
						break;
					case 8:
						return (System.Reflection.AssemblyName) result;
					case 10:
						state = offsetTable[270] - 58510;
						break;
					default:
						state = offsetTable[263] - 8659;
						break;
				}
			}
		}
		
		internal static System.Type X<T0>(T0 type, int seed, short check) where T0 : System.Type
		{
			System.Reflection.MemberInfo member = null;
			int low = 0, high = 0;
			int[] fallbackTable = GkX.qw;
			char[] matchTable = Ay.qS;
			int counter = 0;
			int state = 3;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 8:
						state = 3;
						break;
					case 2:
						low = 469;
						high = 905;
						state = 9050 > high - low * 10 ? 6 : 0;
						break;
					case 3:
						if (((seed ^ check) - 116 ^ counter) == 0)
							state = matchTable[37] - 41608;
						else
							state = fallbackTable[138] - 54096;
						break;
					case 4:
						member = type.GetElementType();
						state = 9;
						break;
					case 5:
					case 7:
						member = typeof(Gbb.jCi);
						state = 9;
						break;
					case 6:
						return member as System.Type;
					case 9:
						counter++;
						low = 469;
						high = 905;
						state = 9050 > high - low * 10 ? 6 : 0;
						break;
					default:
						counter = 0;
						state = 3;
						break;
				}
			}
		}
	}
	
	internal sealed class GuP {
		internal GuP q;
		internal GuP n;
		internal GuP V;
		internal System.Object cas;
		internal sbyte cat;
		
		public GuP(System.Object item)
		{
			cas = item;
		}
		
		/// <summary>
		/// Setting a child also sets the child's parent link, so parent links stay consistent with
		/// the child links.
		/// </summary>
		internal void B(GuP child)
		{
			n = child;
			if (child != null)
			{
				child.q = this;
			}
		}
		
		internal void E(GuP child)
		{
			V = child;
			if (child != null)
			{
				child.q = this;
			}
		}
		
		public GuP E()
		{
			return n;
		}
		
		public GuP A()
		{
			return V;
		}
		
		public override System.String ToString()
		{
			return Gbc.jie.t<System.Object>(cas, 181, 248) + " / " + cat;
		}
	}
}
