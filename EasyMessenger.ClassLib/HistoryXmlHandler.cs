/*
 * Appends one file entry to an XML history under the install path, grouped by peer ip and then by
 * day as the sketch above shows. Each AddFile call loads History\History.xml or builds an empty
 * skeleton when it is absent. It then finds or creates the user and date elements, adds a file
 * element and saves the whole document. Nothing is cached, so every call rereads and rewrites the
 * full file.
 */
using System;
using System.Xml;
using System.IO;

namespace EasyMessenger.ClassLib
{
    // <?xml version="1.0" encoding="gb2312"?>
    // <?xml-stylesheet type="text/xsl" href=".\History.xslt"?>
    // <root>
    //  <userlist>
    //    <user ip="" id="">
    //      <date day="">
    //        <file time="" name=""/>
    //      </date>
    //    </user>
    //  </userlist>
    // </root>
    public class HistoryXmlHandler
    {
        /// <summary>
        /// This path is relative to installPath, and the History folder is not created here; if it
        /// is missing, the save fails and the catch below drops the entry.
        /// </summary>
        private const string HistoryFileName = @"History\History.xml";
        private string installPath = string.Empty;

        public HistoryXmlHandler(string path)
        {
            installPath = path;
        }

        //添加文件
        public void AddFile(string ip, string id, string day, string time, string fileName)
        {
            // Any exception in loading, lookup or saving is swallowed, so the caller gets no sign
            // that an entry was not written.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Clearing the resolver stops loading from fetching external resources.
                xmlDoc.XmlResolver = null;
                string saveFileName = Path.Combine(installPath, HistoryFileName);
                if (!System.IO.File.Exists(saveFileName))
                {
                    // A new document starts with the same declaration and stylesheet instruction
                    // as an existing file, and Save writes it in the declared gb2312 encoding.
                    string txtContent = "<?xml version=\"1.0\" encoding=\"gb2312\"?>"
                        + "<?xml-stylesheet type=\"text/xsl\" href=\".\\History.xslt\"?>"
                        + "<root><userlist></userlist></root>";
                    xmlDoc.LoadXml(txtContent);
                }
                else
                {
                    xmlDoc.Load(saveFileName);
                }
                XmlNode xnUserList = xmlDoc.GetElementsByTagName("userlist")[0];


                bool found = false;
                XmlNode xnUser = null;

                //查找是否有ip节点
                for (int i = 0; i < xnUserList.ChildNodes.Count; i++)
                {
                    XmlNode item = xnUserList.ChildNodes[i];
                    // Users are matched by ip alone, and a matched user's id attribute is then
                    // overwritten with the caller's id. A child without an ip attribute throws,
                    // which ends the call in the catch.
                    if (item.Attributes["ip"].Value.CompareTo(ip) == 0)
                    {
                        //存在ip节点
                        found = true;
                        xnUser = item;
                        break;
                    }
                }
                if (!found)
                {
                    //如果没有ip节点
                    XmlElement userNode = xmlDoc.CreateElement("user");
                    userNode.SetAttribute("ip", ip);
                    userNode.SetAttribute("id", id);
                    xnUser = xnUserList.AppendChild(userNode); //写入节点
                }
                else
                {
                    //存在节点
                    //修改标签名称为id
                    xnUser.Attributes["id"].Value = id ;
                }

                //查找是否有日期节点
                found = false;
                XmlNode xnDate = null;
                for (int j = 0; j < xnUser.ChildNodes.Count; j++)
                {
                    XmlNode item = xnUser.ChildNodes[j];
                    if (item.Attributes["day"].Value.CompareTo(day) == 0)
                    {
                        //存在日期节点
                        found = true;
                        xnDate = item;
                        break;
                    }
                }

                // Two calls with the same ip and day share one date element and add two file
                // elements under it, in call order.
                if (!found)
                {
                    //如果没有日期节点
                    XmlElement dateNode = xmlDoc.CreateElement("date");
                    dateNode.SetAttribute("day", day);
                    xnDate = xnUser.AppendChild(dateNode);//写入节点
                }

                //添加文件节点
                XmlElement fileNode = xmlDoc.CreateElement("file");
                fileNode.SetAttribute("time", time);
                fileNode.SetAttribute("name", fileName);
                xnDate.AppendChild(fileNode);

                //保存整个历史记录存档
                xmlDoc.Save(saveFileName); 
            }
            catch(Exception)
            { }//做跳出处理
        }

    
    }

}
