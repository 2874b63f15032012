/*
 * Runs SQL rules and ad hoc SQL commands against the sample qv_customer data and checks what comes
 * back: reader rows, one page of rows with the total count, scalar values, rows affected with
 * output parameters, statement validation, and resolved statement text. The expected names and
 * counts rely on that sample data, for example three ES customers. The insert test uses a random
 * country so its row is the only one its own query finds.
 */
using System;
using TELRARA.Framework.Service.Adapters.Validation;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Result;
using Xunit;

namespace TELRARA.Tests.Quavabex
{
    /// <summary>
    /// SQL rules run by the Oracle adapter on PostgreSQL.
    /// </summary>
    [Collection("Quavabex")]
    public class SqlRuleTests
    {
        [Fact]
        public void Reader_rule_returns_the_rows_of_its_query()
        {
            var result = Q.Single<ReaderResult>(Q.Execute("CustomersByCountry", "country", "FR"));

            Assert.Equal(new[] { "Gamma" }, Q.Column(result.Primary, "NAME"));
            // The query has both :country_code and :country. Only Gamma may come back, so :country
            // must be bound to FR on its own, and its name must not be taken from the longer
            // :country_code bound to XX.
            var prefixed = (ReaderSqlDataCommand)Q.Reader("SELECT name FROM qv_customer WHERE country = :country_code OR country = :country");
            prefixed.AddParameters(Q.Parameters("country_code", "XX", "country", "FR"));
            result = Q.Single<ReaderResult>(Q.DataService().Execute(Q.Token(), Q.Domain, new[] { prefixed }, Q.Parameters()));
            Assert.Equal(new[] { "Gamma" }, Q.Column(result.Primary, "NAME"));
        }

        [Fact]
        public void Paginated_reader_returns_the_page_asked_for_and_the_count_of_all_rows()
        {
            // The total comes from an unpaged COUNT(*), so the page's Count can be checked against
            // every row, not the two returned.
            long total = Convert.ToInt64(Q.Single<ScalarResult>(Q.DataService().Execute(Q.Token(), Q.Domain, new[] { Q.Sql("SELECT COUNT(*) FROM qv_customer") }, Q.Parameters())).Value);

            var result = Q.Single<PaginatedReaderResult>(Q.Execute("CustomersPage", "first", 1, "limit", 2));

            // With first 1 and limit 2 the page is expected to hold Beta and Gamma.
            Assert.Equal(new[] { "Beta", "Gamma" }, Q.Column(result.Primary, "NAME"));
            Assert.Equal(total, result.Count);
        }

        [Fact]
        public void Scalar_rule_returns_its_value()
        {
            var result = Q.Single<ScalarResult>(Q.Execute("CustomerCount", "country", "ES"));

            Assert.Equal(3L, Convert.ToInt64(result.Value));
            var paged = (ScalarSqlDataCommand)Q.Sql("SELECT COUNT(*) FROM qv_customer WHERE country = 'ES'");
            // With paging parameters switched on, the scalar count must still be 3.
            paged.AddPagingParams = true;
            Assert.Equal(3L, Convert.ToInt64(Q.Single<ScalarResult>(Q.DataService().Execute(Q.Token(), Q.Domain, new[] { paged }, Q.Parameters())).Value));
        }

        [Fact]
        public void Non_query_rule_returns_the_rows_affected_and_its_output_parameters()
        {
            // A country code not used before, so the lookup below finds only the row inserted
            // here.
            string country = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);

            var result = Q.Single<NonQueryResult>(Q.Execute("AddCustomer", "name", "Zeta", "country", country));

            Assert.Equal(1, Convert.ToInt32(result.Value));
            // The new key comes back through the output parameter new_id and is expected to be at
            // least 1000.
            int id = int.Parse(result.Parameters.GetParameterByName("new_id").Value.ToString());
            Assert.True(id >= 1000);
            var rows = Q.Single<ReaderResult>(Q.Execute("CustomersByCountry", "country", country));
            // IDs are compared as text, so the parsed id is turned back into a string.
            Assert.Equal(new[] { id.ToString() }, Q.Column(rows.Primary, "ID"));
        }

        [Fact]
        public void Validate_parses_the_statement_and_reports_the_database_error()
        {
            ValidationInfo info;
            // A valid statement returns true with no validation entries.
            Assert.True(Q.DataService().Validate(Q.Token(), Q.Domain, null, "none", "GenericSQLReader", "SELECT name FROM qv_customer WHERE id = :id", Q.Parameters("id", 1), out info));
            Assert.Empty(info);

            // A statement on a missing table returns false with exactly one entry, whose message
            // names that table.
            Assert.False(Q.DataService().Validate(Q.Token(), Q.Domain, null, "none", "GenericSQLReader", "SELECT name FROM qv_nothing", Q.Parameters(), out info));
            Assert.Contains("qv_nothing", Assert.Single(info).Message);
        }

        [Fact]
        public void Resolve_applies_placeholders_and_the_model_macros()
        {
            string text = Q.DataService().Resolve(Q.Token(), Q.Domain, null, "CustomerReport", null, null, Q.Parameters("country", "ES", "ORDER", "name"));

            // The expected text has the identifiers in upper case, :country left as a bind
            // parameter, and ORDER producing "ORDER BY name DESC".
            Assert.Equal("SELECT NAME AS name FROM QV_CUSTOMER WHERE COUNTRY = :country ORDER BY name DESC", text);
            var rows = Q.Single<ReaderResult>(Q.Execute("CustomerReport", "country", "ES", "minCredit", 150m, "ORDER", "name"));
            // Executing with minCredit 150 is expected to give only Delta and Beta, in descending
            // name order.
            Assert.Equal(new[] { "Delta", "Beta" }, Q.Column(rows.Primary, "NAME"));
            // The inline Sort macro takes its column from the :by parameter and sorts descending,
            // so all three ES names come back in reverse order.
            var sorted = (ReaderSqlDataCommand)Q.Reader("SELECT name FROM qv_customer WHERE country = :country<%= Sort(\":by\", \"DESC\") %>");
            sorted.AddParameters(Q.Parameters("country", "ES", "by", "name"));
            rows = Q.Single<ReaderResult>(Q.DataService().Execute(Q.Token(), Q.Domain, new[] { sorted }, Q.Parameters()));
            Assert.Equal(new[] { "Delta", "Beta", "Alpha" }, Q.Column(rows.Primary, "NAME"));
        }
    }
}
