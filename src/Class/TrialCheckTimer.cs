using System;
using System.Timers;

namespace Milestone.Plugins.FaceMatching.PluginBase.Class{
	/// <summary>
	/// Ticks every minute while a trial licence runs, so that the trial left can be counted down.
	/// </summary>
	public class TrialCheckTimer{
		public const double IntervalSec = 60;

		private readonly Timer _timer = new Timer(IntervalSec * 1000);

		public event EventHandler<TrialCheckTimerEventArgs> TrialCheckTimerElapsedEvent;

		public TrialCheckTimer(){
			_timer.Elapsed += (sender, e) => TrialCheckTimerElapsedEvent?.Invoke(this, new TrialCheckTimerEventArgs(IntervalSec));
		}

		public void StartTimer(){
			_timer.Start();
		}

		public void StopTimer(){
			_timer.Stop();
		}
	}

	public class TrialCheckTimerEventArgs : EventArgs{
		public TrialCheckTimerEventArgs(double intervalSec){
			IntervalSec = intervalSec;
		}

		public double IntervalSec{ get; }
	}
}
