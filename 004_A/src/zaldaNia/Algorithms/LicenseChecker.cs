namespace zaldaNia.Algorithms
{
	/// <summary>
	/// Decides whether the library runs licensed. <see cref="Graph"/>'s constructor reads the
	/// result: an invalid one freezes its node and edge lists, so every graph stays empty.
	/// </summary>
	/// <remarks>
	/// This build holds no licence keys and no means to verify one, so no key is ever valid: every
	/// check yields <see cref="LicenseStatus.Invalid"/>. The first result is kept in
	/// <see cref="Result"/> and answers all later checks. Only tests put a valid result there,
	/// through their own internal access, before they build graphs.
	/// </remarks>
	internal static class LicenseChecker
	{
		/// <summary>The outcome of a licence check.</summary>
		internal enum LicenseStatus
		{
			Invalid,
			Valid
		}

		/// <summary>The result of one licence check.</summary>
		internal sealed class LicenseResult
		{
			private readonly LicenseStatus status;

			internal LicenseResult(LicenseStatus status)
			{
				this.status = status;
			}

			internal LicenseStatus GetStatus()
			{
				return status;
			}
		}

		/// <summary>
		/// The kept result of the licence check, or <c>null</c> before the first check.
		/// </summary>
		internal static LicenseResult Result;

		/// <summary>Whether no licence check has been made yet.</summary>
		internal static bool IsResultMissing()
		{
			return Result == null;
		}

		/// <summary>
		/// Returns the kept result; before the first check, checks the given licence key (or
		/// <c>null</c> when no licence was found) and keeps the outcome.
		/// </summary>
		internal static LicenseResult GetLicense(string licenseKey)
		{
			LicenseResult result = Result;
			if (result == null)
			{
				result = Check(licenseKey);
				Result = result;
			}
			return result;
		}

		/// <summary>
		/// No key and no key format is known to this build, so no key passes.
		/// </summary>
		private static LicenseResult Check(string licenseKey)
		{
			return new LicenseResult(LicenseStatus.Invalid);
		}
	}
}
