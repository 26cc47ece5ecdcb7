/*
 * Runs the WebRoot stylesheet after filling in its placeholders: the old web-root placeholder gets
 * a fixed host constant and the new one gets ServerManagerUrls.InitialWebRoot. The XSLT is patched
 * as plain text before the base class compiles it.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.XPath;
using Jalvivex.ClientTerminal.Service;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.WebRoot)]
    public class WebRootMigration : XsltMigrationBase
    {
        private const string ReplaceWhatKeyword = "{{{OLD_WEBROOT}}}";
        private const string ReplaceByKeyword = "{{{NEW_WEBROOT}}}";
        private const string OldWebRoot = "legacy-host.example";


        protected override Stream GetXsltStream()
        {
            string xslt;
            using (var s = new StreamReader(base.GetXsltStream()))
            {
                xslt = s.ReadToEnd(); 
            }
            var filledXslt = xslt.Replace(ReplaceWhatKeyword, OldWebRoot).Replace(ReplaceByKeyword, ServerManagerUrls.InitialWebRoot);
            // Re-encoded with Encoding.Default; XsltMigrationBase.Up reads this stream from
            // position 0.
            return new MemoryStream(Encoding.Default.GetBytes(filledXslt));
        }

    }
}
