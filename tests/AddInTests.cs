using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Inventor;
using IN_Screenshot2010Addin;
using Microsoft.Win32;
using Xunit;

// The add-in keeps static state, and Mono's WinForms wants one thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The add-in loaded into the stand-in host, as the example loads it.
public sealed class AddInTests : IDisposable
{
    private readonly Inventor.Application m_host = new Inventor.Application();

    public AddInTests()
    {
        new StandardAddInServer().Activate(new ApplicationAddInSite(m_host), true);
    }

    public void Dispose()
    {
        m_host.MainFrame.Dispose();
    }

    private static string[] Names(CommandBar bar)
    {
        // Display names are used, so host commands show up under their internal names while the
        // add-in's button shows as "Screenshot".
        return bar.Controls.Select(control => control.ControlDefinition.DisplayName).ToArray();
    }

    private void AssertScreenshotFirstOnPanels()
    {
        foreach (CommandBar bar in m_host.UserInterfaceManager.CommandBars)
        {
            Assert.Equal("Screenshot", Names(bar)[0]);
            // With an expected value, Single requires exactly one matching item, so a duplicate
            // Screenshot button on a panel fails here.
            Assert.Single(Names(bar), "Screenshot");
        }
    }

    [Fact]
    public void ActivatePutsScreenshotFirstOnBothPanels()
    {
        // Activation must leave exactly two panels, and each one is then checked.
        Assert.Equal(2, m_host.UserInterfaceManager.CommandBars.Count());
        AssertScreenshotFirstOnPanels();
    }

    [Fact]
    public void ResetCommandBarsPutsScreenshotFirstAgain()
    {
        // After the host resets its bars, the button must again be first, and only once.
        m_host.ResetCommandBars();
        AssertScreenshotFirstOnPanels();
    }

    [Fact]
    public void RightClickInGraphicsWindowPutsScreenshotWhereIsometricViewStood()
    {
        CommandBar menu = m_host.BuildContextMenu(SelectionDeviceEnum.kGraphicsWindowSelection, "AppZoomAllCmd", "AppIsometricViewCmd", "AppLookAtCmd");
        // Trace: the isometric view command stood at index 1 of three, so Screenshot takes index 1
        // and pushes it and the look-at command one place down.
        Assert.Equal(new[] { "AppZoomAllCmd", "Screenshot", "AppIsometricViewCmd", "AppLookAtCmd" }, Names(menu));
    }

    [Fact]
    public void OtherContextMenusStayAsTheyAre()
    {
        // A browser menu is left alone even when it holds the isometric view command.
        CommandBar browserMenu = m_host.BuildContextMenu(SelectionDeviceEnum.kBrowserSelection, "AppZoomAllCmd", "AppIsometricViewCmd");
        Assert.Equal(new[] { "AppZoomAllCmd", "AppIsometricViewCmd" }, Names(browserMenu));
        // A graphics-window menu without the isometric view command gets no Screenshot either.
        CommandBar menuWithoutIsometricView = m_host.BuildContextMenu(SelectionDeviceEnum.kGraphicsWindowSelection, "AppZoomAllCmd", "AppLookAtCmd");
        Assert.Equal(new[] { "AppZoomAllCmd", "AppLookAtCmd" }, Names(menuWithoutIsometricView));
    }

