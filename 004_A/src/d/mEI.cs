namespace d
{
	using System;
	
	using RN = zaldaNia.jalsaTro.Algorithms.RN;
	using Rh = zaldaNia.jalsaTro.Algorithms.Rh;


	/// <summary>
	/// This class implements an IEdgeListEnumerator that returns the edges
	/// of a cursor in pairs.
	/// </summary>
	internal sealed class mEI : mWQ
	{

		private Rh cursor;

		private bool valid;

		/// <summary>
		/// Creates the enumerator on the given edge cursor.
		/// </summary>
		public mEI(Rh edgeCursor)
		{
			cursor = edgeCursor;
			// Starts from the cursor's first position; valid stays false on an empty cursor, and
			// mJ then throws.
			cursor.ii();
			valid = cursor.D;
		}

		/// <returns> the two reversed edges that are returned in sequence. First: <code>e</code>.
		/// Then: <code>e2</code> </returns>
		public void mJ(RN[] objectArray)
		{
			if (objectArray == null)
			{
				throw new System.ArgumentException("Parameter == null");
			}
			if (objectArray.Length < 2)
			{
				throw new System.ArgumentException("Parameter Array Size < 2");
			}
			if (!valid)
			{
				throw new Exception("Cursor is not valid");
			}

			// Each pair is two consecutive cursor entries: the cursor steps once between them and
			// once more afterwards, so each call uses up two edges.
			objectArray[0] = cursor.B;
			cursor.ia();
			objectArray[1] = cursor.B;
			cursor.iq();

		}

		public bool Ok
		{
			get
			{
				return valid;
			}
		}

		public void k()
		{
			cursor.k();
			valid = cursor.D;
		}

		public void ip()
		{
			cursor.ip();
			valid = cursor.D;
		}

		public void ii()
		{
			cursor.ii();
			valid = cursor.D;
		}

		public void iT()
		{
			cursor.iT();
			valid = cursor.D;
		}

		public object Current
		{
			get
			{
				// Allocates a new two-element array on every read, so two reads of Current give
				// two different arrays and consume two more edges each time.
				RN[] edges = new RN[2];
				mJ(edges);
				return edges;
			}
		}

		public int Size
		{
			get
			{
				return cursor.O;
			}
		}
	}
}
