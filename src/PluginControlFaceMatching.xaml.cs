/*
 * Hosts the face-matching panel (ucFMBase) as a view item in the video client and connects it to
 * configuration, live alarms and video playback. The private constructor loads bundled assemblies,
 * starts the bridge process and reads platform item configurations (face servers, cameras, users,
 * permission levels, categories, general settings) into DataStoreAccess, CommonUtil and VIInfo. It
 * then applies culture, permissions, face-server and camera entities, the first tab and the alarm
 * listener, in that order. Alarms from the static FaceAlarmListener are mapped to a unit index and
 * passed to the panel; the panel raises events back that open or update one notification popup,
 * whose thumbnails come from FaceThumbThreadManager. Its play button and the panel's video
 * requests open one record player at a time, and a static trial timer can lock the panel once the
 * license is gone.
 */
using ASM970.control.GUI.FMPanel.FaceMatching;
using ASM970.control.GUI.FMPanel.FaceMatching.Pages;
using ASM970.control.GUI.FMPanel.FaceMatching.Server;
using ParameterInfo = ASM970.control.GUI.FMPanel.FaceMatching.Server.ParameterInfo;
using ASM970.control.GUI.FMPanel.FaceMatching.UserControls;
using ASM970.control.GUI.FMPanel.FaceMatching.Utilitys;
using ASM970.control.GUI.FMPanel.Genetec.Sdk.Entities;
using Microsoft.CSharp.RuntimeBinder;
using Milestone.Plugins.FaceMatching.Common;
using Milestone.Plugins.FaceMatching.PluginBase.Class;
using Milestone.Plugins.FaceMatching.PluginBase.ViewModel;
using Milestone.Plugins.FaceMatching.PluginBase.Window;
using Milestone.Plugins.FaceMatching.SetupWindow.Class;
using Milestone.Plugins.FaceMatching.SetupWindow.Window;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using Milestone.Plugins.FaceMatching.PluginBase.Properties;

namespace Milestone.Plugins.FaceMatching.PluginBase{
	public partial class PluginControlFaceMatching : ViewItemWpfUserControl{

		/// <summary>
		/// A camera found in the platform configuration tree by getCameraItems;
		/// SetupFaceMatchingUnitsAndCameras matches face-server cameras against its IPAddress and
		/// copies it into VIInfo.VICameras.
		/// </summary>
		public class Camera{

			public enum CameraFieldOfView{
				Unknown, Fixed, PTZ, Panoramic, Dynamic, BusCamera
			}


			public enum CameraStatus{
				Unknown, Functional, Down, NotLicensed, HTTPAuthenticationError, RTSPAuthenticationError, ONVIFAuthenticationError, WriteError
			}



			/// <summary>
			/// ID and JoystickNumber are not set here and keep 0 unless assigned later; Port and
			/// Channel have no setter, so this is the only place they get a value.
			/// </summary>
			public Camera(int id, string name, int serverID, string ipAddress, int port, int channel, string accountName, string accountPassword, string cameraType, CameraFieldOfView fov, int displayOrder, CameraStatus status){
				Name = name;
				ServerID = serverID;
				IPAddress = ipAddress;
				Port = port;
				Channel = channel;
				CameraType = cameraType;
				DisplayOrder = displayOrder;
				Status = status;
			}

			public string CameraType{ get; set; }
			public int Channel{ get; }
			public int DisplayOrder{ get; set; }
			public int ID{ get; set; }
			public string IPAddress{ get; set; }
			public int JoystickNumber{ get; set; }
			public string Name{ get; set; }
			public int Port{ get; }
			public int ServerID{ get; set; }
			public CameraStatus Status{ get; set; }
		} // class Camera

		/// <summary>
		/// Pairs the address cut from a camera's name with its platform Item, so that a matched
		/// face camera can carry the Item on to video playback.
		/// </summary>
		public class CameraItem{
			public string IPAddress;
			public Item item;
		}


		/// <summary>
		/// User entry read from configuration; all values stay strings, and
		/// SetupFaceMatchingUserAuthority treats IsAdmin "1" as administrator and maps Level "0" to
		/// "5" to a permission level.
		/// </summary>
		public class UserInfoItem{
			public string Username;
			public string IsAdmin;
			public string Level;


			public UserInfoItem(string username, string isAdmin, string level){
				Username = username;
				IsAdmin = isAdmin;
				Level = level;
			}
		}




		/// <summary>
		/// Null until CreateInstance has run at least once.
		/// </summary>
		public static PluginControlFaceMatching Instance => _Instance;

		/// <summary>
		/// Each call replaces the shared instance and runs the full setup again. The replaced
		/// instance stops receiving thumbnails.
		/// </summary>
		public static void CreateInstance(){
			if (_Instance != null){
				FaceThumbThreadManager.Instance.GetFaceThumbCompleted -= _Instance.FaceThumbThreadManager_GetFaceThumbCompleted;
			}
			_Instance = new PluginControlFaceMatching();
		}



		/// <summary>
		/// Set only by CreateInstance, because the constructor is private.
		/// </summary>
		private static PluginControlFaceMatching _Instance;
		/// <summary>
		/// Cache of area id to area name for the server named in _dicAreaListServer ("ip:port");
		/// filled by GetAreaName.
		/// </summary>
		private Dictionary<int, string> _dicAreaList = new Dictionary<int, string>();
		private string _dicAreaListServer;
		/// <summary>
		/// Kept in step with servercameras: getCameraItems adds to both lists together, one entry
		/// per distinct address.
		/// </summary>
		private List<CameraItem> cameraItemList = new List<CameraItem>();
		private List<UserInfoItem> userInfoItemList = new List<UserInfoItem>();
		private List<Camera> servercameras = new List<Camera>();
		private WindowRecordPlayerSelectable _Player;
		/// <summary>
		/// Static, so one listener and its port binding are shared by every instance and survive
		/// CreateInstance.
		/// </summary>
		private static FaceAlarmListener _FaceAlarmListener;
		private NotificationWindow _alarmDialog;
		/// <summary>
		/// Alarm shown in the popup; NotificationWindow_Closed sets it to null, and the play button
		/// reads it.
		/// </summary>
		private UCFaceMatchingBase.AlarmNoticeEventArgs _popupAlarmInfo;
		private int _langType;
		private int _dateFormat;
		private int _timeFormat;
		/// <summary>
		/// Fallback owner window for the player, captured on the first visibility change when
		/// GetWindow(this) still returns null at that point.
		/// </summary>
		private System.Windows.Window popupOwner;
		/// <summary>
		/// Static, like the listener, so a new instance reuses the timer and its event
		/// subscription.
		/// </summary>
		private static TrialCheckTimer _TrialCheckTimer;




		private PluginControlFaceMatching() {


			EnvironmentManager.Instance.Log(false, "PluginControlFaceMatching", "PluginControlFaceMatching0");

			var myDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			try{
				// The assemblies are loaded before InitializeComponent so that the XAML can
				// resolve their types; the first failing load stops the rest and is only traced.
				Assembly.LoadFrom(Path.Combine(myDir, @"ASM970.control.GUI.FMPanel.FaceMatching.dll"));
				Assembly.LoadFrom(Path.Combine(myDir, @"WPFToolkit.dll"));
				Assembly.LoadFrom(Path.Combine(myDir, @"Microsoft.Expression.Interactions.dll"));
				Assembly.LoadFrom(Path.Combine(myDir, @"MahApps.Metro.dll"));
				Assembly.LoadFrom(Path.Combine(myDir, @"MahApps.Metro.IconPacks.dll"));
				Assembly.LoadFrom(Path.Combine(myDir, @"ControlzEx.dll"));
				Assembly.LoadFrom(Path.Combine(myDir, @"Dragablz.dll"));
				Assembly.LoadFrom(Path.Combine(myDir, @"MaterialDesignThemes.Wpf.dll"));
				Assembly.LoadFrom(Path.Combine(myDir, @"MaterialDesignThemes.MahApps.dll"));
				Assembly.LoadFrom(Path.Combine(myDir, @"MaterialDesignColors.dll"));
			} catch(Exception e)

			{
				Trace.WriteLine(e.ToString());
			}

			EnvironmentManager.Instance.Log(false, "PluginControlFaceMatching", "PluginControlFaceMatching1");

			// Builds the XAML tree, including ucFMBase, which every later setup step uses.
			InitializeComponent();

			EnvironmentManager.Instance.Log(false, "PluginControlFaceMatching", "PluginControlFaceMatching2");


			try{

				// サーバーを開始

				BridgeX86Server.StartProcess();

				// 設定情報の取得

				LoadData();
				// The timer must exist before IsDisplayable is read, because the getter starts it
				// for a trial license.
				SetupTrialTimer();

				// 設定情報に沿って、パネルの機能制御

				if (!IsDisplayable){
					// Without a license the panel stays built but unconfigured: no permissions,
					// cameras or alarm listener are set up.
					return;
				}


				// VIから情報を取得する。


				LoadItemData();
				// LoadItemData just above fills the server, user, permission and camera lists and
				// the date/time formats that the following steps read, so it has to run first;
				// SetupXmlConfig is needed before alarms are matched to servers in
				// PopupAlarmFaceMatching.
				CommonSetup.SetupXmlConfig();
				SetupFaceMatchingCulture();
				SetupFaceMatchingUserAuthority();
				SetupFaceMatchingInitialize();
				SetupFaceMatchingUnitsAndCameras();
				SetupFaceMatchingSelectScreen();
				SetupFaceAlarmListener();


				// A negative tab index means no tab could be selected, so the user is told that
				// nothing is displayable.
				if (ucFMBase.GetSelectedTab() < 0){
					ShowMessage(Milestone.Plugins.FaceMatching.PluginBase.Properties.Resources.MessageNoDisplayableTabs);
				}

			} catch(Exception e){

				// Any exception in setup is logged as a stack trace only, and every step after the
				// failing one is skipped.
				EnvironmentManager.Instance.Log(false, "PluginControlFaceMatching", e.StackTrace);
			}





			EnvironmentManager.Instance.Log(false, "PluginControlFaceMatching", "PluginControlFaceMatching3");
		} // public PluginControlFaceMatching() 




