<?xml version="1.0" encoding="utf-8"?>
<!-- Types of the JalvivexTerminal assembly now live in the Terminal assembly. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>
  <xsl:template name="replace">
    <xsl:param name="text" />
    <xsl:choose>
      <xsl:when test="contains($text, ', JalvivexTerminal')">
        <xsl:value-of select="concat(substring-before($text, ', JalvivexTerminal'), ', Terminal')" />
        <xsl:call-template name="replace">
          <xsl:with-param name="text" select="substring-after($text, ', JalvivexTerminal')" />
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$text" />
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
  <xsl:template match="@*[contains(., ', JalvivexTerminal')]">
    <xsl:attribute name="{name()}">
      <xsl:call-template name="replace">
        <xsl:with-param name="text" select="." />
      </xsl:call-template>
    </xsl:attribute>
  </xsl:template>
</xsl:stylesheet>
