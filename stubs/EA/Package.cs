// Stand-in for Enterprise Architect's automation interface (EA.Package), which is not available here.
// A view of its t_package row; its packages, diagrams and elements are read when asked for.
using System.Collections.Generic;

namespace EA
{
	public class Package : RowObject
	{
		internal Package(Repository repository, Dictionary<string, object> row) : base(repository, "t_package", "Package_ID", row)
		{
		}

		public int PackageID => Number("Package_ID");
		public string Name { get => Text("Name"); set => row["Name"] = value; }

		public Collection Packages => repository.Collection("SELECT * FROM t_package WHERE Parent_ID = @0", PackageID,
			r => new Package(repository, r),
			(name, type) => new Package(repository, NewRow("Name", name, "Parent_ID", PackageID, "ea_guid", Repository.NewGuid())));

		public Collection Diagrams => repository.Collection("SELECT * FROM t_diagram WHERE Package_ID = @0", PackageID,
			r => new Diagram(repository, r),
			(name, type) => new Diagram(repository, NewRow("Name", name, "Package_ID", PackageID, "Diagram_Type", type,
				"StyleEx", type.Contains("::") ? "MDGDgm=" + type + ";" : "", "ea_guid", Repository.NewGuid())));

		public Collection Elements => repository.Collection("SELECT * FROM t_object WHERE Package_ID = @0", PackageID,
			r => new Element(repository, r),
			(name, type) => new Element(repository, NewRow("Name", name, "Object_Type", type, "Package_ID", PackageID, "ea_guid", Repository.NewGuid())));
	}
}
