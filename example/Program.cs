using Milestone.Plugins.FaceMatching.PluginBase;
using System;
using System.Windows;

namespace FaceMatching.Example{
	/// <summary>
	/// Does the host's part: loads the plug-in, shows its view item in a window, and closes both
	/// on exit.
	/// </summary>
	public static class Program{
		[STAThread]
		public static void Main(){
			var app = new Application{ ShutdownMode = ShutdownMode.OnMainWindowClose };
			var definition = new FaceMathingPluginDefinition();
			definition.Init();
			var viewItem = definition.ViewItemPlugins[0].GenerateViewItemManager().GenerateViewItemWpfUserControl();
			viewItem.Init();
			var window = new Window{ Title = definition.Name, Content = viewItem, Width = 1024, Height = 768 };
			app.Exit += (sender, e) => {
				viewItem.Close();
				definition.Close();
			};
			app.Run(window);
		}
	}
}
