/*
 * Checks four things: that DataStoreAccess.Load reads the settings file beside its assembly into
 * static sections and resets them when the file is absent; that UserLevelInfo and ConstantManager
 * return the right values; and that CommonSetup.SetupXmlConfig turns the loaded face servers into
 * XmlConfig's server list. The sections are static, so each test starts with Load, and Dispose
 * deletes the file so that no test sees another's.
 */
using ASM970.control.GUI.FMPanel.FaceMatching.Server;
using Milestone.Plugins.FaceMatching.Common;
using Milestone.Plugins.FaceMatching.PluginBase.Class;
using Milestone.Plugins.FaceMatching.SetupWindow.Class;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace FaceMatching.Tests{
	public class SettingsTests : IDisposable{
		private static readonly string DataStorePath = Path.Combine(Path.GetDirectoryName(typeof(DataStoreAccess).Assembly.Location), DataStoreAccess.FileName);

		public void Dispose(){
			// File.Delete does not throw when the file is absent, so tests that never write it
			// need no guard.
			File.Delete(DataStorePath);
		}

		[Fact]
		public void Load_ReadsTheDataStoreFile(){
			File.WriteAllText(DataStorePath, @"<DataStore>
  <ConnectionSettings><FaceServers>
    <FaceServerInfo><Name>fs1</Name><IPAddr>127.0.0.1</IPAddr><Port>8080</Port><ServerVersion>6.0.0.8</ServerVersion><EncryptionKey>k</EncryptionKey><OperationMode>1</OperationMode></FaceServerInfo>
  </FaceServers></ConnectionSettings>
  <GeneralSettings>
    <Categories><CategoryInfo><CategoryName>Watch</CategoryName><CategoryColor>-16711936</CategoryColor></CategoryInfo></Categories>
    <Similarity>true</Similarity><ComfirmAlarmDel>true</ComfirmAlarmDel><InitialScreen>2</InitialScreen>
  </GeneralSettings>
  <UserSettings><UserLevels>
    <UserLevelInfo><Function>FaceSearchs</Function><Levels><boolean>false</boolean><boolean>false</boolean><boolean>true</boolean><boolean>false</boolean><boolean>false</boolean><boolean>false</boolean></Levels></UserLevelInfo>
  </UserLevels></UserSettings>
</DataStore>");

			DataStoreAccess.Load();

			var server = Assert.Single(DataStoreAccess.ConnectionSettings.FaceServers);
			Assert.Equal(("fs1", "127.0.0.1", "8080", "6.0.0.8", "k", "1"), (server.Name, server.IPAddr, server.Port, server.ServerVersion, server.EncryptionKey, server.OperationMode));
			var category = Assert.Single(DataStoreAccess.GeneralSettings.Categories);
			Assert.Equal("Watch", category.CategoryName);
			// The colour is stored as a signed ARGB int: -16711936 is 0xFF00FF00, which gives
			// alpha 255, red 0, green 255 and blue 0.
			Assert.Equal((255, 0, 255, 0), (category.CategoryColor.A, category.CategoryColor.R, category.CategoryColor.G, category.CategoryColor.B));
			Assert.True(DataStoreAccess.GeneralSettings.Similarity);
			Assert.True(DataStoreAccess.GeneralSettings.ComfirmAlarmDel);
			// GetLatestAlarm is absent from the file and is expected to fall back to false.
			Assert.False(DataStoreAccess.GeneralSettings.GetLatestAlarm);
			Assert.Equal(2, DataStoreAccess.GeneralSettings.InitialScreen);
			var level = Assert.Single(DataStoreAccess.UserSettings.UserLevels);
			Assert.Equal(UserManageFunctions.FaceSearchs, level.Function);
			// Only the third of the six Levels flags is true in the file, and it is expected to be
			// read as ViewOnings.
			Assert.True(level.GetValue(UserManageLevels.ViewOnings));
			Assert.False(level.GetValue(UserManageLevels.AdminOnly));
		}

		[Fact]
		public void Load_WithoutAFile_StartsClean(){
			DataStoreAccess.Load();
			// What the control adds from the host's configuration is gone after the next Load.
			DataStoreAccess.ConnectionSettings.FaceServers.Add(new FaceServerInfo("fs1", "127.0.0.1", "8080", "", "", "", "", "0"));
			DataStoreAccess.GeneralSettings.DispFaceFrame = true;

			DataStoreAccess.Load();

			Assert.Empty(DataStoreAccess.ConnectionSettings.FaceServers);
			Assert.Empty(DataStoreAccess.GeneralSettings.Categories);
			Assert.False(DataStoreAccess.GeneralSettings.DispFaceFrame);
			Assert.Empty(DataStoreAccess.UserSettings.UserLevels);
		}

		[Fact]
		public void GetValue_PicksEachLevelsOwnFlag(){
			var levels = Enum.GetValues(typeof(UserManageLevels)).Cast<UserManageLevels>().ToList();
			Assert.Equal(6, levels.Count);
			foreach (var on in levels){
				// Each pass turns on exactly one level and passes the flags in enum value order,
				// so the constructor's parameters must follow that order for GetValue to be true
				// for that level alone.
				var flags = levels.Select(x => x == on).ToArray();
				var info = new UserLevelInfo(UserManageFunctions.Alarms, flags[0], flags[1], flags[2], flags[3], flags[4], flags[5]);
				Assert.All(levels, x => Assert.Equal(x == on, info.GetValue(x)));
			}
		}

		[Fact]
		public void ConstantManager_ReadsConstantsXml_AndAMissingKeyThrows(){
			Assert.Equal(0, ConstantManager.Instance.GetAsInt("FaceAlarmPopupAllTab"));
			Assert.Throws<KeyNotFoundException>(() => ConstantManager.Instance.GetAsInt("NoSuchConstant"));
		}

		[Fact]
		public void SetupXmlConfig_GivesEachServerItsOwnNode_AndReplacesEarlierServers(){
			DataStoreAccess.Load();
			DataStoreAccess.ConnectionSettings.FaceServers.Add(new FaceServerInfo("old", "127.0.0.9", "80", "", "", "", "", "0"));
			// The first round leaves a server named old in XmlConfig; the second round must drop
			// it, because only the two new addresses are expected.
			CommonSetup.SetupXmlConfig();

			DataStoreAccess.Load();
			DataStoreAccess.ConnectionSettings.FaceServers.Add(new FaceServerInfo("a", "127.0.0.1", "8080", "", "6.0.0.8", "key", "", "1"));
			DataStoreAccess.ConnectionSettings.FaceServers.Add(new FaceServerInfo("b", "127.0.0.2", "8081", "", "", "", "", "0"));
			CommonSetup.SetupXmlConfig();

			var servers = XmlConfig.GetAllServer();
			Assert.Equal(new[]{ "127.0.0.1", "127.0.0.2" }, servers.Select(x => x.IpAddr));
			Assert.All(servers, x => Assert.Equal(new[]{ x.IpAddr }, x.FMNodeList));
			// FaceServerInfo takes OperationMode as the string "1", while XmlConfig is expected to
			// give it back as the int 1.
			Assert.Equal(("8080", "key", "6.0.0.8", 1), (servers[0].Port, servers[0].EncryptionKey, servers[0].ServerVersion, servers[0].OperationMode));
			Assert.Equal(0, servers[1].OperationMode);
		}
	}
}
