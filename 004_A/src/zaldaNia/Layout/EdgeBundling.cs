/*
 * Holds the global edge bundling settings: strength and quality, both limited to [0,1], plus a
 * fallback descriptor. The static key registers per-edge EdgeBundleDescriptor data on a graph. The
 * setters reject out-of-range or null values with an ArgumentException, and the old value is kept.
 */
using System;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout
{
    public class EdgeBundling
    {
        /// <summary>
        /// Graph data key under which each edge's own EdgeBundleDescriptor is looked up.
        /// </summary>
        public static readonly EdgeDpKey<EdgeBundleDescriptor> EdgeBundleDescriptorDpKey = new EdgeDpKey<EdgeBundleDescriptor>(typeof (EdgeBundling), "EdgeBundleDescriptorDpKey");

        /// <summary>
        /// Descriptor for edges without their own. It is never null, because the setter rejects
        /// null.
        /// </summary>
        private EdgeBundleDescriptor defaultBundleDescriptor;
        /// <summary>
        /// Default strength. The parameterless constructor keeps these field values unchecked.
        /// </summary>
        private double bundlingStrength = 0.95;
        private double bundlingQuality = 0.5;

        public EdgeBundling()
        {
            defaultBundleDescriptor = new EdgeBundleDescriptor();
        }

        /// <summary>
        /// Assigns through the properties, so values outside [0,1] throw here.
        /// </summary>
        public EdgeBundling(double bundlingStrength, double bundlingQuality)
        {
            defaultBundleDescriptor = new EdgeBundleDescriptor();
            BundlingStrength = bundlingStrength;
            BundlingQuality = bundlingQuality;
        }

        public virtual double BundlingQuality
        {
            get { return bundlingQuality; }
            set
            {
                if (value < 0d || value > 1d)
                {
                    throw new ArgumentException("Bundling quality must be within [0,1].");
                }
                bundlingQuality = value;
            }
        }

        public virtual double BundlingStrength
        {
            get { return bundlingStrength; }
            set
            {
                if (value < 0d || value > 1d)
                {
                    throw new ArgumentException("Invalid bundling strength.\n Value needs to be within [0,1].");
                }
                bundlingStrength = value;
            }
        }

        public virtual EdgeBundleDescriptor DefaultBundleDescriptor
        {
            get { return defaultBundleDescriptor; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("Default descriptor may not be null");
                }
                defaultBundleDescriptor = value;
            }
        }
    }
}
