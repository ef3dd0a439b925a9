/*
 * Connects item mappings keyed by the original graph's INode and IEdge to node and edge maps keyed
 * by the adapter's Node and Edge objects. EnumerateMapping takes a one-time snapshot of a mapping.
 * The two-argument Create overloads pass the mapper to TelriVanAdapter. The four-argument
 * overloads wrap it in MapperNodeMap or MapperEdgeMap. Those wrappers turn each layout element
 * back into its original through the adapter. Elements with an original read and write the mapper;
 * all others use an optional per-element dictionary or one shared default value.
 */
namespace zaldaNia.Layout
{
    using System.Collections.Generic;

    using zaldaNia.Algorithms;
    using zaldaNia.Annotations;
    using zaldaNia.Graph;

    internal static class GraphAdapterMaps
    {
        /// <summary>
        /// Returns null when itemMapping is null or has nothing set. A constant mapping or one that already is a
        /// DictionaryMapper is returned as is; any other mapping is read once per item into a new
        /// DictionaryMapper, so later changes to the source mapping are not seen.
        /// </summary>
        [CanBeNull]
        public static IMapper<T, U> EnumerateMapping<T, U>([CanBeNull] ItemMapping<T, U> itemMapping, [NotNull] IEnumerable<T> itemEnumerable)
        {
            if (itemMapping == null)
            {
                return null;
            }
            var mapping = itemMapping.BaseProvideMapper();
            if (mapping == null || itemMapping.ConstantIsSet || mapping is DictionaryMapper<T, U>)
            {
                return mapping;
            }
            var mapper = new DictionaryMapper<T, U>();
            foreach (T t in itemEnumerable)
            {
                // Each item is read from the source once. If itemEnumerable repeats an item, the
                // same key is written again with a fresh read.
                mapper[t] = mapping[t];
            }
            return mapper;
        }

        /// <summary>
        /// Gives null for a null mapper; otherwise map creation is left to the adapter's own
        /// CreateEdgeMap. The node overload below follows the same rule.
        /// </summary>
        public static IEdgeMap CreateEdgeMap<T>([NotNull] TelriVanAdapter telriVanAdapter, [CanBeNull] IMapper<IEdge, T> iMapper)
        {
            if (iMapper == null)
            {
                return null;
            }
            return telriVanAdapter.CreateEdgeMap(iMapper);
        }

        public static INodeMap CreateNodeMap<T>([NotNull] TelriVanAdapter telriVanAdapter, [CanBeNull] IMapper<INode, T> iMapper) 
        {
            if (iMapper == null)
            {
                return null;
            }
            return telriVanAdapter.CreateNodeMap(iMapper);
        }

        /// <summary>
        /// Always builds a new wrapper and never returns null. isDynamic decides whether elements
        /// without an original keep a value each or share defaultValue.
        /// </summary>
        [NotNull]
        public static INodeMap CreateNodeMap<T>([NotNull] TelriVanAdapter telriVanAdapter, [NotNull] IMapper<INode, T> iMapper, T defaultValue, bool isDynamic) 
        {
            return new MapperNodeMap<T>(telriVanAdapter, iMapper, defaultValue, isDynamic);
        }

        [NotNull]
        public static IEdgeMap CreateEdgeMap<T>([NotNull] TelriVanAdapter telriVanAdapter, [NotNull] IMapper<IEdge, T> iMapper, T defaultValue, bool isDynamic)
        {
            return new MapperEdgeMap<T>(telriVanAdapter, iMapper, defaultValue, isDynamic);
        }

        #region Nested type: MapperEdgeMap

        private sealed class MapperEdgeMap<T> : IEdgeMap
        {
            private readonly TelriVanAdapter telriVanAdapter;
            private readonly IMapper<IEdge, T> iMapper;
            /// <summary>
            /// Created only when isDynamic is true. When it is null, every edge without an original
            /// reads and writes defaultValue.
            /// </summary>
            private readonly Dictionary<Edge, T> localMap;

            /// <summary>
            /// Not readonly, because Set on an unmapped edge with no localMap overwrites it, which
            /// changes what every such edge reads afterwards.
            /// </summary>
            private T defaultValue;

            public MapperEdgeMap(TelriVanAdapter telriVanAdapter, IMapper<IEdge, T> iMapper, T defaultValue, bool isDynamic)
            {
                this.telriVanAdapter = telriVanAdapter;
                this.iMapper = iMapper;
                this.defaultValue = defaultValue;
                if (isDynamic)
                {
                    localMap = new Dictionary<Edge,T>();
                }
            }

            #region IEdgeMap members

            public object Get(object dataHolder) 
            {
                // dataHolder must be an Edge, or the cast throws InvalidCastException. A null
                // result from GetOriginalEdge marks an edge with no counterpart in the original
                // graph.
                IEdge edge = telriVanAdapter.GetOriginalEdge((Edge)dataHolder);
                if (edge != null)
                {
                    // For edges with an original, the mapper's value wins, and localMap is never
                    // consulted.
                    return iMapper[edge];
                }

