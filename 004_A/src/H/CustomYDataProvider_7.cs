using System;
namespace H
{
	/// <summary>A Key type for edge intersection points.</summary>
	internal sealed partial class CKC
	{
		/// <summary> x coordinate of the intersection point.</summary>
		private double x;
		/// <summary> Lowest y coordinate of the two intersecting line segments.</summary>
		private double ihi;
		/// <summary> Highest y coordinate of the two intersecting line segments.</summary>
		private double ilo;
		/// <summary>The type of this event.</summary>
		private sbyte type;
		/// <summary>A unique id.</summary>
		private long id;
		/// <summary>Auxiliary info that can be attached to an intersection point.</summary>
		private System.Object data;
		/// <summary>Constructor.</summary>
		/// <param name="x">x coordinate of the intersection point</param>
		/// <param name="ihi">lowest y coordinate of the two intersecting line segments</param>
		/// <param name="ilo">highest y coordinate of the two intersecting line segments</param>
		/// <param name="type">the type of this event</param>
		/// <param name="id">A unique id.</param>
		public CKC(double x, double ihi, double ilo, sbyte type, long id)
		{
			this.x = x;
			this.ihi = ihi;
			this.ilo = ilo;
			this.type = type;
			this.id = id;
			// Both lists are created here, so bJ can add to them without a null check.
			bti = new Cf();
			R = new Cf();
		}
		/// <returns>True, if the ids are equal.
		/// </returns>
		public override bool Equals(System.Object o)
		{
			// Equality depends only on the id, so two keys at different coordinates but with the
			// same id are equal.
			return o is CKC && ((CKC)o).id == id;
		}
		/// <returns>
		/// The hash code.
		/// </returns>
		public override int GetHashCode()
		{
			// This folds the 64-bit id into 32 bits by XOR-ing its high half onto its low half.
			// For example, id 0x1_00000002 gives 2 ^ 1 = 3.
			return (int) (id ^ (long) ((ulong) id >> 32));
		}
		/// <summary>Adds an event to the starts or intersections list for this intersection point.</summary>
		public void bJ(bool isstarts, CKC e)
		{
			// The flag chooses the list: true adds to the starts list bti, false to the
			// intersections list R.
			if (isstarts)
				bti.Add(e);
			else
			{
				R.Add(e);
			}
		}
		/// <summary>Adds an intersection to the starts or intersections list for this intersection point.</summary>
		public void bJ(bool isstarts, VH intersection)
		{
			if (isstarts)
				bti.Add(intersection);
			else
			{
				R.Add(intersection);
			}
		}
		/// <summary>Returns the auxiliary info.</summary>
		/// <returns> The auxiliary info.
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public System.Object c()
		{
			return data;
		}
		/// <summary>Sets the auxiliary info.</summary>
		/// <param name="data">the new info</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(System.Object data)
		{
			this.data = data;
		}
		/// <summary>Returns the x coordinate.</summary>
		/// <returns> The x coordinate.
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return x;
		}
		/// <summary>Returns the ihi.</summary>
		/// <returns> The ihi.
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return ihi;
		}
		/// <summary>Returns the ilo.</summary>
		/// <returns> The ilo.
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			return ilo;
		}
		/// <summary>Returns the type.</summary>
		/// <returns> The type.
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public sbyte a()
		{
			return type;
		}
		/// <summary>Returns the id.</summary>
		/// <returns> The id.
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public long e()
		{
			return id;
		}
		public override System.String ToString()
		{
			// A type of 8 prints as OPEN, and every other type prints as CLOSE.
			System.Object[] parts = new System.Object[]{type == 8?"OPEN;":"CLOSE;", x, ";[", ihi, "..", ilo, "];#", id};
			return zY.t(parts, 818, 876);
		}
	}
	/// <summary>A collision data provider implementation.</summary>
	internal sealed class CKY:VW
	{
		/// <summary>The edge accessor.</summary>
		private VE edgeAccessor;
		/// <summary>Constructor.</summary>
		public CKY()
		{
			edgeAccessor = new VE();
		}
		/// <returns>Returns if the key is valid.</returns>
		public override bool tg(object key)
		{
			// Only CKC instances are accepted as keys.
			return key is CKC?true:false;
		}
		/// <summary>Returns the data mapped to key.</summary>
		public override object D(object key)
		{
			return edgeAccessor.tA(key);
		}
		/// <summary>
		/// Adds or replaces the entry (key, object) to the registry.
		/// </summary>
		public void K(CKC key, System.Object o)
		{
			// An existing entry for the same key is overwritten.
			edgeAccessor.Px(key, o);
		}
	}
}
