using Milestone.Plugins.FaceMatching.PluginBase.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VideoOS.Platform;

namespace Milestone.Plugins.FaceMatching.PluginBase.Window{
	/// <summary>
	/// Plays a camera's recording. The user drags a rectangle on the frame to select a face, and
	/// registers it or searches with it.
	/// </summary>
	public partial class WindowRecordPlayerSelectable : System.Windows.Window{
		private readonly WindowRecordPlayerSelectableViewModel _viewModel;
		private Point? _dragStart;
		private Rect? _selection;

		/// <summary>
		/// The frame, the face's x, y, width and height in pixels, and the button number (1).
		/// </summary>
		public event Func<ImageSource, int, int, int, int, int, bool> evRegistFaceImageCall;

		/// <summary>
		/// The frame, the face's x, y, width and height in pixels, and the image number (2 or 3).
		/// </summary>
		public event Func<ImageSource, int, int, int, int, int, bool> evSetFaceImageCall;

		public WindowRecordPlayerSelectable(int cameraID, DateTime playTime, Item camera){
			InitializeComponent();
			_viewModel = new WindowRecordPlayerSelectableViewModel(cameraID, playTime, camera);
			DataContext = _viewModel;
			Closed += (sender, e) => _viewModel.Stop();
		}

		public void SetCulture(int langType){
			_viewModel.SetCulture(langType);
		}

		public void SetDayFormat(int date, int time){
			_viewModel.SetDayFormat(date, time);
		}

		private void PlayButton_Click(object sender, RoutedEventArgs e){
			_viewModel.StartPlay();
		}

		private void RegistButton_Click(object sender, RoutedEventArgs e){
			RaiseFaceImage(evRegistFaceImageCall, 1);
		}

		private void SetFace1Button_Click(object sender, RoutedEventArgs e){
			RaiseFaceImage(evSetFaceImageCall, 2);
		}

		private void SetFace2Button_Click(object sender, RoutedEventArgs e){
			RaiseFaceImage(evSetFaceImageCall, 3);
		}

		/// <summary>
		/// Hands on the frame with the selected rectangle, or with the whole frame where none is drawn.
		/// </summary>
		private void RaiseFaceImage(Func<ImageSource, int, int, int, int, int, bool> handler, int number){
			var frame = _viewModel.Frame;
			if (frame == null){
				return;
			}
			var area = _selection ?? new Rect(0, 0, FrameImage.ActualWidth, FrameImage.ActualHeight);
			double scaleX = frame.PixelWidth / FrameImage.ActualWidth;
			double scaleY = frame.PixelHeight / FrameImage.ActualHeight;
			handler?.Invoke(frame, (int) (area.X * scaleX), (int) (area.Y * scaleY), (int) (area.Width * scaleX), (int) (area.Height * scaleY), number);
		}

		private void FrameGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e){
			_dragStart = e.GetPosition(FrameImage);
			_selection = null;
			SelectionRectangle.Visibility = Visibility.Collapsed;
			FrameGrid.CaptureMouse();
		}

		private void FrameGrid_MouseMove(object sender, MouseEventArgs e){
			if (_dragStart == null){
				return;
			}
			var end = e.GetPosition(FrameImage);
			end = new Point(Math.Max(0, Math.Min(end.X, FrameImage.ActualWidth)), Math.Max(0, Math.Min(end.Y, FrameImage.ActualHeight)));
			var area = new Rect(_dragStart.Value, end);
			Canvas.SetLeft(SelectionRectangle, area.X);
			Canvas.SetTop(SelectionRectangle, area.Y);
			SelectionRectangle.Width = area.Width;
			SelectionRectangle.Height = area.Height;
			SelectionRectangle.Visibility = Visibility.Visible;
			_selection = area.Width > 0 && area.Height > 0 ? area : (Rect?) null;
		}

		private void FrameGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e){
			_dragStart = null;
			FrameGrid.ReleaseMouseCapture();
		}
	}
}
