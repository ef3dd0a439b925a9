/*
 * Holds one edge's grouping settings: a kind, a side code for each end, an orientation flag and a
 * priority. All are fixed in the constructor and only read afterwards. The two static keys let a
 * graph carry one instance per edge for its source end and another for its target end. The boolean
 * checks compare the stored codes against literal values that equal the constants declared here.
 */
using zaldaNia.Algorithms;
#pragma warning disable 809


	internal class EdgeGroupInfo
	{

	    public const bool DefaultRouting = true;

	    public const bool DisabledRouting = false;

	    public const short PortNone = 0;

	    public const short PortStart = 1;

	    /// <summary>
	    /// PortMiddle shares the value 1 with PortStart, so a stored side code cannot tell the two
	    /// apart.
	    /// </summary>
	    public const short PortMiddle = 1;

	    public const short PortEnd = 2;

	    public const short ModeSingle = 1;

	    public const short ModeDouble = 2;

	    public const short KindFree = 0;

	    public const short KindFixed = 1;

	    private short sourceKind;

	    private short sourceSide;

	    private short targetSide;

	    private short priority;

	    private bool oriented;

	    public static readonly EdgeDpKey<EdgeGroupInfo> SourceGroupDpKey = new EdgeDpKey<EdgeGroupInfo>(typeof (EdgeGroupInfo), "SourceGroupDpKey");

	    public static readonly EdgeDpKey<EdgeGroupInfo> TargetGroupDpKey = new EdgeDpKey<EdgeGroupInfo>(typeof (EdgeGroupInfo), "TargetGroupDpKey");

        public EdgeGroupInfo(short kind, short source, short target, bool isOriented, short groupPriority)
		{
			sourceKind = kind;
			sourceSide = source;
			targetSide = target;
			oriented = isOriented;
			priority = groupPriority;
		}

		public virtual short SourceGroupKind
		{
			get
			{
				return sourceKind;
			}
		}

		public virtual short SourceSide
		{
			get
			{
				return sourceSide;
			}
		}

		public virtual short TargetSide
		{
			get
			{
				return targetSide;
			}
		}

		public virtual bool IsOriented
		{
			get
			{
				return oriented;
			}
		}

		public virtual short Priority
		{
			get
			{
				return priority;
			}
		}

		/// <summary>
		/// Compares against the literal 2, which is PortEnd's value, so side codes 0 and 1 both
		/// count as free.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool IsSourceSideFree()
		{
			return sourceSide != 2;
		}

		public virtual bool IsSourceFixed()
		{
			// Compares against 1, the value of KindFixed; KindFree and any other code return
			// false.
			return sourceKind == 1;
		}

		public virtual bool IsTargetSideEnd
		{
			get
			{
				return targetSide == 2;
			}
		}
	}
