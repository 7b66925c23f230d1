using System.Diagnostics;
using System.IO;
using VideoOS.Platform;

namespace Milestone.Plugins.FaceMatching.Common{
	/// <summary>
	/// The 32-bit bridge server that ships beside the plug-in.
	/// </summary>
	public static class BridgeX86Server{
		public const string ProcessName = "BridgeX86Server";

		/// <summary>
		/// Starts the bridge from the plug-in's folder unless it runs already.
		/// </summary>
		public static void StartProcess(){
			var folder = Path.GetDirectoryName(typeof(BridgeX86Server).Assembly.Location);
			var path = Path.Combine(folder, ProcessName + ".exe");
			if (!File.Exists(path)){
				EnvironmentManager.Instance.Log(false, ProcessName, path + " is absent: not started");
				return;
			}
			if (Process.GetProcessesByName(ProcessName).Length > 0){
				return;
			}
			Process.Start(new ProcessStartInfo(path){ WorkingDirectory = folder, UseShellExecute = false });
		}
	}
}
