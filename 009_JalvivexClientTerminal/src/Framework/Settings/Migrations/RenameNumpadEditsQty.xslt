<?xml version="1.0" encoding="utf-8"?>
<!-- NumpadEditsQty is stored as IsNumpadEditsQty. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>
  <xsl:template match="Simple[@name='NumpadEditsQty' or @name='NumpadEditsQtyHasValue']/@name">
    <xsl:attribute name="name">
      <xsl:value-of select="concat('Is', .)" />
    </xsl:attribute>
  </xsl:template>
</xsl:stylesheet>
