using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.VisualBasic.Compatibility;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Inventor;

namespace IN_Screenshot2010Addin
{
    abstract partial class Button
    {
        // References Inventor Application object from STandardAddInServer
        protected static Inventor.Application m_inventorApplication;

        // Button Defination which can be accessed for creation of controls on ribbon
        private Inventor.ButtonDefinition m_buttonDefinition;

        // InventorUI Event Handler
        private ButtonDefinitionSink_OnExecuteEventHandler ButtonDefinition_OnExecuteEventDelegate;

        // To represent window of the application; used to show command dialog on the wrapper form/screen
        protected static WindowsWrapperForForm m_windowsWrapperForForm;

        // The UI event that will occur when the User clicks the Button
        protected abstract void ButtonDefinition_OnExecute(NameValueMap context);

        // Property to have access to Inventor.Application object
        public static Inventor.Application InventorApplication
        {
            get
            {
                return m_inventorApplication;
            }
            set
            {
                m_inventorApplication = value;
            }
        }

        // Property to have access the Inventor.ButtonDefinition obj created through ButtonDef manager
        public ButtonDefinition ButtonDefinition
        {
            get
            {
                return m_buttonDefinition;
            }
        }

        // Property to have access to winfor used for displaying dialogs: CmdDlgs
        public static WindowsWrapperForForm WindowsWrapperForForm
        {
            get
            {
                return m_windowsWrapperForForm;
            }
            set
            {
                m_windowsWrapperForForm = value;
            }
        }

        // Displays a CmdDlg form for the command
        protected void ShowCommandDialog(System.Windows.Forms.Form m_cmdDlg)
        {
            if (m_cmdDlg != null)
            {
                m_cmdDlg.Activate();
                m_cmdDlg.ShowInTaskbar = false;
                // Modeless show owned by the wrapper window, so the dialog stays over Inventor
                // without blocking it; a null form is skipped.
                m_cmdDlg.Show(WindowsWrapperForForm);
            }
        }

        // Displays a modal CmdDlg form for the command
        protected void ShowCommandDialogModal(System.Windows.Forms.Form m_cmdDlg)
        {
            if (m_cmdDlg != null)
            {
                m_cmdDlg.Activate();
                m_cmdDlg.ShowInTaskbar = false;
                // ShowDialog blocks until the form closes, and the owner keeps it in front of
                // Inventor.
                m_cmdDlg.ShowDialog(WindowsWrapperForForm);
            }
        }
    }

    class ScreenshotButton : Button
    {
        // Maintain reference to the form so it doesn't have be created over and over again.
        private ScreenshotCmdDlg m_cmdDlg;

        public ScreenshotButton(string displayName, string internalName,
            CommandTypesEnum commandType, string clientId, string description,
            string tooltip, object standardIcon, object largeIcon,
            ButtonDisplayEnum buttonDisplayType)
            : base(displayName, internalName, commandType, clientId,
            description, tooltip, standardIcon, largeIcon, buttonDisplayType)
        {
        }

        public ScreenshotButton(string displayName, string internalName,
            CommandTypesEnum commandType, string clientId, string description,
            string tooltip, ButtonDisplayEnum buttonDisplayType)
            : base(displayName, internalName, commandType, clientId,
            description, tooltip, buttonDisplayType)
        {
        }

