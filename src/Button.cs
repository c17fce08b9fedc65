/*
 * Base for the add-in's command buttons: each instance asks the host's command manager to add a
 * button definition from the given names, texts, icons and display style, then subscribes
 * ButtonDefinition_OnExecute to that definition's OnExecute event, so that running the command
 * calls it. The shorter constructor does the same but passes no icons.
 */
using Inventor;

namespace IN_Screenshot2010Addin
{
    abstract partial class Button
    {
        public Button(string displayName, string internalName,
            CommandTypesEnum commandType, string clientId, string description,
            string tooltip, object standardIcon, object largeIcon,
            ButtonDisplayEnum buttonDisplayType)
        {
            // Creates the button definition and hooks the click handler to it
            m_buttonDefinition = InventorApplication.CommandManager.ControlDefinitions.AddButtonDefinition(
                displayName, internalName, commandType, clientId, description, tooltip,
                standardIcon, largeIcon, buttonDisplayType);

            // The handler goes into a field before it is subscribed, so the exact delegate added
            // to OnExecute stays reachable from this object afterwards.
            ButtonDefinition_OnExecuteEventDelegate = new ButtonDefinitionSink_OnExecuteEventHandler(ButtonDefinition_OnExecute);
            m_buttonDefinition.OnExecute += ButtonDefinition_OnExecuteEventDelegate;
        }

        public Button(string displayName, string internalName,
            CommandTypesEnum commandType, string clientId, string description,
            string tooltip, ButtonDisplayEnum buttonDisplayType)
            : this(displayName, internalName, commandType, clientId,
            description, tooltip, null, null, buttonDisplayType)
        {
        }
    }
}
