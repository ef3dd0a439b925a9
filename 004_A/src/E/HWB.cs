/*
 * Wraps the HI cursor taken from source.f() and forwards its stepping, size and current item. w
 * and D step once and call X or y when the step leaves the cursor invalid. The static m runs a
 * state loop that returns either the assembly's manifest resource names or null, depending on key,
 * marker and entries of static arrays.
 */
using System.Reflection ;
using Y.D ;
using Y.Q ;

namespace E {
	
	internal sealed class HWB : Haq {
		
		internal HI O ;
		
		internal 
		HWB (ai source)
		{
			O = source.f () ;
		}
		
		public 
		HaC
		hd ()
		{
			return (HaC)O.G ;
		}
		
		/// <summary>
		/// Ok reports O.m, so X is called only when the R step leaves m false.
		/// </summary>
		public 
		void
		w ()
		{
			R () ;
			if (!Ok) {
				X () ;
			}
		}
		
		public 
		void
		D ()
		{
			J () ;
			if (!Ok) {
				y () ;
			}
		}
		
		public 
		bool
		Ok
		{
			get {
				return O.m ;
			}
		}
		
		public 
		void
		J ()
		{
			O.J () ;
		}
		
		public 
		void
		R ()
		{
			O.R () ;
		}
		
		public 
		void
		y ()
		{
			O.y () ;
		}
		
		public 
		void
		X ()
		{
			O.X () ;
		}
		
		public 
		object
		Current
		{
			get {
				return O.G ;
			}
		}
		
		public 
		int
		Size
		{
			get {
				return O.M ;
			}
		}
		
		internal 
		static 
		string[]
		m <TAssembly> (TAssembly assembly, int key, char marker)
			where TAssembly : Assembly
		{
			object names ;
			names = null ;
			int attempt ;
			attempt = 0 ;
			byte[] bytes ;
			bytes = Hoo.tl ;
			int[] table ;
			table = ud.I ;
			char[] chars ;
			chars = HCv.pKJ.R ;
			int[] offsets ;
			offsets = Ta.tY ;
			int state ;
			state = 10 ;
			while (true) {
				switch (state) {
				case 0 :
					names = assembly.GetManifestResourceNames () ;
					state = 9 ;
					break ;
				case 1 :
				case 6 :
					names = null ;
					state = 9 ;
					break ;
				case 3 :
					// State 0, which reads the names, is reached only when ((key ^ marker) - 25) ^
					// attempt is zero, for example key ^ marker = 26 with attempt 1. Otherwise the
					// next state comes from a table entry.
					if ((((key ^ marker) - 25) ^ attempt) == 0) {
						state = 0 ;
					} else {
						state = table [16] - 48055 ;
					}
					break ;
				case 4 :
				case 7 :
					state = 3 ;
					break ;
				case 5 :
				case 11 :
					// States 5 and 11 end the loop and return names, which is null if state 1 or 6
					// ran last.
					return (string[])names ;
				case 8 :
				case 9 : {
					if (state == 9) {
						attempt ++ ;
					}
					int step ;
					step = 11 ;
					int limit ;
					limit = 99 ;
					// With step 11 and limit 99 the right side is 99 - 99 = 0, so this test is
					// true and the offsets entry always picks the state.
					if (891 > limit - step * 9) {
						state = offsets [268] - 63398 ;
					} else {
						state = chars [159] - 51494 ;
					}
					break ;
				}
				case 10 :
					attempt = 0 ;
					state = bytes [530] - bytes [175] ;
					break ;
				default :
					state = 10 ;
					break ;
				}
			}
		}
	}
}
