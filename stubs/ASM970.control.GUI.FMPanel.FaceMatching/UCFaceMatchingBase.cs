// Stand-in for the face-matching panel library: the library is not to be had.
using ASM970.control.GUI.FMPanel.FaceMatching.Server;
using ASM970.control.GUI.FMPanel.FaceMatching.UserControls;
using ASM970.control.GUI.FMPanel.FaceMatching.Utilitys;
using ASM970.control.GUI.FMPanel.Genetec.Sdk.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ASM970.control.GUI.FMPanel.FaceMatching{
	/// <summary>
	/// The face-matching panel: three tabs (alarms, alarm search, face search) and the alarms
	/// that reach it.
	/// </summary>
	public class UCFaceMatchingBase : UserControl{
		public class AlarmNoticeEventArgs : EventArgs{
			public RTAlarmDataList AlarmData{ get; set; }
			public Camera CameraData{ get; set; }
		}

		public event EventHandler<clsVideoControlEventArgs> VideoControl;
		public event EventHandler<AlarmNoticeEventArgs> FaceMatchingAlarmEvent;
		public event EventHandler<AlarmNoticeEventArgs> NotifyAlarmDetailsEvent;

		private readonly TabControl _tabs = new TabControl();
		private List<Entity> _entities = new List<Entity>();

		public UCFaceMatchingBase(){
			foreach (var header in new[]{ "Alarms", "Alarm search", "Face search" }){
				_tabs.Items.Add(new TabItem{ Header = header });
			}
			Content = _tabs;
		}

		public bool CautionFaceListEnable{ get; set; }
		public bool ConfirmAlmDel{ get; set; }
		public bool DispFaceFrame{ get; set; }

		public void SetAlarmVisible(bool visible){
			SetTabVisible(0, visible);
		}

		public void SetAlarmSearchVisible(bool visible){
			SetTabVisible(1, visible);
		}

		public void SetFaceSearchVisible(bool visible){
			SetTabVisible(2, visible);
		}

		/// <summary>
		/// Selects the tab, or the first visible one where that tab is hidden or absent.
		/// </summary>
		public void SelectTab(int index){
			var tabs = _tabs.Items.Cast<TabItem>().ToList();
			if (index < 0 || index >= tabs.Count || tabs[index].Visibility != Visibility.Visible){
				index = tabs.FindIndex(x => x.Visibility == Visibility.Visible);
			}
			_tabs.SelectedIndex = index;
		}

		/// <summary>
		/// -1 when no tab is visible.
		/// </summary>
		public int GetSelectedTab(){
			if (!_tabs.Items.Cast<TabItem>().Any(x => x.Visibility == Visibility.Visible)){
				return -1;
			}
			return _tabs.SelectedIndex;
		}

		public void SetupDataFromVI(List<Entity> entities, Window owner){
			_entities = entities;
		}

		/// <summary>
		/// Passes on each alarm of a known camera, while alarms are enabled.
		/// </summary>
		public void RTAlarmReceived(object sender, RTAlarmEventArgs e){
			foreach (var alarm in e.Results.OfType<ClsRTAlarmListner.RTAlarm>()){
				var camera = _entities.OfType<Camera>().FirstOrDefault(x => Guid.TryParse(alarm.guid, out Guid guid) && x.Guid == guid);
				if (camera == null || !CommonUtil.IsEnabledAlarm){
					continue;
				}
				var data = new RTAlarmDataList{
					matchingFaceUri = $"http://{alarm.serverAddr}/{alarm.fmPath}",
					registeredFaceUri = $"http://{alarm.serverAddr}/{alarm.regPath}",
					server_id = alarm.unit,
					detect_status = alarm.detectStatus,
					timestamp = alarm.date,
					timestampDatetime = DateTime.ParseExact(alarm.date, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture),
					area = alarm.areaId
				};
				if (CommonUtil.CategoryList != null && CommonUtil.CategoryList.TryGetValue(alarm.category, out string categoryText)){
					data.categoryText = categoryText;
				}
				CommonUtil.CategoryColors.TryGetValue(alarm.category, out data.CategoryColor);

				var args = new AlarmNoticeEventArgs{ AlarmData = data, CameraData = camera };
				FaceMatchingAlarmEvent?.Invoke(this, args);
				NotifyAlarmDetailsEvent?.Invoke(this, args);
			}
		}

		// The calls below feed panel functions that this stand-in does not have.
		public void SetDispPanasonicLogoExp(DateTime expiredDate, bool dispTrialExp, bool dispExp){
		}

		public void SetCulture(int langType){
		}

		public void SetDayFormat(int dateFormat, int timeFormat){
		}

		public void SetAgeGenderEnable(bool enabled){
		}

		public void InitCalendar(){
		}

		public void AlarmListInit(){
		}

		public void RTAlarmDeleteReceived(object sender, RTAlarmEventArgs e){
		}

		public void ThisFaceTo1Click(object sender, TimelineIconContextMenuEventArgs e){
		}

		public void ThisFaceTo2Click(object sender, TimelineIconContextMenuEventArgs e){
		}

		/// <summary>
		/// Locks the panel.
		/// </summary>
		public void ExpiredTrial(){
			IsEnabled = false;
		}

		private void SetTabVisible(int index, bool visible){
			((TabItem) _tabs.Items[index]).Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
		}
	}

	public class clsVideoControlEventArgs : EventArgs{
		public enum ControlTypes{
			VideoPopup
		}

		public clsVideoControlEventArgs(string camId, DateTime? playTime, ControlTypes controlType, int serverEquipmentId, string camGuid, VideoOS.Platform.Item camItem){
			CamId = camId;
			PlayTime = playTime;
			ControlType = controlType;
			CamItem = camItem;
		}

		public string CamId{ get; }
		public DateTime? PlayTime{ get; }
		public ControlTypes ControlType{ get; }
		public VideoOS.Platform.Item CamItem{ get; }
	}
}
