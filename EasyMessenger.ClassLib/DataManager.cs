/*
 * Keeps the user's profile, group list, link list and option settings in an ini file under the
 * common application data folder, all through static members. Profile, groups and links are read
 * from the file once and then served from static caches, and GetGroupList and GetUrlList each
 * return a new ArrayList that still holds the cached item objects. Group and link edits change the
 * cache first and then rewrite every numbered section of the file, so the file follows the cache.
 * Option settings skip the cache and are read or written straight through to the file on each
 * call, with a default when the key is absent.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;

namespace EasyMessenger.ClassLib
{
	//保存用户数据的类
	public class DataManager
	{
		//ini文件名
		private const string IniFileName="EasyMessenger.ini";
		/// <summary>
		/// Shared by every member; the file sits in the machine-wide common application data
		/// folder, so all users of the computer share one profile and one set of settings.
		/// </summary>
		private static IniFile iniFile=new IniFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),IniFileName));

		//用于记录是否第一次运行
		private static bool m_IsFirstRun=false;
		/// <summary>
		/// True only after GetUserInfo has found no stored user name or failed to read the file;
		/// before GetUserInfo is first called it stays false.
		/// </summary>
		public static bool IsFirstRun
		{
			get
			{
				return m_IsFirstRun;
			}
		}

		//将数据缓存
		private static bool m_UserInfoGot=false;
		/// <summary>
		/// Each ...Got flag marks whether the cache next to it has been loaded; once set it is
		/// never cleared, so later changes to the ini file made elsewhere are not seen.
		/// </summary>
		private static User m_MyInfo;
		private static bool m_GroupListGot=false;
		private static ArrayList m_GroupList;
		private static bool m_UrlListGot=false;
		private static ArrayList m_UrlList;

		//私有构造函数
		private DataManager()
		{
		}

		//编辑用户信息

		public static User GetUserInfo()
		{
			//先读缓存
			if(!m_UserInfoGot)
			{
				string userName=String.Empty;
				string userDescribe=String.Empty;
				string faceFileName=String.Empty;
				int userFaceIndex=1;
				string realIP;
				
				System.Net.IPHostEntry hostEntry=System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
				System.Net.IPAddress[] ipAddress=hostEntry.AddressList;
				realIP=ipAddress[0].ToString();
				for(int i=0;i<ipAddress.Length;i++)
				{
					if( ipAddress[i].AddressFamily!=System.Net.Sockets.AddressFamily.InterNetwork )
						continue;
					realIP=ipAddress[i].ToString();
					break;
				}
				
				//从配置文件获取自己的信息
				try
				{
					userName=iniFile.ReadValue("UserInfo","UserName",String.Empty);
					userFaceIndex=iniFile.ReadValue("UserInfo","FaceIndex",1);
					// A stored face index of 255 becomes -1 here, while SetUserInfo writes
					// FaceIndex back as it is.
					if(userFaceIndex==255)
						userFaceIndex=-1;
					userDescribe=iniFile.ReadValue("UserInfo","UserDescribe",String.Empty);
					faceFileName=iniFile.ReadValue("UserInfo","FaceFileName",string.Empty);
					// An empty stored name marks a first run and gets a placeholder name; the
					// catch below does the same when reading the file throws.
					if(userName==String.Empty)
					{
						m_IsFirstRun=true;
						userName="我是新来的!";
					}
				}
				catch(Exception)
				{
					m_IsFirstRun=true;
					userName="我是新来的!";
					userDescribe=String.Empty;
				}

				// The IP is resolved again on each first load and is never read from or written to
				// the file.
				m_MyInfo=new User(userName,realIP,userFaceIndex,userDescribe,faceFileName);
				m_UserInfoGot=true;
			}

			return m_MyInfo;
		}

		/// <summary>
		/// Replaces the cached profile and writes its four stored fields; the IP is not saved. If
		/// this runs before any GetUserInfo, the next GetUserInfo still reloads from the file,
		/// because m_UserInfoGot is still false.
		/// </summary>
		public static void SetUserInfo(User userInfo)
		{
			m_MyInfo=userInfo;
			iniFile.WriteValue("UserInfo","UserName",userInfo.UserName);
			iniFile.WriteValue("UserInfo","FaceIndex",userInfo.FaceIndex);
			iniFile.WriteValue("UserInfo","UserDescribe",userInfo.UserDiscribe);
			iniFile.WriteValue("UserInfo","FaceFileName",userInfo.FaceFileName);
		}
		
		//返回本地存放的所有组群的信息
		public static ArrayList GetGroupList()
		{
			//先读缓存
			if(!m_GroupListGot)
			{
				// Index 0 always holds the built-in all-members group with a fixed ID; it is never
				// saved, because SaveGroupInfo starts at index 1.
				m_GroupList=new ArrayList();

				//将全体成员群组添加到该列表中
				GroupInfo publicGroup=new GroupInfo();
				publicGroup.GroupID="0123456789";
				publicGroup.GroupJoinFlag=true;
				publicGroup.GroupName="全体成员";
				publicGroup.GroupDescribe="\u3000\u3000系统内建局域网公共群组。 这里的消息对每一个在线用户来说都是可见的。";
				m_GroupList.Add(publicGroup);

				//对于其他组群信息
				for(int i=1;i<64;i++)
				{
					GroupInfo grpInfo=new GroupInfo();

					//从配置文件获取自己的信息
					string group=string.Format("Group{0}",i.ToString());
					// Sections Group1 to Group63 are read in order and reading stops at the first
					// empty name, so a gap hides every later group. Example: Group1 and Group2
					// named and Group3 empty give a list of three, counting the built-in group.
					grpInfo.GroupName=iniFile.ReadValue(group,"GroupName",String.Empty);
					if(grpInfo.GroupName==String.Empty)
					{
						//说明已经读完所有的组群
						break;
					}
					else
					{
						grpInfo.GroupID=iniFile.ReadValue(group,"GroupID",String.Empty);
						grpInfo.GroupJoinFlag=iniFile.ReadValue(group,"GroupJoinFlag",false);
						grpInfo.GroupDescribe=iniFile.ReadValue(group,"GroupDescribe",String.Empty);

						m_GroupList.Add(grpInfo);
					}
				}

				m_GroupListGot=true;
			}

			//将缓存中的组列表拷贝出去，由用户自己操作
			return (ArrayList)m_GroupList.Clone();
		}

		//将组列表保存到磁盘文件中
		private static void SaveGroupInfo()
		{
			// List index i goes to section Group{i}, matching GetGroupList. Slots past the end of
			// the list are blanked so a later read stops there. Example: with 3 entries, Group1
			// and Group2 are written and Group3 to Group63 are cleared; at most 63 groups besides
			// the built-in one are stored.
			for(int i=1;i<64;i++)
			{
				GroupInfo grpInfo;
				if(i<m_GroupList.Count)
				{
					grpInfo=(GroupInfo)m_GroupList[i];
				}
				else
				{
					//将文件中无用的地方全部清空
					grpInfo=new GroupInfo(String.Empty,String.Empty,String.Empty,false);
				}
				
				//保存群组信息
				string group=string.Format("Group{0}",i.ToString());
				iniFile.WriteValue(group,"GroupName",grpInfo.GroupName);
				iniFile.WriteValue(group,"GroupID",grpInfo.GroupID);
				iniFile.WriteValue(group,"GroupJoinFlag",grpInfo.GroupJoinFlag);
				iniFile.WriteValue(group,"GroupDescribe",grpInfo.GroupDescribe);
			}
		}
		
		//创建组群信息
		public static void SetGroupInfo(GroupInfo groupInfo)
		{
			// The lookup by ID also loads the cache, so m_GroupList is set before the Add below; a
			// match is updated in place and keeps its ID.
			GroupInfo grpInfo=GetGroupInfoByID(groupInfo.GroupID);

			//假如我不属于该群组，则在组群列表中创建
			if(grpInfo==null)
			{
				m_GroupList.Add(groupInfo);
			}
			else
			{
				//假如在群组列表中已经存在，则更新群组和参与标志
				grpInfo.GroupName=groupInfo.GroupName;
				grpInfo.GroupDescribe=groupInfo.GroupDescribe;
				grpInfo.GroupJoinFlag=groupInfo.GroupJoinFlag;
			}

			SaveGroupInfo();
		}

		//删除组群信息
		public static void DeleteGroupInfo(GroupInfo groupInfo)
		{
			// ArrayList.Remove matches with Equals, which GroupInfo does not define, so an entry
			// is taken out only when the passed object is one held in the cache, such as one from
			// GetGroupList or GetGroupInfoByID.
			GroupInfo grpInfo=GetGroupInfoByID(groupInfo.GroupID);

			//假如群组已经存在，则删除
			if(grpInfo!=null)
			{
				m_GroupList.Remove(groupInfo);
			}

			SaveGroupInfo();
		}

		//根据组群id在组列表中查找组群信息
		public static GroupInfo GetGroupInfoByID(string groupID)
		{
			//获取缓冲中的组群信息
			GetGroupList();

			// GetGroupList above only fills the cache; its copy is discarded and the search runs
			// on the cache itself, returning the first entry whose ID compares equal, or null.
			for(int i=0;i<m_GroupList.Count;i++)
			{
				GroupInfo info=(GroupInfo)(m_GroupList[i]);
				if(info.GroupID.CompareTo(groupID)==0)
					return info;
			}

			return null;
		}

		//根据组群名称在组列表中查找组群信息
		public static GroupInfo GetGroupInfoByName(string groupName)
		{
			//获取缓冲中的组群信息
			GetGroupList();

			// Same search as GetGroupInfoByID but on the name; with duplicate names the first in
			// list order wins.
			for(int i=0;i<m_GroupList.Count;i++)
			{
				GroupInfo info=(GroupInfo)m_GroupList[i];
				if(info.GroupName.CompareTo(groupName)==0)
					return info;
			}

			return null;
		}


		//对用户可选项
		public static bool GetUserFaceStyle()
		{
			// Each option is read from the Settings section on every call, with the third argument
			// as the default when the key is missing; nothing here is cached.
			return iniFile.ReadValue("Settings","UserFaceDisplyStyle",true);
		}

		public static void SetUserFaceStyle(bool isLargeFace)
		{
			iniFile.WriteValue("Settings","UserFaceDisplyStyle",isLargeFace);
		}

		public static bool GetQuickSendFlag()
		{
			return iniFile.ReadValue("Settings","QuickSendFlag",true);
		}

		public static void SetQuickSendFlag(bool isEnter)
		{
			iniFile.WriteValue("Settings","QuickSendFlag",isEnter);
		}

		public static bool GetUserDetailFlag()
		{
			return iniFile.ReadValue("Settings","UserDetailFlag",true);
		}

		public static void SetUserDetailFlag(bool isShow)
		{
			iniFile.WriteValue("Settings","UserDetailFlag",isShow);
		}

		public static string GetUDPServer()
		{
			return iniFile.ReadValue("Settings","UDPServer",string.Empty);
		}

		public static void SetUDPServer(string udpServer)
		{
			iniFile.WriteValue("Settings","UDPServer",udpServer);
		}

		public static string GetADID()
		{
			return iniFile.ReadValue("Settings","ADID",string.Empty);
		}

		public static void SetADID(string adID)
		{
			iniFile.WriteValue("Settings","ADID",adID);
		}

		public static int GetSkinIndex()
		{
			return iniFile.ReadValue("Settings","SkinIndex",0);
		}

		public static void SetSkinIndex(int skinIndex)
		{
			iniFile.WriteValue("Settings","SkinIndex",skinIndex);
		}

		public static int GetStockRefreshFreqIndex()
		{
			return iniFile.ReadValue("Settings","RefreshFreqIndex",0);
		}

		public static void SetStockRefreshFreqIndex(int refreshFreqIndex)
		{
			iniFile.WriteValue("Settings","RefreshFreqIndex",refreshFreqIndex);
		}

		//编辑Url信息
		
		public static void AddUrl(string urlText,string urlLink)
		{
			//读入所有的Url
			GetUrlList();
			//检查是否存在相同的
			if( FindUrl(urlText) ) throw new Exception("该项目已经存在!");

			// Reached only when no stored link has the same text; the new link goes to the end and
			// the whole list is rewritten.
			URLInfo newInfo=new URLInfo(urlText,urlLink);
			m_UrlList.Add(newInfo);
			SaveUrlList();
		}

		public static void DeleteUrl(URLInfo urlInfo)
		{
			// As with groups, Remove matches by reference, so urlInfo must be an object taken from
			// the cache, and GetUrlList must already have loaded m_UrlList.
			m_UrlList.Remove(urlInfo);
			SaveUrlList();
		}

		private static bool FindUrl(string urlText)
		{
			// Compares only the link text, so two entries with the same target but different texts
			// are both allowed.
			foreach( URLInfo info in m_UrlList )
			{
				if(info.URLText.CompareTo(urlText)==0)
					return true;
			}
			return false;
		}

		public static ArrayList GetUrlList()
		{
			//先读缓存
			if(!m_UrlListGot)
			{
				m_UrlList=new ArrayList();

				//从配置文件获取URL
				for(int i=0;i<64;i++)
				{
					// Sections URL0 to URL63 are read, starting at 0 unlike groups, until the
					// first empty text.
					URLInfo info=new URLInfo();
					string url=string.Format("URL{0}",i.ToString());
					info.URLText=iniFile.ReadValue(url,"URLText",string.Empty);
					if(info.URLText==string.Empty)
					{
						//说明已经读完所有的URL
						break;
					}
					else
					{
						info.URLLink=iniFile.ReadValue(url,"URLLink",string.Empty);
						m_UrlList.Add(info);
					}
				}

				m_UrlListGot=true;
			}

			//将缓存中的URL列表拷贝出去，由用户自己操作
			return (ArrayList)m_UrlList.Clone();
		}

		public static void SaveUrlList()
		{
			//将文件中无用的地方全部清空
			for(int i=0;i<64;i++)
			{
				// Writes list index i to section URL{i} and blanks the rest up to URL63, so at
				// most 64 links are stored.
				URLInfo info;
				if(i<m_UrlList.Count)
				{
					info=(URLInfo)m_UrlList[i];
				}
				else
				{
					info=new URLInfo(string.Empty,string.Empty);
				}
				
				//保存URL信息
				string url=string.Format("URL{0}",i.ToString());
				iniFile.WriteValue(url,"URLText",info.URLText);
				iniFile.WriteValue(url,"URLLink",info.URLLink);
			}
		}
	}
}
