// A stand-in for the CAD host, not the host itself: a plain main frame window with two panel
// command bars, a graphics window and the few calls that the add-in makes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Inventor
{
    public interface ApplicationAddInServer
    {
        void Activate(ApplicationAddInSite addInSiteObject, bool firstTime);
        void Deactivate();
    }

    // What the host hands an add-in when it loads it.
    public class ApplicationAddInSite
    {
        public ApplicationAddInSite(Application application)
        {
            Application = application;
        }

        public Application Application { get; }
    }

    public class Application
    {
        // The built-in commands of each panel bar, and of the graphics window's right-click menu.
        private static readonly Dictionary<string, string[]> m_panelCommands = new Dictionary<string, string[]>
        {
            { "AMxAssemblyPanelCmdBar", new[] { "AssemblyPlaceComponentCmd", "AssemblyConstraintCmd" } },
            { "PMxPartFeatureCmdBar", new[] { "PartExtrudeCmd", "PartRevolveCmd" } },
        };
        private static readonly string[] m_graphicsWindowCommands = { "AppZoomAllCmd", "AppIsometricViewCmd", "AppLookAtCmd" };

        public Application()
        {
            MainFrame = new Form { Text = "CAD host (stand-in)", ClientSize = new Size(640, 480) };
            // The graphics window: a plain picture of a block.
            Control graphicsWindow = new Panel { Dock = DockStyle.Fill };
            graphicsWindow.Paint += (sender, e) => View.Draw(e.Graphics, graphicsWindow.Width, graphicsWindow.Height);
            graphicsWindow.Resize += (sender, e) => graphicsWindow.Invalidate();
            graphicsWindow.MouseUp += (sender, e) =>
            {
                if (e.Button != MouseButtons.Right) return;
                ContextMenuStrip menu = new ContextMenuStrip();
                Fill(menu.Items, BuildContextMenu(SelectionDeviceEnum.kGraphicsWindowSelection, m_graphicsWindowCommands).Controls);
                menu.Show(graphicsWindow, e.Location);
            };
            MainFrame.Controls.Add(graphicsWindow);
            ActiveView = new View(graphicsWindow);

            foreach (string name in m_panelCommands.Keys)
            {
                CommandBar bar = new CommandBar(name);
                ToolStrip strip = new ToolStrip();
                bar.Controls.Changed += () => Fill(strip.Items, bar.Controls);
                UserInterfaceManager.CommandBars.Add(bar);
                MainFrame.Controls.Add(strip);
            }
            MenuStrip menuStrip = new MenuStrip();
            menuStrip.Items.Add("Reset command bars", null, (sender, e) => ResetCommandBars());
            MainFrame.Controls.Add(menuStrip);
            ResetPanels();
        }

        public Form MainFrame { get; }

        public int MainFrameHWND
        {
            get { return MainFrame.Handle.ToInt32(); }
        }

        public CommandManager CommandManager { get; } = new CommandManager();

        public UserInterfaceManager UserInterfaceManager { get; } = new UserInterfaceManager();

        public View ActiveView { get; }

        // Puts each panel bar back to its built-in commands, then tells the add-ins.
        public void ResetCommandBars()
        {
            ResetPanels();
            UserInterfaceManager.UserInterfaceEvents.RaiseOnResetCommandBars(
                new ObjectsEnumerator(UserInterfaceManager.CommandBars.ToList<object>()), new NameValueMap());
        }

        private void ResetPanels()
        {
            foreach (CommandBar bar in UserInterfaceManager.CommandBars)
            {
                bar.Controls.Reset(m_panelCommands[bar.InternalName].Select(CommandManager.ControlDefinitions.BuiltIn));
            }
        }

        // A right-click: builds the menu's bar from the built-in commands named, and lets the
        // add-ins change it before it is shown.
        public CommandBar BuildContextMenu(SelectionDeviceEnum selectionDevice, params string[] commands)
        {
            CommandBar bar = new CommandBar("");
            bar.Controls.Reset(commands.Select(CommandManager.ControlDefinitions.BuiltIn));
            CommandManager.UserInputEvents.RaiseOnContextMenu(selectionDevice, new NameValueMap(), bar);
            return bar;
        }

        private static void Fill(ToolStripItemCollection items, CommandBarControls controls)
        {
            items.Clear();
            foreach (CommandBarControl control in controls)
            {
                ButtonDefinition definition = control.ControlDefinition;
                items.Add(definition.DisplayName, null, (sender, e) => definition.Execute());
            }
        }
    }

    public class View
    {
        private readonly Control m_window;

        internal View(Control window)
        {
            m_window = window;
        }

        public int Width
        {
            get { return m_window.ClientSize.Width; }
        }

        public int Height
        {
            get { return m_window.ClientSize.Height; }
        }

        // Renders the view at width x height and saves it in the format the extension names.
        public void SaveAsBitmap(string fileName, int width, int height)
        {
            ImageFormat format;
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".bmp": format = ImageFormat.Bmp; break;
                case ".gif": format = ImageFormat.Gif; break;
                case ".jpg": case ".jpeg": format = ImageFormat.Jpeg; break;
                case ".png": format = ImageFormat.Png; break;
                default: throw new ArgumentException("Unsupported image type: " + fileName);
            }
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // Whatever the view holds, this stub paints only a blue rectangle on white,
                    // half the width and height and centred, so a 640 x 480 save shows a 320 x 240
                    // block at (160, 120); Inventor's SaveAsBitmap instead captures the model as
                    // the view actually shows it.
                    Draw(graphics, width, height);
                }
                bitmap.Save(fileName, format);
            }
        }

        internal static void Draw(Graphics graphics, int width, int height)
        {
            graphics.Clear(Color.White);
            graphics.FillRectangle(Brushes.Blue, width / 4, height / 4, width / 2, height / 2);
        }
    }
}
