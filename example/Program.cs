using System;
using HostStandIn;
using MapInfo.MiPro.Samples.AdvancedPackTableAddIn;
using MapInfo.Types;

namespace AdvancedPackTableExample
{
    /// <summary>
    /// Does the host program's part on the host stand-in: loads the add-in, asks help on its button,
    /// clicks it and unloads it. Needs WPF, so it runs where WPF runs.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var host = new Host();
            host.Tables.Add(new Table("Parcels"));
            host.Tables.Add(new Table("Roads") { PendingEdits = true });
            host.Tables.Add(new Table("Rivers") { ReadOnly = true });
            host.OpenWindow("Parcels Map");
            host.OpenWindow("Roads Browser");

            var addIn = new AdvancedPackTable();
            addIn.Initialize(host, "AdvancedPackTable");
            Console.WriteLine("Add-in: " + AdvancedPackTable.GetMbResString("IDS_ADDIN_NAME"));
            PrintMenuGroup(host);

            // This relies on Initialize having put a control named AdvancedPackTable in the menu
            // group. If it has not, the indexer gives null and the later use of button.Command
            // throws NullReferenceException.
            var button = (IRibbonButtonControl)MenuGroup(host)["AdvancedPackTable"];
            host.AskHelp(button);
            Console.WriteLine("Help topic opened: " + host.HelpTopic);

            if (button.Command.CanExecute(null))
                button.Command.Execute(null);
            Console.WriteLine("Statements the host ran:");
            host.Statements.ForEach(statement => Console.WriteLine("  " + statement));

            addIn.Unload();
            PrintMenuGroup(host);
        }

        private static RibbonControlCollection MenuGroup(Host host)
        {
            // Follows the path that Host.BuildRibbon creates: tab TabTable, group
            // TableMaintenance, drop-down TableMaintenanceButton, then menu group
            // TableSplitButtonDropDownMenuGroup. A renamed step gives null from its indexer and
            // fails at the next lookup.
            var dropDown = (IRibbonDropDownControl)host.Ribbon.Tabs["TabTable"].Groups["TableMaintenance"].Controls["TableMaintenanceButton"];
            return ((IRibbonDropDownControl)dropDown.Controls["TableSplitButtonDropDownMenuGroup"]).Controls;
        }

        private static void PrintMenuGroup(Host host)
        {
            Console.WriteLine("TableSplitButtonDropDownMenuGroup:");
            foreach (RibbonButtonControl button in MenuGroup(host))
                Console.WriteLine($"  {button.Name} \"{button.Caption}\" {button.Visibility}");
        }
    }
}
