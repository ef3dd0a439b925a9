namespace zaldaNia.Algorithms
{
	/// <summary>
	/// How k-means clustering measures the distance between two points.
	/// </summary>
	/// <remarks>
	/// The values are the metric codes of <see cref="Groups"/>; code 1 there is the squared
	/// Euclidean distance.
	/// </remarks>
	/// <seealso cref="Groups.KMeansClustering"/>
	public enum DistanceMetric
	{
		/// <summary>The length of the straight line between the points.</summary>
		Euclidian = 0,

		/// <summary>The sum of the horizontal and the vertical distance.</summary>
		Manhattan = 2,

		/// <summary>The larger of the horizontal and the vertical distance.</summary>
		Chebychev = 3
	}
}
