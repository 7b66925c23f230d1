// Stand-in for the host client SDK: the host program is not rebuilt.
using System;
using System.Diagnostics;
using System.Net;

namespace VideoOS.Platform{
	/// <summary>
	/// The host's environment: its log and the logged-in user.
	/// </summary>
	public class EnvironmentManager{
		public static EnvironmentManager Instance{ get; } = new EnvironmentManager();

		/// <summary>
		/// The OS user stands in for the user logged in to the host.
		/// </summary>
		public NetworkCredential LoginNetworkCredential{ get; } = new NetworkCredential(Environment.UserName, string.Empty);

		public void Log(bool isError, string source, string text){
			Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {(isError ? "ERROR" : "INFO")} {source}: {text}");
		}
	}
}
