namespace zaldaNia.Layout {
  /// <summary>
  /// Rates the label candidates of a labeling: the higher the profit, the more a candidate is
  /// preferred.
  /// </summary>
  /// <remarks>
  /// <see cref="SimpleProfitModel"/> is the default model.
  /// </remarks>
  public interface IProfitModel {
    /// <summary>
    /// Returns the profit of the candidate, usually between 0 and 1.
    /// </summary>
    double GetProfit(LabelCandidate candidate);
  }
}
