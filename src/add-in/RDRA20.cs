/*
 * Receives Enterprise Architect add-in callbacks and routes them to the add-in's model, search and
 * dialog helpers. The _cannotWorkNow flag makes most handlers return early; it is set by a library
 * version below 1500, a disabled RDRA20 technology, or a repository type outside four listed
 * kinds. Start-up stores the repository in AddinContext, registers searches and creates the
 * settings host. Opening a file reloads the shared PackageIndex. The menu text returned by
 * EA_GetMenuItems must match the item names that EA_MenuClick switches on.
 */
using System;

using System.Windows.Forms;

namespace RDRA20
{
	public class MainClass
	{
		/// <summary>
		/// Reset at each file open, then set again if that file cannot be handled.
		/// </summary>
		private bool _cannotWorkNow = false;

		public object EA_OnInitializeTechnologies(EA.Repository repository)
		{
			if (repository.LibraryVersion < 1500)
			{
				_cannotWorkNow = true;
				MessageBoxHelper.ShowWarning("RDRAアドインの利用にはバージョン15.0以降が必要です。");
				return "";
			}

			return Snippet.getFirstTechnology();
		}

		public void EA_OnPostInitialized(EA.Repository repository)
		{
			AddinContext.Repository = repository;
			SearchCommands.RegisterSearches();
			AddinContext.addin = new SettingsWindowHost();

			// Holding Alt during start-up skips upgradeSettings.
			if( Control.ModifierKeys ==  Keys.Alt)
			{
				return;
			}

			AddinContext.addin.upgradeSettings();
		}

		public void EA_FileOpen(EA.Repository repository)
		{
			_cannotWorkNow = false;

			if (!repository.IsTechnologyEnabled("RDRA20"))
			{
				_cannotWorkNow = true;
			}
			// Any repository type other than these four marks the add-in unusable for this file.
			if (repository.RepositoryType() != "JET"
			    && repository.RepositoryType() != "FIREBIRD"
			    && repository.RepositoryType() != "ACCESS2007"
			    && repository.RepositoryType() != "SL3"
			   )
			{
				_cannotWorkNow = true;
			}

			if (_cannotWorkNow)
			{
				return;
			}

			// Load is called explicitly so the shared index reflects the newly opened file, even
			// if GetInstance created it earlier.
			AddinContext.Repository = repository;
			PackageIndex.GetInstance().Load();
		}

		public object EA_GetMenuItems(EA.Repository repository
		                              , string menuLocation, string menuName)
		{

			// No add-in menu appears in the tree view or in the "Other" location.
			if (menuLocation == "TreeView" || menuLocation == "Other")
			{
				return null;
			}

			// An empty menuName asks for the root entry, and the leading "-" makes the add-in name
			// a submenu.
			if (menuName == "")
			{
				return "-" + RDRA20.Properties.Resources.ADDIN_NAME;
			}

			if (menuName == "-検索")
			{
				return new string[] { "ビジネスユースケース"
				                      , "ユースケース"
				                      , "画面"
				                      , "アクティビティ"
				                      , "情報"
				                      , "バリエーション・条件"
				                      , "説明"  // 名前変更したら SearchCommands::RunSearch も書き換えます
				                    };
			}
			else if (menuName == "-設定")
			{
				return new string[] { "ビジネス要素の設定" };
			}
			else
			{
				// The main menu gets the search, maintenance and settings entries, and every other
				// location gets the three element actions.
				if (menuLocation == "MainMenu")
				{
					return new string[] { "-検索"
					                  , "ダイアグラム一覧の更新"
					                  , "モデルの調整"
					                  , "-"
					                  , "-設定"
					                  , "-"
					                  , "このアドインについて"
					                };
				}
				else
				{
					return new string[]	{ "関係するダイアグラムを作成する"
					                  	  , "バリエーションを条件に反映"
					                  	  , "レイアウトの自動調整"
					                	};
				}
			}
		}

		public void EA_GetMenuState(EA.Repository repository
		                            , string menuLocation
		                            , string menuName
		                            , string itemName
		                            , ref bool isEnabled
		                            , ref bool isChecked)
		{
			// Items stay disabled when the add-in cannot work or the repository has no connection
			// string.
			isEnabled = false;

			if (_cannotWorkNow)
			{
				return;
			}

			if (repository.ConnectionString == "")
			{
				return;
			}

			isEnabled = true;
		}

