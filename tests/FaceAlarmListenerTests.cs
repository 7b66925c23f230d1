/*
 * Runs a FaceAlarmListener on a fresh loopback port for each test, since xUnit builds a new
 * instance of the class for every test, and sends it KEY=VALUE notifications, each over its own
 * TCP connection. The tests expect several things: CRLF and LF line ends read alike, a new handler
 * replacing the old one, malformed notifications dropped without stopping the listener, and
 * Dispose freeing the port.
 */
using Milestone.Plugins.FaceMatching.PluginBase.Class;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace FaceMatching.Tests{
	public class FaceAlarmListenerTests : IDisposable{
		/// <summary>
		/// Bounds each await, so a notification that never arrives fails the test instead of
		/// hanging it.
		/// </summary>
		private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

		private readonly FaceAlarmListener _listener = new FaceAlarmListener();
		private readonly int _port = FreePort();

		public FaceAlarmListenerTests(){
			_listener.Start(IPAddress.Loopback, _port);
		}

		public void Dispose(){
			_listener.Dispose();
		}

		[Fact]
		public async Task AnAlarmAndADeleteArriveWithEveryField(){
			var alarm = new TaskCompletionSource<FaceRTAlarmEventArgs>();
			var delete = new TaskCompletionSource<FaceAlarmDeleteEventArgs>();
			_listener.SetRTAlarmEventHandler((o, e) => alarm.TrySetResult(e));
			_listener.SetAlarmDeleteEventHandler((o, e) => delete.TrySetResult(e));

			// No line names the server, so the expected loopback address for ServerIPAddr has to
			// come from the connection the notification arrived on.
			Send("TYPE=ALARM\r\nGUID=00000000-0000-0000-0000-127000000001\r\nDATE=2026/12/14 09:30:05\r\nSVID=2\r\nCATEGORY=3\r\nSCORE=87\r\n" +
			     "REGPATH=reg/1.jpg\r\nDCTPATH=dct/1.jpg\r\nALMID=41\r\nREGID=7\r\nMODE=1\r\nAREAID=5\r\n");
			var a = await alarm.Task.WaitAsync(Wait);
			Assert.Equal("00000000-0000-0000-0000-127000000001", a.Guid);
			Assert.Equal(new DateTime(2026, 12, 14, 9, 30, 5), a.AlarmDateTime);
			Assert.Equal(("2", "3", "87", "reg/1.jpg", "dct/1.jpg", "41", "7", "1", "5"), (a.SVID, a.Category, a.Score, a.REGPATH, a.DCTPATH, a.ALMID, a.REGID, a.MODE, a.AREAID));
			Assert.Equal("127.0.0.1", a.ServerIPAddr);

			// This notification uses LF-only line ends, and the delete names its alarm with ALID
			// rather than ALMID.
			Send("TYPE=DELETE\nALID=41\nSVID=2\n");
			var d = await delete.Task.WaitAsync(Wait);
			Assert.Equal(("41", "2"), (d.ALID, d.SVID));
		}

		[Fact]
		public async Task AfterAHandlerSwap_TheOldHandlerHearsNothing(){
			bool oldHeard = false;
			var heard = new TaskCompletionSource<FaceRTAlarmEventArgs>();
			_listener.SetRTAlarmEventHandler((o, e) => oldHeard = true);
			_listener.SetRTAlarmEventHandler((o, e) => heard.TrySetResult(e));

			Send("TYPE=ALARM\nDATE=2026/12/14 09:30:05\nALMID=1\n");

			Assert.Equal("1", (await heard.Task.WaitAsync(Wait)).ALMID);
			Assert.False(oldHeard);
		}

		[Fact]
		public async Task AMalformedNotificationIsDropped_AndTheNextStillArrives(){
			var heard = new TaskCompletionSource<FaceRTAlarmEventArgs>();
			int count = 0;
			_listener.SetRTAlarmEventHandler((o, e) => { count++; heard.TrySetResult(e); });

			// Only the fourth notification is well formed; the others have a date in another
			// format, a line without '=', and an unknown TYPE, so a count of one shows none of
			// them raised an alarm.
			Send("TYPE=ALARM\nDATE=14.12.2026\nALMID=1\n");
			Send("TYPE=ALARM\nthis line has no value\nDATE=2026/12/14 09:30:05\nALMID=2\n");
			Send("TYPE=UNKNOWN\nALMID=3\n");
			Send("TYPE=ALARM\nDATE=2026/12/14 09:30:05\nALMID=4\n");

			Assert.Equal("4", (await heard.Task.WaitAsync(Wait)).ALMID);
			Assert.Equal(1, count);
		}

		[Fact]
		public void ASecondStartDoesNothing_AndDisposeFreesThePort(){
			_listener.Start(IPAddress.Loopback, _port);

			_listener.Dispose();

			// TcpListener.Start throws SocketException while the port is still held, so getting
			// past it shows Dispose released the port; the class's own Dispose then disposes the
			// listener a second time.
			var other = new TcpListener(IPAddress.Loopback, _port);
			other.Start();
			other.Stop();
		}

		private void Send(string text){
			using (var client = new TcpClient()){
				client.Connect(IPAddress.Loopback, _port);
				var bytes = Encoding.UTF8.GetBytes(text);
				client.GetStream().Write(bytes, 0, bytes.Length);
			}
		}

		private static int FreePort(){
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint) probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}
	}
}
