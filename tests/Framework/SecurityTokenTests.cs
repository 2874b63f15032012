/*
 * Checks SecurityToken persistence. A persisted token, read back from its string form, must return
 * its data. Delete must remove the token's file, which is named by the Sid in StoreDirectory.
 * Token strings must contain no '+' and must still give back their Sid.
 */
using System;
using System.IO;
using TELRARA.Framework.Security;
using Xunit;

namespace TELRARA.Tests.Framework
{
    public class SecurityTokenTests
    {
        // The store directory of the "securityTokenStore" object in tests/App.config.
        private const string StoreDirectory = "/tmp/telrara-tests/tokens";

        [Fact]
        public void Persisted_token_read_back_from_its_string_loads_its_data_from_the_store()
        {
            // A fresh sid per run keeps this test from reading a file left by an earlier run.
            var sid = Guid.NewGuid().ToString("N");
            var data = new SecurityTokenData { Login = "alice", Tenant = "T1" };
            data.AddAccessSubjectEntry(new AccessSubjectEntry("U1", AccessSubjectType.User, "alice", "Alice"));
            var token = new SecurityToken(sid, data);
            token.Persist();

            // Only the string is passed in, yet Login, Tenant and the user access subject are all
            // expected back.
            var restored = SecurityToken.GetSecurityTokenFromString(token.GetSecurityTokenAsString());

            Assert.Equal(sid, restored.Sid);
            Assert.Equal("alice", restored.Login);
            Assert.Equal("T1", restored.Tenant);
            Assert.Equal("U1", restored.UserAccessSubject.AccessSubject);
        }

        [Fact]
        public void Deleted_token_leaves_the_store()
        {
            var token = new SecurityToken(Guid.NewGuid().ToString("N"), new SecurityTokenData { Login = "bob" });
            token.Persist();
            // The stored file's name is the Sid itself, under the configured directory.
            Assert.True(File.Exists(Path.Combine(StoreDirectory, token.Sid)));

            token.Delete();

            Assert.False(File.Exists(Path.Combine(StoreDirectory, token.Sid)));
        }

        [Fact]
        public void Token_string_never_carries_a_plus_sign_and_always_restores_the_sid()
        {
            // A base64 cipher text holds '+' about every other time: twenty sids reach the replacement.
            for (int i = 0; i < 20; i++)
            {
                var sid = Guid.NewGuid().ToString("N");
                // This token has only a Sid and is never persisted. The round trip checks that the
                // Sid survives the string form alone.
                var text = new SecurityToken { Sid = sid }.GetSecurityTokenAsString();

                Assert.DoesNotContain("+", text);
                Assert.Equal(sid, SecurityToken.GetSecurityTokenFromString(text).Sid);
            }
        }
    }
}
