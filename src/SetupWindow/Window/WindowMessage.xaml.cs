/*
 * The window binds to its own view model, and Message and WindowTitle pass straight through to it,
 * so setting them after construction updates the shown text. Setting DialogResult when OK is
 * clicked closes a window shown with ShowDialog. On a window opened with Show, it throws
 * InvalidOperationException.
 */
using Milestone.Plugins.FaceMatching.SetupWindow.ViewModel;
using System.Windows;

namespace Milestone.Plugins.FaceMatching.SetupWindow.Window{
	/// <summary>
	/// A message box: the message and an OK button.
	/// </summary>
	public partial class WindowMessage : System.Windows.Window{
		private readonly WindowMessageViewModel _viewModel = new WindowMessageViewModel();

		public WindowMessage(WindowMessageViewModel.WindowType type){
			InitializeComponent();
			DataContext = _viewModel;
		}

		public string Message{
			get => _viewModel.Message;
			set => _viewModel.Message = value;
		}

		public string WindowTitle{
			get => _viewModel.WindowTitle;
			set => _viewModel.WindowTitle = value;
		}

		private void OkButton_Click(object sender, RoutedEventArgs e){
			DialogResult = true;
		}
	}
}
