/*
 * Gives each node whose entry still reads 0 or 50 a new value, taking a positive per-node lookup
 * result when there is one and otherwise the injected source's value.
 */
namespace d
{
    internal sealed class NodeValueInitializer : mmW
    {
        private mmN valueSource;
        internal NodeValueInitializer(mmN source)
        {
            valueSource = source;
        }
        public void bT(mmB layout, mmD data)
        {
            RJ lookup = data.@do().il(mmN.W);
            Rh cursor = data.@do().ox();
            for (; cursor.D;)
            {
                RN node = cursor.B;
                mmD.fNf entry = (mmD.fNf)data.RC(node);
                if (entry.al() == 0d || entry.al() == 50d)
                {
                    double value = valueSource.q();
                    if (lookup != null)
                    {
                        int mapped = lookup.M(node);
                        // A mapped result of zero or below counts as no mapping, so the source
                        // value stays; a mapped 3 becomes 3.0.
                        if (mapped > 0)
                        {
                            value = mapped;
                        }
                    }
                    entry.a(value);
                }
                cursor.k();
            }
        }
    }
}