    [Fact]
    public void RegisterWritesTheAddInKeysAndUnregisterRemovesThem()
    {
        const string clsid = "CLSID\\{384f138a-eed4-46cc-b6cc-47922e88a2bf}";
        StandardAddInServer.Register(typeof(StandardAddInServer));
        using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsid))
        {
            Assert.Equal("IN-Screenshot2010Addin", key.GetValue(null));
            Assert.NotNull(key.OpenSubKey("Implemented Categories\\{39AD2B5C-7A29-11D6-8E0A-0010B541CAA8}"));
            RegistryKey settings = key.OpenSubKey("Settings");
            // Checked in order; Version is expected as the integer 0, and the other three values
            // as strings.
            Assert.Equal(new object[] { "Standard", "1", "13..", 0 },
                new[] { "AddInType", "LoadOnStartUp", "SupportedSoftwareVersionGreaterThan", "Version" }.Select(name => settings.GetValue(name)));
            Assert.Equal("Screenshots of Active View can be saved as BMP/GIF/JPEG/PNG", key.OpenSubKey("Description").GetValue(null));
        }

        StandardAddInServer.Unregister(typeof(StandardAddInServer));
        using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsid))
        {
            // Unregistering empties the class key's default value and removes its subkeys, but the
            // key itself still opens.
            Assert.Equal("", key.GetValue(null));
            Assert.Null(key.OpenSubKey("Implemented Categories\\{39AD2B5C-7A29-11D6-8E0A-0010B541CAA8}"));
            Assert.Null(key.OpenSubKey("Settings"));
            Assert.Null(key.OpenSubKey("Description"));
        }
    }

    // Clicks Screenshot on a panel, as the host's tool strip does, and returns the dialog it opens.
    private ScreenshotCmdDlg ClickScreenshot()
    {
        // Runs the first control of the first panel, which the panel tests require to be
        // Screenshot.
        m_host.UserInterfaceManager.CommandBars.First().Controls.First().ControlDefinition.Execute();
        // Exactly one ScreenshotCmdDlg must be owned by the main frame, or Single throws.
        return m_host.MainFrame.OwnedForms.OfType<ScreenshotCmdDlg>().Single();
    }

    [Fact]
    public void ScreenshotOnAPanelOpensTheDialogOwnedByTheMainFrame()
    {
        ScreenshotCmdDlg dialog = ClickScreenshot();
        Assert.True(dialog.Visible);
        Assert.Same(m_host.MainFrame, dialog.Owner);
    }

    [Fact]
    public void SaveWritesTheActiveViewInEachFormat()
    {
        // A base name without an extension; the dialog appends the extension for the chosen
        // format.
        string name = Path.Combine(Path.GetTempPath(), "IN_Screenshot2010Addin.Tests");
        string[] extensions = { ".bmp", ".gif", ".jpg", ".png" };
        string[] leadingBytes = { "424D", "474946", "FFD8FF", "89504E47" };
        for (int format = 0; format < 4; format++)
        {
            string fileName = name + extensions[format];
            // Removes any file left from an earlier run, so a stale file cannot pass the checks
            // below.
            System.IO.File.Delete(fileName);
            ScreenshotCmdDlg dialog = ClickScreenshot();
            dialog.m_fileNameTextBox.Text = name;
            dialog.m_formatComboBox.SelectedIndex = format;
            dialog.m_saveButton.PerformClick();

            // Closing a modeless form disposes it, so this shows that the save ended in Close.
            Assert.True(dialog.IsDisposed);
            // BitConverter writes the bytes as hyphenated hex, and dropping the hyphens lets the
            // file's start be compared with the hex prefix listed for its format.
            Assert.StartsWith(leadingBytes[format], BitConverter.ToString(System.IO.File.ReadAllBytes(fileName)).Replace("-", ""));
            using (Bitmap image = new Bitmap(fileName))
            {
                Assert.Equal(new Size(m_host.ActiveView.Width, m_host.ActiveView.Height), image.Size);
                // The graphics window's picture: a blue block on white.
                Color corner = image.GetPixel(2, 2), middle = image.GetPixel(image.Width / 2, image.Height / 2);
                // The loose thresholds leave room for JPEG's lossy colour shifts.
                Assert.True(corner.R > 200 && corner.G > 200 && corner.B > 200, corner.ToString());
                Assert.True(middle.R < 50 && middle.G < 50 && middle.B > 200, middle.ToString());
            }
        }
    }

    [Fact]
    public void SaveWithoutAFileNameWritesNothingAndStaysOpen()
    {
        ScreenshotCmdDlg dialog = ClickScreenshot();
        // PerformClick raises Click only on a button that can be selected, and the button is
        // disabled while the name is empty, so nothing is saved and the dialog stays open.
        dialog.m_saveButton.PerformClick();
        Assert.False(dialog.m_saveButton.Enabled);
        Assert.True(dialog.Visible);
    }
}
