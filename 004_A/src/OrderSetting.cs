/// <summary>
/// Which edge source PlanarSolver.CreateSelector builds: First picks the edges with an
/// UpwardPlanarizer behind an OptionsStrategy, Second collects the back edges of a search.
/// </summary>
internal enum OrderSetting {
    First,
    Second
}
