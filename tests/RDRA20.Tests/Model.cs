/*
 * Test support that builds a throwaway RDRA model and drives the add-in against it. Static helpers
 * return SQL insert text that callers concatenate; Model runs it after a schema script in a fresh
 * temporary repository, then calls the add-in's EA entry points in the order EA would. Ui runs an
 * add-in action with console output captured, answering message boxes and passing other windows to
 * a test callback. Tests run one at a time, which matters because Console.Out is replaced
 * process-wide during a run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RDRA20.Tests
{
	/// <summary>
	/// A small RDRA model in a temporary file, started and opened through MainClass as EA does it.
	/// </summary>
	class Model
	{
		public readonly EA.Repository Repository = new EA.Repository();
		public readonly MainClass Addin = new MainClass();

		public Model(string sql, string repositoryType = "SL3")
		{
			// The technology is loaded and the add-in initialized before any file exists;
			// EA_FileOpen comes last so the add-in sees the complete model.
			Repository.LoadTechnology((string)Addin.EA_OnInitializeTechnologies(Repository));
			Addin.EA_OnPostInitialized(Repository);
			Repository.OpenFile(Path.GetTempFileName());
			Repository.repositoryType = repositoryType;
			// The root package gets id 1 with parent 0, so caller SQL can place packages and
			// elements under package 1.
			Repository.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")) + Package(1, "モデル", 0) + sql);
			Addin.EA_FileOpen(Repository);
		}

		/// <summary>
		/// The guid is derived from the id, for example Package(2, "X", 1) stores guid 'p2'.
		/// </summary>
		public static string Package(int id, string name, int parent)
			=> $"INSERT INTO t_package VALUES ({id}, '{name}', {parent}, 'p{id}');";

		/// <summary>
		/// A non-empty stereotype also adds a t_xref row qualified with RDRA20::, so "Foo" is
		/// recorded with FQName=RDRA20::Foo.
		/// </summary>
		public static string Element(int id, string type, string stereotype, int package, string name = "")
			=> $"INSERT INTO t_object (Object_ID, Object_Type, Name, Stereotype, Package_ID, ea_guid) VALUES ({id}, '{type}', '{name}', '{stereotype}', {package}, 'e{id}');"
				+ (stereotype == "" ? "" : Stereotypes("e" + id, "element", "RDRA20::" + stereotype));

		public static string Stereotypes(string guid, string kind, params string[] names)
			=> $"INSERT INTO t_xref (Name, Type, Description, Client) VALUES ('Stereotypes', '{kind} property', '"
				+ string.Concat(names.Select(n => $"@STEREO;Name={n.Split(':').Last()};FQName={n};@ENDSTEREO;")) + $"', '{guid}');";

		/// <summary>条件、バリエーション、名前づけられた式 (custom table)</summary>
		public static string Table(int id, string kind, int package, string data, string format)
			=> $"INSERT INTO t_object (Object_ID, Object_Type, Name, Stereotype, Package_ID, ea_guid) VALUES ({id}, 'Artifact', '{kind}{id}', 'custom table', {package}, 'e{id}');"
				+ Stereotypes("e" + id, "element", "EAUML::custom table", "RDRA20::" + kind)
				+ $"INSERT INTO t_objectproperties (Object_ID, Property, Notes) VALUES ({id}, 'data', '{data.Replace("'", "''")}'), ({id}, 'dataFormat', '{format.Replace("'", "''")}');";

		/// <summary>
		/// StyleEx carries MDGDgm=RDRA20::type only when a type is given; an empty type leaves
		/// StyleEx empty.
		/// </summary>
		public static string Diagram(int id, string type, int package, string name = "")
			=> $"INSERT INTO t_diagram (Diagram_ID, Package_ID, Name, StyleEx, HighlightImports, ea_guid) VALUES ({id}, {package}, '{name}', '"
				+ (type == "" ? "" : $"MDGDgm=RDRA20::{type};") + $"', 1, 'd{id}');";

		/// <summary>
		/// The DUID goes into ObjectStyle as DUID=value; and is empty by default.
		/// </summary>
		public static string Shape(int diagram, int element, int left, int top, int right, int bottom, string duid = "")
			=> $"INSERT INTO t_diagramobjects (Diagram_ID, Object_ID, RectLeft, RectTop, RectRight, RectBottom, ObjectStyle) VALUES ({diagram}, {element}, {left}, {top}, {right}, {bottom}, 'DUID={duid};');";

		/// <summary>
		/// Every connector is an Association with guid c plus id; a stereotype adds a
		/// connector-kind t_xref row.
		/// </summary>
		public static string Connector(int id, int start, int end, string stereotype = "")
			=> $"INSERT INTO t_connector VALUES ({id}, '', 'Association', '{stereotype}', {start}, {end}, 'c{id}');"
				+ (stereotype == "" ? "" : Stereotypes("c" + id, "connector", "RDRA20::" + stereotype));

		/// <summary>
		/// Only the first column of each row is kept, converted to a string.
		/// </summary>
		public List<string> Values(string sql) => Repository.Rows(sql).Select(r => Convert.ToString(r.Values.First())).ToList();

		/// <summary>
		/// Returns "" when the query yields no rows.
		/// </summary>
		public string Value(string sql) => Values(sql).FirstOrDefault() ?? "";

		/// <summary>EA.ObjectType is an embedded interop type: it is handed on late-bound, as EA does</summary>
		public bool DoubleClick(string kind, int id)
		{
			Repository.SetContext(kind, id);
			// The context type is read from the selection that SetContext just made, so both calls
			// must stay in this order.
			return ((dynamic)Addin).EA_OnContextItemDoubleClicked(Repository, "", ((dynamic)Repository.CurrentSelection.Context).ContextType);
		}

		/// <summary>
		/// Returns whatever the menu action printed plus the text of each message box it raised.
		/// </summary>
		public string Click(string item, Action<Form> dialog = null) => Ui.Run(() => Addin.EA_MenuClick(Repository, "", "", item), dialog);
	}

	/// <summary>
	/// Runs a job and returns what it printed and the text of each message box it showed (closed with answer);
	/// each other window that it opens is handed to dialog, which reads it and closes it.
	/// </summary>
	static class Ui
	{
		public static string Run(Action job, Action<Form> dialog = null, DialogResult answer = DialogResult.Yes)
		{
			var output = new StringWriter();
			// a timer does not fire again while its handler runs: message boxes that the dialog handler opens need their own
			Timer messages = Watch(form =>
			{
				// The box text is read from the non-public field msgbox_text via reflection.
				output.WriteLine(form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
				// Setting DialogResult closes the modal box with the chosen answer.
				form.DialogResult = answer;
			}, true);
			Timer dialogs = Watch(dialog, false);
			TextWriter console = Console.Out;
			Console.SetOut(output);
			try
			{
				job();
			}
			finally
			{
				// The finally block stops both timers and restores the console even when the job
				// throws.
				messages.Dispose();
				dialogs.Dispose();
				Console.SetOut(console);
			}
			return output.ToString();
		}

		static Timer Watch(Action<Form> handle, bool messageBoxes)
		{
			var seen = new HashSet<Form>();
			// Polls open forms every 20 ms; seen ensures each form is handed on once.
			var timer = new Timer { Interval = 20 };
			timer.Tick += (s, e) =>
			{
				// Message boxes are recognised by a form type nested in MessageBox; the list is
				// copied because handlers close forms while iterating.
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && (f.GetType().DeclaringType == typeof(MessageBox)) == messageBoxes).ToList())
				{
					if (seen.Add(form)) { handle(form); }
				}
			};
			timer.Start();
			return timer;
		}

		/// <summary>
		/// Searches nested controls and clicks the first match by name.
		/// </summary>
		public static void Click(Form form, string name) => ((Button)form.Controls.Find(name, true)[0]).PerformClick();

		public static Control Find(Form form, string name) => form.Controls.Find(name, true)[0];
	}
}
