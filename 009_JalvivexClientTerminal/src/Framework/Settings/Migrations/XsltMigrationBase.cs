/*
 * Turns a migration into an XSLT transform of the settings XML. Up buffers the whole input in an
 * XPathDocument, compiles the stylesheet from GetXsltStream, and hands both to the protected Up
 * overload, which writes the result to output. Subclasses can override GetXsltStream to patch or
 * replace the stylesheet, GetMigrationName to change the resource name, or the three-argument Up
 * to change how the transform runs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    /// <summary>
    /// By default a migration applies the embedded stylesheet named &lt;namespace&gt;.&lt;version
    /// name&gt;.xslt, for example
    /// Jalvivex.ClientTerminal.Framework.Settings.Migrations.WebRoot.xslt.
    /// </summary>
    public abstract class XsltMigrationBase : JalvivexSettingsMigrationBase
    {
        public override void Up(XmlReader input, XmlWriter output)
        {
            var xpathDocument = new XPathDocument(input);

            var transform = new XslCompiledTransform();
            // Compiled afresh on every Up call; nothing is cached between migrations.
            transform.Load(new XmlTextReader(GetXsltStream()));

            Up(xpathDocument, transform, output);
        }

        protected virtual Stream GetXsltStream()
        {
            string xsltStreamName = GetType().Namespace + "." + GetMigrationName() + ".xslt";

            // Searches the assembly that contains this base class, so stylesheets must be embedded
            // there.
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(xsltStreamName);

            if (stream == null)
            {
                throw new InvalidOperationException("Can't find XSLT transform for the migration " +
                                                    MigrationVersion +
                                                    " in the resource named '" + xsltStreamName + "'");
            }

            return stream;
        }

        protected virtual string GetMigrationName()
        {
            return MigrationVersion.ToString();
        }

        protected virtual void Up(XPathDocument document, XslCompiledTransform transform, XmlWriter output)
        {
            transform.Transform(document, output);
        }
    }
}
