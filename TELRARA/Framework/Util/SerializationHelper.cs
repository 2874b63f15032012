using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Serialization;
using Common.Logging;
using NHibernate.Type;

namespace TELRARA.Framework.Util
{
    /// <summary>
    /// Static helpers that convert objects to bytes or text with BinaryFormatter, XmlSerializer or
    /// DataContractSerializer and back, plus a builder that turns query result lists into a
    /// DataSet.
    /// </summary>
    public static class SerializationHelper
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(SerializationHelper));

        /// <summary>
        /// Serializes the given object into array of bytes using a BinaryFormatter
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">Object to serialize</param>
        /// <returns>Array of bytes</returns>
        public static byte[] BinarySerializeObject<T>(T obj)
        {
            // A null object gives null rather than an empty array, so BinaryDeserializeObject maps
            // it back to default(T).
            if (obj == null)
                return null;

            using (MemoryStream ms = new MemoryStream())
            {

                BinaryFormatter serializer = new BinaryFormatter();
                serializer.Serialize(ms, obj);

                // A MemoryStream never holds more than int.MaxValue bytes, so the (int) cast in
                // Read cannot truncate. Serialize leaves the position at the end, so without the
                // Seek, Read would copy nothing and the array would stay all zeros.
                byte[] data = new byte[ms.Length];

                // Set the position to the beginning of the stream.
                ms.Seek(0, SeekOrigin.Begin);
                // Read the entire stream into the byte array.
                ms.Read(data, 0, (int)ms.Length);
                return data;
            }
        }

        /// <summary>
        /// Deserializes the given object state into object instance
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="state">Array of bytes</param>
        /// <returns>Object deserialized</returns>
        public static T BinaryDeserializeObject<T>(byte[] state)
        {
            // Null state gives default(T): null for reference types and the zero value for value
            // types, not an exception.
            if (state == null)
                return default(T);

            // Deserialize reads from the current position, so the stream must be rewound after the
            // bytes are written.
            using (MemoryStream ms = new MemoryStream())
            {
                // write the byte array content into the stream
                ms.Write(state, 0, state.Length);
                // Set the position to the begining of the stream
                ms.Seek(0, SeekOrigin.Begin);

                BinaryFormatter deserializer = new BinaryFormatter();
                // Throws InvalidCastException when the bytes hold a type not assignable to T.
                return (T)deserializer.Deserialize(ms);
            }
        }

        /// <summary>
        /// Serializes the given object into an array of bytes.
        /// </summary>
        /// <param name="obj">The object to serialize</param>
        /// <returns>The serialized value.</returns>
        public static byte[] BinarySerializeObject(object obj)
        {
            // Check if the input object is null
            if (obj == null)
            {
                return null;
            }

            // create a binary formatter to perform actual
            // serialization
            BinaryFormatter bf = new BinaryFormatter();
            // Writes the same bytes as the generic overload. An argument whose static type is
            // object binds here, and any other static type binds to the generic overload.
            using (MemoryStream ms = new MemoryStream())
            {
                // serialize the object
                bf.Serialize(ms, obj);

                byte[] data = new byte[ms.Length];

                // Set the position to the beginning of the stream.
                ms.Seek(0, SeekOrigin.Begin);
                // Read the entire stream into the byte array.
                ms.Read(data, 0, (int)ms.Length);

                return data;
            }
        }

        /// <summary>
        /// Deserializes the given object sate into an object
        /// instance.
        /// </summary>
        /// <param name="state">Object state to deserialize.</param>
        /// <returns>Object instance</returns>
        public static object BinaryDeserializeObject(byte[] state)
        {
            if (state == null)
            {
                // Null state gives null, matching the null returned for a null object.
                return null;
            }

            using (MemoryStream ms = new MemoryStream())
            {
                // write the byte array content into the stream
                ms.Write(state, 0, state.Length);
                // Set the position to the begining of the stream
                ms.Seek(0, SeekOrigin.Begin);

                // create a binary formatter to perform actual
                // deserialization
                BinaryFormatter bf = new BinaryFormatter();
                return bf.Deserialize(ms);
            }
        }

        /// <summary>
        /// Utility method that creates a deep copy of any object using binary serialization
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="objectToSerialize">Object to copy</param>
        /// <returns>The copy created through binary serialization</returns>
        public static T GetObjectAfterBinarySerialization<T>(T objectToSerialize)
        {
            // A null object copies to default(T). Every object in the graph must be marked
            // serializable, or Serialize throws SerializationException.
            byte[] clonedContent = BinarySerializeObject<T>(objectToSerialize);
            return BinaryDeserializeObject<T>(clonedContent);
        }

        /// <summary>
        /// Utility method that creates deep copy of any object using XML serialization.
        /// This will create a new instance of object you use to invoke the method
        /// </summary>
        /// <example>
        /// <code>MyObject obj = new MyObject();
        /// MyObject clonedObj = obj.GetObjectAfterXmlSerialization{MyObject}();
        /// </code>
        /// </example>
        /// <typeparam name="T">Type of the object T</typeparam>
        /// <param name="objectToSerialize">The object to serialize and it's deep copy created</param>
        /// <returns>The clone object of type T</returns>
        public static T GetObjectAfterXmlSerialization<T>(T objectToSerialize)
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                // The runtime type is used, so a derived instance keeps its own members. A null
                // object throws NullReferenceException here. Only the members XmlSerializer writes
                // (public read/write members) survive the copy, and other state is reset.
                XmlSerializer serializer = new XmlSerializer(objectToSerialize.GetType());
                serializer.Serialize(memStream, objectToSerialize);
                // Deserialize reads from the current position, so the stream must be rewound after
                // writing.
                memStream.Seek(0, SeekOrigin.Begin);

                return (T)serializer.Deserialize(memStream);
            }
        }

        /// <summary>
        /// Utility method that serializes any object to XML text.
        /// </summary>
        /// <typeparam name="T">Type of the object T</typeparam>
        /// <param name="objectToSerialize">The object to serialize</param>
        /// <returns>The XML text of the object</returns>
        public static string GetObjectXmlSerializationText<T>(T objectToSerialize)
        {
            // The runtime type is used, so the root element names the actual class and not T. A
            // null object throws NullReferenceException.
            XmlSerializer serializer = new XmlSerializer(objectToSerialize.GetType());

            using (MemoryStream memStream = new MemoryStream())
            {
                serializer.Serialize(memStream, objectToSerialize);
                memStream.Seek(0, SeekOrigin.Begin);
                // StreamReader decodes as UTF-8 by default and skips a leading byte order mark.
                // Disposing it also disposes memStream, and the outer using then disposes it again
                // with no effect.
                using (StreamReader reader = new StreamReader(memStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }


        /// <summary>
        /// Utility method that serializes any object to XML text.
        /// </summary>
        /// <param name="objectToSerialize">The object to serialize</param>
        /// <returns>The XML text of the object</returns>
        public static string GetObjectXmlSerializationText(object objectToSerialize)
        {
            // Chosen when the argument's static type is object. The output is the same as the
            // generic overload.
            XmlSerializer serializer = new XmlSerializer(objectToSerialize.GetType());

            using (MemoryStream memStream = new MemoryStream())
            {
                serializer.Serialize(memStream, objectToSerialize);
                memStream.Seek(0, SeekOrigin.Begin);
                using (StreamReader reader = new StreamReader(memStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Utility method that deserializes an XML message into an object using XML serialization.
        /// </summary>
        /// <example>
        /// <code>MyObject obj = GetObjectAfterXmlSerializationText{MyObject}(serializedMessage);
        /// </code>
        /// </example>
        /// <typeparam name="T">Type of the object T</typeparam>
        /// <param name="serializedMessage">The XML text to deserialize</param>
        /// <returns>The object of type T</returns>
        public static T GetObjectAfterXmlSerializationText<T>(string serializedMessage)
        {
            // The text is encoded as UTF-8 before parsing, and null text throws
            // ArgumentNullException. typeof(T) is used, so the root element must be the one T
            // serializes to.
            using (MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(serializedMessage)))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(memStream);
            }
        }

        /// <summary>
        ///  Supports serialization of classes that did not complete with XmlSerialization
        /// </summary>
        /// <typeparam name="T">Type to serialize.</typeparam>
        /// <param name="objectToSerialize">Object to serialize.</param>
        /// <returns>Object based of type serialized into XML.</returns>
        public static string GetObjectDataContractSerializationText<T>(T objectToSerialize)
        {
            // Unlike the XmlSerializer helpers, this uses typeof(T) and not the runtime type. A
            // derived instance must be a known type of T, or WriteObject throws.
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));

            using (MemoryStream memStream = new MemoryStream())
            {
                serializer.WriteObject(memStream, objectToSerialize);
                memStream.Seek(0, SeekOrigin.Begin);
                using (StreamReader reader = new StreamReader(memStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Serializes the object with a DataContractSerializer into an array of bytes.
        /// </summary>
        /// <typeparam name="T">Type to serialize.</typeparam>
        /// <param name="objectToSerialize">Object to serialize.</param>
        /// <returns>Object based of type serialized into XML.</returns>
        public static byte[] GetObjectDataContractSerialization<T>(T objectToSerialize)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));

            using (MemoryStream memStream = new MemoryStream())
            {
                serializer.WriteObject(memStream, objectToSerialize);
                // ToArray copies the whole buffer whatever the position, so no rewind is needed.
                return memStream.ToArray();
            }

        }
        /// <summary>
        /// Deserializes data contract XML text into an object.
        /// </summary>
        /// <typeparam name="T">Type to deserialize into</typeparam>
        /// <param name="serializedMessage"></param>
        /// <returns>Object of type T.</returns>
        public static T GetObjectAfterDataContractSerialization<T>(string serializedMessage)
        {
            // Reads text produced by GetObjectDataContractSerializationText. The text is encoded
            // as UTF-8 first, and null text throws ArgumentNullException.
            using (MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(serializedMessage)))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                return (T)serializer.ReadObject(memStream);
            }
        }

        /// <summary>
        /// Deserializes data contract bytes into an object.
        /// </summary>
        /// <typeparam name="T">Type to deserialize into</typeparam>
        /// <param name="bytes"></param>
        /// <returns>Object of type T.</returns>
        public static T GetObjectAfterDataContractSerialization<T>(byte[] bytes)
        {
            // The stream wraps the array without copying it, and null bytes throw
            // ArgumentNullException.
            using (MemoryStream memStream = new MemoryStream(bytes))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                return (T)serializer.ReadObject(memStream);
            }
        }

        /// <summary>
        /// Builds a DataSet holding one table named ITEMS. The first non-null item picks the
        /// layout: object[] rows get one column per alias, scalars get a single column named
        /// aliases[0], and other objects get one column per public property.
        /// </summary>
        public static DataSet ToDataSet(IList list, string[] aliases, IType[] types)
        {
            ValidationHelper.ValidateNotNullObject(list, "list");
            DataSet dataSet = new DataSet();
            DataTable dataTable = new DataTable("ITEMS"); //as my needing for my code
            dataSet.Tables.Add(dataTable);

            if (list != null)
            {
                // Leading nulls are skipped when finding the type. An empty or all-null list gives
                // a table with no columns and no rows.
                object firstNonNullListItem = list.Cast<object>().Where(x => x != null).FirstOrDefault();
                //determining list item type
                if (firstNonNullListItem != null)
                {
                    Type listItemType = firstNonNullListItem.GetType();
                    if (firstNonNullListItem is Array)
                    {
                        //so, my record is a collection of object[]
                        //so I add views with names them as aliases
                        for (int i = 0; i < aliases.Length; i++)
                        {
                            dataTable.Columns.Add(aliases[i]);
                        }
                        //and add rows
                        foreach (var obj in list)
                        {
                            //add rows
                            object rec = obj;
                            DataRow row = dataTable.NewRow();
                            // Every item is cast to object[], so all items must be object[] or
                            // null, or the cast throws.
                            object[] propertyValues = (object[])rec;
                            if (propertyValues != null)
                            {
                                // Null items and rows whose length differs from aliases are still
                                // added, with every column left null.
                                if (aliases.Length == propertyValues.Length)
                                {
                                    for (int i = 0; i < aliases.Length; i++)
                                    {
                                        row[aliases[i]] = propertyValues[i] ?? DBNull.Value;
                                    }
                                }
                            }
                            dataTable.Rows.Add(row);
                        }
                    }
                    else if (listItemType.IsValueType || listItemType == typeof(string) || listItemType == typeof(DateTime)
                        )
                    { //Value-type or string
                        //so you can only have One View in such list, add it as a single column and rows
                        dataTable.Columns.Add(aliases[0]);
                        // Only aliases[0] is used, so aliases needs at least one entry. Null items
                        // become DBNull.
                        foreach (var obj in list)
                        {
                            object rec = obj;
                            DataRow row = dataTable.NewRow();
                            row[aliases[0]] = rec ?? DBNull.Value;
                            dataTable.Rows.Add(row);
                        }

                    }
                    else
                    {
                        //only one way to map directly. If objects, the first object only should be the type of entire list.
                        // Use reflection to get property names (as views) to get fields details from runtime
                        foreach (
                            PropertyInfo propInfo in
                                listItemType.GetProperties())
                        {
                            PropertyInfo p = propInfo;
                            //no more idea how to specify default value type?..so let me give a try
                            Type valueType = (Nullable.GetUnderlyingType(p.PropertyType) ??
                                              p.PropertyType);

                            // Nullable<T> is unwrapped because DataColumn cannot take a nullable
                            // type. Names are upper-cased here while rows are filled by p.Name.
                            // That works because DataTable column lookup falls back to a
                            // case-insensitive match.
                            dataTable.Columns.Add(p.Name.ToUpper(), valueType);
                        }

                        //adding rows
                        foreach (var item in list)
                        {
                            // Items are read with the first item's properties. An item of an
                            // unrelated type makes GetValue throw TargetException.
                            object rec = item;
                            DataRow row = dataTable.NewRow();
                            //again reflecting
                            foreach (
                                PropertyInfo p in
                                    listItemType.GetProperties())
                            {
                                if (rec != null)
                                {
                                    row[p.Name] = p.GetValue(rec, null) ?? DBNull.Value;
                                }
                                else
                                {
                                    // A null item still adds a row, with every column DBNull.
                                    row[p.Name] = DBNull.Value;
                                }
                            }
                            dataTable.Rows.Add(row);
                        }
                    }
                }
            }
            return dataSet;
        }
    }
}
