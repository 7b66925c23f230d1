// Stand-in for the host client SDK: the host program is not rebuilt.
using System;
using System.Windows.Controls;

namespace VideoOS.Platform.Client{
	public abstract class ViewItemPlugin{
		public abstract Guid Id{ get; }
		public abstract string Name{ get; }
		public abstract ViewItemManager GenerateViewItemManager();
	}

	public abstract class ViewItemManager{
		protected ViewItemManager(string name){
			Name = name;
		}

		public string Name{ get; }

		public abstract ViewItemWpfUserControl GenerateViewItemWpfUserControl();
	}

	/// <summary>
	/// The host calls Init once the view item is shown, and Close when it is removed.
	/// </summary>
	public class ViewItemWpfUserControl : UserControl{
		public virtual void Init(){
		}

		public virtual void Close(){
		}
	}
}
