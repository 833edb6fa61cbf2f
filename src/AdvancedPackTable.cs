/*
 * Replaces the host's built-in pack button in the table maintenance drop-down with a button that
 * runs AdvancedPackTableCommand, and undoes that on unload. Initialize first lets the base class
 * store the host and create the event source, then subscribes to help requests and edits the
 * ribbon. AddCommandToRibbon finds the built-in button's position, collapses it, and inserts the
 * new button at that same position. Unload removes the inserted button, shows the built-in one
 * again and drops the help subscription. The help handler opens a context help topic only for the
 * inserted button.
 */
using System;
using System.Windows;
using MapInfo.Events;
using MapInfo.MiPro.Samples.AdvancedPackTableAddIn.Properties;
using MapInfo.Types;

namespace MapInfo.MiPro.Samples.AdvancedPackTableAddIn
{
    public class AdvancedPackTable : AdvancedPackTableBase
    {
        private const string TableTabName = "TabTable";
        private const string TabGroupName = "TableMaintenance";

        private const string TableDropDownName = "TableMaintenanceButton";
        private const string TableDropDownMenuGroupName = "TableSplitButtonDropDownMenuGroup";
        private const string AdvancedTableButtonName = "AdvancedPackTable";

        private IRibbonButtonControl _packTableRibbonButton;
        private const int ContextHelpIdentifier = 101000;

        #region IAdvancedPackTable Members

        public override void Initialize(IMapInfoPro app, string addInName)
        {
            // Must run first: it assigns MapInfoApplication and MapInfoEvent, and both are used by
            // the subscription and the ribbon lookup below.
            base.Initialize(app, addInName);

            MapInfoEvent.HelpExecuted += MapInfoEvent_HelpExecuted;
            
            AddCommandToRibbon();
        }

        public override void Unload()
        {
            // The menu group is looked up again rather than cached. When it comes back null, no
            // ribbon change is undone.
            IRibbonDropDownControl tableMaintenanceMenu = GetMiProPackRibbonDropDownMenuGroup();

            if (tableMaintenanceMenu != null)
            {
                tableMaintenanceMenu.Controls.Remove(_packTableRibbonButton);

                int packButtonIndex;
                IRibbonButtonControl packButtonControl = GetMiProPackButtonControl(out packButtonIndex);

                // Shows again the built-in button that AddCommandToRibbon collapsed.
                if (packButtonControl != null)
                    packButtonControl.Visibility = Visibility.Visible;
            }

            MapInfoEvent.HelpExecuted -= MapInfoEvent_HelpExecuted;

            base.Unload();
        }

        #endregion

        /// <summary>
        ///     Event handler which is called when the user wants help
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">contains information about requested command</param>
        void MapInfoEvent_HelpExecuted(object sender, IMapInfoControl e)
        {
            // The null checks cover help requests that arrive when no button was inserted. Help
            // for any other control is ignored.
            if (e != null && _packTableRibbonButton != null && e.ControlId == _packTableRibbonButton.ControlId)
            {
                MapInfoApplication.OpenHelp(ContextHelpIdentifier);
            }
        }

        #region internal methods

        /// <summary>
        /// Walks the group's controls in order, counting positions, and returns the first control
        /// named "TablePackButton" together with its zero-based index. For example, if it is the
        /// third control the index is 2. When the group or the name is missing, the result is null
        /// and the index is -1. A matching control that is not a button gives null but keeps its
        /// index.
        /// </summary>
        private IRibbonButtonControl GetMiProPackButtonControl(out int packButtonIndex)
        {
            IRibbonDropDownControl tableMaintenanceMenu = GetMiProPackRibbonDropDownMenuGroup();
            
            if (tableMaintenanceMenu != null)
            {
                int count = 0;
                foreach (IMapInfoControl control in tableMaintenanceMenu.Controls)
                {
                    if (control.Name == "TablePackButton")
                    {
                        packButtonIndex = count;
                        return control as IRibbonButtonControl;   
                    }
                    count++;
                }
            }
            
            packButtonIndex = -1;
            return null;
        }

