/*
 * Defines what the host loads. Init registers the single view item plugin, whose manager creates
 * the face-matching panel through PluginControlFaceMatching's shared instance. Close shuts the
 * panel's alarm listener and empties the list. Init must run before ViewItemPlugins is read,
 * because the list is empty until then.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Milestone.Plugins.FaceMatching.PluginBase{
	/// <summary>
	/// The plug-in as the host loads it: one view item, the face-matching panel.
	/// </summary>
	public class FaceMathingPluginDefinition : PluginDefinition{
		// The server side's plug-in and the kinds of its configuration items.
		public static readonly Guid ServerSidePluginId = new Guid("8e8b6bf0-69e7-4a20-aa66-d59b8d5005a4");
		public static readonly Guid ServerSettingKind = new Guid("eb51a0ad-b3fb-4535-9841-d3d7a5d2b300");
		public static readonly Guid ServerCategoryKind = new Guid("4f52d00a-0ecf-4091-9bd4-339270242620");
		public static readonly Guid GeneralSettingKind = new Guid("b724c7b0-ff72-4c28-9fad-de8319cdd24d");
		public static readonly Guid UserInfoKind = new Guid("2b1ffcbb-ac9c-41fc-8130-cd4b5d70c4b6");
		public static readonly Guid UserLevelKind = new Guid("cc14748b-3ad3-46c0-a61f-9a8d8df9f881");

		private static readonly Guid PluginId = new Guid("edd81734-a2c5-4aea-9c45-6a7f92a50b4a");

		private readonly List<ViewItemPlugin> _viewItemPlugins = new List<ViewItemPlugin>();

		public override Guid Id => PluginId;

		public override string Name => "Face Matching";

		public override List<ViewItemPlugin> ViewItemPlugins => _viewItemPlugins;

		/// <summary>
		/// Calling Init twice adds a second, identical view item plugin.
		/// </summary>
		public override void Init(){
			_viewItemPlugins.Add(new FaceMatchingViewItemPlugin());
		}

		public override void Close(){
			// The null check covers the case where no view item was ever generated, so there is no
			// panel and no listener to close.
			PluginControlFaceMatching.Instance?.CloseFaceAlarmListener();
			_viewItemPlugins.Clear();
		}
	}

	public class FaceMatchingViewItemPlugin : ViewItemPlugin{
		private static readonly Guid ViewItemId = new Guid("bf4e5ba7-3833-4453-a4c2-89bf84359a57");

		public override Guid Id => ViewItemId;

		public override string Name => "Face Matching";

		public override ViewItemManager GenerateViewItemManager(){
			return new FaceMatchingViewItemManager();
		}
	}

	public class FaceMatchingViewItemManager : ViewItemManager{
		public FaceMatchingViewItemManager() : base("FaceMatchingViewItemManager"){
		}

		/// <summary>
		/// Each view item runs the panel's whole set-up again.
		/// </summary>
		public override ViewItemWpfUserControl GenerateViewItemWpfUserControl(){
			PluginControlFaceMatching.CreateInstance();
			return PluginControlFaceMatching.Instance;
		}
	}
}
