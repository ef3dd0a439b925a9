using System;
namespace A
{
	/// <summary>
	/// Edge label carrying its model and its layout parameter, which starts from FME.I.
	/// </summary>
	public class YQE : HQE, UQE
	{
		private IQE model;
		private AHE parameter;

		public YQE() : base()
		{
			parameter = AHE.YE(FME.I);
		}

		/// <summary>
		/// The label model controlling the placement of this label
		/// </summary>
		public virtual IQE V
		{
			get
			{
				return model;
			}
		}
		public virtual IQE Q
		{
			set
			{
				model = value;
			}
		}
		/// <summary>
		/// The position parameter of this label model controlling the placement of this label
		/// </summary>
		public virtual FME M
		{
			// Combines the two parameter parts with bitwise OR into one FME value.
			get
			{
				sbyte first = (sbyte)parameter.U;
				sbyte second = (sbyte)parameter.O;
				return (FME)(sbyte)(first | second);
			}
			set
			{
				parameter = AHE.YE(value);
			}
		}
		/// <summary>
		/// The layout parameter that is also determining the actual placement of this label (also incorporating the position parameter)
		/// </summary>
		public virtual AHE Z
		{
			get
			{
				return parameter;
			}
			set
			{
				// Null is rejected, so the getter never returns null.
				if (value == null)
				{
					throw new System.ArgumentException("null");
				}
				parameter = value;
			}
		}
	}
}
