// Stand-in for the face-matching panel library: the library is not to be had.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ASM970.control.GUI.FMPanel.FaceMatching.Pages{
	public class PersonData{
	}

	/// <summary>
	/// Registers a face: it shows the image the face is taken from.
	/// </summary>
	public class UCRegistFaceImage : Window{
		public int screenClass;
		public bool bFaceSelectList;
		public PersonData personData;
		public ImageSource imgSrc;
		public string uri;
		public int facePos_x;
		public int facePos_y;
		public int facePos_w;
		public int facePos_h;

		public UCRegistFaceImage(){
			Width = 640;
			Height = 480;
			Loaded += (sender, e) => Content = new Image{ Source = imgSrc };
		}
	}
}
