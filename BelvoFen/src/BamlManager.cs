using System;
using System.IO;
using System.Windows;
using System.Windows.Markup.Localizer;
using System.Xml;

namespace BelvoFen
{
    /// <summary>
    /// Exports the localizable resources of one compiled markup stream to translatable XML
    /// (".xml_baml") and applies a translated XML back to it. WPF types stay inside the method
    /// bodies, so where WPF is missing only these calls fail.
    /// </summary>
    public class BamlManager
    {
        private readonly Stream baml;
        private readonly string resourceName;
        private readonly string assemblyName;
        private string info = "";

        public BamlManager(Stream baml, string resourceName, string assemblyName)
        {
            // The caller may hand the stream over after reading it to its end.
            baml.Seek(0, SeekOrigin.Begin);
            this.baml = baml;
            this.resourceName = resourceName;
            this.assemblyName = assemblyName;
        }

        /// <summary>
        /// Returns the collected messages and clears them.
        /// </summary>
        public string GetInfo()
        {
            string tmp = info;
            info = "";
            return tmp;
        }

        /// <summary>
        /// Writes one "Resource" element per localizable resource key.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            BamlLocalizer localizer = CreateLocalizer();
            BamlLocalizationDictionary resources = localizer.ExtractResources();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartElement("BamlResources");
                writer.WriteAttributeString("Name", resourceName);
                writer.WriteAttributeString("Assembly", assemblyName);
                foreach (System.Collections.DictionaryEntry entry in resources)
                {
                    BamlLocalizableResourceKey key = (BamlLocalizableResourceKey)entry.Key;
                    BamlLocalizableResource resource = (BamlLocalizableResource)entry.Value;
                    writer.WriteStartElement("Resource");
                    writer.WriteAttributeString("Uid", key.Uid);
                    writer.WriteAttributeString("Class", key.ClassName);
                    writer.WriteAttributeString("Property", key.PropertyName);
                    writer.WriteAttributeString("Category", resource.Category.ToString());
                    writer.WriteAttributeString("Readable", resource.Readable.ToString());
                    writer.WriteAttributeString("Modifiable", resource.Modifiable.ToString());
                    writer.WriteAttributeString("Comments", resource.Comments ?? "");
                    writer.WriteString(resource.Content ?? "");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Applies the texts of a translated ".xml_baml" and returns the new markup, rewound to
        /// its start. Entries with no matching key in the markup are skipped.
        /// </summary>
        public MemoryStream LocalizeFromFile(string fileName)
        {
            BamlLocalizer localizer = CreateLocalizer();
            BamlLocalizationDictionary resources = localizer.ExtractResources();
            BamlLocalizationDictionary updates = new BamlLocalizationDictionary();
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            foreach (XmlElement element in document.GetElementsByTagName("Resource"))
            {
                BamlLocalizableResourceKey key = new BamlLocalizableResourceKey(element.GetAttribute("Uid"), element.GetAttribute("Class"), element.GetAttribute("Property"));
                if (!resources.Contains(key))
                {
                    info += "Skip translation \"" + key.Uid + ":" + key.ClassName + "." + key.PropertyName + "\" of \"" + resourceName + "\": no such resource" + Endl.endl;
                    continue;
                }
                updates[key] = new BamlLocalizableResource(element.InnerText, element.GetAttribute("Comments"),
                    (LocalizationCategory)Enum.Parse(typeof(LocalizationCategory), element.GetAttribute("Category")),
                    bool.Parse(element.GetAttribute("Modifiable")), bool.Parse(element.GetAttribute("Readable")));
            }
            MemoryStream result = new MemoryStream();
            localizer.UpdateBaml(result, updates);
            result.Seek(0, SeekOrigin.Begin);
            return result;
        }

        private BamlLocalizer CreateLocalizer()
        {
            BamlLocalizer localizer = new BamlLocalizer(baml);
            localizer.ErrorNotify += delegate(object sender, BamlLocalizerErrorNotifyEventArgs e)
            {
                info += "Error! " + e.Error + " at \"" + (e.Key == null ? "" : e.Key.Uid) + "\" in \"" + resourceName + "\"" + Endl.endl;
            };
            return localizer;
        }
    }
}
