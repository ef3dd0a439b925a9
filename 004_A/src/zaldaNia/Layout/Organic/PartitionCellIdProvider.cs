using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Organic
{
    /// <summary>
    /// Gives each node the partition cell id stored for it in a map; nodes without a stored id
    /// fall back to the provider that was registered before.
    /// </summary>
    internal sealed class PartitionCellIdProvider : IDataProvider
    {
        private readonly INodeMap cellIds;
        private readonly IDataProvider fallback;

        internal PartitionCellIdProvider(INodeMap cellIds, IDataProvider fallback)
        {
            this.cellIds = cellIds;
            this.fallback = fallback;
        }

        public object Get(object dataHolder)
        {
            object id = cellIds.Get(dataHolder);
            if (id == null && fallback != null)
            {
                id = fallback.Get(dataHolder);
            }
            return id;
        }

        public int GetInt(object dataHolder)
        {
            throw new System.NotSupportedException();
        }

        public double GetDouble(object dataHolder)
        {
            throw new System.NotSupportedException();
        }

        public bool GetBool(object dataHolder)
        {
            throw new System.NotSupportedException();
        }
    }
}
