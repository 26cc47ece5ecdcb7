<?xml version="1.0" encoding="utf-8"?>
<!-- The settings of the removed ProfitAndLossForm, and the entries that open it, are dropped. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>
  <xsl:template match="Item[Complex[contains(@type, '.ProfitAndLossForm.')] or Complex/Properties/Simple[contains(@value, '.ProfitAndLossForm.')]]" />
</xsl:stylesheet>
