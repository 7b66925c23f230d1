/*
 * Runs a small TCP server that turns each face server's notification into one of two events. Start
 * opens the listener and starts a background thread that accepts connections. Each connection is
 * read to its end on a thread-pool task, split into a key dictionary and handed to the alarm
 * handler or the delete handler. Those handlers are set beforehand through the two setters.
 * Dispose stops the listener, which ends the accept thread, and a later Start can open a new one.
 * Any failure while reading, parsing or running a handler is logged and that notification is lost.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Milestone.Plugins.FaceMatching.PluginBase.Class{
	/// <summary>
	/// Receives face alarms from the face-matching servers. A server connects, sends one
	/// notification as UTF-8 KEY=VALUE lines and closes. TYPE=ALARM carries GUID, DATE
	/// (yyyy/MM/dd HH:mm:ss), SVID, CATEGORY, SCORE, REGPATH, DCTPATH, ALMID, REGID, MODE and
	/// AREAID; TYPE=DELETE carries ALID and SVID. A notification that does not parse is dropped.
	/// </summary>
	public class FaceAlarmListener : IDisposable{
		/// <summary>
		/// Parsing uses the invariant culture, so the host's regional settings do not matter. A
		/// DATE in any other layout throws, and the notification is dropped.
		/// </summary>
		public const string DateFormat = "yyyy/MM/dd HH:mm:ss";

		/// <summary>
		/// Null while not listening. Start checks it to ignore a second call, and Dispose sets it
		/// back so Start can run again.
		/// </summary>
		private TcpListener _listener;
		/// <summary>
		/// There is one handler of each kind, and setting one replaces the last. A null handler
		/// means the notification is parsed and then ignored.
		/// </summary>
		private EventHandler<FaceRTAlarmEventArgs> _rtAlarmHandler;
		private EventHandler<FaceAlarmDeleteEventArgs> _alarmDeleteHandler;

		/// <summary>
		/// Starts listening; while it listens already, nothing changes.
		/// </summary>
		public void Start(IPAddress address, int port){
			if (_listener != null){
				return;
			}
			var listener = new TcpListener(address, port);
			listener.Start();
			_listener = listener;
			// The loop is given the local listener rather than the field, so a Dispose followed by
			// a new Start leaves each loop with its own listener. The thread is a background
			// thread, so it does not keep the process alive.
			new Thread(() => AcceptLoop(listener)){ IsBackground = true, Name = "FaceAlarmListener" }.Start();
		}

		public void SetRTAlarmEventHandler(EventHandler<FaceRTAlarmEventArgs> handler){
			_rtAlarmHandler = handler;
		}

		public void SetAlarmDeleteEventHandler(EventHandler<FaceAlarmDeleteEventArgs> handler){
			_alarmDeleteHandler = handler;
		}

		public void Dispose(){
			// Stopping makes the blocked AcceptTcpClient throw, which ends AcceptLoop.
			_listener?.Stop();
			_listener = null;
		}

		private void AcceptLoop(TcpListener listener){
			while (true){
				TcpClient client;
				try{
					client = listener.AcceptTcpClient();
				} catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException){
					return; // stopped
				}
				// Each connection is handled off the accept thread, so a slow sender cannot hold
				// up the others. As a result, the handlers run on thread-pool threads and may run
				// at the same time.
				Task.Run(() => Receive(client));
			}
		}

		private void Receive(TcpClient client){
			try{
				using (client){
					var sender = ((IPEndPoint) client.Client.RemoteEndPoint).Address.ToString();
					string text;
					using (var reader = new StreamReader(client.GetStream(), Encoding.UTF8)){
						// ReadToEnd returns only when the server closes its side, so one
						// connection carries exactly one notification.
						text = reader.ReadToEnd();
					}
					Dispatch(text, sender);
				}
			} catch (Exception e){
				EnvironmentManager.Instance.Log(true, "FaceAlarmListener", "notification dropped: " + e.Message);
			}
		}

		private void Dispatch(string text, string sender){
			var values = new Dictionary<string, string>();
			// Splitting on '\n' and trimming '\r' accepts both LF and CRLF. For example,
			// "TYPE=DELETE\r\nALID=7\r\n" yields TYPE→DELETE and ALID→7, and the empty last line
			// is skipped.
			foreach (var line in text.Split('\n')){
				var trimmed = line.TrimEnd('\r');
				if (trimmed.Length == 0){
					continue;
				}
				int eq = trimmed.IndexOf('=');
				// This rejects lines with no '=' and lines that start with '=' (an empty key).
				// Only the first '=' splits, so a value may contain more of them, and a repeated
				// key keeps its last value.
				if (eq <= 0){
					throw new FormatException("not a KEY=VALUE line: " + trimmed);
				}
				values[trimmed.Substring(0, eq)] = trimmed.Substring(eq + 1);
			}

			// A missing TYPE gives null and falls through to the unknown-TYPE exception.
			values.TryGetValue("TYPE", out string type);
			if (type == "ALARM"){
				// A missing key gives a null property, except DATE, where ParseExact throws on
				// null and the alarm is dropped.
				var args = new FaceRTAlarmEventArgs{
					Guid = Value(values, "GUID"),
					AlarmDateTime = DateTime.ParseExact(Value(values, "DATE"), DateFormat, CultureInfo.InvariantCulture),
					SVID = Value(values, "SVID"),
					Category = Value(values, "CATEGORY"),
					Score = Value(values, "SCORE"),
					REGPATH = Value(values, "REGPATH"),
					DCTPATH = Value(values, "DCTPATH"),
					ALMID = Value(values, "ALMID"),
					REGID = Value(values, "REGID"),
					MODE = Value(values, "MODE"),
					AREAID = Value(values, "AREAID"),
					ServerIPAddr = sender
				};
				_rtAlarmHandler?.Invoke(this, args);
			} else if (type == "DELETE"){
				_alarmDeleteHandler?.Invoke(this, new FaceAlarmDeleteEventArgs{ ALID = Value(values, "ALID"), SVID = Value(values, "SVID") });
			} else{
				throw new FormatException("unknown TYPE: " + type);
			}
		}

		private static string Value(Dictionary<string, string> values, string key){
			values.TryGetValue(key, out string value);
			return value;
		}
	}

	public class FaceRTAlarmEventArgs : EventArgs{
		public string Guid{ get; set; }
		public DateTime AlarmDateTime{ get; set; }
		public string SVID{ get; set; }
		public string Category{ get; set; }
		public string Score{ get; set; }
		public string REGPATH{ get; set; }
		public string DCTPATH{ get; set; }
		public string ServerIPAddr{ get; set; }
		public string ALMID{ get; set; }
		public string REGID{ get; set; }
		public string MODE{ get; set; }
		public string AREAID{ get; set; }
	}

	public class FaceAlarmDeleteEventArgs : EventArgs{
		public string ALID{ get; set; }
		public string SVID{ get; set; }
	}
}
