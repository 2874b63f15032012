/*
 * Tests small framework utilities. It covers Quartz-style cron text built for each schedule kind,
 * Rijndael encryption and MD5 digests, and SOAP fault details. It also covers cache message
 * formats, MIME lookups, the Safe* conversion fallbacks, and recursive directory copying. Only the
 * directory test touches disk: it writes under a per-instance temp folder that Dispose removes.
 * xUnit creates a new class instance for each test and disposes it afterwards, so the tests never
 * share that folder.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;
using TELRARA.Framework.Localization;
using TELRARA.Framework.Security;
using TELRARA.Framework.Util;
using Xunit;

namespace TELRARA.Tests.Framework
{
    public class UtilityTests : IDisposable
    {
        /// <summary>
        /// A fresh folder name per test instance; the "N" format gives 32 hex digits without
        /// hyphens, so the name is valid in any path.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "telrara-ftest-io-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Most tests never create the folder, so the delete runs only when it exists. The true
            // argument removes the nested contents too.
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void Cron_expressions_for_each_period()
        {
            Assert.Equal("0 0/5 * 1/1 * ? *", CronExpressionHelper.GetMinutes(5));
            Assert.Equal("0 0 0/2 1/1 * ? *", CronExpressionHelper.GetHourly(2));
            // Unlike the one-argument call above, this overload yields fixed hour and minute
            // fields, 1 and 30, rather than an interval.
            Assert.Equal("0 30 1 1/1 * ? *", CronExpressionHelper.GetHourly(1, 30));
            Assert.Equal("0 0 12 1/2 * ? *", CronExpressionHelper.GetDailyWithWeekends(2, 12, 0));
            Assert.Equal("0 0 12 ? * MON-FRI *", CronExpressionHelper.GetDailyWithoutWeekends(12, 0));
            Assert.Equal("0 15 10 ? * MON,FRI *", CronExpressionHelper.GetWeekley(10, 15, new[] { DayOfWeekShort.Mon, DayOfWeekShort.Fri }));
            Assert.Equal("0 30 19 1 1/2 ? *", CronExpressionHelper.GetMonthly(2, 1, 19, 30));
            // WeekNumber.First with Fri becomes "FRI#1", the first Friday of the month.
            Assert.Equal("0 30 19 ? 1/2 FRI#1 *", CronExpressionHelper.GetMonthly(WeekNumber.First, DayOfWeekShort.Fri, 2, 19, 30));
            Assert.Equal("0 20 23 1 1 ? *", CronExpressionHelper.GetYearly(1, 1, 23, 20));
            Assert.Equal("0 20 11 ? 4 THU#1 *", CronExpressionHelper.GetYearly(WeekNumber.First, DayOfWeekShort.Thu, 4, 11, 20));
        }

        [Fact]
        public void Rijndael_round_trips_a_text_of_several_blocks_and_md5_gives_the_known_digest()
        {
            // The 40 non-ASCII characters plus the prefix make the plain text span several cipher
            // blocks, so padding and multi-block handling are both exercised.
            var text = "Sid=" + new string('ü', 40) + "&end";

            var cipher = CryptHelper.EncryptRijndael(text, "pass");

            Assert.Equal(text, CryptHelper.DecryptRijndael(cipher, "pass"));
            // The digest is expected as lowercase hex text.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CryptHelper.Md5("abc"));
        }

        [Fact]
        public void Soap_fault_details_give_back_message_and_number()
        {
            // The exception is returned, not thrown, so its fields can be read directly.
            var fault = SoapExceptionHelper.RaiseException("urn:op", "Bad input", "1020", "Svc", FaultCode.Client);

            // FaultCode.Client must map to the standard SOAP client fault code.
            Assert.Equal(SoapException.ClientFaultCode, fault.Code);
            // The message and the error number given to RaiseException are read back from the
            // fault.
            Assert.Equal("Bad input", SoapExceptionHelper.GetErrorMessage(fault));
            Assert.Equal("1020", SoapExceptionHelper.GetErrorNumber(fault));
        }

        [Fact]
        public void Cache_invalidation_messages_name_the_item_and_its_age()
        {
            Assert.Equal("INVALIDATE! cached item 'k' after 5 ms", Messages.Cache_ItemInvalidatingFormat("k", 5));
            Assert.Equal("INVALIDATE! cached metadata 'k' after 5 ms", Messages.Cache_ItemInvalidating2Format("k", 5));
        }

        [Fact]
        public void Mime_lookup_prefers_the_default_extension_and_takes_bare_extensions()
        {
            // The lookup ignores case, and it must return ".html" for text/html.
            Assert.Equal(".html", MimeHelper.GetExtensionForContentType("TEXT/HTML"));
            Assert.Equal(".pdf", MimeHelper.GetExtensionForContentType("application/pdf"));
            // A bare extension without a dot, in upper case, is accepted.
            Assert.Equal("image/jpeg", MimeHelper.GetContentTypeForExtension("JPG"));
        }

        [Fact]
        public void Safe_conversions_fall_back_to_the_default_only_when_they_cannot_convert()
        {
            var guid = Guid.NewGuid();

            Assert.Equal(12, ConvertHelper.SafeStringToInt("12", 5));
            Assert.Equal(5, ConvertHelper.SafeStringToInt("x", 5));
            Assert.Equal(5, ConvertHelper.SafeStringToInt(null, 5));
            Assert.Equal(7, ConvertHelper.SafeObjectToInt(7m, 0));
            Assert.Equal(-1, ConvertHelper.SafeObjectToInt(new object(), -1));
            Assert.True(ConvertHelper.SafeStringToBool("TRUE", false));
            // "yes" gives false although the default is true, so this does not fall back to the
            // default. The empty string on the next line does fall back.
            Assert.False(ConvertHelper.SafeStringToBool("yes", true));
            Assert.True(ConvertHelper.SafeStringToBool("", true));
            Assert.Equal(guid, ConvertHelper.SafeObjectToGuid(guid.ToString()));
            // This overload takes no default and gives Guid.Empty for unparsable text.
            Assert.Equal(Guid.Empty, ConvertHelper.SafeObjectToGuid("nope"));
            // A decimal and an int are both accepted as the numeric value of the enum; an unknown
            // name falls back to the default.
            Assert.Equal(AccessSubjectType.Role, ConvertHelper.SafeObjectToEnum(3m, AccessSubjectType.User));
            Assert.Equal(AccessSubjectType.Group, ConvertHelper.SafeObjectToEnum(2, AccessSubjectType.User));
            Assert.Equal(AccessSubjectType.User, ConvertHelper.SafeStringToEnum("Nobody", AccessSubjectType.User));
        }

        [Fact]
        public void Directory_copy_brings_nested_files_into_a_new_target()
        {
            var source = Path.Combine(root, "src");
            Directory.CreateDirectory(Path.Combine(source, "s", "t"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "A");
            File.WriteAllText(Path.Combine(source, "s", "t", "b.txt"), "B");
            // Neither x nor y exists yet, so the copy has to create the target and its nested s/t
            // folders.
            var target = Path.Combine(root, "x", "y");

            IOHelper.CopyDirectory(source, target);

            Assert.Equal("A", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("B", File.ReadAllText(Path.Combine(target, "s", "t", "b.txt")));
        }
    }
}
