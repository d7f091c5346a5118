/*
 * Keeps settings in an INI-style text file that is read whole on every call and rewritten whole on
 * every write, so nothing is cached between calls. ReadValue finds the key line through FindKey
 * and returns the text after its first '='. The int and bool overloads read that text and fall
 * back to their default when it does not parse. WriteValue replaces the key line, adds it right
 * under an existing section header, or appends a new section at the end, then saves all lines as
 * UTF-8 without a byte order mark.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;

namespace EasyMessenger.ClassLib
{
	/// <summary>
	/// 读写ini文件的类: "[Section]" headers and "key=value" lines in UTF-8. A missing file,
	/// section or key reads as the default; a write creates what is missing and keeps the rest.
	/// </summary>
	public class IniFile
	{
		private string m_Path;

		public IniFile(string path)
		{
			m_Path=path;
		}

		public string ReadValue(string section,string key,string defaultValue)
		{
			lock(this)
			{
				ArrayList lines=ReadLines();
				int index=FindKey(lines,section,key);
				if(index<0)
					return defaultValue;
				string line=(string)lines[index];
				// Everything after the first '=' is the value, so "a=b=c" read for key a gives
				// "b=c".
				return line.Substring(line.IndexOf('=')+1);
			}
		}

		public int ReadValue(string section,string key,int defaultValue)
		{
			int value;
			// An empty or missing value fails to parse, and so does text such as "Port=abc"; both
			// give the default.
			if(int.TryParse(ReadValue(section,key,String.Empty),out value))
				return value;
			return defaultValue;
		}

		public bool ReadValue(string section,string key,bool defaultValue)
		{
			bool value;
			if(bool.TryParse(ReadValue(section,key,String.Empty),out value))
				return value;
			return defaultValue;
		}

		public void WriteValue(string section,string key,string value)
		{
			lock(this)
			{
				ArrayList lines=ReadLines();
				string newLine=key+"="+value;
				int index=FindKey(lines,section,key);
				if(index>=0)
				{
					lines[index]=newLine;
				}
				else
				{
					int sectionIndex=lines.IndexOf("["+section+"]");
					if(sectionIndex<0)
					{
						lines.Add("["+section+"]");
						lines.Add(newLine);
					}
					else
					{
						lines.Insert(sectionIndex+1,newLine);
					}
				}
				string dir=Path.GetDirectoryName(m_Path);
				if(dir!=String.Empty && !Directory.Exists(dir))
					Directory.CreateDirectory(dir);
				File.WriteAllLines(m_Path,(string[])lines.ToArray(typeof(string)),new UTF8Encoding(false));
			}
		}

		public void WriteValue(string section,string key,int value)
		{
			WriteValue(section,key,value.ToString());
		}

		public void WriteValue(string section,string key,bool value)
		{
			WriteValue(section,key,value.ToString());
		}

		private ArrayList ReadLines()
		{
			if(!File.Exists(m_Path))
				return new ArrayList();
			return new ArrayList(File.ReadAllLines(m_Path,Encoding.UTF8));
		}

		//返回该键所在的行号，不存在时返回-1
		private static int FindKey(ArrayList lines,string section,string key)
		{
			bool inSection=false;
			for(int i=0;i<lines.Count;i++)
			{
				string line=((string)lines[i]).Trim();
				if(line.StartsWith("[") && line.EndsWith("]"))
					inSection=(line=="["+section+"]");
				else if(inSection && line.StartsWith(key+"="))
					return i;
			}
			return -1;
		}
	}
}