		public void EA_MenuClick(EA.Repository repository, string menuLocation, string menuName, string itemName)
		{
			if (_cannotWorkNow)
			{
				return;
			}

			// Any exception from a command is shown as a warning instead of propagating to the
			// host.
			try
			{
				switch (itemName)
				{
					// Each case string must match text returned by EA_GetMenuItems, and an
					// unmatched item does nothing.
					case "ダイアグラム一覧の更新":
						RdraModelSetup.BuildDiagramCatalog();
						break;
					case "モデルの調整":
						RdraModelSetup.InstallModel();
						break;
					case "関係するダイアグラムを作成する":
						StereotypeActions.CreateSelectedElement();
						break;
					case "バリエーションを条件に反映":
						StereotypeActions.SyncVariationConditions();
						break;
					case "ビジネス要素の設定":
						ElementTypeSettingsDialog dialog = new ElementTypeSettingsDialog();
						dialog.ShowDialog();
						break;
					case "ビジネスユースケース":
					case "ユースケース":
					case "画面":
					case "アクティビティ":
					case "情報":
					case "バリエーション・条件":
					case "説明":
						SearchCommands.RunSearch(itemName);
						break;
					case "このアドインについて":
						AboutDialog dialog2 = new AboutDialog();
						dialog2.ShowDialog();
						break;
					case "レイアウトの自動調整":
						Caching.RepositoryHolder.alignDiagrams(repository, "RDRA20");
						MessageBoxHelper.ShowInfo("レイアウトの調整が完了しました。");
						break;
				}
			}
			catch (Exception ex)
			{
				MessageBoxHelper.ShowWarning("実行中にエラーが発生しました。\n" + ex.Message);
			}
		}

		public bool EA_OnPostNewDiagram(EA.Repository repository,
		                                EA.EventProperties info)
		{
			if (_cannotWorkNow)
			{
				return false;
			}

			// The first event property is parsed as the new diagram's ID, so a non-numeric value
			// throws here.
			int id = Int32.Parse(info.Get(0).Value);

			DiagramWrapper diagram = new DiagramWrapper(id);
			if (!diagram.IsRdraDiagram())
			{
				return false;
			}

			diagram.ClearHighlight();

			return true;
		}

		public bool EA_OnPostNewElement(EA.Repository repository, EA.EventProperties info)
		{
			if (_cannotWorkNow)
			{
				return false;
			}

			int id = Int32.Parse(info.Get(0).Value);
			var element = ElementWrapper.FromId(id);

			if (!element.IsModelElement())
			{
				return false;
			}

			// Returns true when a step changed the element; ConvertToCustomTable is tried only for
			// CustomTableElement instances, and only when ClearStartEndName changed nothing.
			if (element.ClearStartEndName())
			{
				return true;
			}

			var table = element as CustomTableElement;
			if (table == null)
			{
				return false;
			}

			if (table.ConvertToCustomTable())
			{
				return true;
			}

			return false;
		}

		public bool EA_OnPreNewDiagramObject(EA.Repository repository,
		                                     EA.EventProperties info)
		{
			// Returning true lets the object be placed normally when the add-in is inactive or the
			// diagram is not an RDRA one.
			if (_cannotWorkNow)
			{
				return true;
			}

			var diagram = DiagramWrapper.Current();
			if (!diagram.IsRdraDiagram())
			{
				return true;
			}

			int id = Int32.Parse(info.Get("ID").Value);

			return diagram.TryPlaceActorPartition(id);
		}

		public bool EA_OnContextItemDoubleClicked(
		    EA.Repository repository, string guid, EA.ObjectType objectType)
		{
			EA.EASelection selection = repository.CurrentSelection;
			if (selection == null)
			{
				return false;
			}

			EA.EAContext context = selection.Context;
			switch (context.ContextType)
			{
				case EA.ObjectType.otConnector:
					return new ConnectorWrapper(context).EditConnector();
				case EA.ObjectType.otDiagram:					
					// The add-in takes over the double-click only while Alt is held; returning
					// false leaves the default behaviour.
					if( Control.ModifierKeys != Keys.Alt)
					{
						return false;
					}
					
					var util = DiagramWrapper.Current();
					if (!util.OpenLinkedDiagram())
					{
						MessageBoxHelper.ShowWarning("上位のダイアグラムが見つかりませんでした。");
					}
					// Returns true even when no linked diagram was found, after showing the
					// warning.
					return true;
				case EA.ObjectType.otElement:
					if( Control.ModifierKeys != Keys.Alt)
					{
						return false;
					}

					return StereotypeActions.TryHandleStereotype(context);
				default:
					return false;
			}
		}

		public void EA_OnPostOpenDiagram(EA.Repository repository, int diagramID)
		{
			AddinContext.Repository = repository;
			// The diagram is reloaded only if it holds at least one element with the "custom
			// table" stereotype.
			QueryResult q = new QueryResult(String.Format(
			                                  "SELECT o.Object_ID FROM t_object o, t_diagramobjects do " +
			                                  "WHERE do.Diagram_ID = {0} AND do.Object_ID = o.Object_ID AND o.Stereotype = 'custom table'"
			                                  , diagramID
			                              ));

			if (!q.HasData())
			{
				return;
			}

			repository.ReloadDiagram(diagramID);
		}
	}
}
