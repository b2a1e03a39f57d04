/*
 * Checks the CommonDataFunctions helpers, both through the shared Instance and through its static
 * members. It covers date strings in a fourteen-digit year, month, day, hour, minute, second
 * layout and their Windows and Google calendar forms. It also covers keyed encryption, password
 * protection and tag checks on a missing element. Each test pins what comes back for empty, blank,
 * null or unreadable input.
 */
using System;
using System.Security.Cryptography;
using BelreRio.DAL.Common;
using Xunit;

namespace BelreRioCalendar.Tests
{
    public class CommonDataFunctionsTests
    {
        private readonly CommonDataFunctions common = CommonDataFunctions.Instance;

        [Fact]
        public void XmlDateStringsConvertBothWays()
        {
            // Non-zero seconds make the round trip show that every part of the time survives.
            DateTime date = new DateTime(2026, 12, 10, 14, 30, 5);

            Assert.Equal("20261210143005", common.ConvertDateToString(date));
            Assert.Equal(date, common.ConvertStringToDate("20261210143005"));
            // Only eight digits are given, and the expected result is midnight of that day.
            Assert.Equal(new DateTime(2026, 12, 10), common.ConvertToDateTimeFormat("20261210"));
            Assert.Equal("20261210T143005Z", common.ConvertToWCalDateFormat("20261210143005"));
            Assert.Equal("2026-12-10T14:30:05", common.ConvertToGCalDateFormat("20261210143005"));
        }

        [Fact]
        public void UnreadableXmlDateGivesMinValue()
        {
            // A dashed date does not fit the digit layout, so the default DateTime comes back
            // rather than an exception.
            Assert.Equal(new DateTime(), common.ConvertToDateTimeFormat("2026-12-10"));
        }

        [Fact]
        public void EncryptedDataDecryptsOnlyWithItsKey()
        {
            string cipher = CommonDataFunctions.EncryptData("family key", "secret password");

            Assert.NotEqual("secret password", cipher);
            Assert.Equal("secret password", CommonDataFunctions.DecryptData("family key", cipher));
            // A wrong key makes decryption throw CryptographicException. A blank key or empty
            // cipher text gives an empty string instead.
            Assert.Throws<CryptographicException>(() => CommonDataFunctions.DecryptData("other key", cipher));
            Assert.Equal(string.Empty, CommonDataFunctions.EncryptData(" ", "secret password"));
            Assert.Equal(string.Empty, CommonDataFunctions.DecryptData("family key", string.Empty));
        }

        [Fact]
        public void ProtectedPasswordUnprotectsAndEmptyStaysEmpty()
        {
            string protectedPassword = CommonDataFunctions.ProtectData("mail password");

            Assert.NotEqual("mail password", protectedPassword);
            Assert.Equal("mail password", CommonDataFunctions.UnprotectData(protectedPassword));
            Assert.Equal(string.Empty, CommonDataFunctions.ProtectData(string.Empty));
            Assert.Null(CommonDataFunctions.UnprotectData(null));
            // Null passes through as null, but text that is not Base64 gives an empty string
            // rather than an exception.
            Assert.Equal(string.Empty, CommonDataFunctions.UnprotectData("not base64!"));
        }

        [Fact]
        public void TagCheckOnMissingElementIsFalse()
        {
            Assert.False(common.CheckTagExists("UserName", null));
            Assert.False(CommonDataFunctions.CheckIFTagIsEmpty("UserName", null));
        }
    }
}
