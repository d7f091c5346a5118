/*
 * Asks for a user's real name, starting from the name passed in. After ShowDialog returns OK, the
 * caller reads the trimmed result from the public m_UserName.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EasyMessenger.GUI
{
	/// <summary>
	/// 用户实名窗口
	/// </summary>
	public class RealNameForm : Form
	{
		public string m_UserName;

		private TextBox m_NameBox=new TextBox();

		public RealNameForm(string name)
		{
			m_UserName=name;
			FormLayout.InitDialog(this,"用户实名",300,100);
			this.StartPosition=FormStartPosition.CenterParent;

			FormLayout.AddLabel(this,"真实姓名：",10,280);
			m_NameBox.Name="nameBox";
			m_NameBox.Text=name;
			m_NameBox.SetBounds(10,30,280,21);
			this.Controls.Add(m_NameBox);

			FormLayout.AddOkCancel(this,new EventHandler(okButton_Click));
		}

		/// <summary>
		/// No Close call is needed, because setting DialogResult ends a modal dialog. The typed
		/// name is trimmed before it is kept.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			m_UserName=m_NameBox.Text.Trim();
			this.DialogResult=DialogResult.OK;
		}
	}
}
