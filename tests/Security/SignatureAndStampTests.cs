/*
 * Runs the same create, list, update, read and delete cycle for a user's signatures and for a
 * user's stamps, each in a fresh domain with one user. The service generates each code on create,
 * and later calls name the item by that code together with the user code.
 */
using System.Linq;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Exceptions.User;
using Xunit;

namespace TELRARA.Tests.Security
{
    public class SignatureAndStampTests
    {
        private readonly SecurityFixture f = new SecurityFixture();

        [Fact]
        public void Signatures_are_created_listed_read_updated_and_deleted()
        {
            string user = f.Unique("U1");
            string domain = f.CreateDomainWithUser(user, f.Unique("ida"), "pw");

            // The service generates the signature code and returns it, and afterwards the user has
            // exactly one signature.
            string code = f.Administration.CreateUserSignature(domain, new UserSignature { UserCode = user, Name = "Formal", Body = "<b>Ida</b>" });
            Assert.Equal(code, f.Administration.GetUserSignatures(domain, user).Single().Code);

            // Update finds the signature by UserCode and Code and replaces its Name and Body.
            f.Administration.UpdateUserSignature(domain, new UserSignature { UserCode = user, Code = code, Name = "Short", Body = "I." });
            UserSignature signature = f.Administration.GetUserSignature(domain, user, code);
            Assert.Equal(new[] { "Short", "I." }, new[] { signature.Name, signature.Body });

            f.Administration.DeleteUserSignature(domain, user, code);
            Assert.Empty(f.Administration.GetUserSignatures(domain, user));
            // After deletion the list is simply empty, but reading by code fails with the
            // adapter's exception wrapping the signature not-found type.
            var ex = Assert.Throws<DbAdapterException>(() => f.Administration.GetUserSignature(domain, user, code));
            Assert.IsType<UserSignatureNotFoundException>(ex.InnerException);
        }

        [Fact]
        public void Stamps_are_created_listed_read_updated_and_deleted()
        {
            string user = f.Unique("U1");
            string domain = f.CreateDomainWithUser(user, f.Unique("jon"), "pw");

            // As with signatures, the stamp code comes from the service.
            string code = f.Administration.CreateUserStamp(domain, new UserStamp { UserCode = user, Name = "Approved", Uri = "stamps/a.png" });
            Assert.Equal(code, f.Administration.GetUserStamps(domain, user).Single().Code);

            // Uri is replaced along with Name.
            f.Administration.UpdateUserStamp(domain, new UserStamp { UserCode = user, Code = code, Name = "Rejected", Uri = "stamps/r.png" });
            UserStamp stamp = f.Administration.GetUserStamp(domain, user, code);
            Assert.Equal(new[] { "Rejected", "stamps/r.png" }, new[] { stamp.Name, stamp.Uri });

            f.Administration.DeleteUserStamp(domain, user, code);
            Assert.Empty(f.Administration.GetUserStamps(domain, user));
            // Reading a deleted stamp fails the same way, with the stamp not-found type inside.
            var ex = Assert.Throws<DbAdapterException>(() => f.Administration.GetUserStamp(domain, user, code));
            Assert.IsType<UserStampNotFoundException>(ex.InnerException);
        }
    }
}
