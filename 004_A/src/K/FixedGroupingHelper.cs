/*
 * Holds what a fixed grouping run registers on the layout and graph, and removes it again. Cleanup
 * takes the graph from the model and removes registeredProvider from it with vK. It also passes
 * generator to the layout's b and clears each field, so a repeated call does nothing.
 * GetFixedGroupNodeProvider reads the provider stored under
 * FixedGroupingFeature.FixedGroupNodeDpKey. FixedProviderGenerator hands back one fixed provider
 * for any graph. RoundedRectangleForce computes a force from where a node's position falls
 * relative to a rectangle with rounded corners.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
    /// <summary> Helper used by the fixed grouping feature. </summary>
    internal sealed class FixedGroupingHelper : cNV
    {
        /// <summary>
        /// The layout passed in at construction; Cleanup calls its b with the generator.
        /// </summary>
        private readonly cNO layout;

        /// <summary>
        /// Cleanup removes this from the model's graph and then resets it to null.
        /// </summary>
        private ME registeredProvider;

        private FixedGroupingHelper.FixedProviderGenerator generator;

        internal FixedGroupingHelper(cNO layout)
        {
            this.layout = layout;
        }

        // returns the provider that marks fixed group nodes, or a constant one if none is registered
        private MO GetFixedGroupNodeProvider(Ty graph)
        {
            // Looked up by the key object itself; a missing entry falls back to a constant
            // provider, so callers never receive null.
            MO provider = graph.ns(FixedGroupingFeature.FixedGroupNodeDpKey);
            if (provider == null)
            {
                provider = PV.oM(true);
            }
            return provider;
        }

        // removes the registered provider and generator
        internal void Cleanup(cNk model)
        {
            // Each field is checked and cleared separately, so one can be set while the other is
            // null.
            if (registeredProvider != null)
            {
                model.@do().vK(registeredProvider);
                registeredProvider = null;
            }
            if (generator != null)
            {
                layout.b(generator);
                generator = null;
            }
        }

        // A generator that always returns the data provider it was created with.
        internal sealed class FixedProviderGenerator : cTx
        {

            private MO provider;

            internal FixedProviderGenerator(MO provider)
            {
                this.provider = provider;
            }

            /// <summary>
            /// The graph argument is ignored; every call returns the same provider instance.
            /// </summary>
            protected override MO hh(Ty graph)
            {
                return provider;
            }
        }

        internal sealed class RoundedRectangleForce : cNi
        {
            private double width;
            private double height;
            private double x;
            private double y;
            /// <summary>
            /// centerX and centerY are kept equal to x plus half the width and y plus half the
            /// height by SetBounds, by every setter and by both constructors.
            /// </summary>
            private double centerX;
            private double centerY;

            // Sets the upper left corner and the size of the rectangle.
            public void SetBounds(double left, double top, double rectWidth, double rectHeight)
            {
                x = left;
                y = top;
                width = rectWidth;
                height = rectHeight;
                centerX = x + width / 2;
                centerY = y + height / 2;
            }

            public double GetRadius()
            {
                return radius;
            }

            public void SetRadius(double value)
            {
                radius = value;
            }

            public double GetHeight()
            {
                return height;
            }

            public void SetHeight(double value)
            {
                height = value;
                // Recomputed so the center follows the new height while y stays unchanged.
                centerY = y + value / 2d;
            }

            public double GetWidth()
            {
                return width;
            }

            public void SetWidth(double value)
            {
                width = value;
                centerX = x + value / 2d;
            }

            public double GetX()
            {
                return x;
            }

            public void SetX(double value)
            {
                x = value;
                centerX = value + width / 2d;
            }

            public double GetY()
            {
                return y;
            }

            public void SetY(double value)
            {
                y = value;
                centerY = value + height / 2d;
            }

            // radius of the rounded corners
            private double radius = 50;

            /// <summary>
            /// All bounds are zero here, so the center starts at (0, 0). vv returns the force
            /// unchanged until a positive width and height are set.
            /// </summary>
            public RoundedRectangleForce()
            {
                centerX = x + width / 2;
                centerY = y + height / 2;
            }

            public RoundedRectangleForce(double left, double top, double rectWidth, double rectHeight, double cornerRadius)
            {
                // Computed from the still-zero fields and overwritten right away by SetBounds,
                // which sets the real center.
                centerX = x + width / 2;
                centerY = y + height / 2;
                SetBounds(left, top, rectWidth, rectHeight);
                radius = cornerRadius;
            }

            public cNf vv(cNl node, cND context, cNA force)
            {
                cNf position = node.h0();
                // A rectangle without a positive size leaves the passed force untouched.
                if (width <= 0 || height <= 0)
                {
                    return force;
                }

                // The inner rectangle is shrunk by radius on each side. For width 200, height 100
                // and radius 20 it is 160 by 60, with half extents 80 and 30.
                double innerWidth = width - 2 * radius;
                double innerHeight = height - 2 * radius;
                double dx = position.ex() - centerX;
                double dy = position.ez() - centerY;
                // A position beyond half the width or half the height, as measured through cjA.C,
                // gets CF and nothing else.
                if (cjA.C(dx, 443, 405) > width / 2 ||
                    cjA.C(dy, 129, 175) > height / 2)
                {
                    force.CF();
                    return force;
                }

                // Inside the inner rectangle, the force is set to the raw offset from the center.
                if (cjA.C(dx, 606, 624) <= innerWidth / 2 &&
                    cjA.C(dy, 267, 293) <= innerHeight / 2)
                {
                    force.vT(dx, dy, 0);
                    force.Cd();
                    return force;
                }

                double horizontal = 0;
                double vertical = 0;

                // In the side bands, the force is the gap to the edge divided by the radius. With
                // the numbers above, dx 90 gives horizontal 100 - 90 = 10 and a force of (0.5, 0,
                // 0) when the dy test passes. dx -90 gives -10 and a force of (-0.5, 0, 0).
                if (dx > innerWidth / 2)
                {
                    horizontal = width / 2 - dx;
                    if (cjA.C(dy, 765, 723) <= innerHeight / 2)
                    {
                        force.vT(horizontal / radius, 0, 0);
                        return force;
                    }
                }
                else if (dx < -innerWidth / 2)
                {
                    horizontal = -width / 2 - dx;
                    if (cjA.C(dy, 372, 346) <= innerHeight / 2)
                    {
                        force.vT(horizontal / radius, 0, 0);
                        return force;
                    }
                }

                if (dy > innerHeight / 2)
                {
                    vertical = height / 2 - dy;
                    if (cjA.C(dx, 200, 230) <= innerWidth / 2)
                    {
                        force.vT(0, vertical / radius, 0);
                        return force;
                    }
                }
                else if (dy < -innerHeight / 2)
                {
                    vertical = -height / 2 - dy;
                    if (cjA.C(dx, 517, 555) <= innerWidth / 2)
                    {
                        force.vT(0, vertical / radius, 0);
                        return force;
                    }
                }

                // Reached only when the position is outside the inner rectangle in both
                // directions, so horizontal and vertical both hold edge gaps.
                double cornerX = radius - cjA.C(horizontal, 807, 777);
                double cornerY = radius - cjA.C(vertical, 950, 920);
                double distance = cHV.g(cornerX * cornerX + cornerY * cornerY, ')', 124);
                if (distance > radius)
                {
                    //forces are not applicable (node is at the end of the rounded corner)
                    force.CF();
                    return force;
                }

                // The weight falls linearly from 1 at distance 0 to 0 at a distance equal to
                // radius.
                double weight = 1 - distance / radius;
                force.vT(horizontal, vertical, 0);
                force.Cd();
                force.Wh(weight);
                return force;
            }
        }
    }
}
