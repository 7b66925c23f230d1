using System;

namespace LIBFacePluginCmn{
	/// <summary>
	/// The trial licence. Activating a trial is not part of this code, so none is running.
	/// </summary>
	public static class LicenseFlag{
		private static int _trialSecondsLeft;

		public static bool IsTrialLicense{ get; private set; }

		public static DateTime ExpiredDate{ get; private set; }

		/// <summary>
		/// Takes the seconds off the trial left; false once none is left, or where there is no
		/// trial.
		/// </summary>
		public static bool UpdateTrialPeriod(int seconds){
			if (!IsTrialLicense){
				return false;
			}
			_trialSecondsLeft = Math.Max(0, _trialSecondsLeft - seconds);
			return _trialSecondsLeft > 0;
		}
	}
}
