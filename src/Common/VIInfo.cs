using System;
using System.Collections.Generic;

namespace Milestone.Plugins.FaceMatching.Common{
	/// <summary>
	/// What the plug-in learnt of the host's cameras and of the face servers' cameras.
	/// </summary>
	public static class VIInfo{
		public static List<FaceCamera> FaceCameras = new List<FaceCamera>();
		public static List<VIServer> VIServers = new List<VIServer>();
		public static List<VICamera> VICameras = new List<VICamera>();

		/// <summary>
		/// A face server's camera and the address its Guid stands for.
		/// </summary>
		public class FaceCamera{
			public Guid GUID;
			public string IPAddr;
		}

		public class VIServer{
		}

		public class VICamera{
			public int ID;
			public int ServerID;
			public int Port;
			public string IPAddr;
			public string Name;
		}
	}
}
