using System;
using System.Drawing;
using System.Windows.Forms;
using Inventor;

namespace IN_Screenshot2010Addin
{
    /// <summary>
    /// Saves Inventor's active view as a BMP, GIF, JPEG or PNG file.
    /// </summary>
    class ScreenshotCmdDlg : Form
    {
        // The formats offered, and the file extension of each
        private static readonly string[] m_formats = { "BMP", "GIF", "JPEG", "PNG" };
        private static readonly string[] m_extensions = { ".bmp", ".gif", ".jpg", ".png" };

        private Inventor.Application m_inventorApplication;

        internal TextBox m_fileNameTextBox = new TextBox();
        internal ComboBox m_formatComboBox = new ComboBox();
        internal System.Windows.Forms.Button m_saveButton = new System.Windows.Forms.Button();

        public ScreenshotCmdDlg(Inventor.Application inventorApplication)
        {
            m_inventorApplication = inventorApplication;

            Text = "IN-Screenshot";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(370, 75);

            Label fileNameLabel = new Label { Text = "File name:", Location = new Point(10, 13), AutoSize = true };
            m_fileNameTextBox.SetBounds(80, 10, 190, 20);
            m_formatComboBox.SetBounds(280, 10, 80, 20);
            m_formatComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_formatComboBox.Items.AddRange(m_formats);
            m_formatComboBox.SelectedIndex = 0;
            m_saveButton.SetBounds(280, 42, 80, 25);
            m_saveButton.Text = "Save";

            // Save stays disabled until a file name is typed
            m_saveButton.Enabled = false;
            m_fileNameTextBox.TextChanged += (sender, e) => m_saveButton.Enabled = m_fileNameTextBox.Text.Trim().Length > 0;
            m_saveButton.Click += m_saveButton_Click;

            Controls.AddRange(new Control[] { fileNameLabel, m_fileNameTextBox, m_formatComboBox, m_saveButton });
            AcceptButton = m_saveButton;
        }

        // Saves the active view at its own size, with the chosen format's extension
        private void m_saveButton_Click(object sender, EventArgs e)
        {
            Inventor.View view = m_inventorApplication.ActiveView;
            view.SaveAsBitmap(m_fileNameTextBox.Text + m_extensions[m_formatComboBox.SelectedIndex], view.Width, view.Height);
            Close();
        }
    }
}
