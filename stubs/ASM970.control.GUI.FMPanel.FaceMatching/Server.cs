// Stand-in for the face-matching panel library: the library is not to be had.
using ASM970.control.GUI.FMPanel.FaceMatching.Utilitys;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Dynamic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ASM970.control.GUI.FMPanel.FaceMatching.Server{
	public class RTAlarmEventArgs : EventArgs{
		public RTAlarmEventArgs(ArrayList results){
			Results = results;
		}

		public ArrayList Results{ get; }
	}

	public class ClsRTAlarmListner{
		public class RTAlarm{
			public string unit;
			public string guid;
			public string date;
			public string scare;
			public string regPath;
			public string fmPath;
			public string serverAddr;
			public string almId;
			public string regId;
			public string detectStatus;
			public string areaId;
			public int serverId;
			public int category;
		}

		public class RTAlarmDel{
			public string matching_id;
			public string svid;
		}
	}

	/// <summary>
	/// One alarm as the panel shows it.
	/// </summary>
	public class RTAlarmDataList{
		public string matchingFaceUri;
		public string registeredFaceUri;
		public string server_id;
		public string detect_status;
		public string timestamp;
		public string name;
		public string age;
		public string gender;
		public string remarks;
		public string categoryText;
		public string area;
		public int matching_face_x;
		public int matching_face_y;
		public int matching_face_w;
		public int matching_face_h;
		public System.Windows.Media.Brush CategoryColor;
		public DateTime timestampDatetime;
	}

	public class FaceServer{
		public string IpAddr;
		public string Port;
		public string EncryptionKey;
		public string ServerVersion;
		public int OperationMode;
		public List<string> FMNodeList;
	}

	public class XmlConfig{
		private static readonly List<FaceServer> Servers = new List<FaceServer>();

		/// <summary>
		/// The live list: its host fills it.
		/// </summary>
		public static List<FaceServer> GetAllServer(){
			return Servers;
		}
	}

	public class ParameterInfo{
		public const string KEY2_GET_AREA_INFO = "area/info";
		public const string KEY2_GET_CAMERA_INFO = "camera/info";
	}

	public class InterfaceHeader{
	}

	public class JsonUtil{
		public static void SetCheckKey(string key){
		}

		public string createEncryptKey(string key){
			return key;
		}

		public string CreateJsonOnlyAuth(){
			return "{}";
		}

		/// <summary>
		/// Posts the JSON and returns the reply; an empty reply where the server cannot be reached.
		/// </summary>
		public string PostJson(string url, string json, InterfaceHeader header, bool encrypt){
			try{
				using (var client = new WebClient()){
					client.Encoding = Encoding.UTF8;
					client.Headers[HttpRequestHeader.ContentType] = "application/json";
					return client.UploadString(url, json);
				}
			} catch (Exception e) when (e is WebException || e is UriFormatException){
				Trace.WriteLine(url + ": " + e.Message);
				return string.Empty;
			}
		}

		/// <summary>
		/// Objects become ExpandoObjects and strings stay strings; null where there is no JSON.
		/// </summary>
		public dynamic JsonToDynamicData(string json){
			try{
				return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<ExpandoObject>(json, new ExpandoObjectConverter());
			} catch (JsonException e){
				Trace.WriteLine(e.Message);
				return null;
			}
		}
	}

	public class CameraInfo{
		/// <summary>
		/// Asks the face server for its cameras: Guid and camera number.
		/// </summary>
		public static void GetCameraInfo(string ip, string port, ref Dictionary<Guid, int> cameras, ref int count){
			var util = new JsonUtil();
			string reply = util.PostJson(CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_GET_CAMERA_INFO, ip, port), util.CreateJsonOnlyAuth(), new InterfaceHeader(), false);
			var results = util.JsonToDynamicData(reply) as IDictionary<string, object>;
			if (results == null || !results.TryGetValue("sect_result_camera", out object list)){
				return;
			}
			foreach (IDictionary<string, object> camera in (IEnumerable) list){
				cameras[Guid.Parse((string) camera["camera_guid"])] = Convert.ToInt32(camera["camera_no"]);
			}
			count = cameras.Count;
		}
	}

	public delegate void GetFaceThumbCompletedHandler(Image dctImage, bool dctResult, Image regImage, bool regResult);

	public class FaceThumbThreadManager{
		public static FaceThumbThreadManager Instance{ get; } = new FaceThumbThreadManager();

		public event GetFaceThumbCompletedHandler GetFaceThumbCompleted;

		/// <summary>
		/// Downloads the detected and the registered face on a thread of its own.
		/// </summary>
		public void StartFaceThumbThread(string dctUri, string regUri, string key){
			new Thread(() => {
				Image dct = Download(dctUri);
				Image reg = Download(regUri);
				GetFaceThumbCompleted?.Invoke(dct, dct != null, reg, reg != null);
			}){ IsBackground = true }.Start();
		}

		private static Image Download(string uri){
			try{
				using (var client = new WebClient()){
					return Image.FromStream(new MemoryStream(client.DownloadData(uri)));
				}
			} catch (Exception e) when (e is WebException || e is ArgumentException){
				Trace.WriteLine(uri + ": " + e.Message);
				return null;
			}
		}
	}
}
