namespace A
{
	internal class HVS : TVS
	{
		internal RQE S;

		public HVS(int kind, RQE parameter) : base(kind)
		{
			T = 0;
			S = parameter;
		}

		/// <summary>
		/// When S() holds, only the stored position is kept as one candidate; otherwise all
		/// candidates of the label model are offered.
		/// </summary>
		public override void F(FZE graph)
		{
			QQE model = this.S.V;
			object modelParameter = this.S.F;
			KSE label = graph.UC(this.S);

			if (model == null)
			{
				HDC.T("Label Model null !");
				return;
			}
			if (this.S())
			{
				// A null model parameter falls back to the model's default parameter.
				if (modelParameter == null)
				{
					modelParameter = model.V;
				}
				LY size = this.S.K.DE;
				akt = new MBE();
				akt.M(new NJE(model.I(size, graph.JC(label), modelParameter), modelParameter, this.S, false));
				return;
			}
			akt = model.Z(this.S, graph.JC(label));
		}

		public override void V()
		{
			S.F = S.V.V;
		}

		public override string ToString()
		{
			return S.ToString();
		}
	}
}