                T result;
                if (localMap != null && localMap.TryGetValue((Edge)dataHolder, out result))
                {
                    return result;
                }
                return defaultValue;
            }

            public int GetInt(object dataHolder) 
            {
                object result = Get(dataHolder);
                // Values that do not implement IConvertible, null included, read as 0. Others go
                // through Convert.ToInt32, which rounds to even, so a stored 2.5 reads as 2.
                if (!(result is System.IConvertible))
                {
                    return 0;
                }
                return System.Convert.ToInt32(result);
            }

            public double GetDouble(object dataHolder) 
            {
                object result = Get(dataHolder);
                if (!(result is System.IConvertible))
                {
                    return 0d;
                }
                return System.Convert.ToDouble(result);
            }

            public bool GetBool(object dataHolder) 
            {
                object result = Get(dataHolder);
                // A null or non-convertible value reads as false; a convertible number reads as
                // true when it is nonzero.
                return (result is System.IConvertible) && System.Convert.ToBoolean(result);
            }

            public void Set(object dataHolder, object value)
            {
                IEdge edge = telriVanAdapter.GetOriginalEdge((Edge)dataHolder);
                if (edge != null)
                {
                    // (T)value unboxes, so the boxed type must be exactly T. For example, SetInt
                    // on a map whose T is double throws InvalidCastException.
                    iMapper[edge] = (T)value;
                }
                else if (localMap != null)
                {
                    localMap[(Edge)dataHolder] = (T)value;
                }
                else
                {
                    // With no local table, writing for one unmapped edge changes the value read by
                    // all unmapped edges.
                    defaultValue = (T)value;
                }
            }

            public void SetInt(object dataHolder, int value) 
            {
                // The int is boxed here and cast back to T inside Set. The same holds for
                // SetDouble and SetBool.
                Set(dataHolder, value);
            }

            public void SetDouble(object dataHolder, double value) 
            {
                Set(dataHolder, value);
            }

            public void SetBool(object dataHolder, bool value) 
            {
                Set(dataHolder, value);
            }

            #endregion
        }

        #endregion

        #region Nested type: MapperNodeMap

        /// <summary>
        /// Node counterpart of MapperEdgeMap: mapped nodes go through iMapper, unmapped ones to the local
        /// table or the shared default.
        /// </summary>
        private sealed class MapperNodeMap<T> : INodeMap
        {
            private readonly TelriVanAdapter telriVanAdapter;
            private readonly IMapper<INode, T> iMapper;
            /// <summary>
            /// Null unless isDynamic is true, in which case each unmapped node keeps its own value.
            /// </summary>
            private readonly Dictionary<Node, T> localMap;

            private T defaultValue;

            public MapperNodeMap(TelriVanAdapter telriVanAdapter, IMapper<INode, T> iMapper, T defaultValue, bool isDynamic)
            {
                this.telriVanAdapter = telriVanAdapter;
                this.iMapper = iMapper;
                this.defaultValue = defaultValue;
                if (isDynamic)
                {
                    localMap = new Dictionary<Node,T>();
                }
            }

            #region INodeMap members

            public object Get(object dataHolder) 
            {
                // dataHolder must be a Node. A null original means the node exists only in the
                // layout graph.
                INode node = telriVanAdapter.GetOriginalNode((Node)dataHolder);
                if (node != null)
                {
                    return iMapper[node];
                }

                T result;
                if (localMap != null && localMap.TryGetValue((Node)dataHolder, out result))
                {
                    return result;
                }
                return defaultValue;
            }

            public int GetInt(object dataHolder) 
            {
                object result = Get(dataHolder);
                // The conversions follow the edge map: non-convertible or null values read as 0,
                // 0d or false.
                if (!(result is System.IConvertible))
                {
                    return 0;
                }
                return System.Convert.ToInt32(result);
            }

            public double GetDouble(object dataHolder) 
            {
                object result = Get(dataHolder);
                if (!(result is System.IConvertible))
                {
                    return 0d;
                }
                return System.Convert.ToDouble(result);
            }

            public bool GetBool(object dataHolder) 
            {
                object result = Get(dataHolder);
                return (result is System.IConvertible) && System.Convert.ToBoolean(result);
            }

            public void Set(object dataHolder, object value)
            {
                INode node = telriVanAdapter.GetOriginalNode((Node)dataHolder);
                if (node != null)
                {
                    iMapper[node] = (T)value;
                }
                else if (localMap != null)
                {
                    localMap[(Node)dataHolder] = (T)value;
                }
                else
                {
                    // With no local table, this write changes the shared default for every
                    // unmapped node.
                    defaultValue = (T)value;
                }
            }

            public void SetInt(object dataHolder, int value) 
            {
                Set(dataHolder, value);
            }

            public void SetDouble(object dataHolder, double value) 
            {
                Set(dataHolder, value);
            }

            public void SetBool(object dataHolder, bool value) 
            {
                Set(dataHolder, value);
            }

            #endregion
        }

        #endregion
    }
}
