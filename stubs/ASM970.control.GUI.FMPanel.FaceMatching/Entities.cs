// Stand-in for the face-matching panel library: the library is not to be had.
using System;
using System.Collections.Generic;

namespace ASM970.control.GUI.FMPanel.Genetec.Sdk.Entities{
	public class Entity{
		public Guid Guid{ get; set; }
		public string Name{ get; set; }
		public int LogicalId{ get; set; }
	}

	public class Camera : Entity{
		public int TimeZone{ get; set; }
		public int ServerEquipmentId{ get; set; }
		public int RecorderEquipmentId{ get; set; }
		public VideoOS.Platform.Item Item{ get; set; }
	}

	/// <summary>
	/// A face-matching server; HierarchicalChildren holds the Guids of its cameras.
	/// </summary>
	public class FMUnit : Entity{
		public string IPAddr{ get; set; }
		public string Port{ get; set; }
		public int EncryptionSupport{ get; set; }
		public string EncryptionKey{ get; set; }
		public List<Guid> HierarchicalChildren{ get; } = new List<Guid>();
	}
}
