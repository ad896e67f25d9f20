/*
 * Opens a fixed web page in its default handler through the shell, and shows any launch failure in
 * a message box.
 */
using System;
using System.Windows.Forms;

namespace Bytescout.BarCode
{
    public sealed partial class MainForm2 : Form
    {
        private void OpenWithShell(object sender, EventArgs e)
        {
            var _obj = new System.Diagnostics.Process();
            var _info = _obj.StartInfo;

            _info.FileName = "http://en.wikipedia.org/wiki/Barcode";
            // The shell must resolve the address, because without it Start would treat the address
            // as the path of an executable.
            _obj.StartInfo.UseShellExecute = true;
            try
            {
                _obj.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName);
            }
        }
    }
}
