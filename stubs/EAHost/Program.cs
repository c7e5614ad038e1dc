// Stand-in for Enterprise Architect as the add-in's host: EA is a Windows program that is not available here.
// It does EA's part and no more: it loads the technology and the add-in (RDRA20.MainClass), opens the model,
// then reads one user action a line from standard input and calls the add-in as EA does at that action.
// Message boxes are printed and answered with their first button; the add-in's dialogs open on the display.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace EAHost
{
	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: mono EAHost.exe MODEL.qea");
				return 2;
			}

			var repository = new EA.Repository();
			var addin = new RDRA20.MainClass();
			AnswerMessageBoxes();
			repository.LoadTechnology((string)addin.EA_OnInitializeTechnologies(repository));
			addin.EA_OnPostInitialized(repository);
			bool isNew = !File.Exists(args[0]);
			repository.OpenFile(args[0]);
			if (isNew)
			{
				repository.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
			}
			addin.EA_FileOpen(repository);

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
				{
					continue;
				}
				string id = words.Length > 1 ? words.Last() : "0";
				switch (words[0])
				{
					case "menu":
						PrintMenu(repository, addin, words[1], "", "");
						break;
					case "click":
						addin.EA_MenuClick(repository, "", "", line.Substring(line.IndexOf(' ') + 1).Trim());
						break;
					case "open":
						repository.OpenDiagram(int.Parse(id));
						addin.EA_OnPostOpenDiagram(repository, int.Parse(id));
						break;
					case "select":
						repository.Select(words.Skip(1).Select(int.Parse).ToArray());
						break;
					case "new-element":
						addin.EA_OnPostNewElement(repository, new EA.EventProperties("ElementID", id));
						break;
					case "new-diagram":
						addin.EA_OnPostNewDiagram(repository, new EA.EventProperties("DiagramID", id));
						break;
					case "drop":
						Drop(repository, addin, int.Parse(id));
						break;
					case "dblclick":
						repository.SetContext(words[1], int.Parse(id));
						// EA.ObjectType is an embedded interop type of the add-in: handed on late-bound, as EA does
						bool handled = ((dynamic)addin).EA_OnContextItemDoubleClicked(repository, "", ((dynamic)repository.CurrentSelection.Context).ContextType);
						Console.WriteLine(handled ? "アドインが処理しました" : "EA のプロパティ画面を開きます");
						break;
					case "quit":
						return 0;
					default:
						Console.WriteLine("不明なコマンド: " + words[0]);
						break;
				}
			}
			return 0;
		}

		static void PrintMenu(EA.Repository repository, RDRA20.MainClass addin, string location, string menuName, string indent)
		{
			object items = addin.EA_GetMenuItems(repository, location, menuName);
			foreach (string item in items as string[] ?? new[] { (string)items }.Where(i => i != null))
			{
				if (item.StartsWith("-") && item != "-")
				{
					Console.WriteLine(indent + item.Substring(1));
					PrintMenu(repository, addin, location, item, indent + "  ");
					continue;
				}
				bool enabled = true, isChecked = false;
				addin.EA_GetMenuState(repository, location, menuName, item, ref enabled, ref isChecked);
				Console.WriteLine(indent + (item == "-" ? "----" : item) + (enabled ? "" : " (無効)"));
			}
		}

		/// <summary>EA がダイアグラムに要素を置く前に尋ね、true なら置く</summary>
		static void Drop(EA.Repository repository, RDRA20.MainClass addin, int elementId)
		{
			EA.Diagram diagram = repository.GetCurrentDiagram();
			if (diagram == null || !addin.EA_OnPreNewDiagramObject(repository, new EA.EventProperties("ID", elementId.ToString(), "DiagramID", diagram.DiagramID.ToString())))
			{
				return;
			}
			EA.DiagramObject shape = diagram.DiagramObjects.AddNew("", "");
			shape.ElementID = elementId;
			shape.left = 100;
			shape.right = 190;
			shape.top = -100;
			shape.bottom = -170;
			shape.Update();
			Console.WriteLine("配置しました: " + elementId);
		}

		/// <summary>メッセージボックスの文を出力し、最初のボタンで答える</summary>
		static void AnswerMessageBoxes()
		{
			var timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().DeclaringType == typeof(MessageBox)).ToList())
				{
					Console.WriteLine("[" + form.Text + "] " + form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
					form.Controls.OfType<Button>().First().PerformClick();
				}
			};
			timer.Start();
		}
	}
}
