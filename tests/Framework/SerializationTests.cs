/*
 * Checks the framework's serializers. It covers the JSON text written for a DataSet, a DataTable
 * and a DataRow, and JSON date round trips with and without type names. It also covers the XML
 * node and attribute helpers, binary copies of security token data, and the native handler. The
 * native handler is exercised through RoundTrip, which feeds Serialize output straight into
 * Deserialize. Each test builds its own input, so the tests share no state and need no order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using TELRARA.Framework.Security;
using TELRARA.Framework.Util;
using Xunit;

namespace TELRARA.Tests.Framework
{
    public class SerializationTests
    {
        /// <summary>
        /// The value is serialized and deserialized in one call, so the tests see only whether the
        /// handler rebuilds an equal object of the same type.
        /// </summary>
        private static object RoundTrip(object value)
        {
            return NativeSerializationHandler.Deserialize(NativeSerializationHandler.Serialize(value));
        }

        /// <summary>
        /// Serialized as a single element whose text is Name. The nested generic argument used
        /// below means it can only round trip if the handler rebuilds the full closed generic type,
        /// not just the outer class.
        /// </summary>
        public class Named<T> : IXmlSerializable
        {
            public string Name;
            /// <summary>
            /// IXmlSerializable lets GetSchema return null; the element layout is defined entirely
            /// by ReadXml and WriteXml.
            /// </summary>
            public XmlSchema GetSchema() { return null; }
            /// <summary>
            /// Reads the element's text and moves the reader past the element, matching the plain
            /// text that WriteXml emits.
            /// </summary>
            public void ReadXml(XmlReader reader) { Name = reader.ReadElementContentAsString(); }
            public void WriteXml(XmlWriter writer) { writer.WriteString(Name); }
        }

        /// <summary>
        /// The row expects the double 2.0 to be written as 2, the decimal 2.5 to stay 2.5 and
        /// DBNull to become null. The same row text is then nested as {"T":[row]} for the table and
        /// wrapped again as {"Data":[...]} for the set.
        /// </summary>
        [Fact]
        public void Json_writes_a_dataset_its_tables_and_rows_with_whole_numbers_normalized()
        {
            var table = new DataTable("T");
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Amount", typeof(double));
            table.Columns.Add("Price", typeof(decimal));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(1, 2.0, 2.5m, DBNull.Value);
            var set = new DataSet();
            set.Tables.Add(table);
            const string row = "{\"Id\":1,\"Amount\":2,\"Price\":2.5,\"Name\":null}";

            Assert.Equal("{\"Data\":[{\"T\":[" + row + "]}]}", JsonHelper.SerializeToJson(set));
            Assert.Equal("{\"T\":[" + row + "]}", JsonHelper.SerializeToJson(table));
            Assert.Equal(row, JsonHelper.SerializeToJson(table.Rows[0]));
        }

        [Fact]
        public void Json_reads_back_what_it_writes_with_javascript_dates()
        {
            // A UTC value, so the check below does not depend on the machine's time zone.
            var when = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);

            var json = JsonHelper.SerializeToJson(new Dictionary<string, DateTime> { { "When", when } });
            var back = JsonHelper.Deserialize<Dictionary<string, DateTime>>(json);

            // Dates are written in the JavaScript constructor form rather than as a plain string.
            Assert.Contains("new Date(", json);
            // Compared after ToUniversalTime, so the check holds whatever DateTimeKind the reader
            // gives back.
            Assert.Equal(when, back["When"].ToUniversalTime());
            // The type-name variant must read back the same instant through its own deserializer.
            json = JsonHelper.SerializeToJsonWithTypeNames(new Dictionary<string, DateTime> { { "When", when } });
            Assert.Equal(when, JsonHelper.DeserializeWithTypeNames<Dictionary<string, DateTime>>(json)["When"].ToUniversalTime());
        }

        [Fact]
        public void Xml_nodes_and_attributes_written_are_read_back()
        {
            var doc = new XmlDocument();
            var root = doc.AppendChild(doc.CreateElement("Root"));

            // The int 7 is written as the element text "7", as the expected OuterXml shows.
            XmlHelper.AddNode(root, "Count", 7);
            XmlHelper.SetNodeAttributeValue(root, "id", "1");
            // Setting "id" a second time replaces the value, so the root ends with a single
            // id="2".
            XmlHelper.SetNodeAttributeValue(root, "id", "2");
            // A null value adds no attribute at all; "skipped" is absent from the expected XML.
            XmlHelper.SetNodeAttributeValue(root, "skipped", null);

            Assert.Equal("<Root id=\"2\"><Count>7</Count></Root>", doc.OuterXml);
            Assert.Equal("7", XmlHelper.GetSingleNodeValueAsString(root, "Count"));
            // The third argument is returned when the named child node does not exist.
            Assert.Equal("none", XmlHelper.GetSingleNodeValueAsString(root, "Missing", "none"));
            Assert.Equal(2, XmlHelper.GetAttributeValueAsInt(root, "id"));
        }

        [Fact]
        public void Binary_serialization_copies_the_token_data()
        {
            // Login, CreatedDate and one group entry are set so the copy can be checked field by
            // field.
            var data = new SecurityTokenData { Login = "alice", CreatedDate = new DateTime(2020, 1, 2) };
            data.AddAccessSubjectEntry(new AccessSubjectEntry("G1", AccessSubjectType.Group, "g", "G"));

            var copy = SerializationHelper.BinaryDeserializeObject<SecurityTokenData>(SerializationHelper.BinarySerializeObject(data));

            // The copy must be a new instance, so equal fields come from deserialization and not
            // from a shared reference.
            Assert.NotSame(data, copy);
            Assert.Equal("alice", copy.Login);
            Assert.Equal(data.CreatedDate, copy.CreatedDate);
            // The entry was added with AccessSubjectType.Group and must come back as the only item
            // in UserGroupAccessSubjects.
            Assert.Equal("G1", copy.UserGroupAccessSubjects.Single().AccessSubject);
        }

        /// <summary>
        /// One case per primitive type the handler supports, including a non-ASCII char and string.
        /// The short and byte casts make sure the narrow types are tested rather than int.
        /// </summary>
        [Theory]
        [InlineData(-42)]
        [InlineData(-1234567890123L)]
        [InlineData((short)-7)]
        [InlineData('ж')]
        [InlineData((byte)200)]
        [InlineData(true)]
        [InlineData(1.5)]
        [InlineData(2.5f)]
        [InlineData("tëxt")]
        public void Native_serialization_round_trips_each_handled_type(object value)
        {
            var back = RoundTrip(value);

            // The type is checked first, so a value that comes back widened or converted fails
            // here with the type named.
            Assert.Equal(value.GetType(), back.GetType());
            Assert.Equal(value, back);
        }

        [Fact]
        public void Native_serialization_round_trips_dates_builders_and_other_objects()
        {
            // DateTime without a Kind, compared for equality after the round trip.
            var when = new DateTime(2021, 3, 4, 5, 6, 7);
            var list = new List<string> { "a", "b" };
            var table = new DataTable("T");
            table.Columns.Add("A");
            table.Rows.Add("x");

            Assert.Equal(when, RoundTrip(when));
            // StringBuilder has reference equality, so its text is compared instead.
            Assert.Equal("sb", RoundTrip(new StringBuilder("sb")).ToString());
            Assert.Equal(list, RoundTrip(list));
            // Only the cell value is checked, proving the table's columns and rows were rebuilt.
            Assert.Equal("x", ((DataTable)RoundTrip(table)).Rows[0]["A"]);
            Assert.Equal("n", ((Named<Dictionary<string, List<DateTime>>>)RoundTrip(new Named<Dictionary<string, List<DateTime>>> { Name = "n" })).Name);
        }
    }
}
