// A stand-in for the CAD host's command and user-interface API, not the host itself: only the
// types and members that the add-in calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Inventor
{
    public enum CommandTypesEnum { kQueryOnlyCmdType }

    public enum ButtonDisplayEnum { kAlwaysDisplayText }

    public enum SelectionDeviceEnum { kGraphicsWindowSelection, kBrowserSelection }

    public delegate void ButtonDefinitionSink_OnExecuteEventHandler(NameValueMap Context);

    public delegate void UserInputEventsSink_OnContextMenuEventHandler(SelectionDeviceEnum SelectionDevice, NameValueMap AdditionalInfo, CommandBar CommandBar);

    public delegate void UserInterfaceEventsSink_OnResetCommandBarsEventHandler(ObjectsEnumerator CommandBars, NameValueMap Context);

    public class NameValueMap : Dictionary<string, object>
    {
    }

    public class ObjectsEnumerator : ReadOnlyCollection<object>
    {
        internal ObjectsEnumerator(IList<object> items) : base(items)
        {
        }
    }

    public class CommandManager
    {
        public ControlDefinitions ControlDefinitions { get; } = new ControlDefinitions();

        public UserInputEvents UserInputEvents { get; } = new UserInputEvents();
    }

    public class UserInterfaceManager
    {
        public CommandBars CommandBars { get; } = new CommandBars();

        public UserInterfaceEvents UserInterfaceEvents { get; } = new UserInterfaceEvents();
    }

    public class UserInputEvents
    {
        public event UserInputEventsSink_OnContextMenuEventHandler OnContextMenu;

        internal void RaiseOnContextMenu(SelectionDeviceEnum selectionDevice, NameValueMap additionalInfo, CommandBar commandBar)
        {
            OnContextMenu?.Invoke(selectionDevice, additionalInfo, commandBar);
        }
    }

    public class UserInterfaceEvents
    {
        public event UserInterfaceEventsSink_OnResetCommandBarsEventHandler OnResetCommandBars;

        internal void RaiseOnResetCommandBars(ObjectsEnumerator commandBars, NameValueMap context)
        {
            OnResetCommandBars?.Invoke(commandBars, context);
        }
    }

    public class ControlDefinitions
    {
        private readonly List<ButtonDefinition> m_definitions = new List<ButtonDefinition>();

        public ButtonDefinition AddButtonDefinition(string displayName, string internalName, CommandTypesEnum classification,
            string clientId, string descriptionText, string toolTipText, object standardIcon, object largeIcon, ButtonDisplayEnum buttonDisplay)
        {
            // This stub keeps only the display and internal names and drops the classification,
            // client id, description, tooltip, icons and display style, whereas the host's button
            // definitions expose these as properties.
            ButtonDefinition definition = new ButtonDefinition(displayName, internalName);
            m_definitions.Add(definition);
            return definition;
        }

        // The host's own command of that name, made the first time it is asked for.
        internal ButtonDefinition BuiltIn(string internalName)
        {
            // Built-in commands get their internal name as their display name here, so tests that
            // read DisplayName see such commands under their internal names.
            return m_definitions.Find(definition => definition.InternalName == internalName)
                ?? AddButtonDefinition(internalName, internalName, CommandTypesEnum.kQueryOnlyCmdType, null, null, internalName, null, null, ButtonDisplayEnum.kAlwaysDisplayText);
        }
    }

    public class ButtonDefinition
    {
        internal ButtonDefinition(string displayName, string internalName)
        {
            DisplayName = displayName;
            InternalName = internalName;
        }

        public event ButtonDefinitionSink_OnExecuteEventHandler OnExecute;

        public string DisplayName { get; }

        public string InternalName { get; }

        // Runs the command, as a click on any of its controls does.
        public void Execute()
        {
            OnExecute?.Invoke(new NameValueMap());
        }
    }

    public class CommandBars : ReadOnlyCollection<CommandBar>
    {
        internal CommandBars() : base(new List<CommandBar>())
        {
        }

        // null where the host has no bar of that name
        public CommandBar this[string internalName]
        {
            get { return this.FirstOrDefault(bar => bar.InternalName == internalName); }
        }

        internal void Add(CommandBar bar)
        {
            Items.Add(bar);
        }
    }

    public class CommandBar
    {
        internal CommandBar(string internalName)
        {
            InternalName = internalName;
        }

        public string InternalName { get; }

        public CommandBarControls Controls { get; } = new CommandBarControls();
    }

    public class CommandBarControls : ReadOnlyCollection<CommandBarControl>
    {
        internal CommandBarControls() : base(new List<CommandBarControl>())
        {
        }

        internal event Action Changed;

        // null where the bar has no control of that name
        public CommandBarControl this[string internalName]
        {
            get { return this.FirstOrDefault(control => control.InternalName == internalName); }
        }

        // Inserts a control for the definition at the 0-based position before.
        public CommandBarControl AddButton(ButtonDefinition definition, int before)
        {
            CommandBarControl control = new CommandBarControl(this, definition);
            Items.Insert(before, control);
            Changed?.Invoke();
            return control;
        }

        internal void Reset(IEnumerable<ButtonDefinition> definitions)
        {
            Items.Clear();
            foreach (ButtonDefinition definition in definitions)
            {
                Items.Add(new CommandBarControl(this, definition));
            }
            Changed?.Invoke();
        }
    }

    public class CommandBarControl
    {
        private readonly CommandBarControls m_parent;

        internal CommandBarControl(CommandBarControls parent, ButtonDefinition definition)
        {
            m_parent = parent;
            ControlDefinition = definition;
        }

        public ButtonDefinition ControlDefinition { get; }

        public string InternalName
        {
            get { return ControlDefinition.InternalName; }
        }

        // 0-based position on its bar
        public int Index
        {
            get { return m_parent.IndexOf(this); }
        }
    }
}