		/// <summary>
		/// Reading this property has side effects: without a license it shows a modal message and
		/// returns false; otherwise it may start the trial timer and refreshes the logo and expiry
		/// display.
		/// </summary>
		public bool IsDisplayable{
			get{

				// ライセンス認証されていない場合は、警告メッセージを表示して表示を抑制する

				if (!Milestone.Plugins.FaceMatching.SetupWindow.Class.LicenseFlag.IsStoredFacePluginLicense){
					ShowMessage( Milestone.Plugins.FaceMatching.PluginBase.Properties.Resources.MessageNoLicense);
					if (ucFMBase != null){

						
							ucFMBase.SetDispPanasonicLogoExp(  LIBFacePluginCmn.LicenseFlag.ExpiredDate, true, false);
						
					}

					return false;
				}


				// トライアル・ライセンスの場合は、タイマーを開始する

				if (LIBFacePluginCmn.LicenseFlag.IsTrialLicense &&
				    _TrialCheckTimer != null){
					// The timer only runs while a trial license is in use; its handler decides
					// whether to restart it.
					_TrialCheckTimer.StartTimer();
				}

				// ポップアップも含めて共通的に表示可能チェック

				if (ucFMBase != null){
					// The expiry banner shows the trial variant when neither license flag is set
					// and the other variant for a stored non-trial license; for a trial license
					// both are false.
					bool dispTrialExp = ( !Milestone.Plugins.FaceMatching.SetupWindow.Class.LicenseFlag.IsStoredFacePluginLicense  && !LIBFacePluginCmn.LicenseFlag.IsTrialLicense);
					bool dispPanExp = (Milestone.Plugins.FaceMatching.SetupWindow.Class.LicenseFlag.IsStoredFacePluginLicense &&
					                   !LIBFacePluginCmn.LicenseFlag.IsTrialLicense);
					ucFMBase.SetDispPanasonicLogoExp( LIBFacePluginCmn.LicenseFlag.ExpiredDate, dispTrialExp, dispPanExp);
				}

				return true;
			}
		}



		/// <summary>
		/// Must run before LoadItemData, which appends to the lists held by DataStoreAccess.
		/// </summary>
		public void LoadData(){
			// XMLファイルから作成元のデータを取り出す。
			
				DataStoreAccess.Load();
			
		}


		/// <summary>
		/// Opens playback of the given camera starting at the current time; unlike
		/// PageView_VideoControl it does not start playing automatically.
		/// </summary>
		public void ShowRecordPlayerWindow(int cameraID, Item cameraItem){

			// 全タブから再生を行えるようにする。
			DateTime playTime = DateTime.Now;

			// Only one player exists; the earlier window is closed before a new one replaces it.
			if (_Player != null){
				_Player.Close();
				_Player = null;
			}

			_Player = new WindowRecordPlayerSelectable(cameraID, playTime, cameraItem);


			_Player.SetCulture(_langType);
			_Player.SetDayFormat(_dateFormat, _timeFormat);

			// GetWindow returns null while the control has no window yet, so the owner captured in
			// ViewItemWpfUserControl_IsVisibleChanged is used instead.
			_Player.Owner = System.Windows.Window.GetWindow(this);
			if (_Player.Owner == null){
				_Player.Owner = popupOwner;
			}

			_Player.WindowStartupLocation = WindowStartupLocation.CenterOwner;


			//-------------------------
			// 自前でイベントを登録
			//-------------------------
			_Player.evRegistFaceImageCall += Player_evRegistFaceImageCall;
			_Player.evSetFaceImageCall += Player_evSetFaceImageCall;




			_Player.Show();
		} //public void ShowRecordPlayerWindow(int cameraID)

		/// <summary>
		/// Modal: the call returns only after the user closes the message, so the caller's next
		/// step waits for it.
		/// </summary>
		public void ShowMessage(string msg){
			new  WindowMessage(Milestone.Plugins.FaceMatching.SetupWindow.ViewModel.WindowMessageViewModel.WindowType.OK){
				Message = msg,
				  WindowTitle =Milestone.Plugins.FaceMatching.PluginBase.Properties.Resources.MessageWindowTitle,
				Owner = System.Windows.Application.Current.MainWindow,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			}.ShowDialog();
		}




		/// <summary>
		///  顔照合アラームリスナーのクローズ
		/// </summary>
		public void CloseFaceAlarmListener(){
			// The listener is static, so closing it affects every instance; SetupFaceAlarmListener
			// creates a new one afterwards.
			if (_FaceAlarmListener != null){
				_FaceAlarmListener.Dispose();
				_FaceAlarmListener = null;
			}
		}




		//  顔照合パネルの各種設定を行う

		private void SetupFaceMatchingCulture(){

			//  顔照合パネルのUIカルチャを設定する

			var lang = "en";
			// lang is fixed to "en" here, so _langType always becomes 0; the other cases map
			// language codes to indices 1 to 8.
			switch (lang){
				case "en":
				_langType = 0;
				break;
			case "zh-CN":
				_langType = 1;
				break;
			case "ja":
				_langType = 2;
				break;
			case "de":
				_langType = 3;
				break;
			case "es":
				_langType = 4;
				break;
			case "fr":
				_langType = 5;
				break;
			case "it":
				_langType = 6;
				break;
			case "ru":
				_langType = 7;
				break;
			case "th":
				_langType = 8;
				break;
			default:
				_langType = 0;
				break;
			}



			//  顔照合パネルの表示言語を設定する

			ucFMBase.SetCulture(_langType);
			// _dateFormat and _timeFormat come from setGeneralSettings, which LoadItemData has
			// already run; they stay 0 when the settings lack them.
			ucFMBase.SetDayFormat(_dateFormat, _timeFormat);
			

			// The formats are also stored globally so that other code formats dates the same way.
			CommonUtil.DayFormatType = _dateFormat;
			CommonUtil.TimeFormatType = _timeFormat;
		}

		// 登録、検知エリアの設定関係。

		private void SetupFaceMatchingUnitsAndCameras(){

			// 設定から顔照合ユニットの情報を取得し、ユニット配下にカメラを配置する。
			List<Entity> faceInitial = new List<Entity>(); // FMUnit, CamInfo,
			//  カメラ情報を初期化
			VIInfo.FaceCameras.Clear();

			// Face servers get logical ids 1, 2, 3 in the order of ConnectionSettings.FaceServers;
			// faceAlarm_RTAlarmEventHandler relies on the same order to compute its unit index.
			int logicalId = 1;
			foreach (var faceServer in DataStoreAccess.ConnectionSettings.FaceServers){
				FMUnit srv = new FMUnit();
				srv.IPAddr = faceServer.IPAddr;
				srv.Port = faceServer.Port;
				srv.Name = faceServer.Name;
				// EncryptionSupport is set to 1 only when a key is configured; otherwise the
				// FMUnit keeps its defaults.
				if (!string.IsNullOrEmpty(faceServer.EncryptionKey)){
					srv.EncryptionSupport = 1;
					srv.EncryptionKey = faceServer.EncryptionKey;
				}

				srv.LogicalId = logicalId++;
				// The logical id fills the last GUID group, padded to twelve digits: id 3 gives
				// 00000000-0000-0000-0000-000000000003.
				srv.Guid = new Guid("00000000-0000-0000-0000-" + $"{srv.LogicalId:000000000000}");
				faceInitial.Add(srv);


				JsonUtil.SetCheckKey(srv.IPAddr);

				// 各服務器のカメラ情報を取得する
				Dictionary<Guid, int> cameras = new Dictionary<Guid, int>( );
				int camCount = 0;
				// Fills cameras with the face server's camera GUIDs; each GUID becomes a child of
				// the unit before it is checked below.
				CameraInfo.GetCameraInfo(srv.IPAddr, srv.Port, ref cameras, ref camCount);
				foreach (var cam in cameras )
				{
					srv.HierarchicalChildren.Add( cam.Key );

				}

				// 登録済みのカメラか否かチェックする
				foreach (var cam in cameras)
				{
					// A camera GUID whose last group does not decode to four numbers yields null,
					// and that camera is dropped from the unit.
					string ip_addr = ConvertGuidToIPAddress(cam.Key.ToString());
					if (string.IsNullOrEmpty(ip_addr))
					{
						// IPアドレス取得に失敗したら、リストから除外
						foreach (var childID in srv.HierarchicalChildren.ToArray())
						{
							if (cam.Key.ToString() == childID.ToString())
							{
								srv.HierarchicalChildren.Remove(childID);
								break;
							}
						}
						continue;
					}

					bool matched = false;
					// Every platform camera is compared by resolved address, so a host name in a
					// camera's name still matches the decoded address.
					foreach (var serverCam in servercameras)
					{
						string serverCamIpAddr = ConvertHostNameToIpAddress(serverCam.IPAddress);
						if (ip_addr == serverCamIpAddr)
						{
							// 一致あり。
							// Guid、カメラ名、カメラIDが一致するものを返す。
							ASM970.control.GUI.FMPanel.Genetec.Sdk.Entities.Camera camera = new ASM970.control.GUI.FMPanel.Genetec.Sdk.Entities.Camera();
							camera.Guid = cam.Key;
							camera.Name = serverCam.Name;
							// Offset in minutes from UTC without daylight saving; for UTC+9 this
							// is 540.
							camera.TimeZone = (int)TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes;
							camera.LogicalId = serverCam.ID;
							camera.ServerEquipmentId = srv.LogicalId;
							camera.RecorderEquipmentId = serverCam.ServerID;
							// Looked up with the raw, unresolved address, the same key
							// getCameraItems stored.
							CameraItem cameraItem = cameraItemList.Find(x => (x.IPAddress == serverCam.IPAddress));
							camera.Item = cameraItem.item;
							// カメラ情報を追加
							bool alreadyAdded = false;
							// faceInitial holds the units and all cameras added so far, so a GUID
							// already taken by another unit or camera is not added again.
							foreach (var faceItem in faceInitial)
							{
								if (faceItem.Guid == camera.Guid)
								{
									// 同一GUIDが登録済みなら終了
									alreadyAdded = true;
									break;
								}
							}
							if (!alreadyAdded)
							{
								matched = true;
								faceInitial.Add(camera);

								// 擬似GUIDを使ったため、IPアドレスと結びつける
								VIInfo.FaceCamera faceCamera = new VIInfo.FaceCamera();
								faceCamera.GUID = camera.Guid;
								faceCamera.IPAddr = ip_addr;

								VIInfo.FaceCameras.Add(faceCamera);
							}

						}
					}
					// matched is set only when a camera was added, so a camera with no address
					// match, or whose GUID was already present, is removed from this unit's
					// children.
					if (!matched)
					{
						foreach (var childID in srv.HierarchicalChildren.ToArray())
						{
							if (cam.Key.ToString() == childID.ToString())
							{
								srv.HierarchicalChildren.Remove(childID);
								break;
							}
						}
					}

				}
			}

			// The panel receives the units together with their matched cameras in one list; the
			// owner window may be null this early.
			ucFMBase.SetupDataFromVI(faceInitial, System.Windows.Window.GetWindow(this));





			//  カメラ情報を初期化

			VIInfo.VIServers.Clear();
			// VIInfo.VICameras is rebuilt from every platform camera found, whether or not it
			// matched a face-server camera.
			VIInfo.VICameras.Clear();

			foreach (var camera in servercameras)
			{
				VIInfo.VICamera vicam = new VIInfo.VICamera();
				vicam.ID = camera.ID;
				vicam.ServerID = camera.ServerID;
				vicam.IPAddr = camera.IPAddress;
				vicam.Port = camera.Port;
				vicam.Name = camera.Name;
				VIInfo.VICameras.Add(vicam);
			}



		}

