/*
 * With no licence activated, expects both licence flags to stay false, UpdateTrialPeriod(60) to
 * report false, and TrialExpired to leave the stored-licence flag false.
 */
using Xunit;

namespace FaceMatching.Tests{
	public class LicenseTests{
		[Fact]
		public void WithoutAnActivatedLicence_NothingGrantsOne(){
			Assert.False(Milestone.Plugins.FaceMatching.SetupWindow.Class.LicenseFlag.IsStoredFacePluginLicense);
			Assert.False(LIBFacePluginCmn.LicenseFlag.IsTrialLicense);
			Assert.False(LIBFacePluginCmn.LicenseFlag.UpdateTrialPeriod(60));

			Milestone.Plugins.FaceMatching.SetupWindow.Class.LicenseFlag.TrialExpired();

			Assert.False(Milestone.Plugins.FaceMatching.SetupWindow.Class.LicenseFlag.IsStoredFacePluginLicense);
		}
	}
}
