namespace zaldaNia.Layout {
	/// <summary>
	/// Rates label candidates for the labeling algorithms: a candidate with a higher profit is
	/// preferred over one with a lower profit. <see cref="SimpleProfitModel"/> is the default.
	/// </summary>
	public interface IProfitModel {
		/// <summary>Returns the profit of placing a label at the given candidate, usually between 0 and 1.</summary>
		double GetProfit(LabelCandidate candidate);
	}
}
