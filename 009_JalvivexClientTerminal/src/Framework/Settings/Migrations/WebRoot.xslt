<?xml version="1.0" encoding="utf-8"?>
<!-- A host at the old web root moves to the new one (WebRootMigration fills both in). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>
  <xsl:template match="Simple[@name='Host']/@value[. = '{{{OLD_WEBROOT}}}']">
    <xsl:attribute name="value">{{{NEW_WEBROOT}}}</xsl:attribute>
  </xsl:template>
</xsl:stylesheet>
