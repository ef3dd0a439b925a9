/*
 * Carries the family type of each node for the family tree layout. Apply registers the mapping
 * under the layout's family type key, passing null when FamilyTypes was never read or assigned.
 */
using zaldaNia.Annotations;
using zaldaNia.Graph;

namespace zaldaNia.Layout.Genealogy
{		
	public class FamilyTreeLayoutData : LayoutData
	{
		private ItemMapping<INode, FamilyType> familyTypes;
		
		[NotNull]
		public ItemMapping<INode, FamilyType> FamilyTypes
		{
			get
			{
				return familyTypes ?? (familyTypes = new ItemMapping<INode, FamilyType>());
			}
			set
			{
				familyTypes = value;
			}
		}
		
		protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
		{
			LayoutData.SetupItemMapping(adapter, layout, FamilyTreeLayout.FamilyTypeDpKey, familyTypes);
		}
	}
}
