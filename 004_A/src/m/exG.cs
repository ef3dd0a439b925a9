/*
 * Keeps one value per node of an eKm tree in a TO map, filled by walking the tree with a
 * caller-supplied factory. ec(eKO) visits every node through exR.Y, takes a value from the
 * factory's gx() and stores it under that node. ec(exa) reads a value back, and gy() returns the
 * value stored for the tree's root.
 */
using System.Runtime.CompilerServices;

namespace m
{
    sealed class exG : exC
    {
        public exG(eKm tree)
        {
            this.B = tree;
            this.values = new TO();
        }

        public void q()
        {
            this.values.gg();
        }

        [SpecialName]
        public eKm b()
        {
            return this.B;
        }

        [SpecialName]
        public exO gy()
        {
            exa root = (exa)this.B.gy();
            return (exO)this.ec(root);
        }

        public void ec(eKO factory)
        {
            // Each visited node gets its own gx() result, so no two nodes share a value object.
            exR.Y(new exG.ROS(this, factory), this.B);
        }

        public void X(exa node, object value)
        {
            this.values.V(node, value);
        }

        public object ec(exa node)
        {
            return this.values.Pz(node);
        }

        protected eKm B;

        private TH values;

        protected sealed class ROS : exv
        {
            public ROS(exG owner, eKO factory)
            {
                this.owner = owner;
                this.factory = factory;
            }

            public void eF(exO node)
            {
                exa treeNode = (exa)node;
                object value = this.factory.gx();
                this.owner.X(treeNode, value);
                // Values that are exq are also given their node and this map.
                if (value is exq)
                {
                    ((exq)value).a(treeNode);
                    ((exq)value).a(this.owner);
                }
            }

            private eKO factory;

            private readonly exG owner;
        }
    }
}
