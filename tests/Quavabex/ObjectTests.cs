/*
 * Tests object rules over the customer entity. One test reads customer objects together with the
 * count of all of them. The other sends a JSON list of add, update and delete actions to a saving
 * rule, then reads the rows back. It shows that a batch that fails partway leaves no trace, so all
 * actions of one call are applied together or not at all.
 */
using System;
using System.Linq;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.QUAVABEX.Exceptions;
using Xunit;

namespace TELRARA.Tests.Quavabex
{
    /// <summary>
    /// Object queries and object changes of SpringNET rules, run by the direct adapter over the DAL model.
    /// </summary>
    [Collection("Quavabex")]
    public class ObjectTests
    {
        [Fact]
        public void Object_query_returns_the_objects_of_its_entity_and_their_count()
        {
            // The expected total comes from a plain SQL count, so the check still holds after
            // other tests add rows.
            long total = Convert.ToInt64(Q.Single<ScalarResult>(Q.DataService().Execute(Q.Token(), Q.Domain, new[] { Q.Sql("SELECT COUNT(*) FROM qv_customer") }, Q.Parameters())).Value);

            var result = Q.Single<PaginatedReaderResult>(Q.Execute("CustomerObjects"));

            Assert.Equal(total, result.Count);
            // Relies on the sample row with ID 3 being named Gamma.
            Assert.Equal("Gamma", result.Primary.Select("ID = 3").Single()["NAME"]);
        }

        [Fact]
        public void Object_changes_are_applied_in_one_transaction()
        {
            // A random country keeps this test's rows apart, so the country filter below sees only
            // rows added here.
            string country = "O" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int id = new Random().Next(100000, 900000);
            // Traced: the batch adds id as Eta, adds id + 1 as Theta, renames id to Iota and
            // deletes id + 1. Only Iota is left under the country.
            string objects = "[{'entity':'Customer','action':'Add','key':" + id + ",'attributes':{'Name':'Eta','Country':'" + country + "'}},"
                + "{'entity':'Customer','action':'Add','key':" + (id + 1) + ",'attributes':{'Name':'Theta','Country':'" + country + "'}},"
                + "{'entity':'Customer','action':'Update','key':" + id + ",'attributes':{'Name':'Iota'}},"
                + "{'entity':'Customer','action':'Delete','key':" + (id + 1) + "}]";

            Q.Execute("SaveCustomers", "objects", objects);

            Func<string[]> names = () => Q.Column(Q.Single<ReaderResult>(Q.Execute("CustomersByCountry", "country", country)).Primary, "NAME");
            Assert.Equal(new[] { "Iota" }, names());

            // The second object has the key of an existing one: neither is added.
            string clash = "[{'entity':'Customer','action':'Add','key':" + (id + 2) + ",'attributes':{'Name':'Kappa','Country':'" + country + "'}},"
                + "{'entity':'Customer','action':'Add','key':" + id + ",'attributes':{'Name':'Lambda','Country':'" + country + "'}}]";
            // Key id + 2 is new, but id already exists, so the second add fails and the call
            // throws. The database's duplicate key error is the inner exception of the
            // RuleAdapterException.
            var error = Assert.ThrowsAny<Exception>(() => Q.Execute("SaveCustomers", "objects", clash));
            Assert.Contains("duplicate key", Q.Cause<RuleAdapterException>(error).InnerException.Message);
            // Kappa is absent, so the add that came first in the failed call was undone too.
            Assert.Equal(new[] { "Iota" }, names());
        }
    }
}
