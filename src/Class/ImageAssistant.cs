using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Milestone.Plugins.FaceMatching.PluginBase.Class{
	public static class ImageAssistant{
		public enum ConvertImageFormat{
			JPG
		}

		/// <summary>
		/// A frozen BitmapImage of the bitmap, encoded in the format given.
		/// </summary>
		public static BitmapImage ConvertBitmapToBitmapImage(Bitmap bitmap, ConvertImageFormat format){
			var stream = new MemoryStream();
			bitmap.Save(stream, ImageFormat.Jpeg);
			stream.Position = 0;
			return LoadFrozenBitmapImage(stream);
		}

		/// <summary>
		/// A frozen BitmapImage of the encoded image in the stream.
		/// </summary>
		internal static BitmapImage LoadFrozenBitmapImage(Stream stream){
			var image = new BitmapImage();
			image.BeginInit();
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.StreamSource = stream;
			image.EndInit();
			image.Freeze();
			return image;
		}
	}
}
