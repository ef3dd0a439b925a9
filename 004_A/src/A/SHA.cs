namespace A
{
	/// <summary> Layouter for the Kandinsky drawing algorithm.
	/// 
	/// The planarization, orthogonalization and compaction steps are chosen by
	/// the strategy settings of this layouter and run one after the other.
	/// </summary>
	internal class SHA:SB
	{
		public virtual int O()
		{
			// Grid size, 25 by default, is handed both to the builder and to the compactor.
			return gridSize;
		}
		public virtual void  L(int value)
		{
			gridSize = value;
		}
		public virtual short M()
		{
			return bgd;
		}
		public virtual void  R(short value)
		{
			bgd = value;
		}
		public virtual short W()
		{
			return bge;
		}
		public virtual void  L(short value)
		{
			bge = value;
		}
		public virtual short I()
		{
			return bgf;
		}
		public virtual void  S(short value)
		{
			bgf = value;
		}
		public virtual short U()
		{
			return bgg;
		}
		public virtual void  U(short value)
		{
			bgg = value;
		}
		public virtual int R()
		{
			return bendLimit;
		}
		public virtual void  R(int value)
		{
			bendLimit = value;
		}
		public virtual void  R(bool value)
		{
			compactorOption = value;
		}
		public virtual UEA J()
		{
			return result;
		}
		protected short bgd;
		protected short bge;
		protected short bgf;
		protected short bgg;
		private int bendLimit = 3;
		private int gridSize = 25;
		
		/// <summary> Creates an instance of this class.</summary>
		public SHA()
		{
			result = null;
			// Runs the base-class setup; the strategy shorts stay 0 unless set, which selects
			// planarizer case 0 and orthogonalizer case 0.
			RJ();
		}
		
		/// <summary> Overwrites super's method; every graph is accepted.</summary>
		/// <param name="graph">The graph to check.
		/// </param>
		/// <returns> Returns always <code>true</code>
		/// </returns>
		public override bool SV(JCR graph)
		{
			return true;
		}
		
		/// <summary> Overwrites super's method for using this specific layout options.</summary>
		/// <param name="graph">The graph that should be laid out.
		/// </param>
		public override void  UV(JCR graph)
		{
			// plan -> ortho -> compact
			
			FEA builder = new FEA();
			builder.R(gridSize);
			
			// The strategy codes are read when the layout runs, so setters called before this take
			// effect on the next run.
			YQA planarizer = S();
			SQA orthogonalizer = this.L();
			RQA compactor = T();
			compactor.L(compactorOption);
			compactor.F(O());
			// Only the second and fourth strategy shorts reach the compactor; the first and third
			// are used only to choose orthogonalizer and planarizer.
			compactor.R(bge);
			compactor.L(bgg);
			compactor.R(bendLimit);
			
			// Steps are added in run order: planarize, then orthogonalize, then compact.
			builder.R(planarizer);
			builder.R(orthogonalizer);
			builder.R((XQA) compactor);
			builder.AJ(graph);
			
			// The result stays null until a layout has run.
			result = builder.K();
			return ;
		}
		
		/// <summary> Returns the planarizer.</summary>
		protected virtual YQA S()
		{
			switch (I())
			{
				
				
				case 2:
					
					RAL planarizer = new RAL();
					planarizer.L(true);
					planarizer.U(false);
					planarizer.S(true);
					// Cases 2 and 0 differ only in the U flag; both set L to -1, which cases 3 and
					// 1 leave at its default.
					planarizer.L(- 1);
					return planarizer;
				
				case 0:
					
					RAL planarizer1 = new RAL();
					planarizer1.L(true);
					planarizer1.U(true);
					planarizer1.S(true);
					planarizer1.L(- 1);
					return planarizer1;
				
				case 3:
					
					RAL planarizer2 = new RAL();
					planarizer2.L(true);
					planarizer2.U(false);
					planarizer2.S(false);
					return planarizer2;
				
				case 4:
					
					MAL planarizer3 = new MAL();
					return planarizer3;
				
				case 1:
					
					RAL planarizer4 = new RAL();
					planarizer4.L(true);
					planarizer4.U(true);
					planarizer4.S(false);
					return planarizer4;
				}
			
			// Any code outside 0 to 4 yields no planarizer and passes null to the builder.
			return null;
		}
		
		/// <summary> Returns the orthogonalizer.</summary>
		protected virtual SQA L()
		{
			switch (M())
			{
				
				
				case 1:
					
					UQA orthogonalizer = new UQA();
					orthogonalizer.R(new ZEA());
					return orthogonalizer;
				
				case 0:
					
					UQA orthogonalizer2 = new UQA();
					orthogonalizer2.R(new SNA());
					return orthogonalizer2;
				}
			
			// Any code other than 0 or 1 yields no orthogonalizer.
			return null;
		}
		
		/// <summary> Returns the compactor.</summary>
		protected virtual RQA T()
		{
			return new RQA();
		}
		private UEA result;
		private bool compactorOption;
	}
}
