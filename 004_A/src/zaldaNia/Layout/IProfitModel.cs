namespace zaldaNia.Layout
{
	/// <summary>
	/// Rates label candidates: the higher the profit, the more a labeling algorithm prefers the
	/// candidate.
	/// </summary>
	public interface IProfitModel
	{
		/// <summary>The profit of the candidate, between 0 and 1.</summary>
		double GetProfit(LabelCandidate candidate);
	}
}
