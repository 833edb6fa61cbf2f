// Stand-in for the desktop GIS host program: not the real host, only enough of it to load and
// run the add-in. It holds open tables and windows, evaluates the MapBasic functions and runs the
// MapBasic statements that the add-in sends, and keeps the host's built-in ribbon.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MapInfo.Events;
using MapInfo.Types;

namespace HostStandIn
{
    public class Table
    {
        public Table(string alias)
        {
            Alias = alias;
        }

        public string Alias { get; }
        public bool Native { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool PendingEdits { get; set; }
        /// <summary>The flag that TableInfo attribute 10 reports.</summary>
        public bool FastEdit { get; set; }
        public bool Packed { get; set; }
    }

    public class MapWindow
    {
        public MapWindow(int id, string title)
        {
            Id = id;
            Title = title;
        }

        public int Id { get; }
        public string Title { get; }
    }

    public class Host : IMapInfoPro, IMapInfoEvents
    {
        private readonly Dictionary<string, List<string>> _workspaces = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private Ribbon _ribbon;
        private int _lastWindowId;

        public List<Table> Tables { get; } = new List<Table>();
        public List<MapWindow> Windows { get; } = new List<MapWindow>();
        /// <summary>Each statement that RunMapBasicCommand ran, in order.</summary>
        public List<string> Statements { get; } = new List<string>();
        public string WorkspacePath { get; set; } = "";
        /// <summary>The topic that OpenHelp last opened, 0 before any.</summary>
        public int HelpTopic { get; private set; }

        public event EventHandler<IMapInfoControl> HelpExecuted;

        public IntPtr MainHwnd => IntPtr.Zero;

        /// <summary>Built when first read, since Mono cannot load the ribbon's buttons.</summary>
        public Ribbon Ribbon => _ribbon ?? (_ribbon = BuildRibbon());

        public MapWindow OpenWindow(string title)
        {
            var window = new MapWindow(++_lastWindowId, title);
            Windows.Add(window);
            return window;
        }

        /// <summary>What the host does when its user asks help on a control.</summary>
        public void AskHelp(IMapInfoControl control)
        {
            HelpExecuted?.Invoke(this, control);
        }

        public void OpenHelp(int helpTopic)
        {
            HelpTopic = helpTopic;
        }

        public IMapBasicApplication GetMapBasicApplication(string name)
        {
            // The name is ignored and each call returns a new, empty object, unlike the real host,
            // which returns the MapBasic application of that name.
            return new MapBasicApplication();
        }

        /// <summary>
        /// The real host evaluates any MapBasic expression. This one knows only six function calls,
        /// matched by name without regard to case, and throws MapBasicException for anything else,
        /// including an expression without parentheses.
        /// </summary>
        public string EvalMapBasicCommand(string expression)
        {
            Match call = Regex.Match(expression.Trim(), @"^(\w+\$?)\((.*)\)$");
            string[] args = call.Groups[2].Value.Split(',').Select(arg => arg.Trim()).ToArray();
            switch (call.Success ? call.Groups[1].Value.ToLowerInvariant() : "")
            {
                case "numtables":
                    return Tables.Count.ToString();
                case "tableinfo":
                    return TableInfo(At(Tables, args[0], "table"), args.Length > 1 ? args[1] : "");
                case "tempfilename$":
                    return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tmp");
                case "getcurrentworkspacepath$":
                    return WorkspacePath;
                case "numwindows":
                    return Windows.Count.ToString();
                case "windowid":
                    return At(Windows, args[0], "window").Id.ToString();
                default:
                    throw new MapBasicException("Unknown function: " + expression);
            }
        }

