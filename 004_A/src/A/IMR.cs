/*
 * Base for shape builders used by GYL. Subclasses give each child a kind through SR and build a
 * node's shape through the abstract UR. They read the shape maps only while a call to the public
 * UR is running.
 */
using System;
namespace A
{
	public abstract class IMR : NJL, ICloneable
	{
		private BXR childShapes;
		private BXR nodeShapes;
		protected JCR S;
		public IMR()
		{
		}
		public virtual IQL WR(GYL R, JCR L, VAR S)
		{
			return null;
		}
		protected abstract sbyte SR(VAR R);
		protected virtual GYL.CYL MR(VAR R)
		{
			return (GYL.CYL)this.childShapes.O(R);
		}
		protected virtual GYL.CYL IR(VAR R)
		{
			return (GYL.CYL)this.nodeShapes.O(R);
		}
		protected abstract GYL.CYL UR(VAR R, MYL L);
		public virtual void VR(VAR R, HXR L)
		{
			this.S = (JCR)R.D;
			try
			{
				for (OXR edge = R.OR; edge != null; edge = edge.AR)
				{
					VAR child = edge.P;
					sbyte kind = this.SR(child);
					L.P(child, kind);
				}
			}
			finally
			{
				this.S = null;
			}
		}
		/// <summary>
		/// The maps and graph are stored for the abstract UR, MR and IR to read, then cleared in
		/// finally even if building throws.
		/// </summary>
		public virtual GYL.CYL UR(BXR R, BXR L, JCR S, VAR U, MYL W)
		{
			this.childShapes = L;
			this.nodeShapes = R;
			this.S = S;
			GYL.CYL result;
			try
			{
				result = this.UR(U, W);
			}
			finally
			{
				this.nodeShapes = null;
				this.childShapes = null;
				this.S = null;
			}
			return result;
		}
		public virtual object Clone()
		{
			return base.MemberwiseClone();
		}
	}
}
