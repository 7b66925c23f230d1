namespace Milestone.Plugins.FaceMatching.SetupWindow.Class{
	/// <summary>
	/// Whether a face plug-in licence is stored. Activating a licence is not part of this code,
	/// so the flag is only ever cleared.
	/// </summary>
	public static class LicenseFlag{
		public static bool IsStoredFacePluginLicense{ get; private set; }

		/// <summary>
		/// The trial has run out: the licence it gave is gone.
		/// </summary>
		public static void TrialExpired(){
			IsStoredFacePluginLicense = false;
		}
	}
}
