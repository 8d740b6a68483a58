// Stand-in for the maker's helper assembly Melmedex.Prireza.CoreDotNet (see README.md): string marshalling
// helpers. The two list formats here are the stand-ins' own; stubs/EDBCWrapper/store.cpp reads and writes the same.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace Melmedex.Prireza.CoreDotNet.Util
{
    public static class MarshalUtil
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetAsciiStringReturnValue(IntPtr text);

        /// <summary>Reads &lt;List&gt;&lt;Item&gt;text&lt;/Item&gt;...&lt;/List&gt;; null for text that is not such a list.</summary>
        public static IList<string> XMLStringToList(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(xml);
                var list = new List<string>();
                foreach (XmlNode item in doc.DocumentElement.SelectNodes("Item"))
                    list.Add(item.InnerText);
                return list;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>Packs the list as one text: every item followed by a line feed.</summary>
        public static string ToCBlockString(IList<string> items)
        {
            var text = new StringBuilder();
            foreach (string item in items)
                text.Append(item).Append('\n');
            return text.ToString();
        }
    }
}
