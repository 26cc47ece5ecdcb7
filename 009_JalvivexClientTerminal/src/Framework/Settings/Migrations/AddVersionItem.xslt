<?xml version="1.0" encoding="utf-8"?>
<!-- Adds the FileVersion item, at version 1, where the settings have none. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>
  <xsl:template match="/Dictionary[@name='Root']/Items[not(Item/Simple/@value='FileVersion')]">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
      <Item>
        <Simple value="FileVersion" />
        <Complex type="Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework.SettingsVersionBackend, Terminal">
          <Properties>
            <Simple name="CurrentVersion" value="1" />
            <Simple name="CurrentVersionHasValue" value="True" />
            <Simple name="PersistId" value="FileVersion" />
          </Properties>
        </Complex>
      </Item>
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
