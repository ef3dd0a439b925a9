/*
 * Graph node wrapping a label that builds its candidate list akt from the label's model. When P()
 * holds it gets one candidate at the current anchor, otherwise the model's full set.
 */
namespace A
{
	internal class GND:UZD
	{
		internal UBA Label;
		public GND(int dataModelNodeType, UBA dataModelConstraint):base(dataModelNodeType)
		{
			Z = 0;
			
			this.Label = dataModelConstraint;
		}
		
		/// <summary>
		/// A null model logs and returns, leaving akt unchanged; without a stored state, the
		/// model's default Q is used.
		/// </summary>
		public override void G(PBA gfContext)
		{
			NOA ecData = this.Label.Q;
			object previousState = this.Label.G;
			IH path = gfContext.HR(this.Label);
			if (this.P())
			{
				if (ecData == null)
				{
					OQR.Z("Label Model null !");
					return ;
				}
				else if (previousState == null)
				{
					previousState = ecData.Q;
				}
				
				XM p = this.Label.O.LA;
				akt = new NK();
				akt.L(new KQA(ecData.J(p, gfContext.TR(path), previousState), previousState, this.Label, false));
			}
			else
			{
				if (ecData == null)
				{
					OQR.Z("Label Model null !");
					return ;
				}
				akt = ecData.M(this.Label, gfContext.TR(path));
			}
		}
		
		/// <summary>
		/// Resets the label's stored state to its model's default.
		/// </summary>
		public override void Q()
		{
			Label.G = Label.Q.Q;
		}
		
		public override System.String ToString()
		{
			return Label.ToString();
		}
	}
}
