using System;
using System.Windows.Forms;

namespace EasyMessenger.GUI
{
	/// <summary>
	/// The dialog frame, the label and the OK and Cancel buttons that the small dialogs share.
	/// </summary>
	internal static class FormLayout
	{
		//固定大小的对话框：标题、客户区大小，无最大化和最小化按钮
		public static void InitDialog(Form form,string text,int width,int height)
		{
			form.Text=text;
			form.FormBorderStyle=FormBorderStyle.FixedDialog;
			form.MaximizeBox=false;
			form.MinimizeBox=false;
			form.ClientSize=new System.Drawing.Size(width,height);
		}

		public static void AddLabel(Control parent,string text,int top,int width)
		{
			Label label=new Label();
			label.Text=text;
			label.SetBounds(8,top,width,18);
			parent.Controls.Add(label);
		}

		/// <summary>
		/// Places the two buttons at the bottom right. OK runs onOK; Cancel closes with
		/// DialogResult.Cancel.
		/// </summary>
		public static void AddOkCancel(Form form,EventHandler onOK)
		{
			Button okButton=new Button();
			okButton.Name="okButton";
			okButton.Text="确定";
			okButton.SetBounds(form.ClientSize.Width-180,form.ClientSize.Height-34,80,26);
			okButton.Click+=onOK;

			Button cancelButton=new Button();
			cancelButton.Name="cancelButton";
			cancelButton.Text="取消";
			cancelButton.SetBounds(form.ClientSize.Width-90,form.ClientSize.Height-34,80,26);
			cancelButton.Click+=delegate
			{
				form.DialogResult=DialogResult.Cancel;
				form.Close();
			};

			form.Controls.Add(okButton);
			form.Controls.Add(cancelButton);
			form.AcceptButton=okButton;
			form.CancelButton=cancelButton;
		}
	}
}
