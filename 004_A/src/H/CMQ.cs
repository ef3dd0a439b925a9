/*
 * CMW runs the CMa process with a cost map of its own. Each edge from r.p().AP() costs 1, and the
 * r.uJ counterpart of each edge gathered from grph costs 50000. M drives a KHZ through CMj.U over
 * grph. KHZ collects the lftClassifier.eJ entries of each state's node and skips states where eu
 * or et holds. CMq carries the node those states expose, and its ToString adds the depth Q.
 */
namespace H
{
	internal sealed class CMW : CMa
	{
		[System.Runtime.CompilerServices.SpecialName]
		public void a(CME c)
		{
			lftClassifier = c;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(CMI g)
		{
			grph = g;
		}

		private CME lftClassifier;

		private CMI grph;

		private sealed class KHZ : CMf
		{
			public void es(CMH state)
			{ 
				if (state.eu()) 
				{
					return; 
				}
				if (state.et()) 
				{
					return; 
				}
				// The cast requires every state that reaches this point to be a CMq.
				CMq zp2 = (CMq)((CMB)state);
				Ya node = zp2.a();
				YU cursor = G.lftClassifier.eJ(node).f();
				while (cursor.g)
				{
					YC current = cursor.v;
					N.Add(current);
					cursor.e();
				}
			}

			public KHZ(CMW enclosing)
			{
				G = enclosing;
				N = new YP();
			}

			private readonly CMW G;
		}

		/// <summary>
		/// The map must be installed through a(YM) before base.Ob runs, because the network costs
		/// are read during that call; it is released only after base.Ob returns.
		/// </summary>
		public override void Ob()
		{
			YY sideHNode = r.p().AO();
			YU hashMapCursor = r.p().AP();
			while (hashMapCursor.g)
			{
				sideHNode.A(hashMapCursor.v, 1);
				hashMapCursor.e();
			}
			YU macroCursor = M().f();
			while (macroCursor.g)
			{
				YC ynodeSide = macroCursor.v;
				sideHNode.A(r.uJ(ynodeSide), 50000);
				macroCursor.e();
			}
			a((YM)sideHNode);
			base.Ob();
			r.p().vI(sideHNode);
		}

		private YP M()
		{
			KHZ cputter = new KHZ(this);
			CMj.U(cputter, grph);
			return cputter.N;
		}
	}

	internal sealed class CMq : CMB
	{
		[System.Runtime.CompilerServices.SpecialName]
		public Ya a()
		{
			return node;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(Ya v)
		{
			node = v;
		}

		protected Ya node;

		public CMq(): this(null, null, null) 
		{
		}

		public CMq(CMq prev, Cf edgeCursor, Ya  node) : base(prev, edgeCursor)
		{
			this.node = node;
		}

		public override string ToString()
		{
			return "\n\nNode: " + node + "\nDepth: " + Q;
		}
	}
}
