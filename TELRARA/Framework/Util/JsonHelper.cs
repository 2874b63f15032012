using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.IO;

namespace TELRARA.Framework.Util
{
    /// <summary>
    /// Завернутые константы для Json
    /// </summary>
    public static class JsonHelper
    {
        #region Consts

        public const string SysEmptyArray = "SYS_EMPTY_ARRAY";

        public const string ReturnValue = "RETVAL";

        public const string ITEMS = "ITEMS";

        public const string DATA = "DATA";

        public const string TOTALCOUNT = "TotalCount";

        public const string ID = "ID";

        #endregion

        /// <summary>
        /// Сериализация объекта
        /// </summary>
        /// <param name="value">
        /// Объект для сериализации
        /// </param>
        /// <param name="typeNameHandling">Включить ли в сериализованный код информацию об имени типа</param>
        /// <returns>
        /// Строка сериализации
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static string Serialize(object value, TypeNameHandling typeNameHandling)
        {
            // A null value is rejected before any serializer is built.
            ValidationHelper.ValidateNotNullObject(value, "value");
            // A new serializer is built per call, so settings never carry over between calls.
            // Deserialize<T> registers the same three Util.Converters and the date converter; keep
            // both lists in step, or round trips of DataRow, DataTable, DataSet or dates break.
            var serializer = new JsonSerializer();
            serializer.TypeNameHandling = typeNameHandling;
            serializer.Converters.Add(new Util.Converters.DataRowConverter());
            serializer.Converters.Add(new Util.Converters.DataTableConverter());
            serializer.Converters.Add(new Util.Converters.DataSetConverter());
            // JavaScriptDateTimeConverter writes dates as new Date(milliseconds since the Unix
            // epoch). That is a JavaScript constructor, not strict JSON, so strict parsers such as
            // JSON.parse reject it.
            serializer.Converters.Add(
                new JavaScriptDateTimeConverter());
            using (StringWriter sw = new StringWriter())
            {
                serializer.Serialize(sw, value);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Сериализация объекта
        /// </summary>
        /// <param name="value">
        /// Объект для сериализации
        /// </param>
        /// <returns>
        /// Строка сериализации
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static string Serialize(object value)
        {
            // TypeNameHandling.None writes no $type properties, so the output reads back with
            // Deserialize<T>.
            return Serialize(value, TypeNameHandling.None);
        }

        /// <summary>
        /// Convert object to json strirng
        /// </summary>
        /// <param name="o">
        /// Object to get json string
        /// </param>
        /// <returns>
        /// Json string
        /// </returns>
        public static string ConvertObjectToJsonString(object o)
        {
            ValidationHelper.ValidateNotNullObject(o, "obj");
            return SerializeToJson(o);
        }

        /// <summary>
        /// Convert object to json strirng
        /// </summary>
        /// <param name="o">
        /// Object to get json string
        /// </param>
        /// <param name="typeNameHandling">Включить ли в сериализованный код информацию об имени типа</param>
        /// <returns>
        /// Json string
        /// </returns>
        public static string SerializeToJson(object o, TypeNameHandling typeNameHandling)
        {
            ValidationHelper.ValidateNotNullObject(o, "obj");
            string res = Serialize(o, typeNameHandling);
            return res;
        }

        /// <summary>
        /// Сериализация объекта в JSON строку (используется в AJAX запросах)
        /// </summary>
        /// <param name="o">
        /// Объект сериализации
        /// </param>
        /// <returns>
        /// Строка в формате JSON
        /// </returns>
        public static string SerializeToJson(object o)
        {
            return SerializeToJson(o, TypeNameHandling.None);
        }

        /// <summary>
        /// Сериализация объекта в JSON строку с указанием имен типов (используется в AJAX запросах)
        /// </summary>
        /// <param name="o">
        /// Объект сериализации
        /// </param>
        /// <returns>
        /// Строка в формате JSON
        /// </returns>
        public static string SerializeToJsonWithTypeNames(object o)
        {
            // TypeNameHandling.Objects adds a "$type" property naming the .NET type to each
            // object, and DeserializeWithTypeNames reads it back.
            return SerializeToJson(o, TypeNameHandling.Objects);
        }

        /// <summary>
        /// Десериализация строки в объект
        /// </summary>
        /// <param name="s">
        /// Строка для сериализации
        /// </param>
        /// <returns>
        /// Объект десериализации
        /// </returns>
        public static T Deserialize<T>(string s)
        {
            ValidationHelper.ValidateNotNullString(s, "obj");
            JsonSerializer serializer = new JsonSerializer();
            serializer.TypeNameHandling = TypeNameHandling.None;
            serializer.Converters.Add(new Util.Converters.DataRowConverter());
            serializer.Converters.Add(new Util.Converters.DataTableConverter());
            serializer.Converters.Add(new Util.Converters.DataSetConverter());
            serializer.Converters.Add(
                new JavaScriptDateTimeConverter());
            using (StringReader sr = new StringReader(s))
            {
                // For a value-type T, the JSON literal null yields a null object, and the cast
                // throws NullReferenceException.
                object res = serializer.Deserialize(sr, typeof(T));
                return (T)res;
            }
        }

        /// <summary>
        /// Десериализация строки в объект
        /// </summary>
        /// <param name="s">
        /// Строка для сериализации
        /// </param>
        /// <returns>
        /// Объект десериализации
        /// </returns>
        public static T DeserializeWithTypeNames<T>(string s)
        {
            ValidationHelper.ValidateNotNullString(s, "obj");
            // Only the date converter is registered here. DataRow, DataTable and DataSet therefore
            // go through Json.NET's own handling rather than the Util.Converters used by
            // Serialize.
            return JsonConvert.DeserializeObject<T>(s,
            new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                Converters = { new JavaScriptDateTimeConverter() },
            }
            );
        }

        /// <summary>
        /// Десериалозация в анонимный тип.
        /// 
        /// Пример:
        /// var definition = new { Name = "" }; 
        /// string json1 = @"{'Name':'James'}"; 
        /// var customer1 = JsonConvert.DeserializeAnonymousType(json1, definition);
        /// </summary>
        /// <typeparam name="T">
        /// Тип анонимного объекта
        /// </typeparam>
        /// <param name="s">
        /// JSON строка
        /// </param>
        /// <param name="anonymousTypeObject">
        /// Анонимный объект
        /// </param>
        /// <returns>
        /// Объект заполенный данными из JSON строки
        /// </returns>
        public static T DeserializeAnonymousType<T>(string s, T anonymousTypeObject)
        {
            ValidationHelper.ValidateNotNullString(s, "obj");
            // anonymousTypeObject supplies only its type; its values are ignored.
            return JsonConvert.DeserializeAnonymousType<T>(s, anonymousTypeObject);
        }
    }
}
