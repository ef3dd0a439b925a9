/*
 * Combines an ordered list of YCE layouters into one. RF succeeds only when every member's RF
 * does. PF runs each member's PF in list order on the same graph.
 */
using System;
using System.Collections.Generic;
namespace A
{
	public class HHE : YCE
	{
		internal System.Collections.Generic.IList<YCE> S;
		public HHE() : base()
		{
			this.S = new System.Collections.Generic.List<YCE>();
		}
		/// <summary>
		/// Stops at the first member that returns false, and an empty list yields true.
		/// </summary>
		public virtual bool RF(FZE graph)
		{
			foreach (YCE layouter in this.S)
			{
				if (!layouter.RF(graph))
				{
					return false;
				}
			}
			return true;
		}
		public virtual void PF(FZE graph)
		{
			if (this.S.Count > 0)
			{
				foreach (YCE layouter in this.S)
				{
					layouter.PF(graph);
				}
			}
		}
		public virtual void OX(YCE layouter)
		{
			this.S.Insert(this.S.Count, layouter);
		}
		public virtual void GX(System.Collections.Generic.ICollection<YCE> layouters)
		{
			foreach (YCE layouter in layouters)
			{
				this.S.Insert(this.S.Count, layouter);
			}
		}
		/// <summary>
		/// Hands out the list itself, so changes made through it alter S directly.
		/// </summary>
		public virtual System.Collections.Generic.IList<YCE> WX
		{
			get
			{
				return this.S;
			}
			set
			{
				this.S = value;
			}
		}
		public virtual void XX()
		{
			this.S.Clear();
		}
	}
}
