/*
 * Shows stock quotes in a two-column list, with a bar above it for choosing a refresh rate and for
 * refreshing at once. The timer, the button and handle creation all call RefreshQuotes. That
 * method downloads the text on a pool thread and hands it to ShowQuotes on the UI thread, which
 * rebuilds every row. The chosen rate is a combo index that is saved and read back through
 * DataManager, and it maps into RefreshIntervals.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using EasyMessenger.ClassLib;

namespace EasyMessenger.GUI
{
	/// <summary>
	/// 股票行情: the portal's stock/stock.txt as CRLF-separated "name=quote" lines, one row each,
	/// fetched off the UI thread and refreshed at the interval saved in DataManager.
	/// </summary>
	public class StockPanel : UserControl
	{
		private const string StockURL="http://www.chat-portal.example/stock/stock.txt";
		//刷新间隔，与下拉框的选项一一对应，单位为毫秒
		private static readonly int[] RefreshIntervals={10000,30000,60000,300000};

		private ListView m_QuoteListView=new ListView();
		private ComboBox m_FreqComboBox=new ComboBox();
		private Button m_RefreshButton=new Button();
		private System.Windows.Forms.Timer m_RefreshTimer=new System.Windows.Forms.Timer();

		public StockPanel()
		{
			m_QuoteListView.Name="quoteListView";
			m_QuoteListView.Dock=DockStyle.Fill;
			m_QuoteListView.View=View.Details;
			m_QuoteListView.FullRowSelect=true;
			m_QuoteListView.Columns.Add("名称",110);
			m_QuoteListView.Columns.Add("行情",110);

			Panel bar=new Panel();
			bar.Dock=DockStyle.Top;
			bar.Height=28;
			m_FreqComboBox.Name="freqComboBox";
			m_FreqComboBox.DropDownStyle=ComboBoxStyle.DropDownList;
			m_FreqComboBox.Items.AddRange(new object[]{"10秒刷新","30秒刷新","1分钟刷新","5分钟刷新"});
			m_FreqComboBox.SetBounds(2,3,100,21);
			// The saved index selects both the combo item and, further down,
			// RefreshIntervals[index]. For example, index 2 means "1分钟刷新" and 60000 ms.
			m_FreqComboBox.SelectedIndex=DataManager.GetStockRefreshFreqIndex();
			m_FreqComboBox.SelectedIndexChanged+=new EventHandler(m_FreqComboBox_SelectedIndexChanged);
			m_RefreshButton.Name="refreshButton";
			m_RefreshButton.Text="刷新";
			m_RefreshButton.SetBounds(108,2,60,23);
			m_RefreshButton.Click+=delegate { RefreshQuotes(); };
			bar.Controls.Add(m_FreqComboBox);
			bar.Controls.Add(m_RefreshButton);

			this.Controls.Add(m_QuoteListView);
			this.Controls.Add(bar);

			// The timer is only configured here. It starts in OnHandleCreated, so no tick can
			// arrive before the control has a window handle.
			m_RefreshTimer.Interval=RefreshIntervals[m_FreqComboBox.SelectedIndex];
			m_RefreshTimer.Tick+=delegate { RefreshQuotes(); };
		}

		/// <summary>
		/// The first fetch and the timer wait until the handle exists, because RefreshQuotes only
		/// delivers results through BeginInvoke once IsHandleCreated is true.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			RefreshQuotes();
			m_RefreshTimer.Start();
		}

		private void m_FreqComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			DataManager.SetStockRefreshFreqIndex(m_FreqComboBox.SelectedIndex);
			// Changing the interval of a running Windows Forms timer takes effect without a
			// restart, and the new rate is also saved for the next session.
			m_RefreshTimer.Interval=RefreshIntervals[m_FreqComboBox.SelectedIndex];
		}

		/// <summary>
		/// Fetches on a pool thread; the rows are filled on the UI thread.
		/// </summary>
		private void RefreshQuotes()
		{
			// Each call queues its own download, so a click during a timed refresh can run two
			// fetches at once. Whichever finishes last fills the list.
			ThreadPool.QueueUserWorkItem(delegate
			{
				string content=null;
				try
				{
					// Any download error is swallowed and leaves content null, which ShowQuotes
					// shows as a single "无法获取行情" row.
					content=WebAccess.GetWebContent(StockURL);
				}
				catch
				{
				}
				// If the control has no handle, for example after it has been disposed, the result
				// is dropped rather than marshalled.
				if(this.IsHandleCreated)
				{
					this.BeginInvoke(new MethodInvoker(delegate { ShowQuotes(content); }));
				}
			});
		}

		private void ShowQuotes(string content)
		{
			m_QuoteListView.Items.Clear();
			if(content==null)
			{
				m_QuoteListView.Items.Add(new ListViewItem(new string[]{"无法获取行情",string.Empty}));
				return;
			}
			// Only CRLF separates lines, and a line becomes a row only when '=' appears after its
			// first character. For example, "A股=12.5" gives the row ("A股", "12.5"), and "a=b=c"
			// gives ("a", "b=c"). Lines with no '=' or a leading '=' are skipped, as are blank
			// ones.
			foreach(string strPair in Regex.Split(content,"\r\n"))
			{
				int index=strPair.IndexOf('=');
				if(index>0)
				{
					m_QuoteListView.Items.Add(new ListViewItem(new string[]{
						strPair.Substring(0,index).Trim(),strPair.Substring(index+1).Trim()}));
				}
			}
		}
	}
}
