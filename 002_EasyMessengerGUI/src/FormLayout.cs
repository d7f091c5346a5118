using System;
using System.Windows.Forms;

namespace EasyMessenger.GUI
{
	/// <summary>
	/// The label and the OK and Cancel buttons that the small dialogs share.
	/// </summary>
	internal static class FormLayout
	{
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
