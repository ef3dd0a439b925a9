/*
 * Stores values under keys in an oB map: the typed setters box bool, double and int values. The
 * typed getters return false or 0 when the key maps to null, and otherwise convert the stored
 * object with SC.
 */
using System ;
using Y.D ;
using Y.Q ;

namespace E {
	
	internal sealed class HWS : Hau {
		
		private oB map ;
		
		public 
		void
		Fd (HaC key, object value)
		{
			map.U (key, value) ;
		}
		
		public 
		object
		q (object key)
		{
			return map.gl (key) ;
		}
		
		public 
		void
		Fl (HaC key, bool value)
		{
			map.U (key, (object)value) ;
		}
		
		public 
		bool
		V (object key)
		{
			object value ;
			value = map.gl (key) ;
			if (value == null) {
				return false ;
			}
			// The cast to bool? throws when the stored object is a boxed value of another type,
			// such as a double stored by FZ.
			return SC.w ((IConvertible)(object)(bool?)value) ;
		}
		
		public 
		void
		FZ (HaC key, double value)
		{
			map.U (key, (object)value) ;
		}
		
		public 
		double
		r (object key)
		{
			object value ;
			value = map.gl (key) ;
			if (value == null) {
				return 0d ;
			}
			return SC.D ((IConvertible)(object)(double?)value) ;
		}
		
		public 
		void
		IP (HaC key, int value)
		{
			map.U (key, (object)value) ;
		}
		
		public 
		int
		y (object key)
		{
			object value ;
			value = map.gl (key) ;
			if (value == null) {
				return 0 ;
			}
			return SC.h ((IConvertible)(object)(int?)value) ;
		}
		
		public 
		void
		w ()
		{
			map.gd () ;
		}
		
		public 
		HWS ()
		{
			map = new oB () ;
		}
	}
}
