/*
 * Load reads DataStore.xml, found beside the assembly, with XmlSerializer and then publishes its
 * three sections as static properties. Until Load runs, or when the file is absent, those
 * properties hold empty settings. Code that reads them, such as CommonSetup's server list,
 * therefore needs Load to run first. Category colours are stored as ARGB integers, and user rights
 * are stored as flag arrays indexed by UserManageLevels.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Milestone.Plugins.FaceMatching.SetupWindow.Class{
	/// <summary>
	/// The plug-in's settings, read from the data store file beside the plug-in.
	/// </summary>
	public static class DataStoreAccess{
		public const string FileName = "DataStore.xml";

		/// <summary>
		/// The initializers mean readers never see null, even before Load.
		/// </summary>
		public static ConnectionSettings ConnectionSettings{ get; private set; } = new ConnectionSettings();
		public static GeneralSettings GeneralSettings{ get; private set; } = new GeneralSettings();
		public static UserSettings UserSettings{ get; private set; } = new UserSettings();

		/// <summary>
		/// Replaces the settings with those in the file, or with empty ones where there is none.
		/// </summary>
		public static void Load(){
			var path = Path.Combine(Path.GetDirectoryName(typeof(DataStoreAccess).Assembly.Location), FileName);
			var store = new DataStore();
			if (File.Exists(path)){
				using (var stream = File.OpenRead(path)){
					// A malformed file makes Deserialize throw InvalidOperationException out of
					// Load, before the assignments below, so the previous settings stay in place.
					store = (DataStore) new XmlSerializer(typeof(DataStore)).Deserialize(stream);
				}
			}
			// A section absent from the file keeps the empty object that DataStore's initializer
			// made.
			ConnectionSettings = store.ConnectionSettings;
			GeneralSettings = store.GeneralSettings;
			UserSettings = store.UserSettings;
		}
	}

	/// <summary>
	/// The data store file's root.
	/// </summary>
	public class DataStore{
		public ConnectionSettings ConnectionSettings{ get; set; } = new ConnectionSettings();
		public GeneralSettings GeneralSettings{ get; set; } = new GeneralSettings();
		public UserSettings UserSettings{ get; set; } = new UserSettings();
	}

	public class ConnectionSettings{
		public List<FaceServerInfo> FaceServers{ get; set; } = new List<FaceServerInfo>();
	}

	public class GeneralSettings{
		public List<CategoryInfo> Categories{ get; set; } = new List<CategoryInfo>();
		public bool Similarity{ get; set; }
		public bool GetLatestAlarm{ get; set; }
		public bool StatisticalReport{ get; set; }
		public bool ComfirmAlarmDel{ get; set; }
		public bool DispFaceFrame{ get; set; }
		public int InitialScreen{ get; set; }
	}

	public class UserSettings{
		public List<UserLevelInfo> UserLevels{ get; set; } = new List<UserLevelInfo>();
	}

	public class FaceServerInfo{
		/// <summary>
		/// XmlSerializer needs this parameterless constructor to build each entry.
		/// </summary>
		public FaceServerInfo(){
		}

		public FaceServerInfo(string name, string ipAddr, string port, string model, string version, string encryptionKey, string versionBK, string operationMode){
			Name = name;
			IPAddr = ipAddr;
			Port = port;
			Model = model;
			ServerVersion = version;
			EncryptionKey = encryptionKey;
			ServerVersionBK = versionBK;
			OperationMode = operationMode;
		}

		public string Name{ get; set; }
		public string IPAddr{ get; set; }
		public string Port{ get; set; }
		public string Model{ get; set; }
		public string ServerVersion{ get; set; }
		public string EncryptionKey{ get; set; }
		public string ServerVersionBK{ get; set; }
		/// <summary>
		/// OperationMode is kept as text. CommonSetup reads it with int.TryParse, so an empty or
		/// non-numeric value becomes 0.
		/// </summary>
		public string OperationMode{ get; set; }
	}

	public class CategoryInfo{
		public CategoryInfo(){
		}

		public CategoryInfo(string CategoryName, System.Drawing.Color CategoryColor){
			this.CategoryName = CategoryName;
			this.CategoryColor = CategoryColor;
		}

		public string CategoryName{ get; set; }

		/// <summary>
		/// Color is not serialized itself; CategoryColorArgb carries it as an int element under the
		/// name CategoryColor.
		/// </summary>
		[XmlIgnore]
		public System.Drawing.Color CategoryColor{ get; set; }

		/// <summary>
		/// The colour as the data store file holds it: 0xAARRGGBB.
		/// </summary>
		[XmlElement("CategoryColor")]
		public int CategoryColorArgb{
			// For example, Color.Red gives -65536 (0xFFFF0000 read as a signed int), and
			// FromArgb(-65536) gives back an unnamed colour. That colour is not equal to Color.Red
			// under Color's equality, because equality also compares the name.
			get => CategoryColor.ToArgb();
			set => CategoryColor = System.Drawing.Color.FromArgb(value);
		}
	}

	/// <summary>
	/// Which user levels may use one function: one flag a level, in UserManageLevels order.
	/// </summary>
	public class UserLevelInfo{
		public UserLevelInfo(){
		}

		/// <summary>
		/// The parameters follow UserManageLevels order, so Levels[(int)level] reads back the flag
		/// passed for that level. For example, viewOnly lands at index 4, which is ViewOnly.
		/// </summary>
		public UserLevelInfo(UserManageFunctions Function, bool adminOnly, bool outputOnly, bool viewOnings, bool areaRegistOnly, bool viewOnly, bool nomal){
			this.Function = Function;
			Levels = new[]{ adminOnly, outputOnly, viewOnings, areaRegistOnly, viewOnly, nomal };
		}

		public UserManageFunctions Function{ get; set; }
		/// <summary>
		/// By default all six flags are false. An array read from the file keeps its stored length,
		/// and one shorter than six makes GetValue throw IndexOutOfRangeException for the higher
		/// levels.
		/// </summary>
		public bool[] Levels{ get; set; } = new bool[6];

		public bool GetValue(UserManageLevels level){
			return Levels[(int) level];
		}
	}

	/// <summary>
	/// Each member's position is its index into Levels, so reordering the members changes which
	/// stored flag each level reads.
	/// </summary>
	public enum UserManageLevels{
		AdminOnly, OutputOnly, ViewOnings, AreaRegistOnly, ViewOnly, Nomal
	}

	public enum UserManageFunctions{
		Alarms, FaceRegistrations, FaceSearchs, FaceAlarmDeletes, FaceOutputSearchLists, PeopleSearchs, PeopleSearchOutputResults, AreaRegistrations
	}
}
