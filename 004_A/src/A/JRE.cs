/*
 * Holds layout settings: numbers and flags with fixed defaults, and a JAE object whose V field is
 * driven by O. The constructor builds that object from XRE.L and then sets O to false.
 */
namespace A {
	public class JRE
	{
		private JAE settings;

		private bool hValue = false;


		private bool uValue = false;


		private double zValue = 10;

		
		private double qValue = 15;


		private double mValue = 20;


		private double wValue = 20;

		private double jValue = .3;

		private double dValue = 10;

		public JRE()
		{
			settings = new JAE(XRE.L);
			O = false;
		}

        public virtual double Z {get { return zValue; }set { zValue = value; }}
		
        public virtual double Q {get { return qValue; }set { qValue = value; }}
		
        public virtual double M {get { return mValue; }set { mValue = value; }}
		
        public virtual double D {get { return dValue; }set { dValue = value; }}
		
        public virtual double J {get { return jValue; }set { jValue = value; }}
		
        public virtual bool H {get { return hValue; }set { hValue = value; }}
		
        public virtual bool U {get { return uValue; }set { uValue = value; }}
		
		public virtual bool O
		{
			get
			{
				return settings.V == XRE.S;
			}
			set
			{
				settings.V = value?XRE.S:XRE.I;
				settings.K = XRE.S;
				settings.F = XRE.S;
				settings.I = XRE.S;
				settings.Z = XRE.S;
			}
		}
		
        public virtual JAE G {get { return settings; }set { settings = value; }}
		
        public virtual double W {get { return wValue; }set { wValue = value; }}
	}
}
