/*
 * Checks the failure paths of framework helpers. Argument checks must throw ArgumentNullException
 * naming the refused argument, and a read from the temporary file store must fail for a missing
 * file. Rijndael decryption must reject a wrong passphrase, and an unknown content type must be
 * refused.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using TELRARA.Framework.Exceptions;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Configuration;
using TELRARA.Framework.Service.Adapters.FileStore;
using TELRARA.Framework.Service.Adapters.Validation;
using TELRARA.Framework.Util;
using Xunit;

namespace TELRARA.Tests.Framework
{
    public class ErrorPathTests
    {
        [Fact]
        public void Null_or_empty_arguments_are_refused_naming_the_argument()
        {
            // The store is created with no configuration; only its base directory, the system temp
            // path, is given.
            var store = new TemporaryFileStoreAdapterProvider(Path.GetTempPath()).Create(null);
            var validation = new CompositeValidationAdapter(new DictionaryConfigurationAdapter());

            // An empty string must be refused too, not only null.
            Assert.Equal("s", Assert.Throws<ArgumentNullException>(() => SecurityToken.GetSecurityTokenFromString("")).ParamName);
            Assert.Equal("fileName", Assert.Throws<ArgumentNullException>(() => store.ReadAllText(null)).ParamName);
            Assert.Equal("obj", Assert.Throws<ArgumentNullException>(() => JsonHelper.SerializeToJson(null)).ParamName);
            // The token is null as well, yet the expected name is context.
            Assert.Equal("context", Assert.Throws<ArgumentNullException>(() => validation.Validate(null, "D", "V", null)).ParamName);
        }

        [Fact]
        public void Reading_a_missing_file_from_the_store_fails_with_file_not_found()
        {
            var store = new TemporaryFileStoreAdapterProvider(Path.GetTempPath()).Create(null);

            // A fresh GUID file name is not expected to exist in the temp directory.
            Assert.Throws<FileNotFoundException>(() => store.ReadAllText(Guid.NewGuid().ToString("N") + ".txt"));
        }

        [Fact]
        public void Rijndael_refuses_a_wrong_passphrase()
        {
            var cipher = CryptHelper.EncryptRijndael("Sid=0123456789abcdef", "right");

            // A wrong passphrase must end in an exception, not in wrong plain text.
            Assert.Throws<CryptographicException>(() => CryptHelper.DecryptRijndael(cipher, "wrong"));
        }

        [Fact]
        public void Unknown_content_type_raises_content_type_not_found()
        {
            Assert.Throws<ContentTypeNotFoundException>(() => MimeHelper.GetExtensionForContentType("application/x-nothing"));
        }
    }
}
