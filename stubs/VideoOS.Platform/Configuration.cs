// Stand-in for the host client SDK: the host program is not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace VideoOS.Platform{
	/// <summary>
	/// The host's configuration, read from configuration.xml beside the running exe: nested
	/// &lt;Item Name= Kind= [PluginId=]&gt; elements with &lt;Property Key= Value=/&gt; children.
	/// Kind is a Guid, or "Camera". Empty where the file is absent.
	/// </summary>
	public class Configuration{
		public const string FileName = "configuration.xml";

		public static Configuration Instance{ get; } = new Configuration();

		private readonly List<Element> _topItems = new List<Element>();
		private readonly List<Element> _allItems = new List<Element>();

		private Configuration(){
			var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
			if (!File.Exists(path)){
				return;
			}
			foreach (var element in XDocument.Load(path).Root.Elements("Item")){
				_topItems.Add(Read(element));
			}
		}

		/// <summary>
		/// The host's own items: the top-level items that belong to no plug-in.
		/// </summary>
		public List<Item> GetItems(){
			return _topItems.Where(x => x.PluginId == null).Select(x => x.Item).ToList();
		}

		/// <summary>
		/// A plug-in's configuration items of one kind, at any depth.
		/// </summary>
		public List<Item> GetItemConfigurations(Guid pluginId, Item parent, Guid kind){
			return _allItems.Where(x => x.PluginId == pluginId && x.Item.FQID.Kind == kind).Select(x => x.Item).ToList();
		}

		private Element Read(XElement element){
			var kind = (string) element.Attribute("Kind");
			var pluginId = (string) element.Attribute("PluginId");
			var item = new Item{
				Name = (string) element.Attribute("Name") ?? string.Empty,
				FQID = new FQID{ Kind = kind == "Camera" ? VideoOS.Platform.Kind.Camera : new Guid(kind) }
			};
			foreach (var property in element.Elements("Property")){
				item.Properties[(string) property.Attribute("Key")] = (string) property.Attribute("Value") ?? string.Empty;
			}
			foreach (var child in element.Elements("Item")){
				item.Children.Add(Read(child).Item);
			}
			var read = new Element{ Item = item, PluginId = pluginId == null ? (Guid?) null : new Guid(pluginId) };
			_allItems.Add(read);
			return read;
		}

		private class Element{
			public Item Item;
			public Guid? PluginId;
		}
	}
}
