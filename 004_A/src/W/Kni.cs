/*
 * Edge between two Kns ends with a sign of +1 or -1, a marked flag and an optional node list k;
 * edges built without a node list report jV.
 */
namespace W
{
	internal partial class Kni
	{
		private Kns first;
		private Kns second;
		private bool marked;
		private int sign;
		internal static char[] oa;

		internal Kni(Kns start, Kns end, Kz node)
		{
			this.sign = 1;
			k = null;
			k = new KY();
			k.Add(node);
			first = start;
			second = end;
		}
		internal Kni(Kns start, Kns end)
		{
			this.sign = 1;
			k = null;
			first = start;
			second = end;
		}
		public override string ToString()
		{
			string text;
			text = first.js() + "->" + second.js();
			if (this.sign < 0)
			{
				text = "-" + text;
			}
			if (jV())
			{
				text = text + "*";
			}
			if (!JJ())
			{
				text = text + " (ne)";
			}
			return text;
		}
		internal virtual KY J()
		{
			return k;
		}
		internal virtual bool jV()
		{
			return (k == null);
		}
		internal virtual bool ji()
		{
			return (k != null && marked == false);
		}
		/// <summary>
		/// Returns the end opposite to end; when the first end reports jE, it is first replaced by
		/// its jb owner, so the edge keeps working after a face is removed. This check covers
		/// first.
		/// </summary>
		internal virtual Kns RY(Kns end)
		{
			if (first.jE() == true)
			{
				first = first.jb();
			}
			if (first == end)
			{
				return second;
			}
			if (second == end)
			{
				return first;
			}
			throw new System.Exception("The edge " + this + " is not connected to the node " + end + "!");
		}
		internal virtual void A(Kns start)
		{
			first = start;
		}
		internal virtual Kns M()
		{
			if (first.jE() == true)
			{
				first = first.jb();
			}
			return first;
		}
		internal virtual Kns t()
		{
			return second;
		}
		internal virtual void o()
		{
			this.sign = this.sign * (-1);
		}
		internal virtual int w()
		{
			return this.sign;
		}
		internal virtual void RY(Kz node)
		{
			k.Add(node);
		}
		/// <summary>
		/// Returns 0 instead of reading k when the edge has no node list.
		/// </summary>
		internal virtual int P()
		{
			if (k == null)
			{
				return 0;
			}
			return k.W;
		}
		internal virtual Kz K()
		{
			return (Kz)k.J;
		}
		internal virtual void Jl()
		{
			marked = true;
		}
		internal virtual bool JJ()
		{
			return marked;
		}
		/// <summary>
		/// Counts 1 per edge; Kne.pZ adds two of these counts for the edge it joins.
		/// </summary>
		internal virtual int jk()
		{
			return 1;
		}
	}
}
