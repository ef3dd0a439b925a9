/*
 * Replaces a layout graph's alternative group-bounds and alternative edge-path data providers with
 * wrappers that convert their values into the frame of a given layout orientation and mirror mode,
 * and later puts the saved providers back. InstallOrientedProviders stores the current providers
 * in fields and registers wrappers under the same keys. RestoreProviders re-registers the stored
 * ones, so it belongs after InstallOrientedProviders on the same instance. Both wrappers map every
 * point through TransformPoint.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

internal class OrientationDataProviderSwapper
{
	/// <summary>
	/// Set only when InstallOrientedProviders runs with an orientation other than TopToBottom;
	/// RestoreProviders puts it back under its key.
	/// </summary>
	private IDataProvider originalAlternativeGroupBoundsProvider;
	private IDataProvider originalAlternativeEdgePathProvider;

	internal virtual void InstallOrientedProviders(LayoutGraph graph, LayoutOrientation orientation, MirrorModes mirrorMode)
	{
		// With TopToBottom no wrappers are installed, whatever the mirror mode.
		if (orientation != LayoutOrientation.TopToBottom)
		{
			// Read before AddDataProvider replaces it under the same key, so the wrapper asks the
			// earlier provider for values and not itself.
			this.originalAlternativeGroupBoundsProvider = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
			if (this.originalAlternativeGroupBoundsProvider != null)
			{
				graph.AddDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey, new RotatedRectangleProvider(this.originalAlternativeGroupBoundsProvider, orientation, mirrorMode));
			}
			this.originalAlternativeEdgePathProvider = graph.GetDataProvider(HierarchicLayout.AlternativeEdgePathDpKey);
			if (this.originalAlternativeEdgePathProvider != null)
			{
				graph.AddDataProvider(HierarchicLayout.AlternativeEdgePathDpKey, new RotatedPointPathProvider(this.originalAlternativeEdgePathProvider, orientation, mirrorMode));
			}
		}
	}

	/// <summary>
	/// A key whose stored provider is null is left as it is.
	/// </summary>
	internal virtual void RestoreProviders(LayoutGraph graph)
	{
		if (this.originalAlternativeGroupBoundsProvider != null)
		{
			graph.AddDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey, this.originalAlternativeGroupBoundsProvider);
		}
		if (this.originalAlternativeEdgePathProvider != null)
		{
			graph.AddDataProvider(HierarchicLayout.AlternativeEdgePathDpKey, this.originalAlternativeEdgePathProvider);
		}
	}

	/// <summary>
	/// Maps a point into the given orientation. Without mirroring, LeftToRight sends (3, 5) to (-5,
	/// 3). With mirroring it sends (3, 5) to (5, 3).
	/// </summary>
	internal static YPoint TransformPoint(double x, double y, LayoutOrientation orientation, MirrorModes mirrorMode)
	{
		// The mirrored cases are the plain rotations with one axis flipped. For example,
		// TopToBottom only negates x.
		if (justifiesTopLevelMirroring(orientation, mirrorMode))
		{
			switch (orientation)
			{
				case LayoutOrientation.TopToBottom:
					return new YPoint(-x, y);
				case LayoutOrientation.LeftToRight:
					return new YPoint(y, x);
				case LayoutOrientation.BottomToTop:
					return new YPoint(x, -y);
				case LayoutOrientation.RightToLeft:
					return new YPoint(-y, -x);
			}
			throw new InvalidOperationException("Illegal orientation");
		}
		switch (orientation)
		{
			case LayoutOrientation.TopToBottom:
				return new YPoint(x, y);
			case LayoutOrientation.LeftToRight:
				return new YPoint(-y, x);
			case LayoutOrientation.BottomToTop:
				return new YPoint(-x, -y);
			case LayoutOrientation.RightToLeft:
				return new YPoint(y, -x);
		}
		throw new InvalidOperationException("Illegal orientation");
	}

	private static bool justifiesTopLevelMirroring(LayoutOrientation orientation, MirrorModes mirrorMode)
	{
		return EdgeLabelOrientationSupport.IsOrientationMirrored(orientation, mirrorMode);
	}

	private class RotatedRectangleProvider : DataProviderAdapter
	{
		private readonly IDataProvider originalAlternativeGroupBoundsProvider;
		private readonly LayoutOrientation orientation;
		private readonly MirrorModes mirrorMode;

		internal RotatedRectangleProvider(IDataProvider originalAlternativeGroupBoundsProvider, LayoutOrientation orientation, MirrorModes mirrorMode)
		{
			this.originalAlternativeGroupBoundsProvider = originalAlternativeGroupBoundsProvider;
			this.orientation = orientation;
			this.mirrorMode = mirrorMode;
		}

		/// <summary>
		/// Values that are not a YRectangle come back as null.
		/// </summary>
		public override object Get(object dataHolder)
		{
			if (this.originalAlternativeGroupBoundsProvider.Get(dataHolder) is YRectangle)
			{
				YRectangle bounds = (YRectangle)this.originalAlternativeGroupBoundsProvider.Get(dataHolder);
				return this.transformGroupBounds(bounds);
			}
			return null;
		}

		/// <summary>
		/// Transforms the center and then rebuilds the rectangle around it. For example, (x 0, y 0,
		/// w 10, h 4) with LeftToRight and no mirroring has its center (5, 2) sent to (-2, 5). The
		/// width becomes 4 and the height 10, giving (-4, 0, 4, 10).
		/// </summary>
		private YRectangle transformGroupBounds(YRectangle bounds)
		{
			YPoint center = TransformPoint(bounds.X + bounds.Width * 0.5, bounds.Y + bounds.Height * 0.5, this.orientation, this.mirrorMode);
			double width;
			double height;
			// A quarter turn swaps the sides. BottomToTop is a half turn, so it keeps them.
			if (this.orientation == LayoutOrientation.LeftToRight || this.orientation == LayoutOrientation.RightToLeft)
			{
				width = bounds.Height;
				height = bounds.Width;
			}
			else
			{
				width = bounds.Width;
				height = bounds.Height;
			}
			return new YRectangle(center.X - width * 0.5, center.Y - height * 0.5, width, height);
		}
	}

	private class RotatedPointPathProvider : DataProviderAdapter
	{
		private readonly IDataProvider originalAlternativeEdgePathProvider;
		private readonly LayoutOrientation orientation;
		private readonly MirrorModes mirrorMode;

		internal RotatedPointPathProvider(IDataProvider originalAlternativeEdgePathProvider, LayoutOrientation orientation, MirrorModes mirrorMode)
		{
			this.originalAlternativeEdgePathProvider = originalAlternativeEdgePathProvider;
			this.orientation = orientation;
			this.mirrorMode = mirrorMode;
		}

		/// <summary>
		/// Values that are not a YPointPath come back as null.
		/// </summary>
		public override object Get(object dataHolder)
		{
			if (this.originalAlternativeEdgePathProvider.Get(dataHolder) is YPointPath)
			{
				YPointPath localpath = (YPointPath)this.originalAlternativeEdgePathProvider.Get(dataHolder);
				return this.transform(localpath);
			}
			return null;
		}

		private YPointPath transform(YPointPath localpath)
		{
			// The array is sized by Length(), and the cursor fills it in path order, so the new
			// path has the same count and order of points.
			YPoint[] points = new YPoint[localpath.Length()];
			int i = 0;
			IPointCursor c = localpath.Points();
			while (c.Ok)
			{
				YPoint on = c.Point;
				points[i++] = OrientationDataProviderSwapper.TransformPoint(on.X, on.Y, this.orientation, this.mirrorMode);
				c.Next();
			}
			return new YPointPath(points);
		}
	}
}
