// Stand-in for the host program's add-in API, namespace MapInfo.Types: only the members that the
// add-in calls, shaped by those calls. No registry serves the real API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace MapInfo.Types
{
    public interface IMapInfoPro
    {
        IntPtr MainHwnd { get; }
        Ribbon Ribbon { get; }
        void RunMapBasicCommand(string command, bool interactive);
        string EvalMapBasicCommand(string expression);
        void OpenHelp(int helpTopic);
        IMapBasicApplication GetMapBasicApplication(string name);
    }

    /// <summary>The MapBasic side of a loaded add-in.</summary>
    public interface IMapBasicApplication
    {
    }

    public interface IMapInfoControl
    {
        string Name { get; }
        int ControlId { get; }
    }

    public interface IRibbonButtonControl : IMapInfoControl
    {
        Visibility Visibility { get; set; }
        bool IsLarge { get; set; }
        string KeyTip { get; set; }
        MapInfoRibbonToolTip ToolTip { get; set; }
        ICommand Command { get; set; }
        Uri SmallIcon { get; set; }
        Uri LargeIcon { get; set; }
    }

    public interface IRibbonDropDownControl : IRibbonButtonControl
    {
        RibbonControlCollection Controls { get; }
    }

    public enum ControlType
    {
        RibbonButton
    }

    public class MapInfoRibbonToolTip
    {
        public string ToolTipDescription { get; set; }
        public string ToolTipText { get; set; }
        public string ToolTipDisabledText { get; set; }
        public bool ShowOnDisabled { get; set; }
        public double HorizontalOffSet { get; set; }
        public double VerticalOffSet { get; set; }
    }

    public static class CommandAdapters
    {
        /// <summary>The stand-in's ribbon calls the add-in's command as it is.</summary>
        public static ICommand ViewToContractAdapter(ICommand command)
        {
            return command;
        }
    }

    public class MapBasicException : Exception
    {
        public MapBasicException(string message) : base(message)
        {
        }
    }

    /// <summary>Ribbon items in order; the indexer gives null for an absent name.</summary>
    public class RibbonCollection<T> : IEnumerable<T> where T : class, IMapInfoControl
    {
        protected readonly List<T> Items = new List<T>();

        public T this[string name] => Items.Find(item => item.Name == name);

        public void Add(T item)
        {
            Items.Add(item);
        }

        public bool Remove(T item)
        {
            return Items.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class RibbonControlCollection : RibbonCollection<IMapInfoControl>
    {
        /// <summary>
        /// The type argument is ignored and every insert makes a RibbonButtonControl, whereas the
        /// host's collection builds the control type asked for.
        /// </summary>
        public IMapInfoControl Insert(int index, string name, string caption, ControlType type)
        {
            var control = new RibbonButtonControl(name, caption);
            Items.Insert(index, control);
            return control;
        }
    }

    public class Ribbon
    {
        public RibbonCollection<RibbonTab> Tabs { get; } = new RibbonCollection<RibbonTab>();
    }

    public class RibbonTab : RibbonItem
    {
        public RibbonTab(string name) : base(name)
        {
        }

        public RibbonCollection<RibbonGroup> Groups { get; } = new RibbonCollection<RibbonGroup>();
    }

    public class RibbonGroup : RibbonItem
    {
        public RibbonGroup(string name) : base(name)
        {
        }

        public RibbonControlCollection Controls { get; } = new RibbonControlCollection();
    }

    /// <summary>Every ribbon item gets its own ControlId.</summary>
    public abstract class RibbonItem : IMapInfoControl
    {
        private static int _lastControlId;

        protected RibbonItem(string name)
        {
            Name = name;
            ControlId = ++_lastControlId;
        }

        public string Name { get; }
        public int ControlId { get; }
    }
}
