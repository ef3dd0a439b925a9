/*
 * Holds a model, user data, an owner node and an MP box. The first constructor builds a new MP
 * from the OP, the second keeps the MP it is given, and W reads Z from that box.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class VGR:IGR
	{
		private GGR model;
		private System.Object userData;
		private VAR owner;
		private MP box;
		public VGR(GGR R, System.Object L, OP S, VAR U)
		{
			this.model = R;
			this.userData = L;
			this.owner = U;
			this.box = new MP(S);
		}
		public VGR(GGR R, System.Object L, MP S, VAR U)
		{
			this.model = R;
			this.userData = L;
			this.box = S;
			this.owner = U;
		}
		public virtual OP W
		{
			get
			{
				return box.Z;
			}
		}
		public virtual MP M
		{
			get
			{
				return box;
			}
		}
		public virtual GGR V
		{
			get
			{
				return model;
			}
		}
		public virtual System.Object I
		{
			get
			{
				return userData;
			}
			set
			{
				userData = value;
			}
		}
		public virtual VAR J
		{
			get
			{
				return owner;
			}
		}
	}
}
