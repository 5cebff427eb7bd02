<?xml version="1.0" encoding="utf-8"?>
<!-- Shows a conversion log as a page: one table of entries per project, then the general failures. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" />
  <xsl:template match="/ConversionLog">
    <html>
      <head><title><xsl:value-of select="@BrandName" /></title></head>
      <body>
        <h1><xsl:value-of select="@BrandName" /></h1>
        <xsl:for-each select="Project">
          <h2><xsl:value-of select="@name" /> (<xsl:value-of select="@status" />)</h2>
          <xsl:call-template name="Entries" />
        </xsl:for-each>
        <xsl:for-each select="GeneralFailureInformation">
          <h2>General Failure Information</h2>
          <xsl:call-template name="Entries" />
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
  <xsl:template name="Entries">
    <table border="1">
      <tr><th>Type</th><th>Time</th><th>Message</th><th>Exception</th></tr>
      <xsl:for-each select="LogEntry">
        <tr>
          <td><xsl:value-of select="Type" /></td>
          <td><xsl:value-of select="DateTime" /></td>
          <td><xsl:value-of select="Message" /></td>
          <td><xsl:value-of select="Exception" /></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
