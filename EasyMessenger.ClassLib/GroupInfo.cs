/*
 * Plain group record with name, description, ID and joined flag; the empty constructor leaves all
 * strings null.
 */
namespace EasyMessenger.ClassLib
{
	//组群信息类
	public class GroupInfo
	{
		public string GroupName;
		public string GroupDescribe;
		public string GroupID;
		public bool GroupJoinFlag;

		public GroupInfo(string name,string describe,string id,bool joinFlag)
		{
			this.GroupName=name;
			this.GroupDescribe=describe;
			this.GroupID=id;
			this.GroupJoinFlag=joinFlag;
		}

		public GroupInfo()
		{
		}
	}
}