		//  オペレーションプリビレッジに応じた各種設定を行う

		private void SetupFaceMatchingUserAuthority(){

			// ユーザー権限の取得

			bool FuncON_Alert = false;
			bool FuncON_Register = false;
			bool FuncON_Search = false;
			bool FuncON_SearchDel = false;
			bool FuncON_Output = false;
			bool FuncON_KWSearch = false;
			bool FuncON_OutputChk = false;
			bool FuncON_Area = false;

			// A user not found in userInfoItemList, or with an unknown Level, keeps this level.
			UserManageLevels userLevel = UserManageLevels.ViewOnings;

			string Username = EnvironmentManager.Instance.LoginNetworkCredential.UserName;
			var userInfo = userInfoItemList.Find(x => (x.Username == Username));
			if (userInfo != null){
				CommonUtil.OperationUserName = Username;

				// The IsAdmin value "1" overrides Level; any other value falls through to the
				// Level mapping.
				if (userInfo.IsAdmin.Equals("1")){
					userLevel = UserManageLevels.AdminOnly;
				} else{
					switch (userInfo.Level){
					case "0":
						userLevel = UserManageLevels.AdminOnly;
						break;
					case "1":
						userLevel = UserManageLevels.OutputOnly;
						break;
					case "2":
						userLevel = UserManageLevels.ViewOnings;
						break;
					case "3":
						userLevel = UserManageLevels.AreaRegistOnly;
						break;
					case "4":
						userLevel = UserManageLevels.ViewOnly;
						break;
					case "5":
						userLevel = UserManageLevels.Nomal;
						break;
					default:
						break;
					}
				}

			}

			// Read from a named constant, outside the per-user permission tables.
			CommonUtil.IsFaceAlarmPopupAllTab = ConstantManager.Instance.GetAsInt("FaceAlarmPopupAllTab");

			//DataStoreユーザー権限情報から各権限を取得する
			foreach (var userLevelInfo in DataStoreAccess.UserSettings.UserLevels)
			{
				// Each flag takes the setting for the current user's level; a function with no
				// entry keeps false, and with two entries the later one wins.
				switch (userLevelInfo.Function)
				{
					case UserManageFunctions.Alarms:
						FuncON_Alert = userLevelInfo.GetValue(userLevel);
						break;
					case UserManageFunctions.FaceRegistrations:
						FuncON_Register = userLevelInfo.GetValue(userLevel);
						break;
					case UserManageFunctions.FaceSearchs:
						FuncON_Search = userLevelInfo.GetValue(userLevel);
						break;
					case UserManageFunctions.FaceAlarmDeletes:
						FuncON_SearchDel = userLevelInfo.GetValue(userLevel);
						break;
					case UserManageFunctions.FaceOutputSearchLists:
						FuncON_Output = userLevelInfo.GetValue(userLevel);
						break;
					case UserManageFunctions.PeopleSearchs:
						FuncON_KWSearch = userLevelInfo.GetValue(userLevel);
						break;
					case UserManageFunctions.PeopleSearchOutputResults:
						FuncON_OutputChk = userLevelInfo.GetValue(userLevel);
						break;
					case UserManageFunctions.AreaRegistrations:
						FuncON_Area = userLevelInfo.GetValue(userLevel);
						break;
				}
			}

			// アラート表示に関する制御

			CommonUtil.IsEnabledAlarm = FuncON_Alert;


			// 顔登録に関する制御
			CommonUtil.SetFaceRegistPermission(FuncON_Register);



			// 顔照合に関する制御

			CommonUtil.IsEnabledAlarmSearchFaceSearch = FuncON_Search;



			// 顔照合検索結果削除に関する制御
			CommonUtil.SetFaceAlarmDelete(FuncON_SearchDel);


			// 顔照合検索結果出力に関する制御
			CommonUtil.SetFaceAlarmFileOutput(FuncON_Output);



			// KnowWho Serverに関する制御
			CommonUtil.IsKnowWhoServerEnabled = FuncON_KWSearch;


			// アラーム出力に関する制御
			CommonUtil.IsAlarmOutputEnabled = FuncON_OutputChk;

			// 関心エリア登録に関する制御
			CommonUtil.SetFaceAreaRegistPermission(FuncON_Area);

		} // private void SetupFaceMatchingUserAuthority()

		//  顔照合パネルの初期化に関連する設定を行う

		private void SetupFaceMatchingInitialize(){

			//  イベントを登録
			ucFMBase.VideoControl += PageView_VideoControl;
			// These handlers connect the panel to video playback and to the alarm popup.
			ucFMBase.FaceMatchingAlarmEvent += uc_Face_FaceMatchingAlarmEvent;
			ucFMBase.NotifyAlarmDetailsEvent += uc_Face_NotifyAlarmDetailsEvent;

			// アラートに関する制御
			ucFMBase.SetAlarmVisible(CommonUtil.IsEnabledAlarm);




			// 顔照合に関する制御
			ucFMBase.SetAlarmSearchVisible(CommonUtil.IsEnabledAlarmSearchFaceSearch);



			ucFMBase.SetFaceSearchVisible( CommonUtil.IsEnabledAlarmSearchFaceSearch );

			ucFMBase.SetAgeGenderEnable( DataStoreAccess.GeneralSettings.StatisticalReport );


			// 仕様を共通化する
			ucFMBase.CautionFaceListEnable = true;

			// アラートの看視状態を初期化

			CommonUtil.SettingNotifyItem.ThumbSlideValue = 1d;  ////   ユーザーが選択したサムネイルサイズから、スライダー移動距離に変更

			// Categories are numbered from 1 in the order stored by setGeneralSettings, and each
			// number gets that category's RGB colour; alpha is dropped.
			CommonUtil.CategoryList = new SortedList<int, string>();
			CommonUtil.AllRemoveCategoryColor();
			int i = 1;
			foreach (var category in DataStoreAccess.GeneralSettings.Categories)
			{
				CommonUtil.CategoryList.Add(i, category.CategoryName);
				CommonUtil.SetCategoryColor(i, category.CategoryColor.R, category.CategoryColor.G, category.CategoryColor.B);
				i++;
			}


			// 類似度を表示するかどうかを初期化
			CommonUtil.SimilarityVisible = DataStoreAccess.GeneralSettings.Similarity;
			//  アラーム削除時の確認ダイアログを表示するかどうかを初期化
			ucFMBase.ConfirmAlmDel = DataStoreAccess.GeneralSettings.ComfirmAlarmDel;

			//  顔枠を表示するかどうかを初期化
			ucFMBase.DispFaceFrame = DataStoreAccess.GeneralSettings.DispFaceFrame;
			// Runs after DispFaceFrame and the other options above are set.
			ucFMBase.InitCalendar();

			// 最新アラームを取得する場合はこちらを使用する。

			if (CommonUtil.IsEnabledAlarm && DataStoreAccess.GeneralSettings.GetLatestAlarm){
				// The latest alarms are only loaded when the user may see alarms and the setting
				// asks for them.
				ucFMBase.AlarmListInit();
			}
		}

		/// <summary>
		/// Splits a packed ARGB integer into bytes: 0xFF102030 (a negative int) gives a=255, r=16,
		/// g=32, b=48; the long mask keeps the sign bit from spoiling alpha.
		/// </summary>
		private System.Drawing.Color getColorFromARGB(int argb){
			
			byte a = (byte) (((argb & 0xff000000L) >> 24) & 0xff);
			byte r = (byte) ((argb & 0x00ff0000) >> 16 & 0xff);
			byte g = (byte) ((argb & 0x0000ff00) >> 8 & 0xff);
			byte b = (byte) (argb & 0x000000ff);
			return System.Drawing.Color.FromArgb( a, r, g, b);
		}

