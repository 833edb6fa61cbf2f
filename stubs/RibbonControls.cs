// Stand-in for the host program's ribbon buttons (namespace MapInfo.Types). They hold a WPF
// Visibility, so Mono cannot load them: only code that reads the ribbon touches them.
using System;
using System.Windows;
using System.Windows.Input;

namespace MapInfo.Types
{
    public class RibbonButtonControl : RibbonItem, IRibbonButtonControl
    {
        public RibbonButtonControl(string name, string caption) : base(name)
        {
            Caption = caption;
        }

        public string Caption { get; }
        public Visibility Visibility { get; set; } = Visibility.Visible;
        public bool IsLarge { get; set; }
        public string KeyTip { get; set; }
        public MapInfoRibbonToolTip ToolTip { get; set; }
        public ICommand Command { get; set; }
        public Uri SmallIcon { get; set; }
        public Uri LargeIcon { get; set; }
    }

    public class RibbonDropDownControl : RibbonButtonControl, IRibbonDropDownControl
    {
        public RibbonDropDownControl(string name, string caption) : base(name, caption)
        {
        }

        public RibbonControlCollection Controls { get; } = new RibbonControlCollection();
    }
}
