/*
 * Lets the user enter a favourite's name and address; the OK handler checks and keeps them, and a
 * caller reads LinkText and LinkURL once DialogResult is OK. On Cancel both stay empty, because
 * they are only set after both boxes pass the check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EasyMessenger.GUI
{
	/// <summary>
	/// 添加收藏窗口
	/// </summary>
	public class LinkForm : Form
	{
		/// <summary>
		/// Hides Form.OnFormClosed with a parameterless callback. The FormClosed handler in the
		/// constructor raises it, so subscribers hear of every close, whether by OK, Cancel or the
		/// title bar.
		/// </summary>
		public new FormClosedHandler OnFormClosed;

		private TextBox m_TextBox=new TextBox();
		private TextBox m_URLBox=new TextBox();
		private string m_LinkText=string.Empty;
		private string m_LinkURL=string.Empty;

		public string LinkText
		{
			get { return m_LinkText; }
		}

		public string LinkURL
		{
			get { return m_LinkURL; }
		}

		public LinkForm()
		{
			FormLayout.InitDialog(this,"添加收藏",300,150);

			FormLayout.AddLabel(this,"名称：",10,280);
			m_TextBox.Name="textBox";
			m_TextBox.SetBounds(10,30,280,21);
			FormLayout.AddLabel(this,"网址：",58,280);
			m_URLBox.Name="urlBox";
			m_URLBox.Text="http://";
			m_URLBox.SetBounds(10,78,280,21);
			this.Controls.Add(m_TextBox);
			this.Controls.Add(m_URLBox);

			FormLayout.AddOkCancel(this,new EventHandler(okButton_Click));
			this.FormClosed+=delegate { if(OnFormClosed!=null) OnFormClosed(); };
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Both boxes must hold more than whitespace. Otherwise a message box explains, and the
			// form stays open with the fields unchanged.
			if(m_TextBox.Text.Trim()==string.Empty || m_URLBox.Text.Trim()==string.Empty)
			{
				MessageBox.Show(this,"请输入名称和网址!",this.Text);
				return;
			}
			m_LinkText=m_TextBox.Text.Trim();
			m_LinkURL=m_URLBox.Text.Trim();
			this.DialogResult=DialogResult.OK;
			this.Close();
		}
	}
}