		/// <summary>
		/// A negative argument selects the configured initial screen; any other value is passed
		/// straight to SelectTab.
		/// </summary>
		private void SetupFaceMatchingSelectScreen(int select = -1){

			// 最初の画面を表示するかどうかを初期化

			// 最初に表示する


			if (select < 0){
				ucFMBase.SelectTab(DataStoreAccess.GeneralSettings.InitialScreen);
			} else{
				ucFMBase.SelectTab(select);
			}

		}

		//  顔照合アラームリスナーの初期化処理を行う

		private void SetupFaceAlarmListener(){
			// The static listener is created once and reused across instances.
			if (_FaceAlarmListener == null){
				_FaceAlarmListener = new FaceAlarmListener();
			}
			// Started on every network interface at port 1818 on each setup; the handlers set next
			// replace whatever was set before.
			_FaceAlarmListener.Start(IPAddress.Any, 1818);
			_FaceAlarmListener.SetRTAlarmEventHandler(faceAlarm_RTAlarmEventHandler);
			_FaceAlarmListener.SetAlarmDeleteEventHandler(faceAlarm_AlarmDeleteEventHandler);

			// CreateInstance removes this subscription from the replaced instance before a new one
			// adds its own.
			FaceThumbThreadManager.Instance.GetFaceThumbCompleted += FaceThumbThreadManager_GetFaceThumbCompleted;
		}







		public string ConvertGuidToIPAddress(string guid)
		{
			string ip_addr = null;
			try
			{
				string[] items = guid.Split('-');
				var chars = items[items.Length - 1].ToCharArray();
				// Leading zeros vanish through the int conversion, so "001" becomes "1" in the
				// address.
				int n1 = Convert.ToInt32(chars[0].ToString() + chars[1].ToString() + chars[2].ToString());
				int n2 = Convert.ToInt32(chars[3].ToString() + chars[4].ToString() + chars[5].ToString());
				int n3 = Convert.ToInt32(chars[6].ToString() + chars[7].ToString() + chars[8].ToString());
				int n4 = Convert.ToInt32(chars[9].ToString() + chars[10].ToString() + chars[11].ToString());

				ip_addr = n1.ToString() + "." + n2.ToString() + "." + n3.ToString() + "." + n4.ToString();
			}
			catch (Exception e)
			{
				// 取得に失敗したらnullを返す
				ip_addr = null;
			}
			return ip_addr;
		}

		/// <summary>
		/// An address literal is returned unchanged, a host name is resolved to its first DNS
		/// address, null or empty is returned as given, and a failed lookup gives "".
		/// </summary>
		private string ConvertHostNameToIpAddress(string ipAddress)
		{
			string ip_addr = ipAddress;
			try
			{
				if (!string.IsNullOrEmpty(ipAddress))
				{
					if (!IPAddress.TryParse(ipAddress, out _))
					{
						// A failed DNS lookup or an empty address list throws, which the catch
						// turns into "".
						ip_addr = Dns.GetHostEntry(ipAddress).AddressList[0].ToString();
					}
				}
			}
			catch (Exception e)
			{
				ip_addr = "";
			}
			return ip_addr;
		}

		/// <summary>
		/// Server ids are 1-based positions in FaceServers: 1 gives index 0, while 0, negative or
		/// too large ids give null.
		/// </summary>
		private FaceServerInfo GetFaceServer(int serverid){
			int n = serverid - 1;
			if (0 <= n && n < DataStoreAccess.ConnectionSettings.FaceServers.Count){
				return DataStoreAccess.ConnectionSettings.FaceServers[n];
			}
			return null;
		}

		/// <summary>
		/// Shows the first alarm in a new popup or updates the open one; it reruns itself on the UI
		/// thread when called from another thread.
		/// </summary>
		private void PopupAlarmFaceMatching(UCFaceMatchingBase.AlarmNoticeEventArgs alm){
			// Invoke blocks the calling thread until the popup has been updated.
			if (!Dispatcher.CheckAccess()){
				Dispatcher.Invoke(() => PopupAlarmFaceMatching(alm));
				return;
			}

			_popupAlarmInfo = alm;


			// アラーム情報を取得する

			string encryptKey = null;
			Uri uri = new Uri(alm.AlarmData.matchingFaceUri);

			JsonUtil jUtil = new JsonUtil();

			//   60008 なら 6.0.0.8
			int srcSvVer = 100;
			bool blIsRedundant = false;

			string svIpAddr = string.Empty;
			string svPort = string.Empty;
			// The alarm's image host is matched against each server's node list, or against the
			// server's own address when it has no nodes; without a match the key stays null and
			// the version stays 100.
			foreach (var s in XmlConfig.GetAllServer()){
				if (s.FMNodeList != null && s.FMNodeList.Count > 0){
					foreach (var t in s.FMNodeList){
						if (t == uri.Host){
							encryptKey = jUtil.createEncryptKey(s.EncryptionKey);
							srcSvVer = CommonUtil._versionStringToInt(s.ServerVersion);
							blIsRedundant = ((s.OperationMode == 0) ? false : true);
							svIpAddr = s.IpAddr;
							svPort = s.Port;
							break;
						}
					}
					// The inner break leaves only the node loop, so the found key is checked here
					// to stop the outer loop too.
					if (encryptKey != null){
						break;
					}
				} else if (s.IpAddr == uri.Host){
					encryptKey = jUtil.createEncryptKey(s.EncryptionKey);
					srcSvVer = CommonUtil._versionStringToInt(s.ServerVersion);
					blIsRedundant = ((s.OperationMode == 0) ? false : true);
					svIpAddr = s.IpAddr;
					svPort = s.Port;
					break;
				}
			}

			// Thumbnails are fetched on another thread and arrive later through
			// FaceThumbThreadManager_GetFaceThumbCompleted.
			FaceThumbThreadManager.Instance.StartFaceThumbThread( alm.AlarmData.matchingFaceUri, alm.AlarmData.registeredFaceUri , encryptKey );

			string svName = string.Empty;
			int svidno = 0;
			if (Int32.TryParse(alm.AlarmData.server_id, out svidno)){
				// GetFaceServer returns null for an id out of range, and the name stays empty.
				svName = GetFaceServer(svidno)?.Name ?? string.Empty;
			}



			// 情報を元に顔照合アラーム通知画面を更新する

			if (_alarmDialog == null){
				// The first alarm creates the popup, fills it, sets the count to 1 and subscribes
				// to its events; NotificationWindow_Closed undoes the subscriptions.
				System.Windows.Window owner = System.Windows.Window.GetWindow(this);
				_alarmDialog = new NotificationWindow(owner, NotificationWindow.NotificationMode.FaceMatching);
				_alarmDialog.IsDispFaceFrameOnAlarm = false;
				SetAlarmPopupContents(svName, srcSvVer, blIsRedundant, svIpAddr, svPort);
				_alarmDialog.Count = 1 ;
				_alarmDialog.Closed += NotificationWindow_Closed;
				_alarmDialog.CloseBtn.Click += NotificationWindow_CloseBtn_Click;
				_alarmDialog.PlayBtn.Click += NotificationWindow_PlayBtn_Click;
				// The third argument is true only when the owner window is maximized.
				_alarmDialog.AdjustSize(1, 0, _alarmDialog.Owner.WindowState == System.Windows.WindowState.Maximized ? true : false);
				_alarmDialog.Show();

			} else{
				// With a popup already open, its mode is reset and its contents replaced by the
				// newer alarm, and the count grows by one.
				_alarmDialog.SetModeVisual(NotificationWindow.NotificationMode.FaceMatching);
				SetAlarmPopupContents(svName, srcSvVer, blIsRedundant, svIpAddr, svPort);
				_alarmDialog.Count += 1;
			}
		}

		

