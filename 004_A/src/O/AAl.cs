/*
 * Computes a damping value for each node from how its gw() direction changes between calls. A
 * cached muj per node keeps the current and previous vectors, the cosine between them and the
 * cosine from the call before. x compares the current cosine with the previous one to pick one of
 * four weights. hl adds that weighted term to gv(), passes it through Ru.K and floors it at zero.
 * Nodes with gy() equal to 1 always get 0.
 */
namespace O {
	using System;

	using hI = ic.YS;

	/// <summary>
	/// 
	///      This class computes a damping factor based on a new and the old node location. 
	///   It is used to compute the damping of the spring embedders.
	///      
	/// </summary>
	internal sealed class AAl: Axb {
		/// <summary>
		/// 
		///     The dampnessvariable for movememnt away from the origin.
		///      
		/// </summary>
		internal double H;

		internal double W;

		internal double J;

		internal double S;

		private cD cache = new cA();

		internal AAl(): this(0.01,0.04,0.01,0.04) {
		}

		/// <summary>
		/// Importance values go to W and S, factor values to H and J. The default constructor
		/// passes 0.01, 0.04, 0.01, 0.04.
		/// </summary>
		internal AAl(double moveFromOrigImportance, double moveFromOrigFactor, double moveToOrigImportance, double moveToOrigFactor): base() {
			S = moveToOrigImportance;
			H = moveFromOrigFactor;
			W = moveFromOrigImportance;
			J = moveToOrigFactor;
		}

		/// <summary>
		/// 
		///       the damping effect which should be used
		/// </summary>
		public double hl(hM e, oc c) {
			if(e.gy() == 1) {
				return 0;
			}
			double s = x(e);
			double d = e.gv() + s;
			return Math.Max(0,Ru.K(d,1,943,1006));
		}
		
		internal double x(hM e) {
			muj info = f(e);
			// Must run before the cosines are read, since a() shifts the history and recomputes
			// them.
			info.a(e.gw());
			double cppos = info.e();
			double s = info.c();
			// Same sign, or either cosine zero: H for a positive cosine, J otherwise. Opposite
			// signs: W or S. With the defaults, a cosine of 0.5 after a positive one gives 0.04 ·
			// 0.5 = 0.02.
			if(s * cppos >= 0) {
				if(cppos > 0) {
					return H * cppos;
				}
				return J * cppos;
			} 
			if(cppos > 0) {
				return W * cppos;
			}
			return S * cppos;
		}
		
		internal muj f(hM node) {
			// One muj per node, created on first request and kept in cache for later calls.
			muj data = (muj )cache.TS(node);
			if (data == null) {
				data = new muj();
				cache.DV(node, data);
			}
			return data;
		}

		internal sealed class muj {
			private AxD current;

			private AxD previous;

			private double cosine;

			private double previousCosine;

			[System.Runtime.CompilerServices.SpecialName]
			public double f() {
				return previousCosine;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public AxA b() {
				return previous;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public AxA d() {
				return current;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void a(AxA c) {
				// The old current moves into previous before c's components are written into
				// current.
				previous.hv(current.gh());
				previous.hw(current.gi());
				previous.hx(current.gj());
				current.hv(c.gh());
				current.hw(c.gi());
				current.hx(c.gj());
				Update();
			}

			private void Update() {
				previousCosine = cosine;
				double i = current.Mp();
				double j = previous.Mp();
				// The cosine is 0 when either vector has zero Mp(), which avoids dividing by zero.
				if(i == 0) {
					cosine = 0;
					return;
				}
				if(j == 0) {
					cosine = 0;
					return;
				}
				cosine = (current.gh() * previous.gh() + current.gi() * previous.gi() + current.gj() * previous.gj()) / (i * j);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double e() {
				return cosine;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double c() {
				return previousCosine;
			}

			public muj() {
				current = new Axy();
				previous = new Axy();
			}
		}
	}
}
