/*
 * An edge between two HqX nodes with a list g of original HZ edges, an embedded flag and a sign of
 * +1 or -1. Edges without originals count as created edges (IU), and IX picks edges that have
 * originals but are not yet embedded. Reading the source through w or kR first replaces a merged
 * source with its real node.
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms.Util;
namespace E
{
	internal partial class HqM
	{
		private HqX source;
		private HqX target;
		private bool embedded;
		private int sign;
		internal HqM(HqX source, HqX target, HZ original)
		{
			this.sign = 1;
			this.g = null;
			this.g = new ai();
			this.g.Add(original);
			this.source = source;
			this.target = target;
		}
		internal HqM(HqX source, HqX target)
		{
			this.sign = 1;
			// With g left null, IU is true and Rj gives 0, and kR(HZ) needs g to be non-null.
			this.g = null;
			this.source = source;
			this.target = target;
		}
		public override string ToString()
		{
			string text = new StringBuilder().Append(this.source.IR()).Append("->").Append(this.target.IR()).ToString();
			if (this.sign < 0)
			{
				text = "-" + text;
			}
			if (this.IU())
			{
				text += "*";
			}
			if (!this.RX())
			{
				text += " (ne)";
			}
			return text;
		}
		internal virtual ai B()
		{
			return this.g;
		}
		internal virtual bool IU()
		{
			return this.g == null;
		}
		internal virtual bool IX()
		{
			return this.g != null && !this.embedded;
		}
		internal virtual HqX kR(HqX node)
		{
			// A source reporting IW is replaced by its Iy node before the comparison, so an edge
			// attached to a merged root resolves to the node it joined. The target is never
			// redirected.
			if (this.source.IW())
			{
				this.source = this.source.Iy();
			}
			if (this.source == node)
			{
				return this.target;
			}
			if (this.target == node)
			{
				return this.source;
			}
			throw new Exception(new StringBuilder().Append("The edge ").Append(this).Append(" is not connected to the node ").Append(node).Append("!").ToString());
		}
		internal virtual void L(HqX node)
		{
			this.source = node;
		}
		internal virtual HqX w()
		{
			if (this.source.IW())
			{
				this.source = this.source.Iy();
			}
			return this.source;
		}
		internal virtual HqX D()
		{
			return this.target;
		}
		internal virtual void RP()
		{
			this.sign *= -1;
		}
		internal virtual int RR()
		{
			return this.sign;
		}
		internal virtual void kR(HZ original)
		{
			this.g.Add(original);
		}
		internal virtual int Rj()
		{
			if (this.g == null)
			{
				return 0;
			}
			return this.g.i;
		}
		internal virtual HZ Ru()
		{
			return (HZ)this.g.P;
		}
		internal virtual void Rh()
		{
			this.embedded = true;
		}
		internal virtual bool RX()
		{
			return this.embedded;
		}
		internal virtual int IT()
		{
			return 1;
		}
	}
}