		/// <summary>
		/// Fills the popup from _popupAlarmInfo; a null value, after the popup has closed, leaves
		/// it untouched.
		/// </summary>
		private void SetAlarmPopupContents(string serverName, int ver, bool isRedundant, string svIpAddr, string svPort){
			if (_popupAlarmInfo == null){
				return;
			}
			RTAlarmDataList alarm = _popupAlarmInfo.AlarmData;

			//  Detect_status = 1 ならポップアップには顔で登録されたものであることを表示する

			if (alarm.detect_status != "1"){
				_alarmDialog.OutlineText = Milestone.Plugins.FaceMatching.PluginBase.Properties.Resources.ALARMTYPE_FACEMATCH;
			} else{
				_alarmDialog.OutlineText = Milestone.Plugins.FaceMatching.PluginBase.Properties.Resources.ALARMTYPE_FACEALARM;
			}

			// The face box comes from the alarm; the original size is set to 0 before
			// CheckAndDispFaceFrame reads these values.
			_alarmDialog.matching_face_x = alarm.matching_face_x;
			_alarmDialog.matching_face_y = alarm.matching_face_y;
			_alarmDialog.matching_face_w = alarm.matching_face_w;
			_alarmDialog.matching_face_h = alarm.matching_face_h;
			_alarmDialog.matching_face_org_size_h = 0;
			_alarmDialog.matching_face_org_size_w = 0;

			_alarmDialog.CheckAndDispFaceFrame();


			// 最初に通知された情報は元のポップアップに気を遣わなくてよいが、後で来る情報はポップアップ元を
			// チェックしなければならない（いきなり評価情報が来ない事があるので）。
			_alarmDialog.AlarmDttm         = alarm.timestamp;          // アラーム日時
			_alarmDialog.CamGUID           = _popupAlarmInfo.CameraData.Guid.ToString();  // カメラGUID
			_alarmDialog.MatchingFaceUri   = alarm.matchingFaceUri;    //  照合Uri
			_alarmDialog.RegisteredFaceUri = alarm.registeredFaceUri;  //  登録Uri

			// Three layouts: detect_status "1" shows the area and camera name without a colour,
			// the largest popup size shows name, age, gender and remarks, and other sizes show
			// time, server, camera and category.
			if (alarm.detect_status == "1"){

				// detect_status = 1 のときは登録カメラ名を出す

				_alarmDialog.TopDetailText = alarm.timestamp;
				_alarmDialog.MidDetailText = serverName;
				_alarmDialog.BotDetailText = GetAreaName( svIpAddr, svPort);
				_alarmDialog.CategoryText = _popupAlarmInfo.CameraData.Name;
				_alarmDialog.CategoryColorVisibility = Visibility.Collapsed;
				_alarmDialog.CategoryTextVisibility = Visibility.Visible;
				_alarmDialog.RemarksText = string.Empty;
				_alarmDialog.IsToolTipVisible = false;
				_alarmDialog.TopDetailOtherVisibility = Visibility.Collapsed;
				_alarmDialog.MidDetailOtherVisibility = Visibility.Collapsed;

			} else if (_alarmDialog.PopupSize == NotificationWindow.E_PopupSize.LARGE_MAX){


				//  サムネイルがでかいときは小さいときと配置を変える

				_alarmDialog.TopDetailText = alarm.timestamp;
				_alarmDialog.Top2ndText = serverName;
				_alarmDialog.Top3rdText = _popupAlarmInfo.CameraData.Name;
				_alarmDialog.TopDetailOtherVisibility = Visibility.Visible;
				_alarmDialog.MidDetailText = Milestone.Plugins.FaceMatching.PluginBase.Properties.Resources.NOTFICATION_NAME + alarm.name;
				_alarmDialog.Mid2ndText = alarm.age;
				_alarmDialog.Mid3rdText = alarm.gender;
				_alarmDialog.MidDetailOtherVisibility = Visibility.Visible;
				_alarmDialog.BotDetailText = Milestone.Plugins.FaceMatching.PluginBase.Properties.Resources.NOTFICATION_REMARKS + alarm.remarks;
				_alarmDialog.CategoryText = alarm.categoryText;
				_alarmDialog.CategoryTextVisibility = Visibility.Visible;
				_alarmDialog.CategoryColor = alarm.CategoryColor;
				_alarmDialog.CategoryColorVisibility = Visibility.Visible;
				_alarmDialog.UpdateRemarks();

			} else{ // 小
				_alarmDialog.TopDetailText = alarm.timestamp;
				_alarmDialog.MidDetailText = serverName;
				_alarmDialog.BotDetailText = _popupAlarmInfo.CameraData.Name;
				_alarmDialog.CategoryText = alarm.categoryText;
				_alarmDialog.CategoryTextVisibility = Visibility.Visible;
				_alarmDialog.CategoryColor = alarm.CategoryColor;
				_alarmDialog.CategoryColorVisibility = Visibility.Visible;
				_alarmDialog.UpdateRemarks();
			}

			// The detail grids use three columns only for the largest popup, matching the layout
			// chosen above.
			if (_alarmDialog.PopupSize == NotificationWindow.E_PopupSize.LARGE_MAX){
				_alarmDialog.UGridTopDetail.Columns = 3;
				_alarmDialog.UGridMidDetail.Columns = 3;
			} else{
				_alarmDialog.UGridTopDetail.Columns = 1;
				_alarmDialog.UGridMidDetail.Columns = 1;
			}
		}

		/// <summary>
		/// Returns the name of the alarm's area on the given server, or "" when the alarm has no
		/// area, the area is not numeric or the server does not list it.
		/// </summary>
		private string GetAreaName(string svIpAddr, string svPort){
			string areaName = string.Empty;

			if (_popupAlarmInfo == null){
				return areaName;
			}
			
			if (  string.IsNullOrEmpty( _popupAlarmInfo.AlarmData.area) ){ return areaName; }
			
			


			int areaId = 0;
			if ( !int.TryParse( _popupAlarmInfo.AlarmData.area, out areaId)){ return areaName; }
			
			

			// The area cache holds one server's areas. It is rebuilt when it is empty, lacks the id
			// or belongs to another server: the whole cache is cleared and fetched again.
			string server = svIpAddr + ":" + svPort;
			// The server key is stored before the request, so a failed fetch leaves an empty cache
			// that the next call fetches again.
			if (_dicAreaList.Count <= 0 || !_dicAreaList.ContainsKey(areaId) || _dicAreaListServer != server){
				_dicAreaList.Clear();
				_dicAreaListServer = server;

				JsonUtil util = new JsonUtil();
				// The request is synchronous and runs on the UI thread, since the caller is there.
				string url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_AREA_INFO, svIpAddr, svPort);
				string json = util.CreateJsonOnlyAuth();
				InterfaceHeader iHeader = new InterfaceHeader();
				string resultJson = util.PostJson(url, json, iHeader, false);
				dynamic results = util.JsonToDynamicData(resultJson);
					
				// Any parse error ends filling silently, keeping the areas added before it.
				try{ 
				dynamic dataCount = results.data_count;
				// data_count may arrive as a string or a number; a string is converted before it
				// is compared with 0.
				if (dataCount is string){
					dataCount = int.Parse(dataCount);
				}
				if (dataCount > 0){
					foreach (dynamic area in results.sect_result_area){
							int id = int.Parse(area.area_id, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);

							string name = area.area_name;

							_dicAreaList.Add(id, name);
						}
				}
				} catch {
					// nop
				}
			}

			// Looked up again, as a fresh fetch may still lack the id.
			if( _dicAreaList.ContainsKey( areaId ) ){
				areaName = _dicAreaList[areaId];
			}

			return areaName;
		}

		/// <summary>
		/// Raised by FaceThumbThreadManager; BeginInvoke posts the update to the UI thread without
		/// blocking the sender.
		/// </summary>
		private void FaceThumbThreadManager_GetFaceThumbCompleted(Image dctImage, bool dctResult, Image regImage, bool regResult){
			Dispatcher.BeginInvoke(
				new Action(() => SetDctAndRegFaceThumb(dctImage, dctResult, regImage, regResult))
				);
		}
		/// <summary>
		/// Thumbnails arriving while no face-matching popup is open are discarded.
		/// </summary>
		private void SetDctAndRegFaceThumb(Image dctImage, bool dctResult, Image regImage, bool regResult)
		{
			if (_alarmDialog != null && _alarmDialog.Mode == NotificationWindow.NotificationMode.FaceMatching)
			{
				// Each image is copied into a new bitmap for the conversion, and the copy is
				// disposed after it. An image whose download failed is null, and is skipped.
				if (regResult){
					using (Bitmap map = new Bitmap(regImage)){
						_alarmDialog.SearchFaceImage = ImageAssistant.ConvertBitmapToBitmapImage(map, ImageAssistant.ConvertImageFormat.JPG);
					}
				}

				if (dctResult){
					using (Bitmap map = new Bitmap(dctImage)){
						_alarmDialog.RegistFaceImage = ImageAssistant.ConvertBitmapToBitmapImage(map, ImageAssistant.ConvertImageFormat.JPG);
					}
				}

			}
		}


		/// <summary>
		///   ポップアップのClose　Buttonがクリックされたら、ポップアップを閉じる
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void NotificationWindow_CloseBtn_Click(Object sender, RoutedEventArgs e){
			// Closing raises Closed, whose handler clears the popup state.
			if (_alarmDialog != null)
			{
				_alarmDialog.Close();
			}
		}

		/// <summary>
		/// ポップアップのShow Video　Buttonがクリックされたら、アラーム録画の再生画面を呼び出す
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void NotificationWindow_PlayBtn_Click(Object sender, RoutedEventArgs e){

			

			// The arguments are built before Close because closing raises
			// NotificationWindow_Closed, which sets _popupAlarmInfo to null.
			clsVideoControlEventArgs arg = new clsVideoControlEventArgs( _popupAlarmInfo.CameraData.LogicalId.ToString(), _popupAlarmInfo.AlarmData.timestampDatetime , clsVideoControlEventArgs.ControlTypes.VideoPopup,  _popupAlarmInfo.CameraData.ServerEquipmentId, _popupAlarmInfo.CameraData.Guid.ToString(), _popupAlarmInfo.CameraData.Item );

			// タイミングが変な時があるので、呼び出しを遅延させる。

			if (_alarmDialog != null){
				_alarmDialog.Close();
			}


			// Posted to the dispatcher, so the player opens only after the popup has finished
			// closing.
			Dispatcher.BeginInvoke(
				   new Action(() => PageView_VideoControl(this, arg))
				  );
			
		}

