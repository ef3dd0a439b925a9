/*
 * ParticleBounds pairs a particle and its particle system with an axis-aligned box given by a
 * minimum and maximum on each of the three axes. All values are set once in the constructor and
 * are only read afterwards through properties.
 */
namespace zaldaNia.jalsaTro.Layout.Organic {
	internal static class OrganicParticles {
		/// <summary> A particle together with its particle system and six bound values.</summary>
		internal sealed class ParticleBounds {
			/// <summary>
			/// The constructor requires a MutableParticleSystem, but it is stored and exposed only
			/// as a ParticleSystem.
			/// </summary>
			private readonly ParticleSystem particleSystem;
			private readonly Particle particle;
			private readonly double minX;
			private readonly double minY;
			private readonly double minZ;
			private readonly double maxX;
			private readonly double maxY;
			private readonly double maxZ;

			/// <summary>
			/// The bounds are stored as given, and the constructor does not check that each minimum
			/// is at most its maximum.
			/// </summary>
			public ParticleBounds(MutableParticleSystem particleSystem, Particle particle, double minX, double minY, double minZ, double maxX, double maxY, double maxZ) {
				this.particleSystem = particleSystem;
				this.particle = particle;
				this.minX = minX;
				this.minY = minY;
				this.minZ = minZ;
				this.maxX = maxX;
				this.maxY = maxY;
				this.maxZ = maxZ;
			}

			public ParticleSystem ParticleSystem {
				get {
					return particleSystem;
				}
			}

			public Particle Particle {
				get {
					return particle;
				}
			}

			public double MaxX {
				get {
					return maxX;
				}
			}

			public double MaxY {
				get {
					return maxY;
				}
			}

			public double MaxZ {
				get {
					return maxZ;
				}
			}

			public double MinX {
				get {
					return minX;
				}
			}

			public double MinY {
				get {
					return minY;
				}
			}

			public double MinZ {
				get {
					return minZ;
				}
			}
		}
	}
}
