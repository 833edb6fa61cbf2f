using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using MapInfo.MiPro.Samples.AdvancedPackTableAddIn.Properties;
using MapInfo.Types;

namespace MapInfo.MiPro.Samples.AdvancedPackTableAddIn
{
    public enum PackOption
    {
        Data,
        Graphic,
        GraphicData
    }

    /// <summary>
    /// Ribbon command. It is enabled when at least one open native table is not read-only. Execute
    /// asks for tables, settles pending edits, saves the workspace, packs, and then restores the
    /// workspace.
    /// </summary>
    public class AdvancedPackTableCommand : ICommand
    {
        private readonly IMapInfoPro _application;

        public AdvancedPackTableCommand(IMapInfoPro application)
        {
            _application = application;
        }

        /// <summary>
        ///     Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        protected virtual void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <returns>
        ///     <see langword="true" /> if at least one open native table is not read-only; otherwise,
        ///     <see langword="false" />.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            return CheckForValidOpenTables();
        }

        /// <summary>
        ///     Defines the method to be called when the command is invoked.
        /// </summary>
        public void Execute(object parameter)
        {
            var selectTable = new SelectTable(GetPackTablesNameList(), _application);

            // The main window is a native handle, so ownership is set through interop. This lets
            // CenterOwner place the dialog over it and keeps the dialog above it.
            var windowInteropHelper = new WindowInteropHelper(selectTable);
            windowInteropHelper.Owner = _application.MainHwnd;

            bool? userClicked = selectTable.ShowDialog();

            // Both null and false mean the dialog was cancelled.
            if (userClicked == null || !userClicked.Value) 
                return;

            var tablesList = selectTable.SelectedTables;

            if (tablesList.Count == 0)
                return;

            // Pending edits must be committed or rolled back before packing. Choosing Cancel there
            // stops the whole command.
            if (!SaveDiscardPendingEdits(tablesList))
                return;

            string workspaceTemporaryPath = "";
            string oldWorkspaceFilePath = "";

            // The workspace is saved first so windows can be reopened afterwards. If it cannot be
            // saved, nothing is packed.
            if (!PrePackOperations(ref workspaceTemporaryPath, ref oldWorkspaceFilePath))
                return;

            // A MapBasic error while packing still restores the workspace. Other exception types
            // propagate without restoring it.
            try
            {
                Pack(tablesList);
                PostPackOperations(workspaceTemporaryPath, oldWorkspaceFilePath);
            }
            catch (MapBasicException)
            {
                PostPackOperations(workspaceTemporaryPath, oldWorkspaceFilePath);
            }
        }

        private void Pack(List<string> tablesList)
        {
            foreach (string tableName in tablesList)
            {
                // Tables are packed in selection order. A command that throws stops the remaining
                // tables.
                string command = String.Format("Pack Table {0} Graphic Data Interactive", tableName);
                _application.RunMapBasicCommand(command, true);
            }
        }


