// Stand-in for Enterprise Architect's automation interface (EA.Collection), which is not available here.
// Items are read from the model when first asked for; they are dynamic, as EA's embedded interop returns them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace EA
{
	public class Collection : IEnumerable
	{
		private readonly Func<List<object>> load;
		private readonly Func<string, string, object> create;
		private List<object> items;

		internal Collection(Func<List<object>> load, Func<string, string, object> create)
		{
			this.load = load;
			this.create = create;
		}

		private List<object> Items => items ?? (items = load());

		public int Count => Items.Count;

		public dynamic GetAt(int index) => Items[index];

		/// <summary>Null when the collection is empty; raises when it holds items but none of that name</summary>
		public dynamic GetByName(string name)
		{
			if (Items.Count == 0) { return null; }
			foreach (dynamic item in Items)
			{
				if (item.Name == name) { return item; }
			}
			throw new IndexOutOfRangeException("Can't find matching item: " + name);
		}

		public void Refresh() => items = null;

		public dynamic AddNew(string name, string type) => create(name, type);

		public IEnumerator GetEnumerator() => Items.GetEnumerator();
	}
}
