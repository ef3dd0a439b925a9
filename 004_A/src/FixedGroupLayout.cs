/// <summary>
/// Sets up fixed group handling on a layouter and requires GroupFlagsFeature to be present. It puts
/// a GroupNodeBoundsStage at the front and adds a GroupLayoutStage as a pre-stage. It also adds a
/// final action that makes that same GroupLayoutStage instance release the layout state.
/// </summary>
internal class FixedGroupLayout : LayoutFeature
{
    public static readonly zaldaNia.Algorithms.NodeDpKey<bool> FixedGroupNodeDpKey = new zaldaNia.Algorithms.NodeDpKey<bool>(typeof(FixedGroupLayout), "FixedGroupNodeDpKey");

    public override void Handle(OrganicLayouter layouter)
    {
        base.Handle(layouter);
        CheckRequired(layouter, typeof(GroupFlagsFeature));
        layouter.PrependStage(new GroupNodeBoundsStage());
        var groupStage = new GroupLayoutStage(layouter);
        layouter.AddPreStage(groupStage);
        layouter.AddFinalStage(new FixedGroupLayout.FixedGroupAction(groupStage));
    }

    /// <summary>
    /// Holds the GroupLayoutStage passed to AddPreStage, so the final step calls ReleaseState on
    /// that same instance.
    /// </summary>
    private sealed class FixedGroupAction : ILayerAssigner
    {
        private readonly GroupLayoutStage groupStage;
        public FixedGroupAction(GroupLayoutStage stage)
        {
            groupStage = stage;
        }
        public void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state)
        {
            groupStage.ReleaseState(state);
        }
    }
}
