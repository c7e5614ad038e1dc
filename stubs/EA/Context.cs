// Stand-in for Enterprise Architect's automation interface (EA.EASelection, EA.EAContext, EA.EventProperties,
// EA.EventProperty, EA.Project), which is not available here.
using System;
using System.Linq;

namespace EA
{
	public class EASelection
	{
		internal EASelection(EAContext context)
		{
			Context = context;
		}

		public EAContext Context { get; }
	}

	public class EAContext
	{
		private readonly Repository repository;

		internal EAContext(Repository repository, ObjectType type, string guid)
		{
			this.repository = repository;
			ContextType = type;
			ElementGUID = guid;
		}

		public ObjectType ContextType { get; }
		public string ElementGUID { get; }

		public bool HasStereotype(string name) => repository.QualifiedStereotypes(ElementGUID).Contains(name);
	}

	public class EventProperties
	{
		private readonly EventProperty[] properties;

		/// <summary>名前と値の組 (ホストが埋める)</summary>
		public EventProperties(params string[] namesAndValues)
		{
			properties = Enumerable.Range(0, namesAndValues.Length / 2)
				.Select(i => new EventProperty { Name = namesAndValues[2 * i], Value = namesAndValues[2 * i + 1] }).ToArray();
		}

		public EventProperty Get(object index) => index is int i ? properties[i] : properties.First(p => p.Name == (string)index);
	}

	public class EventProperty
	{
		public string Name { get; internal set; }
		public string Value { get; internal set; }
	}

	public class Project
	{
		private readonly Repository repository;

		internal Project(Repository repository)
		{
			this.repository = repository;
		}

		/// <summary>定義済みの検索を実行し、EA の検索ウィンドウの代わりに結果を出力する</summary>
		public void RunModelSearch(string name, string term, bool showWindow)
		{
			var rows = repository.Rows(repository.searches[name].Replace("<Search Term>", term), out var columns);
			Console.WriteLine(string.Join("\t", columns));
			foreach (var row in rows)
			{
				Console.WriteLine(string.Join("\t", columns.Select(c => Convert.ToString(row[c]))));
			}
		}
	}
}
