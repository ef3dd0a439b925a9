/*
 * Holds per-edge routing state: source-side and target-side flags, object collections and point
 * lists, each chosen by a bool argument, plus a node, a mark, an index and a list of line
 * segments. Each getter returns what the matching setter stored, and null or false before that.
 * Segments can be appended one at a time, replaced from a cursor, or set as a whole list.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

// ReSharper disable once CheckNamespace
internal class EdgeRouteInfo
{
	/// <summary>
	/// Pairs a port candidate with the RoutingPatch it belongs to.
	/// </summary>
	internal class PortBinding
	{
		public RoutingPatch owner;

		public zaldaNia.Layout.PortCandidate portCandidate;

		public PortBinding(RoutingPatch owner, zaldaNia.Layout.PortCandidate portCandidate)
		{
			this.owner = owner;
			this.portCandidate = portCandidate;
		}
	}

	private bool sourceSecondaryFlag;

	private bool targetSecondaryFlag;

	private ICollection<object> sourceObjects;

	private ICollection<object> targetObjects;

	private bool sourcePrimaryFlag;

	private bool targetPrimaryFlag;

	private YList sourcePoints;

	private YList targetPoints;

	private zaldaNia.Algorithms.Node node;

	private YList segments;

	private bool marked;

	private zaldaNia.Algorithms.Edge edge;

	private bool sourceSideFlag;

	private bool targetSideFlag;

	internal int Index;

	public EdgeRouteInfo(zaldaNia.Algorithms.Edge edge)
	{
		this.edge = edge;
	}

	public virtual zaldaNia.Algorithms.Edge Edge
	{
		get { return edge; }
	}

	public virtual bool GetSideFlag(bool source)
	{
		if (source)
		{
			return sourceSideFlag;
		}
		return targetSideFlag;
	}

	/// <summary>
	/// Takes the value first and the side second, unlike SetSecondaryFlag and SetPrimaryFlag, which
	/// take the side first.
	/// </summary>
	public virtual void SetSideFlag(bool value, bool source)
	{
		if (source)
		{
			sourceSideFlag = value;
			return;
		}
		targetSideFlag = value;
	}

	public virtual bool GetSecondaryFlag(bool source)
	{
		if (!source)
		{
			return targetSecondaryFlag;
		}
		return sourceSecondaryFlag;
	}

	public virtual ICollection<object> GetObjects(bool source)
	{
		if (!source)
		{
			return targetObjects;
		}
		return sourceObjects;
	}

	public virtual bool GetPrimaryFlag(bool source)
	{
		if (!source)
		{
			return targetPrimaryFlag;
		}
		return sourcePrimaryFlag;
	}

	public virtual YList GetPoints(bool source)
	{
		if (!source)
		{
			return targetPoints;
		}
		return sourcePoints;
	}

	public virtual zaldaNia.Algorithms.Node Node
	{
		get { return node; }
		set { node = value; }
	}

	/// <summary>
	/// Null until a segment list exists through AddSegment, ReplaceSegments or the Segments setter.
	/// Each read returns a fresh cursor from the list.
	/// </summary>
	public virtual ICursor SegmentCursor
	{
		get
		{
			if (segments != null)
			{
				return segments.Cursor();
			}

			return null;
		}
	}

	public virtual bool IsMarked
	{
		get { return marked; }
		set { marked = value; }
	}

	public virtual void SetObjects(bool source, ICollection<object> objects)
	{
		if (source)
		{
			sourceObjects = objects;
		}
		else
		{
			targetObjects = objects;
		}
	}

	public virtual void SetSecondaryFlag(bool source, bool value)
	{
		if (source)
		{
			sourceSecondaryFlag = value;
			return;
		}
		targetSecondaryFlag = value;
	}

	public virtual void SetPrimaryFlag(bool source, bool value)
	{
		if (source)
		{
			sourcePrimaryFlag = value;
			return;
		}
		targetPrimaryFlag = value;
	}

	public virtual void SetPoints(bool source, YList points)
	{
		if (source)
		{
			sourcePoints = points;
			return;
		}
		targetPoints = points;
	}

	public virtual void AddSegment(LineSegment segment)
	{
		if (segments == null)
		{
			segments = new YList();
		}
		segments.Add(segment);
	}

	/// <summary>
	/// Overwrites the Info of the first cell for the source side, or of the last cell for the
	/// target side, without changing the list length. Does nothing when no list was ever created.
	/// </summary>
	public virtual void SetEndSegmentInfo(bool source, LineSegment segment)
	{
		if (segments == null)
		{
			return;
		}

		(source ? segments.FirstCell : segments.LastCell).Info = segment;
	}

	/// <summary>
	/// Stores the given list reference itself, so later AddSegment calls append to the caller's
	/// list.
	/// </summary>
	public virtual YList Segments
	{
		set { segments = value; }
	}

	/// <summary>
	/// Reuses the existing list after clearing it. The cursor is rewound with ToFirst, so its
	/// earlier position does not matter, and each element must be a LineSegment.
	/// </summary>
	public virtual void ReplaceSegments(ILineSegmentCursor cursor)
	{
		if (segments == null)
		{
			segments = new YList();
		}
		else
		{
			segments.Clear();
		}

		cursor.ToFirst();
		while (cursor.Ok)
		{
			segments.Add((LineSegment)cursor.Current);
			cursor.Next();
		}
	}
}
