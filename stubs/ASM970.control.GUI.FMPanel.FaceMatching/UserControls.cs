// Stand-in for the face-matching panel library: the library is not to be had.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ASM970.control.GUI.FMPanel.FaceMatching.UserControls{
	/// <summary>
	/// The alarm pop-up. Its host fills the values; this stand-in shows only its buttons.
	/// </summary>
	public class NotificationWindow : Window{
		public enum NotificationMode{
			FaceMatching
		}

		public enum E_PopupSize{
			SMALL, LARGE_MAX
		}

		public readonly Button CloseBtn = new Button{ Content = "Close" };
		public readonly Button PlayBtn = new Button{ Content = "Play" };
		public readonly UniformGrid UGridTopDetail = new UniformGrid();
		public readonly UniformGrid UGridMidDetail = new UniformGrid();

		public NotificationWindow(Window owner, NotificationMode mode){
			Owner = owner;
			Mode = mode;
			SizeToContent = SizeToContent.WidthAndHeight;
			var panel = new StackPanel();
			panel.Children.Add(UGridTopDetail);
			panel.Children.Add(UGridMidDetail);
			panel.Children.Add(CloseBtn);
			panel.Children.Add(PlayBtn);
			Content = panel;
		}

		public NotificationMode Mode{ get; set; }
		public E_PopupSize PopupSize{ get; set; }
		public int Count{ get; set; }
		public bool IsDispFaceFrameOnAlarm{ get; set; }
		public string OutlineText{ get; set; }
		public string AlarmDttm{ get; set; }
		public string CamGUID{ get; set; }
		public string MatchingFaceUri{ get; set; }
		public string RegisteredFaceUri{ get; set; }
		public string TopDetailText{ get; set; }
		public string Top2ndText{ get; set; }
		public string Top3rdText{ get; set; }
		public string MidDetailText{ get; set; }
		public string Mid2ndText{ get; set; }
		public string Mid3rdText{ get; set; }
		public string BotDetailText{ get; set; }
		public string CategoryText{ get; set; }
		public string RemarksText{ get; set; }
		public Visibility CategoryColorVisibility{ get; set; }
		public Visibility CategoryTextVisibility{ get; set; }
		public Visibility TopDetailOtherVisibility{ get; set; }
		public Visibility MidDetailOtherVisibility{ get; set; }
		public bool IsToolTipVisible{ get; set; }
		public Brush CategoryColor{ get; set; }
		public int matching_face_x{ get; set; }
		public int matching_face_y{ get; set; }
		public int matching_face_w{ get; set; }
		public int matching_face_h{ get; set; }
		public int matching_face_org_size_w{ get; set; }
		public int matching_face_org_size_h{ get; set; }
		public BitmapImage SearchFaceImage{ get; set; }
		public BitmapImage RegistFaceImage{ get; set; }

		// The calls below feed pop-up functions that this stand-in does not have.
		public void AdjustSize(int count, int index, bool maximized){
		}

		public void SetModeVisual(NotificationMode mode){
		}

		public void CheckAndDispFaceFrame(){
		}

		public void UpdateRemarks(){
		}

		public void AddRecvAlarmDetail(RecvAlarmItem item){
		}
	}

	public class RecvAlarmItem{
		public string AlarmDttm{ get; set; }
		public string CamGUID{ get; set; }
		public string MatchingFaceUri{ get; set; }
		public string RegisteredFaceUri{ get; set; }
		public string ToolTipText{ get; set; }
		public string Name{ get; set; }
		public string Remarks{ get; set; }
		public string Age{ get; set; }
		public string Gender{ get; set; }
		public string detect_status{ get; set; }
		public int face_x{ get; set; }
		public int face_y{ get; set; }
		public int face_w{ get; set; }
		public int face_h{ get; set; }
	}

	public class TimelineIconContextMenuEventArgs : EventArgs{
		public TimelineIconContextMenuEventArgs(object item, BitmapImage image, string uri, DateTime time, string camGuid, string x, string y, string w, string h, int index){
		}
	}
}
