using System;
using zaldaNia.jalsaTro.Algorithms;

namespace B 
{
	/// <summary>
	/// Decides when the aggregation of a graph is finished and reports its progress.
	/// </summary>
	/// <remarks>
	/// Aggregation stops when the time limit has been exceeded, the cluster size limit has been reached
	/// or the attraction and repulsion thresholds are no longer met.
	/// </remarks>
	internal class DDt:DMj
	{
		/// <summary>
		/// The attraction threshold.
		/// </summary>
		protected double fLocalAttraction;

		/// <summary>
		/// The repulsion threshold.
		/// </summary>
		protected double fLocalRepulsion;

		/// <summary>
		/// The maximum cluster size.
		/// </summary>
		protected int fMaximumClusterSize=Int32.MaxValue; //infinity

		/// <summary>
		/// The maximum duration in milliseconds.
		/// </summary>
		protected long fMaximumDuration=Int64.MaxValue; //infinity


		/// <summary>
		/// Creates a new instance using default values.
		/// </summary>
		public DDt():this(0.05,0.03)
		{
		}

		/// <summary>
		/// Creates a new instance using the values specified as arguments.
		/// </summary>
		/// <param name="fLocalAttraction">The initial attraction threshold.</param>
		/// <param name="fLocalRepulsion">The initial repulsion threshold.</param>
		public DDt(double fLocalAttraction,double fLocalRepulsion)
		{
			this.fLocalAttraction=fLocalAttraction;
			this.fLocalRepulsion=fLocalRepulsion;
		}

		/// <summary>
		/// Returns the attraction threshold.
		/// </summary>
		public virtual double e()
		{
			return fLocalAttraction;
		}

		/// <summary>
		/// Sets the attraction threshold.
		/// </summary>
		public virtual void c(double pLocalAttraction)
		{
			fLocalAttraction=pLocalAttraction;
		}

		/// <summary>
		/// Returns the repulsion threshold.
		/// </summary>
		public virtual double b()
		{
			return fLocalRepulsion;
		}

		/// <summary>
		/// Sets the repulsion threshold.
		/// </summary>
		public virtual void d(double pLocalRepulsion)
		{
			fLocalRepulsion=pLocalRepulsion;
		}

		/// <summary>
		/// Returns the maximum cluster size.
		/// </summary>
		public virtual int c()
		{
			return fMaximumClusterSize;
		}

		/// <summary>
		/// Sets the maximum cluster size. Zero means unlimited.
		/// </summary>
		public virtual void a(int value)
		{
			if(value==0)
			{
				fMaximumClusterSize=Int32.MaxValue;
			}
			else
			{
				fMaximumClusterSize=value;
			}
		}

		/// <summary>
		/// Returns the maximum duration in milliseconds.
		/// </summary>
		public virtual long d()
		{
			return fMaximumDuration;
		}

		/// <summary>
		/// Sets the maximum duration in milliseconds. Zero means unlimited.
		/// </summary>
		public virtual void a(long value)
		{
			if(value==0)
			{
				//for convenience, 0 means unlimited, too
				fMaximumDuration=Int64.MaxValue;
			}
			else
			{
				fMaximumDuration=value;
			}
		}

		/// <summary>
		/// Returns the progress of the aggregation as a value between 0 and 1.
		/// </summary>
		public virtual double Io(DMM pData)
		{
			if(ID(pData))
			{
				return 1;
			}

			// The attraction progress maps the current value linearly between 1 and the threshold;
			// with threshold 0.05, a value of 0.525 gives 1 - 0.475/0.95 = 0.5.
			double vRange=1-fLocalAttraction;
			double vAttractionProgress=1-(pData.d().dp()-fLocalAttraction)/vRange;
			double vSizeProgress=0;
			// Size and time add to progress only when their limits are finite, because
			// Int32.MaxValue and Int64.MaxValue stand for unlimited.
			if(fMaximumClusterSize > 0&&fMaximumClusterSize < Int32.MaxValue)
			{
				vSizeProgress=(double) pData.c()/(double) fMaximumClusterSize;
			}

			double vProgress=CE.VCO.e(vAttractionProgress,vSizeProgress,'˴','˸');
			double vTimeProgress=0;
			if(fMaximumDuration > 0&&fMaximumDuration < Int64.MaxValue)
			{
				vTimeProgress=(double) ((DDC)(object) pData.Y()).qs()/(double) fMaximumDuration;
			}

			vProgress=CE.VCO.e(vProgress,vTimeProgress,'Ç','Ë');
			if(vProgress < 0)
			{
				vProgress=0;
			}
			if(vProgress > 1)
			{
				// The result stays below 1 while unfinished, so only ID returning true ever yields
				// exactly 1.
				vProgress=0.9999999;
			}
			return vProgress;
		}

		/// <summary>
		/// Tells whether the aggregation is finished.
		/// </summary>
		public virtual bool ID(DMM pData)
		{
			// Graphs with fewer than 2 nodes are always reported as finished.
			if(pData.d().@do().e >= 2)
			{
				if(((DDC)(object) pData.Y()).qs() > fMaximumDuration)
				{
					return true;
				}
				// Reaching the cluster size limit ends aggregation whatever the thresholds are.
				if(pData.c() < fMaximumClusterSize)
				{
					if(pData.d().dp() < fLocalAttraction)
					{
						// Both thresholds must be undercut: attraction below its threshold and
						// repulsion below its threshold.
						return pData.d().df() < fLocalRepulsion;
					}
					return false;
				}
			}
			return true;
		}
	}
}
