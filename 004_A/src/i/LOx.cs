namespace i {
	/// <summary>
	/// Layout feature that keeps the content of fixed groups together.
	/// </summary>
	/// <seealso cref="T:i.LBB" />
	internal sealed class LOx : LBB {
		/// <summary>
		/// This key looks up the provider that marks group nodes as fixed.
		/// </summary>
		public static readonly object u = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";

		public override void uF(LNw data) {
			base.uF(data);
			r(data, typeof(LBU));
			// LOa fits group content back into the group bounds after the core layout has run.
			data.w((Oa)new LOa());
			
			LOe forceModel = new LOe(data);
			// The force model and the YSF that releases it are registered together, so the data
			// LOe holds between MP and y is freed again.
			data.b((LLz)forceModel);
			data.uG(new LOx.YSF(forceModel));
		}

		/// <summary>
		/// Helper class that releases the data of the fixed group force model.
		/// </summary>
		/// <seealso cref="T:i.LLz" />
		private sealed class YSF : LLz {
			private readonly LOe W;

			public YSF(LOe b) {
				W = b;
			}

			public void MP(LNg b, LNL c)  {
				// Removes the node map and the boundary provider that LOe.MP registered.
				W.y(c);
			}
		}
	}
}
