/*
 * A DPR over two DPe values that carries a changeable integer h, read by dz and replaced by Ve.
 */
using zaldaNia.jalsaTro.Algorithms;
using S;

namespace S{
	internal sealed class DPq:DPR {
		internal int h;
		
		public DPq (DPe first,DPe second,int value) : base(first,second){
		  h = value;
		}
		
		internal override int dz(){
		  return h;
		}
		
		internal void Ve(int value){
		  h = value;
		}
		
		internal override bool du(){
		  return true;
		}
		
		internal override bool dq(){
		  return false;
		}
		
	}
}
