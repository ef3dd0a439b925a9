using zaldaNia.jalsaTro.Algorithms;



namespace H
{
	/// <summary>
    /// Maps the nodes of a tree to attached values.
	/// </summary>
    internal sealed class CCM : CMo
    {
        // the underlying tree
        protected CCq m_tree;

        // node to value mapping
        private VI m_values;


        /// <summary>
        /// Construct the structure at runtime.
        /// </summary>
        public CCM(CCq a)
        {
            m_tree = a;
            m_values = new VE();
        }


        public void G()
        {
            this.m_values.Pr();
        }


        public CCq b()
        {
            return m_tree;
        }


        /// <summary>
        /// Retrieves the value of the root node.
        /// </summary>
        public CMH ex()
        {
            CMB root = (CMB)m_tree.ex();

            return (CMH)em(root);
        }


        /// <summary>
        /// Attaches a new value to every node of the tree.
        /// </summary>
        public void em(CCH methods)
        {
            CMj.U(new CCM.ValueAssigner(this, methods), m_tree);
        }

        /// <summary>
        /// Set a binding between a node and a value.
        /// </summary>
        public void K(CMB a, object d)
        {
            m_values.Px(a, d);
        }

        public object em(CMB a)
        {
            return m_values.tA(a);
        }


        protected sealed class ValueAssigner : CMf
        {
			private CCH m_subnode;
            private readonly CCM m_owner;

            public ValueAssigner(CCM a, CCH c)
            {
                m_owner = a;
				m_subnode = c;
            }

            public void es(CMH aNode)
            {
                CMB xNode = (CMB)(object)aNode;
				object valueObject = this.m_subnode.ih();

                m_owner.K(xNode, valueObject);

                // A CMz value is wired to its node and this mapping, so es() and eq() on it can
                // resolve nodes through the mapping.
                if (valueObject is CMz refs)
                {
                    // underlying node...
                    refs.a(xNode);
                    // owning mapping...
                    refs.a(m_owner);
                }
            }
        }
    }
}
