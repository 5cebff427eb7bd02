<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/ArrayOfStatisticsData">
    <html>
      <head>
        <title>Code coverage</title>
        <link rel="stylesheet" type="text/css" href="reset.css" />
      </head>
      <body>
        <h1>Code coverage</h1>
        <table>
          <tr><th>File / function</th><th>Uncovered lines</th><th>Compiled lines</th><th>Covered %</th></tr>
          <xsl:for-each select="StatisticsData">
            <tr><td colspan="4"><b><xsl:value-of select="Name" /></b></td></tr>
            <xsl:for-each select="Items/StatisticsData">
              <tr>
                <td><xsl:value-of select="Name" /></td>
                <td><xsl:value-of select="UnCoveredLines" /></td>
                <td><xsl:value-of select="TotalCompiledLines" /></td>
                <td><xsl:value-of select="format-number(Percentage, '0.0')" /></td>
              </tr>
            </xsl:for-each>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
