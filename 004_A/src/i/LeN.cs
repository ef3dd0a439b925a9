namespace i
{
	internal partial class LeN
	{
		private Leg source;

		private Leg target;

		private bool marked;

		private int orientation = 1;

		internal LeN(Leg from, Leg to, Lz origin)
		{
			cfv = null;
			cfv = new LF();
			cfv.Add(origin);
			source = from;
			target = to;
		}

		internal LeN(Leg from, Leg to)
		{
			cfv = null;
			source = from;
			target = to;
		}

		public override string ToString()
		{
			string text = wc.T<string, string, string>(source.IL(), "->", target.IL(), 'ʓ', 705);
			if (orientation < 0)
			{
				text = jP.h<string, string>("-", text, 959, 1019);
			}
			if (this.xh())
			{
				text = jP.h<string, string>(text, "*", 898, 966);
			}
			if (!o())
			{
				text += " (ne)";
			}
			return text;
		}

		internal virtual LF E()
		{
			return cfv;
		}

		internal virtual bool xh()
		{
			return cfv == null;
		}

		internal virtual bool xP()
		{
			return cfv != null && !marked;
		}

		/// <summary>
		/// Returns the endpoint that is not node and throws when node is neither. Only the source
		/// is redirected when hidden; the target is compared as stored.
		/// </summary>
		internal virtual Leg Fn(Leg node)
		{
			if (source.Ie())
			{
				source = source.IZ();
			}
			if (source == node)
			{
				return target;
			}
			if (target == node)
			{
				return source;
			}
			string[] parts = new string[5]
			{
				"The edge ",
				Sr.i<object>(this, 44, 58),
				" is not connected to the node ",
				Sr.i<object>(node, 64, 86),
				"!"
			};
			throw new System.Exception(string.Concat(parts));
		}


		#region E

		internal virtual void E(Leg node)
		{
			source = node;
		}

		#endregion


		#region r

		internal virtual Leg r()
		{
			if (source.Ie())
			{
				source = source.IZ();
			}
			return source;
		}

		#endregion


		#region U

		internal virtual Leg U()
		{
			return target;
		}

		#endregion


		#region w

		/// <summary>
		/// Flips orientation between 1 and -1.
		/// </summary>
		internal virtual void w()
		{
			orientation *= -1;
		}

		#endregion


		#region C

		internal virtual int C()
		{
			return orientation;
		}

		#endregion


		#region Fn

		/// <summary>
		/// cfv must be non-null, as it is for edges built with an origin.
		/// </summary>
		internal virtual void Fn(Lz origin)
		{
			cfv.Add(origin);
		}

		#endregion


		#region X

		internal virtual int X()
		{
			if (cfv != null)
			{
				return cfv.B;
			}
			return 0;
		}

		#endregion


		#region p

		internal virtual Lz p()
		{
			return (Lz)cfv.m;
		}

		#endregion


		#region m

		internal virtual void m()
		{
			marked = true;
		}

		#endregion


		#region o

		internal virtual bool o()
		{
			return marked;
		}

		#endregion


		#region xk

		internal virtual int xk()
		{
			return 1;
		}

		#endregion

	}
}
