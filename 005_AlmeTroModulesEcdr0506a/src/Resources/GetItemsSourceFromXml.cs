/*
 * Supplies a XAML items source built from J1939Data.xml: for the key given in markup it finds the
 * element named key plus "Codes" and turns each following element named key into an item with an
 * integer Value and a "Code - Description" DisplayName. When the target is a ComboBox it also
 * points SelectedValuePath and DisplayMemberPath at those two properties, so selection yields the
 * code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections;
using System.Windows.Markup;
using System.IO;
using System.Xml;

namespace AlmeTro.Modules.Ecdr0506a.Resources
{
    [MarkupExtensionReturnType(typeof(IEnumerable<object>))]
    public class GetItemsSourceFromXml : MarkupExtension
    {
        private readonly string _KeyStr;

        public GetItemsSourceFromXml(string KStr)
        {
            _KeyStr = KStr;
        }

        /// <summary>
        /// load items from strings file and send to Itemssource Property
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            List<object> ItemSoure = new List<object>();
            var targetProvider = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;

            if (targetProvider != null && targetProvider.TargetObject is ComboBox)
            {
                ((ComboBox)targetProvider.TargetObject).SelectedValuePath = "Value";
                ((ComboBox)targetProvider.TargetObject).DisplayMemberPath = "DisplayName";
            }

            Encoding enc = System.Text.Encoding.ASCII;
            // The path is relative, so it resolves against the process's current directory.
            Stream s = File.OpenRead("Modules\\J1939Data.xml");

            using (XmlTextReader reader = new XmlTextReader(new StreamReader(s)))
            {
                // A null resolver keeps the reader from fetching external DTDs or entities.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.ReadToFollowing(_KeyStr + "Codes");

                reader.Read();
                // Reading stops at the first node with another name, normally the closing tag of
                // the Codes element; if that element is missing the reader is at end of file and
                // the list stays empty.
                while (reader.Name == _KeyStr)
                {
                    int value_Element = Convert.ToInt32(reader.GetAttribute("Code"));
                    string DisplayText = reader.GetAttribute("Code") + " - " + reader.GetAttribute("Description");
                    ItemSoure.Add(new { Value = value_Element, DisplayName = DisplayText });
                    reader.Read();
                }
            }
            return ItemSoure;
        }
    }
}
