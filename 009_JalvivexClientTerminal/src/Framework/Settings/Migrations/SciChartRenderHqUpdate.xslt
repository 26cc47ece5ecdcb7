<?xml version="1.0" encoding="utf-8"?>
<!-- RenderHQ, once a flag, holds a RenderQuality: True becomes High and False becomes Fast. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>
  <xsl:template match="Simple[@name='RenderHQ']/@value[. = 'True' or . = 'False']">
    <xsl:attribute name="value">
      <xsl:choose>
        <xsl:when test=". = 'True'">High</xsl:when>
        <xsl:otherwise>Fast</xsl:otherwise>
      </xsl:choose>
    </xsl:attribute>
  </xsl:template>
</xsl:stylesheet>
