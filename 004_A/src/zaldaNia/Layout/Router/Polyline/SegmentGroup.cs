using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
	/// <summary>
	/// 	<para>
	/// Container storing segments that either overlap or need to be aligned.
	/// </para>
	/// </summary>
	/// <seealso cref="P:zaldaNia.Layout.Router.Polyline.SegmentGroup.CommonLocationRange">common location range of the segments</seealso>
	/// <seealso cref="P:zaldaNia.Layout.Router.Polyline.SegmentGroup.SegmentInfos">collection of <see cref="T:zaldaNia.Layout.Router.Polyline.SegmentInfo"/> instances in the group</seealso>
	public class SegmentGroup
	{
	    private IList<object> segmentInfos;
	    private Interval commonLocationRange;
	    private SegmentInfo commonSegmentInfo;
	    private int hashCode;

	    /// <summary>
	    /// Initializes this instance.
	    /// </summary>
	    /// <param name="commonLocationRange">the common location range of the specified segment infos</param>
	    /// <param name="segmentInfos">the segment infos of this group</param>
	    public SegmentGroup(Interval commonLocationRange, IList<object> segmentInfos)
	    {
	        this.commonLocationRange = commonLocationRange;
	        this.segmentInfos = segmentInfos;
	    }

    
	    /// <summary>
	    /// Returns the common location range of the <see cref="P:zaldaNia.Layout.Router.Polyline.SegmentGroup.SegmentInfos"/> stored.
	    /// </summary>
	    public virtual Interval CommonLocationRange
	    {
	        get { return commonLocationRange; }
	    }


	    /// <summary>
	    /// Sets the common location range
	    /// </summary>
	    internal virtual void SetCommonLocationRange(Interval commonLocationRange)
	    {
	        this.commonLocationRange = commonLocationRange;
	    }


	    /// <summary>
	    /// Gets the collection of <see cref="T:zaldaNia.Layout.Router.Polyline.SegmentInfo"/> instances stored in this group.
	    /// </summary>
	    public virtual IList<object> SegmentInfos
	    {
	        get { return segmentInfos; }
	    }

    
	    /// <summary>
	    /// Returns the common segment info of all segment infos.
	    /// </summary>
	    public virtual SegmentInfo CommonSegmentInfo
	    {
	        get { return commonSegmentInfo; }
	    }

	    /// <summary>
	    /// Computes the common segment info for this group and sets the segment group for it.
		/// </summary>
	    internal virtual void InitializeCommonSegmentInfo()
	    {
	        // Assumes a non-empty list. The first segment supplies the index, direction and
	        // default alignment for the common info.
	        SegmentInfo si0 = (SegmentInfo) segmentInfos[0];
	        int segmentIndex = si0.SegmentIndex;
	        Direction direction = si0.Direction;
            sbyte alignmentBehavior = (sbyte) si0.PreferredAlignment;

            bool commonAlignmentBehavior = true;

            double minExtensionMin = double.MaxValue;
            double minExtensionMax = double.MinValue;
            double maxExtensionMin = double.MaxValue; 
            double maxExtensionMax = double.MinValue;
            bool hasConnectedStart = false;

	        IEnumerator<object> segmentInfoIt = segmentInfos.GetEnumerator();
            while (segmentInfoIt.MoveNext())
            {
                SegmentInfo si = (SegmentInfo) segmentInfoIt.Current;

                hasConnectedStart |= si.ContainsStrongPortConstraint;

                commonAlignmentBehavior = commonAlignmentBehavior && alignmentBehavior == (sbyte) si.PreferredAlignment;

                Interval minExtension = si.MinExtension;
                // Segments without a minimum extension are skipped. If none has one, or the bounds
                // collapse, the common minimum extension is null.
                if (minExtension != null && minExtensionMin > minExtension.Min)
                {
                    minExtensionMin = minExtension.Min;
                }
                if (minExtension != null && minExtensionMax < minExtension.Max)
                {
                    minExtensionMax = minExtension.Max;
                }
	            Interval maxExtension = si.MaxExtension;
				// Every segment must have a maximum extension. The common one is the union of
				// their spans, for example [2,5] and [4,9] give [2,9].
				if (maxExtensionMin > maxExtension.Min)
                {
                    maxExtensionMin = maxExtension.Min;
                }
                if (maxExtensionMax < maxExtension.Max)
                {
                    maxExtensionMax = maxExtension.Max;
                }
            }

            commonSegmentInfo = new SegmentInfo(null, segmentIndex, direction, commonLocationRange,
                minExtensionMin < minExtensionMax ? new Interval(minExtensionMin, minExtensionMax) : null, new Interval(maxExtensionMin, maxExtensionMax), ListUtilities.EmptyList);
            commonSegmentInfo.SegmentGroup = this;
            commonSegmentInfo.ContainsStrongPortConstraint = hasConnectedStart;
            // Alignment is copied only when all segments agree; otherwise the common info keeps
            // its default.
            if (commonAlignmentBehavior)
            {
                commonSegmentInfo.PreferredAlignment = (Alignment)alignmentBehavior;
            }
            // The hash is fixed once here and stays 0 until this method has run.
            hashCode = base.GetHashCode();
	    }

	    public override int GetHashCode()
	    {
            return hashCode;
	    }
	}
}
