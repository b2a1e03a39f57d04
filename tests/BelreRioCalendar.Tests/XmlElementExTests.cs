/*
 * Checks XmlElementEx tag lookup on a User element whose UserName appears both directly and inside
 * EmailSettings.
 */
using System;
using System.Xml;
using BelreRio.DAL.Common;
using Xunit;

namespace BelreRioCalendar.Tests
{
    public class XmlElementExTests
    {
        [Fact]
        public void TagLookupFindsFirstNestedTagAndRejectsMissingOne()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<User Id=\"1001\"><UserName>Ann</UserName><EmailSettings><UserName>mail</UserName></EmailSettings></User>");
            XmlElementEx xmlElementEx = new XmlElementEx(xmlDoc.DocumentElement);

            Assert.True(xmlElementEx.CheckTagExists("UserName"));
            // The direct UserName comes before the nested one, and Ann is expected rather than
            // mail.
            Assert.Equal("Ann", xmlElementEx.GetFirstElementByTagName("UserName").InnerText);
            Assert.False(xmlElementEx.CheckTagExists("Port"));
            // A missing tag makes the lookup throw ApplicationException, whereas CheckTagExists
            // just returns false.
            Assert.Throws<ApplicationException>(() => xmlElementEx.GetFirstElementByTagName("Port"));
        }
    }
}
