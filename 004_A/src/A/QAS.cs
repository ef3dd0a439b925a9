using System;
namespace A
{
	/// <summary>
	/// <p>
	/// This layout stage decelerates the movement of the nodes
	/// during layout calculation by damping the values of the nodes
	/// with a cool down factor.
	/// </p>
	/// </summary>
	/// <seealso cref="XVS"/>
	/// <seealso cref="JAS"/>
	/// <seealso cref="HAS"/>
	/// <seealso cref="BIS"/>
	internal class QAS : XVS
	{
		public static readonly Object ams = "CoolDownCalculator.DP_KEY_COOL_DOWN_FACTOR";


		private double coolDownFactor;

		/// construct CoolDownCalculator with cool_down_factor initialized to factor
		public QAS(double factor)
		{
			coolDownFactor = factor;
		}

		/// <summary>
		/// Registers three hooks on the algorithm: IAS builds the per-node damping map, ZAS applies
		/// it, and AAS disposes it.
		/// </summary>
		public override void K(ZIS s)
		{
			base.K(s);
			s.P(new IAS(this));
			s.L(new ZAS());
			s.I(new AAS());
		}

		/// <returns> the cooldown factor of this object.
		/// </returns>
		public virtual double S()
		{
			return coolDownFactor;
		}

		/// <param name="f"> sets the cooldown factor of this object.
		/// </param>
		public virtual void S(double f)
		{
			coolDownFactor = f;
		}

		// disposing the cool down map
		private sealed class AAS : YNS
		{

			public void CE(VAS vs, JIS dp)
			{
				FZE n = dp.KE();
				// dispose the node map
				OBE dm = n.RE(ams);
				// The map exists only if IAS ran with a nonzero factor, so a null result here is
				// normal.
				if (dm != null)
				{
					n.EC((IEE) dm);
				}
			}
		}

		// initializing
		internal class IAS : YNS
		{
			private readonly QAS outer;
			private double baseFactor = 0.1;

			internal IAS(QAS outer)
			{
				this.outer = outer;
			}

			public virtual void CE(VAS vs, JIS dp)
			{
				// A factor of zero disables damping: no map is created, and ZAS and AAS then find
				// nothing under the key.
				if (this.outer.coolDownFactor == 0.0)
				{
					return;
				}
				FZE cdm = dp.KE();
				IEE cdmap = cdm.XS();
				// The map is stored under the key ams so that ZAS and AAS can find it later
				// through the same graph.
				cdm.LC(ams, cdmap);

				//create damping map ...
				VSE[] components = PEE.S((zaldaNia.jalsaTro.Algorithms.Graph) cdm);
				for (int i = 0;i < components.Length;++i)
				{
					VSE component = components[i];
					for (REE inCur = component.OS();inCur.O;inCur.G())
					{
						KSE opp = inCur.RE;
						// Every node in a component gets the same factor, derived from that
						// component's size.
						cdmap.O(opp, this.S(component.Count));
					}
				}
			}

			internal virtual double S(int nodeCount)
			{
				// Example: with baseFactor 0.1 and 4 nodes the factor is 0.025; if coolDownFactor
				// is 0.05 it is raised to 0.05. Components with more than 32 nodes always get
				// coolDownFactor.
				double factor = this.baseFactor / nodeCount;
				if (factor < this.outer.coolDownFactor)
				{
					factor = this.outer.coolDownFactor;
				}
				else if (nodeCount > 32)
				{
					factor = this.outer.coolDownFactor;
				}
				// Writes to standard output on every call, which is once per node per component.
				System.Console.Out.WriteLine("returning factor " + factor);
				return factor;
			}
		}

		// use damping factors to do adjustment on calculated forces
		internal class ZAS : YNS
		{

			public virtual void CE(VAS vs, JIS dp)
			{
				FZE n = dp.KE();
				OBE cdm = n.RE(ams);
				if (cdm != null)
				{
					// use cool down map
					for (REE ee = n.IS();ee.O;ee.G())
					{
						KSE v = ee.RE;
						JIS.DIS d = dp.P(v);
						double vd = d.VE();
						double cd = cdm.D(v);
						// Scales the node value by (1 - cd); with cd = 0.05 a value of 0.8 becomes
						// 0.76. A cd above 1 would make the value negative.
						d.R(vd * (1.0d - cd));
					}
				}
			}
		}
	}
}
