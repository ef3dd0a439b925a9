/*
 * Holds five stage objects, four boolean options, a distance, a hierarchy and layout data, all set
 * from outside through plain accessors. MD accepts every graph, and the Yj and YD hooks do
 * nothing. FindConfiguration and IsSpecialNode answer per-item questions from the FWF data passed
 * in, and ParseOrDefault is a standalone static helper.
 */
namespace l
{
	internal sealed class StagedTreeLayouter : pK
	{
		protected FJb hierarchy;
		protected bool forced;
		protected bool firstOption;
		protected bool secondOption;
		protected bool thirdOption;
		protected bool fourthOption;
		protected int distance;
		protected Fgc primaryStage;
		protected FgA secondaryStage;
		protected FgW tertiaryStage;
		protected FgJ quaternaryStage;
		protected Fgq fifthStage;
		protected nW settings;
		private FJF layoutData;
		private FWu structure;
		private Fl lookup;
		private zM defaultConfiguration;

		public void SetDefaultConfiguration(zM value)
		{
			this.defaultConfiguration = value;
		}

		public void SetHierarchy(FJb value)
		{
			this.hierarchy = value;
		}

		public void SetLayoutData(FJF value)
		{
			this.layoutData = value;
		}

		public int GetDistance()
		{
			return this.distance;
		}

		public void SetDistance(int value)
		{
			// settings must be assigned before this call, since it writes settings.j; the value is
			// also kept in distance for GetDistance.
			this.settings.j = value;
			this.distance = value;
		}

		public bool GetFirstOption()
		{
			return this.firstOption;
		}

		public void SetFirstOption(bool value)
		{
			this.firstOption = value;
		}

		public bool GetSecondOption()
		{
			return this.secondOption;
		}

		public void SetSecondOption(bool value)
		{
			this.secondOption = value;
		}

		public bool GetThirdOption()
		{
			return this.thirdOption;
		}

		public void SetThirdOption(bool value)
		{
			this.thirdOption = value;
		}

		public bool GetFourthOption()
		{
			return this.fourthOption;
		}

		public void SetFourthOption(bool value)
		{
			this.fourthOption = value;
		}

		public void SetForced(bool value)
		{
			this.forced = value;
		}

		public Fgc GetPrimaryStage()
		{
			return this.primaryStage;
		}

		public void SetPrimaryStage(Fgc value)
		{
			this.primaryStage = value;
		}

		public FgA GetSecondaryStage()
		{
			return this.secondaryStage;
		}

		public void SetSecondaryStage(FgA value)
		{
			this.secondaryStage = value;
		}

		public FgW GetTertiaryStage()
		{
			return this.tertiaryStage;
		}

		public void SetTertiaryStage(FgW value)
		{
			this.tertiaryStage = value;
		}

		public FgJ GetQuaternaryStage()
		{
			return this.quaternaryStage;
		}

		public void SetQuaternaryStage(FgJ value)
		{
			this.quaternaryStage = value;
		}

		public Fgq GetFifthStage()
		{
			return this.fifthStage;
		}

		public void SetFifthStage(Fgq value)
		{
			this.fifthStage = value;
		}

		public FWu GetStructure()
		{
			return this.structure;
		}

		public override bool MD(uM graph)
		{
			return true;
		}

		private bool HasEmptyTertiaryStage()
		{
			bool result = false;
			// True only when the tertiary stage is an Fgp whose d() is 0; a null or differently
			// typed stage gives false.
			if (this.GetTertiaryStage() is Fgp && ((Fgp)this.GetTertiaryStage()).d() == 0)
			{
				result = true;
			}
			return result;
		}

		protected override void Yj(Ae context, object stageData)
		{
		}

		protected override void YD(Ae context, object stageData)
		{
		}

		private zM FindConfiguration(Fz item, FWF data)
		{
			FJb owner = (FJb)data.o();
			Fz target;
			// When owner.R holds for the item, the lookup uses owner.H(item) instead of the item
			// itself; either way owner.TL maps it to the key object.
			if (owner.R(item))
			{
				target = owner.TL(owner.H(item));
			}
			else
			{
				target = owner.TL(item);
			}
			if (target != null && item.N != null)
			{
				// Uses zq.F, the same key LabelingTreeLayouter exposes as ConfigurationKey. A null
				// target, a null item.N, a missing provider or a null value all fall back to
				// defaultConfiguration.
				Fs provider = item.N.xB(zq.F);
				if (provider != null && provider.U(target) != null)
				{
					return (zM)provider.U(target);
				}
			}
			return this.defaultConfiguration;
		}

		private bool IsSpecialNode(uA node, FWF data)
		{
			// A node counts as special when data.oD accepts it, or otherwise when the primary
			// stage is an FJJ whose d().TI(node) is true.
			if (data.oD(node))
			{
				return true;
			}
			if (this.GetPrimaryStage() is FJJ)
			{
				return ((FJJ)this.GetPrimaryStage()).d().TI(node);
			}
			return false;
		}

		internal static int ParseOrDefault<T>(T value, int fallback, short key) where T : class
		{
			int result = default(int);
			int counter = 0;
			byte[] table = FYY.WC;
			byte[] offsets = vJ.EZ.EF.YW;
			// The next state comes from byte tables and arithmetic on key, fallback and counter.
			// result is set to fallback in case 1 and to int.Parse of value in cases 7 and 8,
			// where a non-string value fails the cast with InvalidCastException. Case 9 also
			// rewrites the shared entry rW.FN.WS[243].
			int state = 2;
			while (true)
			{
				switch (state)
				{
					case 0:
						return result;
					case 1:
						result = fallback;
						state = offsets[156] - offsets[263];
						break;
					case 2:
						state = (((fallback ^ key) - 98) ^ counter) == 0 ? table[332] - 59 : 1;
						break;
					case 3:
					case 4:
						state = 2;
						break;
					case 5:
						state = 217 < 651 / 3 - 187 ? 2 : 0;
						break;
					case 7:
					case 8:
						result = int.Parse((string)(object)value);
						state = table[41];
						break;
					case 9:
						rW.FN.WS[243] = (rW.FN.WS[243] ^ key) & 53;
						counter++;
						state = 217 < 651 / 3 - 187 ? 2 : 0;
						break;
					default:
						counter = 0;
						state = 2;
						break;
				}
			}
		}
	}
}
