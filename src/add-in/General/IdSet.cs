/*
 * Keeps an insertion-ordered list of distinct, non-zero integer IDs, built from ints or parsable
 * strings, and can render them as a comma-separated string.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RDRA20
{
	class IdSet
	{
		private readonly List<int> _container = new List<int>();

		public IdSet()
		{
		}

		public IdSet(IEnumerable<string> list)
		{
			foreach (string num in list)
			{
				Add(num);
			}
		}

		public bool IsEmpty()
		{
			if (_container.Count == 0)
			{
				return true;
			}

			return false;
		}

		public void Add(int num)
		{
			if (_container.Contains(num))
			{
				return;
			}

			// Zero is dropped, so a set built from {"0"} stays empty.
			if (num == 0)
			{
				return;
			}

			_container.Add(num);
		}

		public void Add(string num)
		{
			int num_i;
			if (!Int32.TryParse(num, out num_i))
			{
				return;
			}

			Add(num_i);
		}

		public bool Contains(int num)
		{
			return _container.Contains(num);
		}

		/// <summary>
		/// Enumerates IDs.
		/// </summary>
		public IEnumerable<int> Enumerate()
		{
			foreach (int id in _container)
			{
				yield return id;
			}
		}

		public string ToCsv()
		{
			string ret = "";
			foreach (int num in this.Enumerate())
			{
				ret += num.ToString() + ",";
			}

			// Trim removes the trailing comma: {3, 7} becomes "3,7,", which returns "3,7", and an
			// empty set returns an empty string.
			return ret.Trim(',');
		}
	}
}
