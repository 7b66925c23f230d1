using ASM970.control.GUI.FMPanel.FaceMatching.Server;
using Milestone.Plugins.FaceMatching.SetupWindow.Class;
using System.Collections.Generic;

namespace Milestone.Plugins.FaceMatching.PluginBase.Class{
	public static class CommonSetup{
		/// <summary>
		/// Replaces the panel's server list with the configured face servers. Each server is its
		/// own node, so that alarms from its address are matched to it.
		/// </summary>
		public static void SetupXmlConfig(){
			var servers = XmlConfig.GetAllServer();
			servers.Clear();
			foreach (var faceServer in DataStoreAccess.ConnectionSettings.FaceServers){
				int.TryParse(faceServer.OperationMode, out int operationMode);
				servers.Add(new FaceServer{
					IpAddr = faceServer.IPAddr,
					Port = faceServer.Port,
					EncryptionKey = faceServer.EncryptionKey,
					ServerVersion = faceServer.ServerVersion,
					OperationMode = operationMode,
					FMNodeList = new List<string>{ faceServer.IPAddr }
				});
			}
		}
	}
}