		/// <summary>
		/// 　ポップアップのWindow　Closedイベントの処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NotificationWindow_Closed(Object sender, EventArgs e){
			// Clearing the fields makes the next alarm create a fresh popup; unsubscribing
			// releases the closed window's handlers.
			_popupAlarmInfo = null;
			if (_alarmDialog != null){
				_alarmDialog.Closed -= NotificationWindow_Closed;
				_alarmDialog.CloseBtn.Click -= NotificationWindow_CloseBtn_Click;
				_alarmDialog.PlayBtn.Click -= NotificationWindow_PlayBtn_Click;
				_alarmDialog = null;
			}
		}


		/// <summary>
		/// Adds detail data for a later alarm to the open popup; with no popup open the details are
		/// dropped.
		/// </summary>
		private void UpdatePopupAlarmByDetails(UCFaceMatchingBase.AlarmNoticeEventArgs alm){


			// リモートで実行中の場合は、メインGUIに切り替えて再実行する

			if (!Dispatcher.CheckAccess()){
				Dispatcher.Invoke(() => UpdatePopupAlarmByDetails(alm));
				return;
			}


			//  詳細データをポップアップに反映

			if (_alarmDialog != null){
				// Remarks can be null, so the tooltip uses an empty string instead.
				_alarmDialog.AddRecvAlarmDetail( new RecvAlarmItem(){
					AlarmDttm   = alm.AlarmData.timestamp,     // アラーム日時
					CamGUID            = alm.CameraData.Guid.ToString(),     // カメラGUID

					MatchingFaceUri    = alm.AlarmData.matchingFaceUri,      //  照合Uri
					RegisteredFaceUri  = alm.AlarmData.registeredFaceUri,    //  登録Uri
					ToolTipText        = alm.AlarmData.remarks ?? String.Empty,                 //  備考
					Name               = alm.AlarmData.name,
					Remarks            = alm.AlarmData.remarks,
					Age                = alm.AlarmData.age,
					Gender             = alm.AlarmData.gender,
					face_x             = alm.AlarmData.matching_face_x,
					face_y             = alm.AlarmData.matching_face_y,
					face_w             = alm.AlarmData.matching_face_w,
					face_h             = alm.AlarmData.matching_face_h,
					detect_status      = alm.AlarmData.detect_status,
				});

				_alarmDialog.UpdateRemarks();
			}

		}



		/// <summary>
		/// Only VideoPopup requests are handled; other control types are ignored.
		/// </summary>
		private void PageView_VideoControl(object sender, clsVideoControlEventArgs e){

			if (e.ControlType == clsVideoControlEventArgs.ControlTypes.VideoPopup){
				if (_Player != null){
					_Player.Close();
					_Player = null;
				}

				// 再生開始時間を取得

				int camId = 0;
				// A camera id that is not an integer falls back to 0.
				if ( !int.TryParse( e.CamId, out camId)){
					camId = 0;
				}

				DateTime playTime = e.PlayTime.HasValue ? e.PlayTime.Value : DateTime.Now;

				try{
					// Playback starts this many seconds before the alarm: 10 turns 10:00:30 into
					// 10:00:20; if the setting cannot be read, the alarm time is used.
					int preTimeInt = CommonUtil.GetAsInt("FaceMatchingPrePlayTime");
					playTime = playTime.AddSeconds(preTimeInt * -1);
				} catch {
				}

				// The previous player was closed above, so at most one player window exists.
				_Player = new WindowRecordPlayerSelectable(camId, playTime, e.CamItem);


				_Player.SetCulture(_langType);
				_Player.SetDayFormat(_dateFormat, _timeFormat);

				_Player.Owner = System.Windows.Window.GetWindow(this);
				if (_Player.Owner == null){
					_Player.Owner = popupOwner;
				}
				
				_Player.WindowStartupLocation = WindowStartupLocation.CenterOwner;



				//-------------------------
				// 自前でイベントを登録
				//-------------------------
				_Player.evRegistFaceImageCall += Player_evRegistFaceImageCall;
				_Player.evSetFaceImageCall += Player_evSetFaceImageCall;




				_Player.Show();


				// 自動的に再生する


				var vm = _Player.DataContext as WindowRecordPlayerSelectableViewModel;
				// Playback starts only when the window's DataContext is the expected view model.
				vm?.StartPlay();
			}
		}



		/// <summary>
		///    FaceMatchingNotifyイベントの受信処理
		///    別のメインの受信スレッからに呼ばれるので、制御に注意。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="alm"></param>
		private void uc_Face_FaceMatchingAlarmEvent(object sender, UCFaceMatchingBase.AlarmNoticeEventArgs alm){
			// Exceptions are swallowed so that a popup failure does not reach the code that raised
			// the alarm.
			try{
				PopupAlarmFaceMatching(alm);
			} catch (Exception ){
				// nop
			}
		}

		/// <summary>
		///    NotifyAlarmDetailsイベントの受信処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="alm"></param>
		private void uc_Face_NotifyAlarmDetailsEvent(object sender, UCFaceMatchingBase.AlarmNoticeEventArgs alm){
			// Exceptions are swallowed here as well, for the same reason as the alarm event.
			try{
				UpdatePopupAlarmByDetails(alm);
			} catch (Exception ){
				// nop
			}
		}

		/// <summary>
		/// Turns a listener alarm into the panel's RTAlarm form; alarms from a unit that cannot be
		/// matched to a configured server are dropped.
		/// </summary>
		private void faceAlarm_RTAlarmEventHandler(object o, FaceRTAlarmEventArgs args){
			if (args == null){
				return;
			}
			ArrayList results = new ArrayList();

			ClsRTAlarmListner.RTAlarm r = new ClsRTAlarmListner.RTAlarm();
			// svIndex is the 1-based position of the face server, the same numbering as the
			// logical ids given in SetupFaceMatchingUnitsAndCameras.
			int svIndex = 1;
			foreach ( var faceServer in DataStoreAccess.ConnectionSettings.FaceServers ){
				foreach ( var s in XmlConfig.GetAllServer()){
					if (faceServer.IPAddr == s.IpAddr && faceServer.Port == s.Port){
						foreach (var u in s.FMNodeList){
							if (u == args.ServerIPAddr){
								r.unit = svIndex.ToString();
								break;
							}
						}
						// Once the configured address and port match one entry, no other entry is
						// checked for this face server, whether or not the node was found.
						break;
					}


				}
				if (!string.IsNullOrEmpty(r.unit)){
					break;
				}
				svIndex++;
			}


			// An empty unit means no configured server lists the sending node.
			if( string.IsNullOrEmpty( r.unit ) ){
				return;
			}




			if (!string.IsNullOrEmpty(args.Guid)){
				r.guid         = args.Guid;
			}                            //  GUID
			// The invariant culture keeps the slashes and colons literal, e.g. "2020/01/02
			// 03:04:05".
			r.date         = args.AlarmDateTime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); //    日時
			// A non-numeric SVID or category becomes 0; an empty one leaves the field at its
			// default.
			if( ! string.IsNullOrEmpty( args.SVID) && ! Int32.TryParse( args.SVID, out  r.serverId))            {r.serverId     = 0;}             //  Service
			if( ! string.IsNullOrEmpty( args.Category) && ! Int32.TryParse( args.Category, out r.category))           {r.category     = 0;} //  カテゴリ
			
			if (!string.IsNullOrEmpty(args.Score)){
				r.scare        = args.Score;                //    類似点
			}
			if (!string.IsNullOrEmpty(args.REGPATH)){
				r.regPath      = args.REGPATH;              //    REGPATH
			}
			if (!string.IsNullOrEmpty(args.DCTPATH)){
				r.fmPath       = args.DCTPATH;              //    DCTPATH
			}
			if (!string.IsNullOrEmpty(args.ServerIPAddr)){
				r.serverAddr   = args.ServerIPAddr;         //    ServerIPAddr
			}
			if (!string.IsNullOrEmpty(args.ALMID)){
				r.almId        = args.ALMID;                //    ALMID
			}
			if (!string.IsNullOrEmpty(args.REGID)){
				r.regId        = args.REGID;                //    REGID
			}
			if (!string.IsNullOrEmpty(args.MODE)){
				r.detectStatus = args.MODE;                 //    MODE
			}

			if (!string.IsNullOrEmpty(args.AREAID)){
				r.areaId = args.AREAID;                 //    AREAID
			}

			results.Add( r );

			// The panel receives a one-item list, the same shape used for a batch of alarms.
			ucFMBase.RTAlarmReceived(o, new RTAlarmEventArgs(results));
		}

		/// <summary>
		/// Wraps a deletion notice with its alarm id and server id in a one-item list for the
		/// panel; empty values are left unset.
		/// </summary>
		private void faceAlarm_AlarmDeleteEventHandler(object o, FaceAlarmDeleteEventArgs args){
			if (args == null){
				return;
			}
			ArrayList results = new ArrayList();

			ClsRTAlarmListner.RTAlarmDel r = new ClsRTAlarmListner.RTAlarmDel();
			if (!string.IsNullOrEmpty(args.ALID)){ r.matching_id = args.ALID; }           //  AlarmID
			if (!string.IsNullOrEmpty(args.SVID)){ r.svid = args.SVID; }                  //  SVID

			results.Add(r);

			ucFMBase.RTAlarmDeleteReceived(o, new RTAlarmEventArgs(results));
		}



		/// <summary>
		/// Opens the face registration control for a face cut from the player; it returns true in
		/// every case.
		/// </summary>
		private bool Player_evRegistFaceImageCall(System.Windows.Media.ImageSource imageSource, int x, int y, int w, int h, int btnNo){

			UCRegistFaceImage f = new UCRegistFaceImage();

			// 顔照合リストに登録  btnNo = 1

			if (btnNo == 1){
				// Button 1 opens the control as the face list screen with a new, empty person
				// record.
				f.screenClass = 3; //顔照合リスト画面
				f.bFaceSelectList = true;
				f.personData = new PersonData();
			}

			f.imgSrc = imageSource;
			// The image comes from the player, not from a server, so no URI is given.
			f.uri = null;
			f.facePos_x = x;
			f.facePos_y = y;
			f.facePos_w = w;
			f.facePos_h = h;

			f.Show();

			return true;
		}




		
		/// <summary>
		/// Passes a face from the player to one of the panel's two face slots; images that are not
		/// BitmapImage and other numbers are ignored, and true is returned regardless.
		/// </summary>
		private bool Player_evSetFaceImageCall(System.Windows.Media.ImageSource imageSource, int x, int y, int w, int h, int imageNumber){

			BitmapImage img = imageSource as BitmapImage;

			if (img != null){
				// Image number 2 fills the first slot and 3 the second; the coordinates are passed
				// as strings.
				if (imageNumber == 2){
					ucFMBase.ThisFaceTo1Click(this, new TimelineIconContextMenuEventArgs( null ,img, String.Empty, DateTime.Now, String.Empty, x.ToString(), y.ToString(), w.ToString(), h.ToString(), 0));

				} else if (imageNumber == 3){
					ucFMBase.ThisFaceTo2Click(this, new TimelineIconContextMenuEventArgs(null, img, String.Empty, DateTime.Now, String.Empty, x.ToString(), y.ToString(), w.ToString(), h.ToString(), 0));
				}
			}
			return true;
		}



		/// <summary>
		/// Reads cameras, face servers, general settings, users and permission levels from the
		/// platform configuration into this control and DataStoreAccess; the lists are appended to,
		/// not cleared.
		/// </summary>
		private void LoadItemData(){

			List<Item> cameraItems = Configuration.Instance.GetItems();
			// Starts a full walk of the configuration tree, following related items of the
			// top-level items too.
			getCameraItems( cameraItems, 0, true);

			// Each face server item becomes one FaceServerInfo; the list order later defines the
			// servers' logical ids.
			List<Item> serverItems = Configuration.Instance.GetItemConfigurations( FaceMathingPluginDefinition.ServerSidePluginId, null, FaceMathingPluginDefinition.ServerSettingKind);
			string svName = "";
			string svIpAddr = "";
			string svPort = "";
			string svModel = "";
			string svVer = "";
			string svKey = "";
			string svVerBK = "";
			string svOperationMode = "";
			foreach (var item in serverItems){
				// The key starts empty for each server, so a server without one is not encrypted.
				svKey = "";
				foreach (var property in item.Properties){
					switch (property.Key){
					case "ServerName": svName = property.Value; break;
					case "ServerIPAddress": svIpAddr = property.Value; break;
					case "ServerPort": svPort = property.Value; break;
					case "ServerModel": svModel = property.Value; break;
					case "ServerVersion": svVer = property.Value; svVerBK = property.Value; break;
					// An empty key is skipped, and the key stays empty.
					case "encryptionKey": if (string.IsNullOrEmpty(property.Value)) { continue; } svKey = property.Value; break;
					case "OperationMode": svOperationMode = property.Value; break;
					default: break;
					}
				}
				// The other temp values are not reset between items, so a missing property keeps the
				// previous server's value.
				FaceServerInfo srvInfo = new FaceServerInfo(svName, svIpAddr, svPort, svModel, svVer, svKey, svVerBK, svOperationMode);
				// ServerVersion is passed twice, as the version and as its stored copy.
				DataStoreAccess.ConnectionSettings.FaceServers.Add(srvInfo);
			}


			// 全般設定から設定情報を設定する
			setGeneralSettings();



			// ユーザ情報の取得（オペレーションプリビレッジ）
			List<Item> userItems = Configuration.Instance.GetItemConfigurations( FaceMathingPluginDefinition.ServerSidePluginId, null, FaceMathingPluginDefinition.UserInfoKind);
			// An empty or null result only logs a message, and no users are known, so every user
			// gets the default level.
			if (userItems != null && userItems.Count != 0){
				string UserNameTemp = "";
				string IsAdminTemp = "";
				string LevelTemp = "";

				for (int i = 0; i < userItems.Count; i++){

					foreach (var property in userItems[i].Properties){
						switch (property.Key){
						case "UserName":
							UserNameTemp = property.Value;
							break;
						case "IsAdmin":
							IsAdminTemp = property.Value;
							break;
						case "Level":
							LevelTemp = property.Value;

							break;
						default:
							break;
						}
					}

					// The temporary values carry over between items, so a user item missing a
					// property keeps the previous user's value.
					UserInfoItem userInfo = new UserInfoItem(UserNameTemp, IsAdminTemp, LevelTemp);
					userInfoItemList.Add(userInfo);
				}
			} else{
				if (userItems != null) EnvironmentManager.Instance.Log(false, "PluginControlFaceMatching", "userItems is 0");
				else EnvironmentManager.Instance.Log(false, "PluginControlFaceMatching", "userItems is null");
			}


			// オペレーションプリビレッジ


			List<Item> userLevelItems = Configuration.Instance.GetItemConfigurations(FaceMathingPluginDefinition.ServerSidePluginId, null, FaceMathingPluginDefinition.UserLevelKind);
			// Only the first permission item is read; each property holds one comma-separated flag
			// per user level.
			if (userLevelItems != null && userLevelItems.Count != 0){
				foreach (var property in userLevelItems[0].Properties){
					// Split runs for every property, including unknown keys; the known keys need
					// at least six values, or indexing throws and the constructor's catch skips
					// the rest of setup.
					string[] values = property.Value.Split(',');
					switch (property.Key){
					case "Alarms":
						{
							// Any value other than "0" counts as enabled; for example
							// "1,0,1,1,0,0" enables the first, third and fourth levels.
							UserLevelInfo info = new UserLevelInfo(UserManageFunctions.Alarms,
							                                       (values[0].Equals("0")) ? false : true,
							                                       (values[1].Equals("0")) ? false : true,
							                                       (values[2].Equals("0")) ? false : true,
							                                       (values[3].Equals("0")) ? false : true,
							                                       (values[4].Equals("0")) ? false : true,
							                                       (values[5].Equals("0")) ? false : true);
							DataStoreAccess.UserSettings.UserLevels.Add(info);
						}
							break;
					case "FaceRegistrations":
						{
							UserLevelInfo info = new UserLevelInfo(UserManageFunctions.FaceRegistrations,
																   (values[0].Equals("0")) ? false : true,
																   (values[1].Equals("0")) ? false : true,
																   (values[2].Equals("0")) ? false : true,
																   (values[3].Equals("0")) ? false : true,
																   (values[4].Equals("0")) ? false : true,
																   (values[5].Equals("0")) ? false : true);
							DataStoreAccess.UserSettings.UserLevels.Add(info);
						}
						break;
					case "FaceSearchs":
						{
							UserLevelInfo info = new UserLevelInfo(UserManageFunctions.FaceSearchs,
																   (values[0].Equals("0")) ? false : true,
																   (values[1].Equals("0")) ? false : true,
																   (values[2].Equals("0")) ? false : true,
																   (values[3].Equals("0")) ? false : true,
																   (values[4].Equals("0")) ? false : true,
																   (values[5].Equals("0")) ? false : true);
							DataStoreAccess.UserSettings.UserLevels.Add(info);
						}
						break;
					case "FaceAlarmDeletes":
						{
							UserLevelInfo info = new UserLevelInfo(UserManageFunctions.FaceAlarmDeletes,
																   (values[0].Equals("0")) ? false : true,
																   (values[1].Equals("0")) ? false : true,
																   (values[2].Equals("0")) ? false : true,
																   (values[3].Equals("0")) ? false : true,
																   (values[4].Equals("0")) ? false : true,
																   (values[5].Equals("0")) ? false : true);
							DataStoreAccess.UserSettings.UserLevels.Add(info);
						}
						break;
					case "FaceOutputSearchLists":
						{
							UserLevelInfo info = new UserLevelInfo(UserManageFunctions.FaceOutputSearchLists,
																   (values[0].Equals("0")) ? false : true,
																   (values[1].Equals("0")) ? false : true,
																   (values[2].Equals("0")) ? false : true,
																   (values[3].Equals("0")) ? false : true,
																   (values[4].Equals("0")) ? false : true,
																   (values[5].Equals("0")) ? false : true);
							DataStoreAccess.UserSettings.UserLevels.Add(info);
						}
						break;
					case "PeopleSearchs":
						{
							UserLevelInfo info = new UserLevelInfo(UserManageFunctions.PeopleSearchs,
																   (values[0].Equals("0")) ? false : true,
																   (values[1].Equals("0")) ? false : true,
																   (values[2].Equals("0")) ? false : true,
																   (values[3].Equals("0")) ? false : true,
																   (values[4].Equals("0")) ? false : true,
																   (values[5].Equals("0")) ? false : true);
							DataStoreAccess.UserSettings.UserLevels.Add(info);
						}
						break;
					case "PeopleSearchOutputResults":
						{
							UserLevelInfo info = new UserLevelInfo(UserManageFunctions.PeopleSearchOutputResults,
																   (values[0].Equals("0")) ? false : true,
																   (values[1].Equals("0")) ? false : true,
																   (values[2].Equals("0")) ? false : true,
																   (values[3].Equals("0")) ? false : true,
																   (values[4].Equals("0")) ? false : true,
																   (values[5].Equals("0")) ? false : true);
							DataStoreAccess.UserSettings.UserLevels.Add(info);
						}
						break;
					case "AreaRegistrations":
						{
							UserLevelInfo info = new UserLevelInfo(UserManageFunctions.AreaRegistrations,
																   (values[0].Equals("0")) ? false : true,
																   (values[1].Equals("0")) ? false : true,
																   (values[2].Equals("0")) ? false : true,
																   (values[3].Equals("0")) ? false : true,
																   (values[4].Equals("0")) ? false : true,
																   (values[5].Equals("0")) ? false : true);
							DataStoreAccess.UserSettings.UserLevels.Add(info);
						}
						break;
					default:
						break;
					}

				}
			}else{
				if (userLevelItems != null) EnvironmentManager.Instance.Log(false, "PluginControlFaceMatching", "userLevelItems is 0");
				else EnvironmentManager.Instance.Log(false, "PluginControlFaceMatching", "userLevelItems is null");
			}

		}

		/// <summary>
		/// Walks the configuration tree recursively and records each camera item once per distinct
		/// address cut from its name.
		/// </summary>
		private void getCameraItems(List<Item> items, int indent, bool dumpRelated){
			foreach (var item in items){
				// Only camera items with properties are taken; a non-numeric Channel makes
				// int.Parse throw.
				if ((item.FQID.Kind == Kind.Camera) &&
				    item.Properties.Count() != 0){
					// カメラ情報を取得する

					int id = 0;
					int serverID = 0;
					string ipAddress = "";
					int port = 0;
					int channel = 0;
					string accountName = "";
					string accountPassword = "";
					string cameraType = "";
					Camera.CameraFieldOfView fov = Camera.CameraFieldOfView.Unknown;
					int displayOrder = 0;
					Camera.CameraStatus status = Camera.CameraStatus.Unknown;


					foreach (var property in item.Properties){
						switch (property.Key){
						case "Channel":
							channel = int.Parse(property.Value);
							break;
						default:
							break;
						}
					}

					var afterBracket = Regex.Replace(item.Name, @".*\(", "");
					ipAddress = Regex.Replace(afterBracket, @"\).*", "");


					Camera camera = new Camera(id, item.Name, serverID, ipAddress, port, channel,
					                           accountName, accountPassword, cameraType, fov,
					                           displayOrder, status);

					// The first camera with a given address wins; later ones with the same address
					// are skipped in both lists.
					if (servercameras.Find(x => x.IPAddress == ipAddress) == null)
					{
						CameraItem cameraItem = new CameraItem();
						cameraItem.item = item;
						cameraItem.IPAddress = ipAddress;
						servercameras.Add(camera);
						cameraItemList.Add(cameraItem);
					}
				}
				// Related items are followed one level only, since they are walked with
				// dumpRelated false.
				if (dumpRelated){
					var relatedList = item.GetRelated();
					if (relatedList != null && relatedList.Count != 0){
						getCameraItems(relatedList, indent + 3, false);

					}
				}

				// Children are always walked, and their own related items are followed again.
				var children = item.GetChildren();
				if (children != null && children.Count != 0){
					getCameraItems(children, indent + 3, true);
				}
			}

		}

		
		/// <summary>
		/// Rebuilds the category list and reads the general options; the date and time formats go
		/// to this instance's fields.
		/// </summary>
		private void setGeneralSettings(){
			// Set Category
			DataStoreAccess.GeneralSettings.Categories.Clear();
			foreach (var item in Configuration.Instance.GetItemConfigurations( FaceMathingPluginDefinition.ServerSidePluginId, null, FaceMathingPluginDefinition.ServerCategoryKind)){
				if (item.Properties.Count() != 0){
					string categoryName = "";
					int categoryColor = 0;
					foreach (var property in item.Properties){
						switch (property.Key){
						case "CategoryName":
							categoryName = property.Value;
							break;
						case "CategoryColor":
							// The colour is a packed ARGB integer, unpacked by getColorFromARGB.
							categoryColor = int.Parse(property.Value);
							break;
						default:
							break;
						}
					}
					// An item without a colour property gets 0, which unpacks to transparent
					// black.
					CategoryInfo categoryInfo = new CategoryInfo(categoryName, getColorFromARGB(categoryColor));
					DataStoreAccess.GeneralSettings.Categories.Add(categoryInfo);
				}
			}
			// Set Other settings
			foreach (var item in Configuration.Instance.GetItemConfigurations( FaceMathingPluginDefinition.ServerSidePluginId, null, FaceMathingPluginDefinition.GeneralSettingKind)){
				if (item.Properties.Count() != 0){
					foreach (var property in item.Properties){
						switch (property.Key){
						case "Similarity":
							// Each flag is true only for the exact value "1"; any other value sets
							// it to false.
							if (property.Value.Equals("1"))
								DataStoreAccess.GeneralSettings.Similarity = true;
							else
								DataStoreAccess.GeneralSettings.Similarity = false;
							break;
						case "GetLatestAlarm":
							if (property.Value.Equals("1"))
								DataStoreAccess.GeneralSettings.GetLatestAlarm = true;
							else
								DataStoreAccess.GeneralSettings.GetLatestAlarm = false;
							break;
						case "StatisticalReport":
							if (property.Value.Equals("1"))
								DataStoreAccess.GeneralSettings.StatisticalReport = true;
							else
								DataStoreAccess.GeneralSettings.StatisticalReport = false;
							break;
						case "ComfirmAlarmDel":
							if (property.Value.Equals("1"))
								DataStoreAccess.GeneralSettings.ComfirmAlarmDel = true;
							else
								DataStoreAccess.GeneralSettings.ComfirmAlarmDel = false;
							break;
						case "DispFaceFrame":
							if (property.Value.Equals("1"))
								DataStoreAccess.GeneralSettings.DispFaceFrame = true;
							else
								DataStoreAccess.GeneralSettings.DispFaceFrame = false;
							break;
						case "InitialScreen":
							// InitialScreen, DateFormat and TimeFormat must be integers, or
							// int.Parse throws.
							DataStoreAccess.GeneralSettings.InitialScreen = int.Parse(property.Value);
							break;
						case "DateFormat":
							_dateFormat = int.Parse(property.Value);
							break;
						case "TimeFormat":
							_timeFormat = int.Parse(property.Value);
							break;
						default:
							break;
						}
					}
				}
			}
		}
		
		
		/// <summary>
		/// Fills popupOwner once, on the first visibility change, with whatever window holds the
		/// control at that time.
		/// </summary>
		private void ViewItemWpfUserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e){
			// メインGUIのWindowハンドルを取れるオブジェクトが画面有り
			// popupOwnerに画面が未設定の場合、popupOwnerを使用する。
			if (popupOwner == null){
				popupOwner = System.Windows.Window.GetWindow(this);
			}
		}
		/// <summary>
		/// Creates the shared timer and subscribes once; for later instances it stops the running
		/// timer, which IsDisplayable then restarts for a trial license.
		/// </summary>
		private void SetupTrialTimer(){
			if (_TrialCheckTimer == null){
				_TrialCheckTimer = new TrialCheckTimer();
				_TrialCheckTimer.TrialCheckTimerElapsedEvent += _TrialCheckTimer_TrialCheckTimerElapsedEvent;
			} else{
				_TrialCheckTimer.StopTimer();
			}

		}

		/// <summary>
		/// Each tick stops the timer, advances the trial period by the elapsed interval and either
		/// locks the panel or restarts the timer; exceptions are swallowed.
		/// </summary>
		private void _TrialCheckTimer_TrialCheckTimerElapsedEvent(object sender, TrialCheckTimerEventArgs e){
			try{
				if (_TrialCheckTimer != null){
					_TrialCheckTimer.StopTimer();
				}

				// トライアルを更新する

				if (!LIBFacePluginCmn.LicenseFlag.UpdateTrialPeriod((int)e.IntervalSec)){
					// When the trial period cannot be advanced, the stored license is marked as
					// expired, which the check below then sees.
					Milestone.Plugins.FaceMatching.SetupWindow.Class.LicenseFlag.TrialExpired();
				}

				// ライセンスが切り替わっているか？
				
				if (!Milestone.Plugins.FaceMatching.SetupWindow.Class.LicenseFlag.IsStoredFacePluginLicense){
					// The timer is not restarted here, so checking ends once the license is gone.
					ExpiredTrialLicense();

				}else{
					// With the license still present the timer runs again and the expiry display
					// is refreshed.
					if (_TrialCheckTimer != null){
						_TrialCheckTimer.StartTimer();
					}
					UpdateExpiredDate();
				}


				
			} catch{
				// nop
			}

		}

		/// <summary>
		/// Locks the panel after the license is lost; it runs itself on the UI thread when called
		/// from the timer.
		/// </summary>
		private void ExpiredTrialLicense(){

			// 使用不可状態に画面を固定する

			if (!Dispatcher.CheckAccess()){
				Dispatcher.Invoke(() => ExpiredTrialLicense());
				return;
			}

			bool dispTrialExp = ( !Milestone.Plugins.FaceMatching.SetupWindow.Class.LicenseFlag.IsStoredFacePluginLicense  &&  !LIBFacePluginCmn.LicenseFlag.IsTrialLicense);
			bool dispPanExp = (Milestone.Plugins.FaceMatching.SetupWindow.Class.LicenseFlag.IsStoredFacePluginLicense && !LIBFacePluginCmn.LicenseFlag.IsTrialLicense);
			ucFMBase.SetDispPanasonicLogoExp(LIBFacePluginCmn.LicenseFlag.ExpiredDate, dispTrialExp,  dispPanExp);


			// The panel enters its expired state before the listener is silenced and the message
			// appears.
			ucFMBase.ExpiredTrial();
			if (_FaceAlarmListener != null){
				// The listener keeps running, but its handlers are replaced with no-ops so that
				// incoming alarms and deletions are dropped.
				_FaceAlarmListener.SetRTAlarmEventHandler(faceAlarm_RTAlarmEventHandler_Dummy);
				_FaceAlarmListener.SetAlarmDeleteEventHandler(faceAlarm_AlarmDeleteEventHandler_Dummy);
			}

			ShowMessage( Milestone.Plugins.FaceMatching.PluginBase.Properties.Resources.MessageNoLicense);

		}

		/// <summary>
		/// ライセンスチェック用のダミーイベント処理
		/// </summary>
		/// <param name="o"></param>
		/// <param name="args"></param>
		private void faceAlarm_RTAlarmEventHandler_Dummy(object o, FaceRTAlarmEventArgs args){
			// Nop
		}

		/// <summary>
		/// ライセンスチェック用のダミーイベント処理
		/// </summary>
		/// <param name="o"></param>
		/// <param name="args"></param>
		private void faceAlarm_AlarmDeleteEventHandler_Dummy(object o, FaceAlarmDeleteEventArgs args){
			// Nop
		}

		/// <summary>
		/// 　ロゴ ＋ライセンスの有効期限の表示を更新する
		/// </summary>
		private void UpdateExpiredDate(){
			// Same flag rules as in IsDisplayable: the trial banner only when neither license flag
			// is set, the other banner for a stored non-trial license.
			bool dispTrialExp = (!Milestone.Plugins.FaceMatching.SetupWindow.Class.LicenseFlag.IsStoredFacePluginLicense &&
			                     !LIBFacePluginCmn.LicenseFlag.IsTrialLicense);
			bool dispPanExp = (Milestone.Plugins.FaceMatching.SetupWindow.Class.LicenseFlag.IsStoredFacePluginLicense &&
			                   !LIBFacePluginCmn.LicenseFlag.IsTrialLicense);
			ucFMBase.SetDispPanasonicLogoExp(LIBFacePluginCmn.LicenseFlag.ExpiredDate, dispTrialExp, dispPanExp);
		}
	} // partial class PluginControlFaceMatching 
} // namespace Milestone.Plugins.FaceMatching.PluginBase
