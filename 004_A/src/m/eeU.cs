/*
 * Stage holding five eez parameters, each pairing an eWL component with a range, a mode and a
 * starting value; an registers all five with the owning eeN. The remaining members read and write
 * those values and modes, two integer settings reached through casts of the H and v components,
 * and f, which maps one level number to a preset for bqm and those two integers.
 */
namespace m
{
	internal class eeU:eWa
	{
		
        internal eez H;

        internal eez v;

        internal eez W;

        internal eez l;

        internal eez bqm;

		/// <summary>
		/// Ranges and starting values: H and v run from 0 to 50 starting at 1, W from 0 to 200 at
		/// 0.3, bqm from 0 to 10000 at 0, and l from 0 to 1 at 0.01. H, v, W and bqm get their
		/// components from overridable factories; l's eTR is fixed.
		/// </summary>
		public eeU()
		{
            H = new eez(RS(), eez.Y, (double) 0, (double) 50);
            H.a(eez.B);
            H.b(1);
            v = new eez(Rz(), eez.Y, (double) 0, (double) 50);
            v.a(eez.B);
            v.b(1);
            W = new eez(Y(), eez.Y, (double) 0, (double) 200);
            W.a(eez.H);
            W.b(0.3);
            bqm = new eez(r(), eez.Y, (double) 0, (double) 10000);
            bqm.a(eez.B);
            bqm.b((double) 0);
            l = new eez(new eTR(), eez.Y, (double) 0, (double) 1);
            l.a(eez.L);
            l.b(0.01);
		}
		
		internal virtual eTB.RGA Y()
		{
			return new eTB.RGA();
		}

		internal virtual eWL RS()
		{
			return new eTC();
		}
		
		internal virtual eWL Rz()
		{
			return new eTs();
		}

        internal virtual eWL r()
        {
            return new eTa();
        }

		/// <summary>
		/// Registers the parameters after the base registration, in the order H, v, l, W, bqm.
		/// </summary>
		public override void an(eeN algorithm)
		{
			base.an(algorithm);
			algorithm.a((eWL) H);
			algorithm.a((eWL) v);
			algorithm.a((eWL) l);
			algorithm.a((eWL) W);
			algorithm.a((eWL) bqm);
		}
		
		/// <summary>
		/// Value of v; the next three members set it and read or set its mode.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		virtual public double k()
		{
			return v.e();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public void b(double value)
		{
			v.b(value);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
        virtual public eez.RFY c()
        {
            return v.c();
        }

		[System.Runtime.CompilerServices.SpecialName]
        virtual public void d(eez.RFY mode)
        {
            v.a(mode);
        }
		
		/// <summary>
		/// Value of H; the following members set it and read or set its mode.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		virtual public double d()
		{
			return H.e();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public void e(double value)
		{
			H.b(value);
		}
		
        [System.Runtime.CompilerServices.SpecialName]
        virtual public eez.RFY h()
        {
            return H.c();
        }

        [System.Runtime.CompilerServices.SpecialName]
        virtual public void a(eez.RFY mode)
        {
            H.a(mode);
        }
		
		/// <summary>
		/// Value of l, with its setter and mode pair following.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		virtual public double a()
		{
			return l.e();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public void c(double value)
		{
			l.b(value);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public eez.RFY e()
		{
			return l.c();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public void b(eez.RFY mode)
		{
			l.a(mode);
		}
		
		/// <summary>
		/// Value of W; its setter is d(double), and its mode is read by j and set by c(eez.RFY).
		/// </summary>
		virtual public double G()
		{
			return W.e();
		}
		
		/// <summary>
		/// Value of bqm; f writes it through a(double).
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
        virtual public double b()
        {
            return bqm.e();
        }

        [System.Runtime.CompilerServices.SpecialName]
        virtual public void a(double value)
        {
            bqm.b(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        virtual public void d(double value)
        {
            W.b(value);
        }
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public eez.RFY j()
		{
			return W.c();
		}
		
		virtual public void c(eez.RFY mode)
		{
			W.a(mode);
		}
		
		/// <summary>
		/// The cast assumes v still holds an eTs; if Rz is overridden to return another type, this
		/// and cu throw InvalidCastException.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		virtual public int ct()
		{
			return ((eTs) v.d()).a();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public void cu(int value)
		{
			((eTs) v.d()).a(value);
		}
		
        /// <summary>
        /// The cast assumes H still holds an eTC from RS; otherwise this and cw throw
        /// InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        virtual public int cv()
        {
            return ((eTC) H.d()).a();
        }

        [System.Runtime.CompilerServices.SpecialName]
		virtual public void cw(int value)
		{
			((eTC) H.d()).a(value);
		}
		
		/// <summary>
		/// Presets as (bqm, H integer, v integer): 0 gives (0, 1, 1); below 0.2 (0, 2, 1); below
		/// 0.5 (0, 2, 2); below 0.6 (0, 3, 2); below 0.7 (0, 3, 3). bqm then rises to 0.1, 0.3 and
		/// 0.6 at the 0.7, 0.8 and 0.9 steps, and 1 or more gives 2, so 0.75 yields (0.1, 3, 3).
		/// Negative values take the below-0.2 branch, and NaN fails every comparison and gets the
		/// last preset.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		virtual public void f(double value)
		{
			if (value == 0)
			{
				a((double) 0);
				cw(1);
				cu(1);
			}
			else
			{
				if (value < 0.2)
				{
					a((double) 0);
					cw(2);
					cu(1);
				}
				else
				{
					if (value < 0.4)
					{
						a((double) 0);
						cw(2);
						cu(2);
					}
					else
					{
						// The 0.4 to 0.5 band repeats the 0.2 to 0.4 preset.
						if (value < 0.5)
						{
							a((double) 0);
							cw(2);
							cu(2);
						}
						else
						{
							if (value < 0.6)
							{
								a((double) 0);
								cw(3);
								cu(2);
							}
							else
							{
								if (value < 0.7)
								{
									a((double) 0);
									cw(3);
									cu(3);
								}
								else
								{
									if (value < 0.8)
									{
										a(0.1);
										cw(3);
										cu(3);
									}
									else
									{
										if (value < 0.9)
										{
											a(0.3);
											cw(3);
											cu(3);
										}
										else
										{
											if (value < (double) 1)
											{
												a(0.6);
												cw(3);
												cu(3);
											}
											else
											{
												a((double) 2);
												cw(3);
												cu(3);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
    }
}
