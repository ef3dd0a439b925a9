namespace E {
	using zaldaNia.jalsaTro.Algorithms;
	
	using ArrayList = System.Collections.ArrayList;
	
	/// <summary> Stores mapped integer values of objects and keeps the objects in 
	/// buckets indexed by these values.
	/// </summary> 
	public partial class Acs:Ic {
		/// <summary> Returns true if there are no objects left, which are mapped.</summary> 
		public virtual bool B {
			get {
				return i.m == 0;
			}
			
		}
		/// <summary> Changes the value that <b>a1</b> is mapped to.</summary> 
		public virtual void  y(YG a1, int a2) {
			int oldValue = bE(a1);
			// A smaller value and a larger value take different paths; an equal value changes
			// nothing.
			if (a2 < oldValue) {
				this.Mv(a1, a2);
				return ;
			}
			else if (a2 > oldValue) {
				U(a1, a2);
			}
		}
		/// <summary> Returns the mapped data that is mapped to <b>a1</b>.</summary> 
		public virtual int bE(YG a1) {
			return D.C(a1);
		}
		/// <summary> Unregisters the sort mapper if it was registered by this instance.</summary> 
		public virtual void  bO() {
			if (bwu) {
				N.SF(D);
			}
		}
		/// <summary> Returns and removes an object with minimal mapped value.</summary> 
		public virtual YG bq() {
			// On an empty structure the minimum is null, and null is passed on for removal.
			YG ret = bwv;
			j(ret);
			return ret;
		}
		/// <summary> Returns an object with minimal mapped value.</summary> 
		public virtual YG d {
			get {
				return bwv;
			}
			
		}
		internal sealed class SAE {
			internal Ao l;
			internal Ao q;
			internal bool g;

			internal SAE(YG a1, AI a2) {
				l = null;
				q = null;
				// Both entries are added to the shared scratch list and taken out again, so the
				// list is empty after each construction and can be reused.
				q = a2.m((object) a1);
				l = a2.m((object) a1);
				a2.o(q);
				a2.o(l);
				a2.Clear();
			}
		}
		private Yv D;
		// the mapper 
		private bool bwu;
		// true, iff the sort mapper was registered by this instance 
		private Acs.SAE[] Q;
		private YG bwv;
		// an object with minimal mapped value 
		private int r;
		private zaldaNia.jalsaTro.Algorithms.Graph N;
		/// <summary> Constructs a new instance for the given number of values on the 
		/// given graph and registers a sort mapper in the graph.
		/// </summary> 
		public Acs(zaldaNia.jalsaTro.Algorithms.Graph p_graph, int p_maxInt) {
			D = null;
			W = null;
			i = null;
			Q = null;
			bwv = null;
			Yv sortMapper = p_graph.SP();
			h(p_graph, sortMapper, p_maxInt);
			bwu = true;
		}
		/// <summary> Constructs a new instance on the given graph, registers a sort mapper 
		/// and stores all objects of the graph with the given weights.
		/// </summary> 
		public Acs(zaldaNia.jalsaTro.Algorithms.Graph p_graph, Ax ec) {
			D = null;
			W = null;
			i = null;
			Q = null;
			bwv = null;
			D = p_graph.SP();
			int maxWeightInt = 0;
			Yu objects = p_graph.SK();
			while (objects.r) {
				int weight = ec.C(objects.y);
				// The largest weight found sizes the bucket array in h.
				maxWeightInt = Auj.A(weight, maxWeightInt, '\u02B7', 641);
				objects.v();
			}
			h(p_graph, D, maxWeightInt);
			Yu entries = N.SK();
			while (entries.r) {
				this.Mp(entries.y, ec.C(entries.y));
				entries.v();
			}
			bwu = true;
		}
		/// <summary> Constructs a new instance for the given number of values on the
		/// given graph with the given mapper.
		/// </summary> 
		public Acs(zaldaNia.jalsaTro.Algorithms.Graph p_graph, Yv p_mapper, int p_maxInt) {
			D = null;
			W = null;
			i = null;
			Q = null;
			bwv = null;
			h(p_graph, p_mapper, p_maxInt);
			bwu = false;
		}
		/// <summary> Initializes data structures.</summary> 
		private void  h(zaldaNia.jalsaTro.Algorithms.Graph p_graph, Yv p_mapper, int p_maxInt) {
			N = p_graph;
			D = p_mapper;
			// One bucket per value from 0 to p_maxInt, so mapped values must stay in that range;
			// for p_maxInt 5 there are 6 buckets.
			W = new AI[p_maxInt + 1];
			bwv = null;
			i = new AI();
			// One entry per object of the graph, filled in cursor order.
			Q = new Acs.SAE[N.A];
			int i_Renamed = 0;
			AI tmpList = new AI();
			
			Yu e1 = N.SK();
			while (e1.r) {
				Q[i_Renamed] = new Acs.SAE(e1.y, tmpList);
				i_Renamed++;
				e1.v();
			}
		}
		/// <summary> Returns the bucket with the index p_number, creating it if needed.</summary> 
		protected virtual AI n(int p_number) {
			// Buckets are created lazily, so unused values cost no list.
			if (W[p_number] == null) {
				W[p_number] = new AI();
			}
			return W[p_number];
		}
	}
}
