using A;

namespace A
{
	/// <summary>
	/// Superclass to group the similar tasks which
	/// use a <see cref="WCP"/>.
	/// </summary>
	public class SXP:HG
	{
		/// <summary> Stores the value of all the parameters used in this task. </summary>
		private WCP algorithmParams;
		
		/// <summary>
		/// Constructor that sets <see cref="IXJ"/> to a new <see cref="XZP"/>.
		/// </summary>
		public SXP():this((UR) new XZP())
		{
		}
		
		/// <param name="basicTask">the value of the task.
		/// </param>
		public SXP(UR basicTask)
		{
			// The parameters object must exist before IXJ is set, because the IXJ setter stores
			// the task inside algorithmParams.
			algorithmParams = new WCP();
			this.IXJ = basicTask;
		}
		
		/// <param name="data">the data to test
		/// </param>
		/// <returns>
		/// true if the data are valid.</returns>
		public override bool HU(IXJ data)
		{
			if (data != null)
			{
				UR task = ZS;
				// A null basic task does not reject the data; only a non-null one that refuses it
				// does.
				if (task == null || task.HU(data))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <param name="algorithm">the algorithm to initialize
		/// </param>
		public override void PU(IXJ algorithm)
		{
			// The basic task configures the algorithm first, so the parameters applied after it
			// take precedence over its settings.
			UR a = ZS;
			if (a != null)
			{
				a.PU(algorithm);
			}
			algorithmParams.PU(algorithm);
		}
		
		/// <summary> Gets or sets the algorithm parameters.
		/// </summary>
		public virtual ACP JK
		{
			get
			{
				return algorithmParams.JK;
			}
			set
			{
				algorithmParams.JK = value;
			}
			
		}
		
		/// <summary> Gets or sets the basic task of this task.
		/// </summary>
		public virtual UR IXJ
		{
			get
			{
				// The basic task is held by algorithmParams, not by a field of this class.
				return algorithmParams.ZS;
			}
			set
			{
				algorithmParams.ZS = value;
			}
			
		}

	}
}
