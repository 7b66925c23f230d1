using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Milestone.Plugins.FaceMatching.Common{
	/// <summary>
	/// The plug-in's constants, read from Constants.xml beside the plug-in:
	/// &lt;Constant Key= Value=/&gt; elements.
	/// </summary>
	public class ConstantManager{
		public const string FileName = "Constants.xml";

		private static ConstantManager _instance;

		private readonly Dictionary<string, string> _constants;

		private ConstantManager(){
			var path = Path.Combine(Path.GetDirectoryName(typeof(ConstantManager).Assembly.Location), FileName);
			_constants = XDocument.Load(path).Root.Elements("Constant").ToDictionary(x => (string) x.Attribute("Key"), x => (string) x.Attribute("Value"));
		}

		public static ConstantManager Instance => _instance ?? (_instance = new ConstantManager());

		/// <summary>
		/// A key that the file lacks throws KeyNotFoundException.
		/// </summary>
		public int GetAsInt(string key){
			return int.Parse(_constants[key]);
		}
	}
}
