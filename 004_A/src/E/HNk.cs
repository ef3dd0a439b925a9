/*
 * Holds working storage over graph F: two lists and two doubles per level index from 0 to x, two
 * lists per index below F, and a node array of T+1 slots. It also holds three comparators that
 * receive a node and an int array through their a setters. d, b and c expose O, G and bxy.
 */
using System.Collections ;
using Y.D ;
using Y.Q ;

namespace E {
	internal sealed partial class HNk {
		
		private HNk.pRB y ;
		
		private HNk.pRh L ;
		
		private HNk.pRS H ;
		
		private zaldaNia.jalsaTro.Algorithms.Graph F ;
		
		private Sy[] A ;
		
		private double[] U ;
		
		private Sy[] Y ;
		
		private double[] bxw ;
		
		private SN[] bxx ;
		
		private Sy[] M ;
		
		private Sy[] q ;
		
		private Sy O ;
		
		private Sy G ;
		
		private SB bxz ;

		internal sealed partial class pRB : IComparer {

			private SN D ;
			
			private int[] Y ;
			
			public 
			void
			a (SN value)
			{
				D = value ;
			}
			
			public 
			void
			a (int[] value)
			{
				Y = value ;
			}
		}

		internal sealed partial class pRh : IComparer {

			private SN E ;
			
			private int[] L ;
			
			public 
			void
			a (SN value)
			{
				E = value ;
			}
			
			public 
			void
			a (int[] value)
			{
				L = value ;
			}
		}

		internal sealed partial class pRS : IComparer {

			private int[] I ;
			
			public 
			void
			a (int[] value)
			{
				I = value ;
			}
		}

		public 
		HNk (zaldaNia.jalsaTro.Algorithms.Graph graph, SB nodeMap)
		{
			F = graph ;
			bxz = nodeMap ;
			int capacity ;
			capacity = graph.F ;
			int levelCount ;
			// With graph.x = 3, levelCount is 4, so A, U, Y and bxw get slots 0 through 3; every
			// list is built with capacity graph.F.
			levelCount = graph.x + 1 ;
			A = new Sy[levelCount] ;
			U = new double[levelCount] ;
			Y = new Sy[levelCount] ;
			bxw = new double[levelCount] ;
			for (int level = 0 ; level < levelCount ; level++) {
				A[level] = new Sy (capacity) ;
				Y[level] = new Sy (capacity) ;
			}
			q = new Sy[capacity] ;
			M = new Sy[capacity] ;
			for (int index = 0 ; index < graph.F ; index++) {
				q[index] = new Sy (capacity) ;
				M[index] = new Sy (capacity) ;
			}
			bxy = new SW () ;
			// bxx has one slot more than graph.T, for example 11 slots for T = 10, so index T
			// itself is valid.
			bxx = new SN[graph.T + 1] ;
			y = new pRB () ;
			L = new pRh () ;
			H = new pRS () ;
		}
		
		public 
		Sr
		d ()
		{
			return O ;
		}
		
		public 
		Sr
		b ()
		{
			return G ;
		}
		
		public 
		SW
		c ()
		{
			return bxy ;
		}
		
		public 
		void
		i ()
		{
		}
	}
}
