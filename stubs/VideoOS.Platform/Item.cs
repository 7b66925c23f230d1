// Stand-in for the host client SDK: the host program is not rebuilt.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform{
	public class Item{
		public string Name{ get; set; }
		public FQID FQID{ get; set; } = new FQID();
		public Dictionary<string, string> Properties{ get; } = new Dictionary<string, string>();

		internal List<Item> Children{ get; } = new List<Item>();

		public List<Item> GetChildren(){
			return Children;
		}

		/// <summary>
		/// The configuration file holds no relations, so no item has related items.
		/// </summary>
		public List<Item> GetRelated(){
			return new List<Item>();
		}
	}

	public class FQID{
		public Guid Kind{ get; set; }
	}

	public static class Kind{
		public static readonly Guid Camera = new Guid("497ed1d7-d840-49e2-aed4-bb5cc5ecab24");
	}
}
