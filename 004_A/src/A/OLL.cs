/*
 * Arc from a source record to a target record. It can be marked, which unlinks it from a stored
 * list position. Its level tests compare the target's lowest point against a level.
 */
using System;
namespace A
{
	
	internal class OLL:WLL
	{
		private TLL source;
		private TLL target;
		private GLL position;
		private bool marked = false;
		
		internal OLL(TLL source, TLL target):base()
		{
			this.source = source;
			this.target = target;
		}
		
		public  override System.String ToString()
		{
			if (bpb != null)
			{
				return P() + "^" + target.P() + ": " + bpb.ToString();
			}
			return P() + "^" + target.P();
		}
		
		internal override System.String O()
		{
			return P() + "^" + target.P();
		}
		
		internal override TLL XR()
		{
			return source;
		}
		
		internal virtual TLL S()
		{
			return target;
		}
		
		internal virtual void R()
		{
			bpb.R();
			if (target != null)
			{
				target.R().V();
			}
		}
		
		internal virtual void L()
		{
			// Marking also unlinks the arc from its GLL position and clears that position, so a
			// repeated call unlinks nothing more.
			marked = true;
			if (position != null)
			{
				position.U();
			}
			position = null;
		}
		
		internal virtual void U()
		{
			marked = false;
		}
		
		internal virtual void R(GLL value)
		{
			position = value;
		}
		
		internal override int P()
		{
			return source.P();
		}
		
		/// <summary>
		/// True when the target's lowest point lies below level.
		/// </summary>
		internal virtual bool R(int level)
		{
			return target.M() < level;
		}
		
		internal virtual bool L(int level)
		{
			return target.M() == level;
		}
		
		internal override bool H()
		{
			return marked;
		}
	}
}