        /// <summary>
        /// The statement is recorded before it is parsed, so a statement that then throws still
        /// appears in Statements. Only commit/rollback, pack, workspace save/load/path and
        /// close-window forms are handled, where the real host runs any MapBasic statement. Pack
        /// only sets the Packed flag.
        /// </summary>
        public void RunMapBasicCommand(string command, bool interactive)
        {
            Statements.Add(command);
            Match match;
            if ((match = Regex.Match(command, @"^(Commit|Rollback) Table (\S+)$", RegexOptions.IgnoreCase)).Success)
                TableNamed(match.Groups[2].Value).PendingEdits = false;
            else if ((match = Regex.Match(command, @"^Pack Table (\S+)\b", RegexOptions.IgnoreCase)).Success)
                TableNamed(match.Groups[1].Value).Packed = true;
            else if ((match = Regex.Match(command, "^Save Workspace As \"(.*)\" Mode Current$", RegexOptions.IgnoreCase)).Success)
            {
                _workspaces[match.Groups[1].Value] = Windows.Select(window => window.Title).ToList();
                WorkspacePath = match.Groups[1].Value;
            }
            else if ((match = Regex.Match(command, @"^Close Window (\d+)$", RegexOptions.IgnoreCase)).Success)
            {
                if (Windows.RemoveAll(window => window.Id.ToString() == match.Groups[1].Value) == 0)
                    throw new MapBasicException("No such window: " + match.Groups[1].Value);
            }
            else if ((match = Regex.Match(command, "^Run Application NoMRU \"(.*)\" Mode Default$", RegexOptions.IgnoreCase)).Success)
            {
                List<string> titles;
                if (!_workspaces.TryGetValue(match.Groups[1].Value, out titles))
                    throw new MapBasicException("No such workspace: " + match.Groups[1].Value);
                titles.ForEach(title => OpenWindow(title));
            }
            else if ((match = Regex.Match(command, "^Set Workspace Path \"(.*)\"$", RegexOptions.IgnoreCase)).Success)
                WorkspacePath = match.Groups[1].Value;
            else
                throw new MapBasicException("Unknown statement: " + command);
        }

        /// <summary>
        /// Only attributes 1, 3, 9, 10 and 46, written as numbers, are known. A named constant such
        /// as TAB_INFO_NAME reaches the default case and throws, where real MapBasic resolves it.
        /// </summary>
        private static string TableInfo(Table table, string attribute)
        {
            switch (attribute)
            {
                case "1": return table.Alias;
                case "3": return table.Native ? "1" : "2";
                case "9": return Flag(table.PendingEdits);
                case "10": return Flag(table.FastEdit);
                case "46": return Flag(table.ReadOnly);
                default: throw new MapBasicException("Unknown TableInfo attribute: " + attribute);
            }
        }

        private static string Flag(bool value)
        {
            return value ? "T" : "F";
        }

        private Table TableNamed(string alias)
        {
            Table table = Tables.Find(t => string.Equals(t.Alias, alias, StringComparison.OrdinalIgnoreCase));
            if (table == null)
                throw new MapBasicException("No such table: " + alias);
            return table;
        }

        /// <summary>MapBasic counts from 1.</summary>
        private static T At<T>(List<T> items, string position, string what)
        {
            int index;
            if (!int.TryParse(position, out index) || index < 1 || index > items.Count)
                throw new MapBasicException($"No {what} at {position}");
            return items[index - 1];
        }

        private static Ribbon BuildRibbon()
        {
            var menuGroup = new RibbonDropDownControl("TableSplitButtonDropDownMenuGroup", "");
            menuGroup.Controls.Add(new RibbonButtonControl("TableRebuildButton", "Rebuild"));
            menuGroup.Controls.Add(new RibbonButtonControl("TablePackButton", "Pack"));
            menuGroup.Controls.Add(new RibbonButtonControl("TableRefreshButton", "Refresh"));
            var dropDown = new RibbonDropDownControl("TableMaintenanceButton", "Table Maintenance");
            dropDown.Controls.Add(menuGroup);
            var group = new RibbonGroup("TableMaintenance");
            group.Controls.Add(dropDown);
            var tab = new RibbonTab("TabTable");
            tab.Groups.Add(group);
            var ribbon = new Ribbon();
            ribbon.Tabs.Add(tab);
            return ribbon;
        }

        private class MapBasicApplication : IMapBasicApplication
        {
        }
    }
}
