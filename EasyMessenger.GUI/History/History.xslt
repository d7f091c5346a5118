<?xml version="1.0" encoding="utf-8"?>
<!-- Shows History.xml, the files received, as a table of user, day, time and file. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/">
    <html>
      <head><title>文件接收记录</title></head>
      <body>
        <table border="1">
          <tr><th>用户</th><th>IP</th><th>日期</th><th>时间</th><th>文件</th></tr>
          <xsl:for-each select="root/userlist/user/date/file">
            <tr>
              <td><xsl:value-of select="../../@id"/></td>
              <td><xsl:value-of select="../../@ip"/></td>
              <td><xsl:value-of select="../@day"/></td>
              <td><xsl:value-of select="@time"/></td>
              <td><xsl:value-of select="@name"/></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
