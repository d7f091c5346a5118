/*
 * Asks for a new discussion group's name and description. The caller reads GroupName and
 * GroupDescribe once the dialog ends with DialogResult.OK; otherwise both stay empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EasyMessenger.GUI
{
	/// <summary>
	/// 创建讨论组窗口
	/// </summary>
	public class AddGroupForm : Form
	{
		/// <summary>
		/// Called once the dialog has closed, however it was closed.
		/// </summary>
		public new FormClosedHandler OnFormClosed;

		private TextBox m_NameBox=new TextBox();
		private TextBox m_DescribeBox=new TextBox();
		private string m_GroupName=string.Empty;
		private string m_GroupDescribe=string.Empty;

		public string GroupName
		{
			get { return m_GroupName; }
		}

		public string GroupDescribe
		{
			get { return m_GroupDescribe; }
		}

		public AddGroupForm()
		{
			FormLayout.InitDialog(this,"创建讨论组",300,190);
			this.StartPosition=FormStartPosition.CenterScreen;

			FormLayout.AddLabel(this,"讨论组名称：",10,280);
			m_NameBox.Name="nameBox";
			m_NameBox.SetBounds(10,30,280,21);
			FormLayout.AddLabel(this,"讨论组描述：",58,280);
			m_DescribeBox.Name="describeBox";
			m_DescribeBox.Multiline=true;
			m_DescribeBox.SetBounds(10,78,280,70);
			this.Controls.Add(m_NameBox);
			this.Controls.Add(m_DescribeBox);

			FormLayout.AddOkCancel(this,new EventHandler(okButton_Click));
			this.FormClosed+=delegate { if(OnFormClosed!=null) OnFormClosed(); };
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// A blank or whitespace-only name keeps the dialog open; the name is stored trimmed,
			// the description as typed.
			if(m_NameBox.Text.Trim()==string.Empty)
			{
				MessageBox.Show(this,"请输入讨论组名称!",this.Text);
				return;
			}
			m_GroupName=m_NameBox.Text.Trim();
			m_GroupDescribe=m_DescribeBox.Text;
			this.DialogResult=DialogResult.OK;
			this.Close();
		}
	}
}
