/*
 * Inlines annotation dictionaries that are shared by reference: each <Reference name="Annotations"
 * id="N"/> element is replaced by a copy of the matching <Dictionary name="Annotations" id="N">
 * with its id attribute removed. The work is done on the document as text with regular
 * expressions. The whole input is therefore serialized into one string first, and the result is
 * written back to output raw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;
using NLog;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.AnnotationReferencesRemoved)]
    public class AnnotationReferencesRemovedMigration : XsltMigrationBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string ReferencePattern = @"<Reference\s+name=\""Annotations\""\s+id=\""{0}\""\s*\/>";
        private const string OriginPattern = 
            @"(<Dictionary\s+name=\"""+ "Annotations" + @"\"")\s+id=\""{0}\""([^>]*>\s*<Properties>.*?<\/Properties>.*?<Items>.*?<\/Items>\s*<\/Dictionary>)";

        public override void Up(XmlReader input, XmlWriter output)
        {
            var sb = new StringBuilder();
            // Reads every top-level node and skips the declaration; XElement.ReadFrom advances the
            // reader past each node it returns, so the loop ends at EOF.
            while (!input.EOF)
            {
                if (input.NodeType == XmlNodeType.None || input.NodeType == XmlNodeType.XmlDeclaration)
                {
                    input.Read();
                }
                else
                {
                    sb.Append(XElement.ReadFrom(input));
                }
            }
            string xml = sb.ToString();

            var replaceDictionary = new Dictionary<string, string>();

            // Group 1 captures the id digits, and letter case is ignored.
            foreach (Match m in
                Regex.Matches(xml, String.Format(ReferencePattern, @"(\d+)"), RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string reference = m.Groups[0].Value.Trim();
                // Identical reference text is resolved once, because the single Replace below
                // covers all its copies.
                if (!replaceDictionary.ContainsKey(reference))
                {
                    string referenceRef = m.Groups[1].Value.Trim();

                    string originPattern = String.Format(OriginPattern, referenceRef);
                    var originMatch = Regex.Match(xml,
                        String.Format(OriginPattern, referenceRef),
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    if (!originMatch.Success)
                    {
                        Logger.Warn("Incorrect settings file - referenced annotations dictionary {0} not found", referenceRef);
                        // The reference stays unchanged, and this also happens when the dictionary
                        // lacks a Properties then Items section; since nothing is stored, each
                        // repeat of it logs again.
                        continue;
                    }
                    string replace = originMatch.Groups[0].Value.Trim();
                    // Example: <Dictionary name="Annotations" id="7" a="b">…</Dictionary> becomes
                    // <Dictionary name="Annotations" a="b">…</Dictionary>, since $1$2 rejoins the
                    // text on either side of the id.
                    replace = Regex.Replace(replace,
                        originPattern,
                        @"$1$2",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);

                    replaceDictionary.Add(reference, replace);
                }
            }

            foreach (var replacement in replaceDictionary)
            {
                xml = xml.Replace(replacement.Key, replacement.Value);
            }

            output.WriteRaw(xml);
        }
    }
}