        protected override void ButtonDefinition_OnExecute(NameValueMap context)
        {
            try
            {
                // Displays the user form of the screenshot button
                m_cmdDlg = new ScreenshotCmdDlg(m_inventorApplication);

                if (m_cmdDlg != null)
                {
                    // Displays the modeless CmdDlg form; shows CmdDlg on the Inventor Wrapper Form
                    ShowCommandDialog(m_cmdDlg);

                    m_cmdDlg.Show();
                }
            }
            catch
            {
                MessageBox.Show("Oops..Error !!! Please contact the developer", "IN-Screenshot", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }


    /// <summary>
    /// Summary description for StandardAddInServer.
    /// </summary>
    [GuidAttribute("384f138a-eed4-46cc-b6cc-47922e88a2bf")]
    public partial class StandardAddInServer : Inventor.ApplicationAddInServer
    {
        // Reference the Inventor Application object
        private Inventor.Application m_inventorApplication;

        // Button
        private ScreenshotButton m_screenshotButton;

        // Application Events
        private UserInputEvents m_userInputEvents;

        // UserInterface Events
        private UserInterfaceEvents m_userInterfaceEvents;

        public StandardAddInServer()
        {
        }

        /// <summary>
        /// Fires when Inventor resets its command bars; the button is added again here because the
        /// reset would otherwise leave the panels without it.
        /// </summary>
        private void m_userInterfaceEvents_OnResetCommandBars(ObjectsEnumerator CommandBars, NameValueMap Context)
        {
            // Adds the screenshot icon to Browser & Graphics windows
            AddButtonToCommandBars();
        }

        // Adds the screenshot icon to Browser & Graphics windows
        private void AddButtonToCommandBars()
        {
            // Use UIManager to add a button to existing panel/comamndbar
            Inventor.UserInterfaceManager uiManager;
            uiManager = m_inventorApplication.UserInterfaceManager;

            // Causes UIManager to return all of available commandbars
            // In our case we require only panel/commandbar that appears on Assembly & Pat tabs
            Inventor.CommandBars commandBars;
            commandBars = uiManager.CommandBars;

            // command-bar to which the screenshot button is to be added
            // commandbar which appears on Assembly tab
            CommandBar assemblyPanelCommandBar;
            // The tab-panel command bars are looked up by these internal names; if Inventor has no
            // bar of that name, the AddButton call that follows fails.
            assemblyPanelCommandBar = commandBars["AMxAssemblyPanelCmdBar"];

            CommandBar partFeaturePanelCommandBar;
            partFeaturePanelCommandBar = commandBars["PMxPartFeatureCmdBar"];

            // last parm: 0: insert as 1st ; 1: insert as 2nd;..
            assemblyPanelCommandBar.Controls.AddButton(m_screenshotButton.ButtonDefinition, 0);
            partFeaturePanelCommandBar.Controls.AddButton(m_screenshotButton.ButtonDefinition, 0);
        }

        // called when user right-clicks
        private void m_userInputEvents_OnContextMenu(SelectionDeviceEnum SelectionDevice, NameValueMap AdditionalInfo, CommandBar CommandBar)
        {
            try
            {
                // if commandbar on which the User clicks is part of views commandbar
                if (SelectionDevice == SelectionDeviceEnum.kGraphicsWindowSelection)
                {
                    // Add the add-in's button to the commandbar displayed on browser or graphics window
                    // addition of button to commandbar can be done in two ways
                    // 1. add the button using AddButton() method; and have command bar respond to events
                    // 2. disable the commandBar and replace the display text & icon of existing comamnd on the commandbar & enable it programmatically

                    // obtain the isometric view control of the right-click menu in Graphics window
                    CommandBarControl isometricViewControl;
                    // The isometric view command marks the views group of the graphics-window
                    // menu; the screenshot button goes at its Index, which puts it in that spot.
                    isometricViewControl = CommandBar.Controls["AppIsometricViewCmd"];

                    //Add the screenshot button to where the isometric view appears
                    if (isometricViewControl != null)
                    {
                        // add button to context munu
                        CommandBar.Controls.AddButton(m_screenshotButton.ButtonDefinition, isometricViewControl.Index);
                    }
                }
            }
            catch
            {
            }
        }

        #region ApplicationAddInServer Members

        public void Activate(ApplicationAddInSite addInSiteObject, bool firstTime)
        {
            // This method is called by Inventor when it loads the AddIn.
            m_inventorApplication = addInSiteObject.Application;
            Button.InventorApplication = m_inventorApplication;

            // Command dialogs are owned by Inventor's main frame
            Button.WindowsWrapperForForm = new WindowsWrapperForForm((IntPtr)m_inventorApplication.MainFrameHWND);

            // No icon art ships, so the button is created without icons
            m_screenshotButton = new ScreenshotButton("Screenshot", "IN_Screenshot2010Addin:ScreenshotCmd",
                CommandTypesEnum.kQueryOnlyCmdType, AddInGuid(typeof(StandardAddInServer)),
                "Screenshots of Active View can be saved as BMP/GIF/JPEG/PNG",
                "Screenshots of Active View can be saved as BMP/GIF/JPEG/PNG",
                ButtonDisplayEnum.kAlwaysDisplayText);

            m_userInputEvents = m_inventorApplication.CommandManager.UserInputEvents;
            m_userInputEvents.OnContextMenu += new UserInputEventsSink_OnContextMenuEventHandler(m_userInputEvents_OnContextMenu);

            m_userInterfaceEvents = m_inventorApplication.UserInterfaceManager.UserInterfaceEvents;
            m_userInterfaceEvents.OnResetCommandBars += new UserInterfaceEventsSink_OnResetCommandBarsEventHandler(m_userInterfaceEvents_OnResetCommandBars);

            if (firstTime)
            {
                AddButtonToCommandBars();
            }
        }

        public void Deactivate()
        {
            // Release references.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_inventorApplication);
            m_inventorApplication = null;

            // This function is called by Inventor when the AddIn is unloaded.
            // The AddIn will be unloaded either manually by the user or
            // when the Inventor session is terminated
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        public void ExecuteCommand(int commandID)
        {
            // Note:this method is now obsolete, you should use the 
            // ControlDefinition functionality for implementing commands.
        }

        public object Automation
        {
            // This property is provided to allow the AddIn to expose an API 
            // of its own to other programs. Typically, this  would be done by
            // implementing the AddIn's API interface in a class and returning 
            // that class object through this property.

            get
            {
                return null;
            }
        }

        #endregion

        [ComRegisterFunction()]
        public static void Register(Type t)
        {
            RegistryKey classesKey = Registry.ClassesRoot;
            RegistryKey addInKey = null;
            RegistryKey settingsKey = null;

            try
            {
                // Add some information to the registry to identify this Application Addin.
                addInKey = classesKey.CreateSubKey("CLSID\\" + AddInGuid(t));
                addInKey.SetValue(null, "IN-Screenshot2010Addin");

                // mark the Application Addin as part of the Inventor Standard Application Addin Category.
                settingsKey = addInKey.CreateSubKey("Implemented Categories\\{39AD2B5C-7A29-11D6-8E0A-0010B541CAA8}");
                settingsKey.Close();

                // Add Application Addin specific items to the Registry.
                settingsKey = addInKey.CreateSubKey("Settings");
                settingsKey.SetValue("AddInType", "Standard");
                // set LoadOnStartUp=0 to avoid auto loading
                settingsKey.SetValue("LoadOnStartUp", "1");
                // Limits loading to Inventor builds whose version is greater than 13.
                settingsKey.SetValue("SupportedSoftwareVersionGreaterThan", "13..");  // e.g. 13..
                settingsKey.SetValue("Version", 0);
                settingsKey.Close();

                settingsKey = addInKey.CreateSubKey("Description");
                settingsKey.SetValue(null, "Screenshots of Active View can be saved as BMP/GIF/JPEG/PNG");
            }
            catch
            {
                // A registration failure only raises an assert dialog; the exception is not passed
                // on to the registering tool.
                Trace.Assert(false);
            }
            finally
            {
                if (settingsKey != null)
                {
                    settingsKey.Close();
                }

                if (addInKey != null)
                {
                    addInKey.Close();
                }

                if (classesKey != null)
                {
                    classesKey.Close();
                }
            }
        }

        [ComUnregisterFunction()]
        public static void Unregister(Type t)
        {
            RegistryKey classesKey = Registry.ClassesRoot;
            RegistryKey keyReference = null;

            try
            {
                // Remove the Application Addin group, and all sub-keys.
                // OpenSubKey returns null if the key is missing; the NullReferenceException that
                // follows is caught, so unregistering twice is harmless.
                keyReference = classesKey.OpenSubKey("CLSID\\" + AddInGuid(t), true);

                // Only the default value is cleared; the CLSID key itself is left in place and its
                // three add-in sub-trees are removed below.
                keyReference.SetValue(null, "");
                keyReference.DeleteSubKeyTree("Implemented Categories\\{39AD2B5C-7A29-11D6-8E0A-0010B541CAA8}");
                keyReference.DeleteSubKeyTree("Settings");
                keyReference.DeleteSubKeyTree("Description");
            }
            catch
            {
                // Doesn't matter if the key is already gone
            }
            finally
            {
                if (keyReference != null)
                {
                    keyReference.Close();
                }

                if (classesKey != null)
                {
                    classesKey.Close();
                }
            }
        }

        private static string AddInGuid(Type t)
        {
            string id = "";
            try
            {
                // Reads only the GuidAttribute declared on t itself, not one inherited from a base
                // type; a type without one ends in the empty id below.
                object[] attributes = t.GetCustomAttributes(typeof(GuidAttribute), false);
                GuidAttribute guidAttribute = (GuidAttribute)attributes[0];
                // GuidAttribute.Value has no braces, so they are added here to match the
                // registry's CLSID key format, e.g. "{384f138a-...}".
                id = "{" + guidAttribute.Value + "}";
            }
            catch
            {
            }
            return id;
        }
    }
}
