// Stand-in for the host client SDK: the host program is not rebuilt.
using System;
using System.Collections.Generic;
using VideoOS.Platform.Client;

namespace VideoOS.Platform{
	/// <summary>
	/// What a plug-in tells the host: its identity, its start and stop, and its view items.
	/// </summary>
	public abstract class PluginDefinition{
		public abstract Guid Id{ get; }
		public abstract string Name{ get; }
		public abstract void Init();
		public abstract void Close();
		public abstract List<ViewItemPlugin> ViewItemPlugins{ get; }
	}
}
