<?xml version="1.0" encoding="utf-8"?>
<!-- The stored DefaultUSCoverDestination gives way to the current default: its has-value flag is cleared. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>
  <xsl:template match="Simple[@name='DefaultUSCoverDestinationHasValue']/@value">
    <xsl:attribute name="value">False</xsl:attribute>
  </xsl:template>
</xsl:stylesheet>
