using System.Drawing;
using System.Windows.Forms;

namespace oz.jservice.sec
{
	/// <summary>
	/// Error window of the bare server's preview export: shows the message, closes on OK.
	/// </summary>
	internal class OZServerErrMsg : Form
	{
		internal OZServerErrMsg(string message)
		{
			Text = "OZ Server";
			ClientSize = new Size(480, 240);
			TextBox text = new TextBox();
			text.Multiline = true;
			text.ReadOnly = true;
			text.ScrollBars = ScrollBars.Both;
			text.Dock = DockStyle.Fill;
			text.Text = message;
			Button ok = new Button();
			ok.Text = "OK";
			ok.Dock = DockStyle.Bottom;
			ok.DialogResult = DialogResult.OK;
			Controls.Add(text);
			Controls.Add(ok);
			AcceptButton = ok;
		}
	}
}
