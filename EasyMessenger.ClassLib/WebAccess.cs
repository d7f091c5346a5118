/*
 * Fetches the body of a web page as text with a blocking HTTP request.
 */
namespace EasyMessenger.ClassLib
{
    /// <summary>
    /// WebAccess 是网络处理类
    /// </summary>
    public class WebAccess
    {
        #region 通过http获取html页面
        /// <summary>
        /// 通过http, 发送url, 从服务器获取内容
        /// </summary>
        /// <param name="url">要访问的http地址</param>
        /// <returns>网页的返回结果</returns>
        public static string GetWebContent(string url)
        {
            // 新建http请求
            System.Net.WebRequest request = System.Net.WebRequest.Create(url);
            // 等访问
            System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();

            // GetResponse above throws WebException for error statuses and failed connections
            // before this try is reached, and the cast throws InvalidCastException for URLs such
            // as file: or ftp: whose response is not an HttpWebResponse.
            try
            {
                // 从服务器获取响应, 并取得响应的数据流
                System.IO.Stream responseStream = response.GetResponseStream();
                // The body is decoded as UTF-8, whatever charset the server declares.
                System.IO.StreamReader reader = new System.IO.StreamReader(
                    responseStream, System.Text.Encoding.UTF8);
                // 读取响应流中的数据
                string responseContent = reader.ReadToEnd();
                // 关闭读取和响应流
                reader.Close();
                responseStream.Close();

                return responseContent;
            }
            finally
            {
                // 读取出错时也释放连接
                response.Close();
            }
        }
        #endregion
    }
}
