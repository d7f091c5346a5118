/*
 * Shows a fixed-size, centred dialog with the program name, ConstData.EMVersion and an OK button
 * that Enter also presses; its closing is reported through the OnFormClosed callback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EasyMessenger.ClassLib;

namespace EasyMessenger.GUI
{
	/// <summary>
	/// 关于对话框
	/// </summary>
	public class AboutDialog : Form
	{
		/// <summary>
		/// A callback field, not an event; it hides the Form method of the same name.
		/// </summary>
		public new FormClosedHandler OnFormClosed;

		public AboutDialog()
		{
			FormLayout.InitDialog(this,"关于 Easy Messenger",300,130);
			this.StartPosition=FormStartPosition.CenterScreen;

			Label label=new Label();
			label.SetBounds(10,10,280,70);
			label.TextAlign=ContentAlignment.MiddleCenter;
			label.Text=string.Format("Easy Messenger\n局域网即时通讯工具\n版本：{0}",ConstData.EMVersion);

			Button okButton=new Button();
			okButton.Name="okButton";
			okButton.Text="确定";
			okButton.SetBounds(110,90,80,26);
			okButton.Click+=delegate { this.Close(); };

			this.Controls.Add(label);
			this.Controls.Add(okButton);
			this.AcceptButton=okButton;
			this.FormClosed+=delegate { if(OnFormClosed!=null) OnFormClosed(); };
		}
	}
}
