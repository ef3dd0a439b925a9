/*
 * Adapts an sK cursor to Kfn, caching cursor.W in valid after every move, and reads two nodes per
 * position through kZ.
 */
using System;

namespace W
{
	internal sealed class KMg:Kfn
	{
		private sK cursor;
		private bool valid;
		/// <summary>
		/// Calls k on the passed cursor before caching whether it is W.
		/// </summary>
		public KMg(sK source) 
		{
			cursor = source;
			cursor.k();
			valid = cursor.W;
		}
		/// <summary>
		/// Writes D into nodes[0], calls HE, writes the new D into nodes[1], then calls Hb; nodes
		/// needs at least two slots and valid must be true.
		/// </summary>
		public void kZ(Kz[] nodes)
		{
			if (nodes == null)
			{
				throw new System.ArgumentException("Parameter == null");
			}
			// Zu wenig erwartete Knoten im Array:
			if (nodes.Length < 2)
			{
				throw new System.ArgumentException("Parameter Array Size < 2");
			}
			if (!valid)
			{
				throw new Exception("Cursor is not valid");
			}
			nodes[0] = cursor.D;
			cursor.HE();
			nodes[1] = cursor.D;
			cursor.Hb();
		}
		public bool Ok
		{
			get
			{
				return valid;
			}
			
		}
		public void V()
		{
			cursor.V();
			// valid is refreshed after each move.
			valid = cursor.W;
		}
		public void i()
		{
			cursor.i();
			valid = cursor.W;
		}
		public void k()
		{
			cursor.k();
			valid = cursor.W;
		}
		public void T()
		{
			cursor.T();
			valid = cursor.W;
		}
		public System.Object Current
		{
			get
			{
				// Each read allocates a new two-element array filled by kZ, so it throws when the
				// cursor is not valid.
				Kz[] nodes = new Kz[2];
				kZ(nodes);
				return nodes;
			}
			
		}
		public int Size
		{
			get
			{
				return cursor.c;
			}
			
		}
		internal static System.DateTime f<T0, T1>(T1 text, T0 provider, short code, int seed) where T0 : System.IFormatProvider where T1 : class
		{
			return System.DateTime.Parse((string)(object)text, provider);
		}
	}
}
