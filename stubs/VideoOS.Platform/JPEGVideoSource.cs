// Stand-in for the host client SDK: the host program is not rebuilt. It stands in for the
// recording server too: each frame is a blank image with the camera's name and the frame's time.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace VideoOS.Platform.Data{
	public class JPEGData{
		public byte[] Bytes{ get; set; }
		public DateTime DateTime{ get; set; }
	}

	/// <summary>
	/// Recorded frames of one camera, one a second.
	/// </summary>
	public class JPEGVideoSource{
		private readonly Item _item;
		private DateTime _current;

		public JPEGVideoSource(Item item){
			_item = item;
		}

		public void Init(){
		}

		public JPEGData GetAtOrBefore(DateTime dateTime){
			_current = dateTime.AddTicks(-(dateTime.Ticks % TimeSpan.TicksPerSecond));
			return Draw(_current);
		}

		public JPEGData GetNext(){
			_current = _current.AddSeconds(1);
			return Draw(_current);
		}

		public void Close(){
		}

		private JPEGData Draw(DateTime time){
			using (var bitmap = new Bitmap(640, 480))
			using (var graphics = Graphics.FromImage(bitmap))
			using (var font = new Font(FontFamily.GenericSansSerif, 20))
			using (var stream = new MemoryStream()){
				graphics.Clear(Color.DimGray);
				graphics.DrawString(_item.Name + Environment.NewLine + time.ToString("yyyy/MM/dd HH:mm:ss"), font, Brushes.White, 20, 20);
				bitmap.Save(stream, ImageFormat.Jpeg);
				return new JPEGData{ Bytes = stream.ToArray(), DateTime = time };
			}
		}
	}
}
