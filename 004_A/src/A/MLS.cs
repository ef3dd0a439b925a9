/*
 * Declares internal void steps over FZE, WVE, GVE, XVE, UVE and YVE arguments.
 */
namespace A
{
	internal interface MLS
	{
		void VE(FZE S, WVE P, GVE L);
		/// <summary>
		/// AE and IE share one six-argument signature that starts with FZE and XVE and ends with
		/// KSE and ABE.
		/// </summary>
		void AE(FZE S, XVE P, UVE L, YVE T, KSE R, ABE K);
		void IE(FZE S, XVE P, UVE L, YVE T, KSE R, ABE K);
		/// <summary>
		/// ZE through HE share the four-argument shape that MRE.T and MTE.DS also use.
		/// </summary>
		void ZE(FZE S, WVE P, GVE L, YVE T);
		void QE(FZE S, WVE P, GVE L, YVE T);
		void ME(FZE S, WVE P, GVE L, YVE T);
		void DE(FZE S, WVE P, GVE L, YVE T);
		void JE(FZE S, WVE P, GVE L, YVE T);
		void HE(FZE S, WVE P, GVE L, YVE T);
	}
}
