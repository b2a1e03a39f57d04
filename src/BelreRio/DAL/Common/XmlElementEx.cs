/*
 * Wraps an XML element and indexes its descendant elements by name once, at construction, so that
 * later tag lookups are dictionary hits instead of tree searches. GetFirstElementByTagName and
 * CheckTagExists both read only that index.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace BelreRio.DAL.Common
{
    public class XmlElementEx
    {
        private XmlElement xmlElement;
        /// <summary>
        /// Keyed by element name. It holds only the first descendant with each name, in document
        /// order.
        /// </summary>
        private Dictionary<string, XmlNode> tagsDictionary = new Dictionary<string, XmlNode>();

        public XmlElementEx(XmlElement xmlElement)
        {
            this.xmlElement = xmlElement;

            // The index is a snapshot, so elements added to the tree after construction are not
            // found.
            Initialize();
        }

        public XmlNode GetFirstElementByTagName(string tagName)
        {
            XmlNode node;

            if (!tagsDictionary.TryGetValue(tagName, out node))
            {
                // A missing tag throws instead of returning null. Call CheckTagExists first to
                // avoid the exception.
                throw new ApplicationException(tagName + " Tag Not found");
            }

            return node;
        }

        private void Initialize()
        {
            // "*" matches every descendant element in document order, but not the wrapped element
            // itself.
            XmlNodeList xmlNodeList = xmlElement.GetElementsByTagName("*");

            foreach (XmlNode xmlNode in xmlNodeList)
            {
                if (!tagsDictionary.ContainsKey(xmlNode.Name))
                {
                    tagsDictionary.Add(xmlNode.Name, xmlNode);
                }
            }
        }

        public bool CheckTagExists(string tagName)
        {
            if (!tagsDictionary.ContainsKey(tagName))
            {
                return false;
            }
            return true;
        }
    }


}
