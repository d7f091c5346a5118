/*
 * Maps IP address strings to names held in IPList.txt beside the program, one "ip,name" pair per
 * line. The table is loaded on the first call to either GetName or SetName and then kept in
 * memory, and SetName changes it and rewrites the whole file. File errors are swallowed on both
 * load and save, so after a failed load the table holds whatever lines were read before the
 * failure.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections;

namespace EasyMessenger.ClassLib
{
	/// <summary>
	/// 通过IP地址获取用户真实姓名的类
	/// </summary>
	public static class GetRealNameFromIP
	{
		/// <summary>
		/// Stays null until the first GetName or SetName loads IPList.txt.
		/// </summary>
		static Hashtable ipNameHt;

		//初始化IP和Name的匹配表
		private static void GetIPandName()
		{
			ipNameHt = new Hashtable();
			string filePath=Path.Combine(Application.StartupPath,"IPList.txt");
			FileStream fRead=null;
			
			try
			{
				fRead=new FileStream(filePath,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
				StreamReader sr=new StreamReader(fRead,Encoding.UTF8);

				while(sr.Peek()>0)
				{
					string strLine=sr.ReadLine();
					//跳过空行
					if(strLine.Trim()==String.Empty)
						continue;
					
					//获取名字和IP并保存至Hashtable
					int sepIndex=strLine.IndexOf(',');
					if(sepIndex>0)
					{
						string ip=strLine.Substring(0,sepIndex).Trim();
						string name=strLine.Substring(sepIndex+1).Trim();
						// A repeated IP keeps the name of its first line, and loading goes on.
						if(!ipNameHt.Contains(ip))
							ipNameHt.Add(ip,name);
					}
				}
				sr.Close();
			}
			catch(Exception)
			{}
			finally
			{
				if(fRead!=null)
					fRead.Close();
			}
			
		}

		public static string GetName(string ip)
		{
			if(ipNameHt==null)
				GetIPandName();

			// An unknown IP gives an empty string, never null.
			object oName=ipNameHt[ip];
			if(oName!=null)
				return (string)oName;

			return String.Empty;
		}

		public static void SetName(string ip,string name)
		{
			if(ipNameHt==null)
				GetIPandName();

			ipNameHt[ip]=name;
			SaveToFile();
		}

		private static void SaveToFile()
		{
			string filePath=Path.Combine(Application.StartupPath,"IPList.txt");
			
			try
			{
				// FileMode.Create truncates the file, and lines come out in Hashtable key order
				// rather than their earlier order; if the write fails, the in-memory change
				// remains.
				FileStream fWrite=new FileStream(filePath,FileMode.Create,FileAccess.Write,FileShare.ReadWrite);
				StreamWriter sw=new StreamWriter(fWrite,Encoding.UTF8);
				
				foreach(string ip in ipNameHt.Keys)
				{
					object oName=ipNameHt[ip];
					string name=String.Empty;
					if(oName!=null)
						name=(string)oName;

					string line=string.Format("{0},{1}",ip,name);
					sw.WriteLine(line);
				}
				sw.Close();
				fWrite.Close();
			}
			catch(Exception)
			{}
		}
	}
}
