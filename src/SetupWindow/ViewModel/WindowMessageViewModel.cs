/*
 * Holds the message box's text for WindowMessage's bindings. Each setter raises PropertyChanged
 * with its own name through CallerMemberName, so a bound view updates as soon as a value changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Milestone.Plugins.FaceMatching.SetupWindow.ViewModel{
	public class WindowMessageViewModel : INotifyPropertyChanged{
		/// <summary>
		/// The buttons the message box offers.
		/// </summary>
		public enum WindowType{
			OK
		}

		private string _message;
		private string _windowTitle;

		public event PropertyChangedEventHandler PropertyChanged;

		public string Message{
			get => _message;
			set{ _message = value; OnPropertyChanged(); }
		}

		public string WindowTitle{
			get => _windowTitle;
			set{ _windowTitle = value; OnPropertyChanged(); }
		}

		private void OnPropertyChanged([CallerMemberName] string name = null){
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