        private IRibbonDropDownControl GetMiProPackRibbonDropDownMenuGroup()
        {
            // The ?. operators and as casts make the whole chain yield null if the tab, group or
            // drop-down is null or is not a drop-down.
            return (MapInfoApplication.Ribbon.Tabs[TableTabName]?.Groups[TabGroupName]?.Controls[TableDropDownName] as IRibbonDropDownControl)?.Controls[TableDropDownMenuGroupName] as IRibbonDropDownControl;
        }

        private void AddCommandToRibbon()
        {
            IRibbonDropDownControl tableMaintenanceMenu = GetMiProPackRibbonDropDownMenuGroup();
            
            if (tableMaintenanceMenu != null)
            {
                int packButtonIndex;
                IRibbonButtonControl packButtonControl = GetMiProPackButtonControl(out packButtonIndex);

                if (packButtonControl != null && packButtonIndex != -1)
                {
                    // The button is collapsed rather than removed so Unload can make it visible
                    // again.
                    packButtonControl.Visibility = Visibility.Collapsed;

                    // Inserting at the built-in button's index puts the new button in its slot.
                    // For example, at index 2 the new button takes 2 and the hidden one moves to
                    // 3. The as cast gives null for a non-button, which skips all setup below.
                    _packTableRibbonButton = tableMaintenanceMenu.Controls.Insert(packButtonIndex, AdvancedTableButtonName, Resource.Command_AdvancedPackTable_Label, ControlType.RibbonButton) as IRibbonButtonControl;

                    if (_packTableRibbonButton != null)
                    {
                        _packTableRibbonButton.IsLarge = true;
                        _packTableRibbonButton.KeyTip = Resource.Command_AdvancedPackTable_KeyTip;
                        _packTableRibbonButton.ToolTip = new MapInfoRibbonToolTip()
                            {
                                ToolTipDescription = Resource.Command_AdvancedPackTable_Tooltip_Description,
                                ToolTipText = Resource.Command_AdvancedPackTable_Tooltip_Text,
                                ToolTipDisabledText = Resource.Command_AdvancedPackTable_Tooltip_DisabledText,
                                ShowOnDisabled = true,
                                HorizontalOffSet = 30,
                                VerticalOffSet = -5
                            };
                        // Each ribbon button gets its own command instance, adapted to the
                        // contract type the ribbon expects.
                        _packTableRibbonButton.Command = CommandAdapters.ViewToContractAdapter(new AdvancedPackTableCommand(MapInfoApplication));
                        // PathToUri yields null when the string cannot be parsed, leaving the icon
                        // unset.
                        _packTableRibbonButton.SmallIcon = PathToUri("pack://application:,,,/MapInfo.StyleResources;component/Images/Table/advancedPack_16x16.png");
                        _packTableRibbonButton.LargeIcon = PathToUri("pack://application:,,,/MapInfo.StyleResources;component/Images/Table/advancedPack_32x32.png");
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same workflow as the ribbon button. The dialog opens only if CanExecute finds a
        /// usable table, and any exception is shown in a message box instead of propagating.
        /// </summary>
        public void AdvancedPackCommand()
        {
            try
            {
                var advancedPackTableCommand = new AdvancedPackTableCommand(MapInfoApplication);
                if (advancedPackTableCommand.CanExecute(null))
                    advancedPackTableCommand.Execute(null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private static Uri PathToUri(string uri)
        {
            try
            {
                // Parsing a pack: string depends on the scheme registration done in the base
                // Initialize.
                return new Uri(uri, UriKind.RelativeOrAbsolute);
            }
            catch (Exception)
            {
                // An error here means that the uri belongs to another addin (from MapInfo) and we can just return null 
                // since the addins won't be able to find files in another assembly
                return null;
            }
        }



        /// <summary>
        /// Prefixes the key, so "X" looks up "MB_X". A missing resource gives an empty string
        /// rather than null.
        /// </summary>
        public static string GetMbResString(string stringDefine)
        {
            return Resource.ResourceManager.GetString("MB_" + stringDefine) ?? string.Empty;
        }

        #endregion
    }
}
