// Stand-in for the face-matching panel library: the library is not to be had.
using System.Collections.Generic;
using System.Windows.Media;

namespace ASM970.control.GUI.FMPanel.FaceMatching.Utilitys{
	/// <summary>
	/// The panel's shared settings, set by its host.
	/// </summary>
	public static class CommonUtil{
		public static int DayFormatType;
		public static int TimeFormatType;
		public static int IsFaceAlarmPopupAllTab;
		public static string OperationUserName;
		public static bool IsEnabledAlarm;
		public static bool IsEnabledAlarmSearchFaceSearch;
		public static bool IsKnowWhoServerEnabled;
		public static bool IsAlarmOutputEnabled;
		public static bool SimilarityVisible;
		public static SortedList<int, string> CategoryList = new SortedList<int, string>();

		/// <summary>
		/// Frozen brushes, so that the alarm thread may hand them to the pop-up.
		/// </summary>
		internal static readonly Dictionary<int, Brush> CategoryColors = new Dictionary<int, Brush>();

		/// <summary>
		/// The panel's own constants.
		/// </summary>
		private static readonly Dictionary<string, int> Constants = new Dictionary<string, int>{
			{ "FaceMatchingPrePlayTime", 5 }
		};

		public static class SettingNotifyItem{
			public static double ThumbSlideValue;
		}

		// The permissions below govern panel functions that this stand-in does not have.
		public static void SetFaceRegistPermission(bool enabled){
		}

		public static void SetFaceAlarmDelete(bool enabled){
		}

		public static void SetFaceAlarmFileOutput(bool enabled){
		}

		public static void SetFaceAreaRegistPermission(bool enabled){
		}

		public static void AllRemoveCategoryColor(){
			CategoryColors.Clear();
		}

		public static void SetCategoryColor(int category, byte r, byte g, byte b){
			var brush = new SolidColorBrush(Color.FromRgb(r, g, b));
			brush.Freeze();
			CategoryColors[category] = brush;
		}

		/// <summary>
		/// "6.0.0.8" gives 60008; a version that does not parse gives 0.
		/// </summary>
		public static int _versionStringToInt(string version){
			int[] weights = { 10000, 1000, 100, 1 };
			var parts = (version ?? string.Empty).Split('.');
			int result = 0;
			for (int i = 0; i < parts.Length && i < weights.Length; i++){
				if (!int.TryParse(parts[i], out int part)){
					return 0;
				}
				result += part * weights[i];
			}
			return result;
		}

		/// <summary>
		/// The key is the interface's path on the face server.
		/// </summary>
		public static string GetInterfaceUrl(string key, string ip, string port){
			return $"http://{ip}:{port}/{key}";
		}

		/// <summary>
		/// A key the panel lacks throws KeyNotFoundException.
		/// </summary>
		public static int GetAsInt(string key){
			return Constants[key];
		}
	}
}