        /// <summary>
        /// Close open windows and re-opens the workspace
        /// </summary>
        private void PostPackOperations(string workspaceTemporaryPath, string oldWorkspaceFilePath)
        {    
            // With no saved workspace there is nothing to reopen, so windows are left open.
            if (string.IsNullOrEmpty(workspaceTemporaryPath))
                return;

            // Close open windows
            int numOfOpenWindows = Convert.ToInt32(_application.EvalMapBasicCommand("NumWindows()"));

            if (numOfOpenWindows > 0)
            {
                // Read the window id's to an array list on getting the total numof windows
                var listofOpenWindowIds = new List<int>(numOfOpenWindows);

                // Iterating from 1 to onwards for getting the window id through the windowid api
                for (var i = 1; i <= numOfOpenWindows; i++)
                {
                    var windowId = Convert.ToInt32(_application.EvalMapBasicCommand($"WindowId({i})"));

                    listofOpenWindowIds.Add(windowId);
                }

                foreach (var windowId in listofOpenWindowIds)
                {
                    try
                    {
                        // A window that fails to close is skipped, so the rest still close and the
                        // workspace is still reread.
                        _application.RunMapBasicCommand($"Close Window {windowId}", false);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Re-read the workspace
            _application.RunMapBasicCommand(
                $"Run Application NoMRU \"{workspaceTemporaryPath}\" Mode Default", false);

            // Restore the original path in the File --> Workspace Path menu item
            _application.RunMapBasicCommand(
                $"Set Workspace Path \"{oldWorkspaceFilePath}\"", false);
        }

        private bool PrePackOperations(ref string workspaceTemporaryPath,ref string oldWorkspaceFilePath)
        {
            // An empty result means no temporary name was obtained, and the command stops before
            // anything is saved or packed.
            string temporaryFileFullPath = _application.EvalMapBasicCommand("TempFileName$(\"\")");
            if (string.IsNullOrEmpty(temporaryFileFullPath))
                return false;

            bool result = true;
            // exchanging the partial name of the workspace path with the .wor file
            workspaceTemporaryPath = Path.ChangeExtension(temporaryFileFullPath, "wor");
            // Read before the save, because saving under the temporary name changes the workspace
            // path. PostPackOperations sets it back.
            oldWorkspaceFilePath = _application.EvalMapBasicCommand("GetCurrentWorkspacePath$()");

            try
            {
                //Save the workspace to a new location. Use Mode Current so that we do not open a new window!
                _application.RunMapBasicCommand(
                    $"Save Workspace As \"{workspaceTemporaryPath}\" Mode Current", false);
            }
            catch (MapBasicException)
            {
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// Returns true at the first qualifying table. With no open tables the command stays
        /// disabled.
        /// </summary>
        private bool CheckForValidOpenTables()
        {
            // Need to check that there is a valid Native table that is not read-only
            bool validTableFound = false;
            int numberOfOpenTables = Convert.ToInt32(_application.EvalMapBasicCommand("NumTables()"));

            // MapBasic table positions run from 1 to NumTables() inclusive.
            for (int tableIndex = 1; tableIndex <= numberOfOpenTables; tableIndex++)
            {
                if (IsTableNativeAndNotReadOnly(tableIndex))
                {
                    validTableFound = true;
                    break;
                }
            }

            return validTableFound;
        }

        /// <summary>
        /// Saves or discards pending edits on the passed list of tables
        /// </summary>
        /// <param name="lstTablesName"></param>
        private bool SaveDiscardPendingEdits(List<string> lstTablesName)
        {
            try
            {
                var tablesNameToBeSaved = new List<string>();

                int numberOfOpenTables = Convert.ToInt32(_application.EvalMapBasicCommand("NumTables()"));
                bool needsSave = false;

                for (int i = 1; i <= numberOfOpenTables; i++)
                {
                    string commandString = $"TableInfo({i}, 1)";
                    string currentTable = _application.EvalMapBasicCommand(commandString);

                    // Only tables the user selected are examined. Aliases are matched exactly.
                    if (lstTablesName.Contains(currentTable))
                    {
                        commandString = $"TableInfo({i}, 9)";
                        string tableEditState = _application.EvalMapBasicCommand(commandString);

                        // Provide Option to Save changes
                        commandString = $"TableInfo({i}, 10)";
                        // Tables where attribute 10 is "T" are committed without asking.
                        // Otherwise, those with attribute 9 "T" are gathered so that one prompt
                        // covers them all.
                        if (_application.EvalMapBasicCommand(commandString) == "T")
                        {
                            _application.RunMapBasicCommand($"Commit Table {currentTable}", true);
                        }
                        else if (tableEditState == "T")
                        {
                            needsSave = true;
                            tablesNameToBeSaved.Add(currentTable);
                        }
                    }
                }

                if (needsSave)
                {
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(
                        String.Format(Resource.PackSaveDiscardTableWarning,string.Join(", ", tablesNameToBeSaved)),
                        Resource.MapInfo, System.Windows.Forms.MessageBoxButtons.YesNoCancel);

                    if (result == System.Windows.Forms.DialogResult.Cancel)
                        return false;


                    // Yes commits every gathered table, No rolls them all back, and Cancel has
                    // already returned before anything is packed.
                    var action = result == System.Windows.Forms.DialogResult.Yes ? "Commit" : "Rollback";
                    foreach (string table in tablesNameToBeSaved)
                    {
                        _application.RunMapBasicCommand($"{action} Table {table}", true);
                    }
                }
            }
            catch (MapBasicException ex)
            {
                // Any MapBasic error while saving or discarding is shown and aborts packing.
                System.Windows.Forms.MessageBox.Show(ex.Message, Resource.MapInfo, System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A table qualifies only when attribute 3 is 1 and attribute 46 is "F". Convert.ToInt16
        /// throws if attribute 3 is not numeric.
        /// </summary>
        private bool IsTableNativeAndNotReadOnly(int index)
        {
            //if valid table
            string commandString = $"TableInfo({index}, 3)";
            short tableType = Convert.ToInt16(_application.EvalMapBasicCommand(commandString));

            //if not read only
            commandString =
                $"TableInfo({index}, 46)";  //Read Only is 46 if connection string used on open table statement
            string readOnlyState = _application.EvalMapBasicCommand(commandString);

            if (tableType == 1 && readOnlyState == "F") // tab and not read only
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same test as CanExecute, so the list holds at least one alias whenever the
        /// command was enabled and the open tables have not changed since.
        /// </summary>
        private List<string> GetPackTablesNameList()
        {
            var tablesNameList = new List<string>();

            int numberOfOpenTables = Convert.ToInt32(_application.EvalMapBasicCommand("NumTables()"));

            for (int i = 1; i <= numberOfOpenTables; i++)
            {
                if (IsTableNativeAndNotReadOnly(i))
                {
                    string commandString = $"TableInfo({i}, 1)";
                    string tableAlias = _application.EvalMapBasicCommand(commandString);
                    tablesNameList.Add(tableAlias);
                }
            }

            return tablesNameList;
        }
    }
}
