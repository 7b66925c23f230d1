/*
 * The constructor opens a JPEGVideoSource on the camera item and shows the frame at or before
 * playTime. StartPlay starts a one-second DispatcherTimer whose every tick shows the next frame.
 * Each frame is decoded into a frozen BitmapImage, and Frame and FrameTime are raised for the
 * bindings. Stop must be called to halt the timer and close the source; the window does this when
 * it closes.
 */
using Milestone.Plugins.FaceMatching.PluginBase.Class;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace Milestone.Plugins.FaceMatching.PluginBase.ViewModel{
	/// <summary>
	/// Plays a camera's recording from the host, a frame a second.
	/// </summary>
	public class WindowRecordPlayerSelectableViewModel : INotifyPropertyChanged{
		// The panel's language order, 0 to 8.
		private static readonly string[] Cultures = { "en", "zh-CN", "ja", "de", "es", "fr", "it", "ru", "th" };
		/// <summary>
		/// SetDayFormat picks from these arrays by index. For example, date 1 and time 1 produce
		/// "MM/dd/yyyy hh:mm:ss tt".
		/// </summary>
		private static readonly string[] DateFormats = { "yyyy/MM/dd", "MM/dd/yyyy", "dd/MM/yyyy" };
		private static readonly string[] TimeFormats = { "HH:mm:ss", "hh:mm:ss tt" };

		private readonly JPEGVideoSource _source;
		/// <summary>
		/// A DispatcherTimer ticks on the thread that created it, normally the UI thread. That lets
		/// Show raise property changes for bindings without marshalling.
		/// </summary>
		private readonly DispatcherTimer _timer = new DispatcherTimer{ Interval = TimeSpan.FromSeconds(1) };
		private CultureInfo _culture = CultureInfo.GetCultureInfo(Cultures[0]);
		private string _dateFormat = DateFormats[0];
		private string _timeFormat = TimeFormats[0];
		private DateTime _frameDateTime;

		public event PropertyChangedEventHandler PropertyChanged;

		public WindowRecordPlayerSelectableViewModel(int cameraID, DateTime playTime, Item camera){
			Title = camera.Name;
			_source = new JPEGVideoSource(camera);
			_source.Init();
			// When there is no recording at or before playTime, Show does nothing. Frame then
			// stays null, and FrameTime formats DateTime.MinValue.
			Show(_source.GetAtOrBefore(playTime));
			_timer.Tick += (sender, e) => Show(_source.GetNext());
		}

		public string Title{ get; }

		public BitmapImage Frame{ get; private set; }

		public string FrameTime => _frameDateTime.ToString(_dateFormat + " " + _timeFormat, _culture);

		public void StartPlay(){
			_timer.Start();
		}

		public void Stop(){
			_timer.Stop();
			_source.Close();
		}

		public void SetCulture(int langType){
			// Out-of-range indices fall back to index 0. For example, langType 9 or -1 both give
			// "en".
			_culture = CultureInfo.GetCultureInfo(Cultures[0 <= langType && langType < Cultures.Length ? langType : 0]);
			OnPropertyChanged(nameof(FrameTime));
		}

		public void SetDayFormat(int date, int time){
			_dateFormat = DateFormats[0 <= date && date < DateFormats.Length ? date : 0];
			_timeFormat = TimeFormats[0 <= time && time < TimeFormats.Length ? time : 0];
			OnPropertyChanged(nameof(FrameTime));
		}

		private void Show(JPEGData data){
			if (data == null){
				return;
			}
			// Because the image is loaded with OnLoad caching and frozen, the MemoryStream is no
			// longer needed afterwards, and the image can be read from any thread.
			Frame = ImageAssistant.LoadFrozenBitmapImage(new MemoryStream(data.Bytes));
			_frameDateTime = data.DateTime;
			OnPropertyChanged(nameof(Frame));
			OnPropertyChanged(nameof(FrameTime));
		}

		private void OnPropertyChanged([CallerMemberName] string name = null){
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
