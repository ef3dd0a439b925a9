/*
 * Node model in which any node accepted by the model's R counts as handled, with no grid, zero
 * offsets, resolution 1 and nothing to release in M.
 */
namespace A
{
	using DHC = HDC;
	
	internal class XWS : HGS
	{
		public virtual bool V()
		{
			return true;
		}
		
		
		private KGS model;
		
		
		/// <summary>
		/// Must run before D and J, which read the stored model.
		/// </summary>
		public virtual void F(KGS S)
		{
			DHC.T(this, "Point Node Model !");
			model = S;
		}
		
		public virtual bool D(KSE S)
		{
			return model.R(S);
		}
		
		public virtual int H(KSE S)
		{
			return 0;
		}
		
		public virtual int U(KSE S)
		{
			return 0;
		}
		
		public virtual bool J(KSE S)
		{
			return model.R(S);
		}
		
		public virtual double I()
		{
			return 1;
		}
		
		public virtual int Z()
		{
			return 1;
		}
		
		public virtual bool Q()
		{
			return true;
		}
		
		public virtual int O(KSE S)
		{
			return 0;
		}
		
		public virtual int G(KSE S)
		{
			return 0;
		}
		
		public virtual void M()
		{
		}
	}
}
