<?xml version="1.0" encoding="utf-8"?>
<!-- Every chart renders Fast again. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>
  <xsl:template match="Simple[@name='RenderHQ']/@value">
    <xsl:attribute name="value">Fast</xsl:attribute>
  </xsl:template>
</xsl:stylesheet>
