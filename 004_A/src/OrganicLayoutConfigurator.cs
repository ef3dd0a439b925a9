/// <summary>
/// Holds an organic layout, and Apply copies the spacing's node distance into that layout's minimum
/// node distance.
/// </summary>
internal class OrganicLayoutConfigurator : IConfigurable
{
	private readonly zaldaNia.Layout.Organic.OrganicLayout organicLayout;

	internal OrganicLayoutConfigurator(zaldaNia.Layout.Organic.OrganicLayout layout)
	{
		organicLayout = layout;
	}

	public virtual void Apply(LayoutSpacing spacing)
	{
		organicLayout.MinimumNodeDistance = spacing.NodeDistance();
	}
}
