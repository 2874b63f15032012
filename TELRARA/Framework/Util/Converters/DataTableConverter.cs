using System;
using System.Data;
using Newtonsoft.Json;

namespace TELRARA.Framework.Util.Converters
{
    /// <summary>
    /// Конвертер для типа DataTable
    /// </summary>
    public class DataTableConverter : JsonConverter
    {
        /// <summary>
        /// Записывает JSON представление объекта <see cref="T:Newtonsoft.Json.JsonConverter"/>.
        /// </summary>
        /// <param name="writer">
        /// Writer
        /// </param>
        /// <param name="value">
        /// Значение
        /// </param>
        /// <param name="serializer">
        /// Сериализатор
        /// </param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The value must be a non-null DataTable. A table "Users" with two rows gives
            // {"Users": [{...}, {...}]}; with no rows it gives {"Users": []}.
            DataTable dt = value as DataTable;
            // Rows are written through DataRowConverter directly rather than through the
            // serializer, so the row shape does not depend on registered converters.
            DataRowConverter converter = new DataRowConverter();
            writer.WriteStartObject();
            // The table name becomes the only property key, so an empty TableName produces the key
            // "".
            writer.WritePropertyName(dt.TableName);
            writer.WriteStartArray();
            foreach (var item in dt.Rows)
            {
                converter.WriteJson(writer, item, serializer);
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
        }

        /// <summary>
        /// Чтение JSON не поддерживается
        /// </summary>
        /// <param name="reader">
        /// Reader
        /// </param>
        /// <param name="objectType">
        /// Тип объекта
        /// </param>
        /// <param name="existingValue">
        /// Существующее значение
        /// </param>
        /// <param name="serializer">
        /// Сериализатор
        /// </param>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Может ли этот конвертор конвертить тип
        /// </summary>
        /// <param name="valueType">
        /// Тип
        /// </param>        
        public override bool CanConvert(Type valueType)
        {
            return typeof(DataTable).IsAssignableFrom(valueType);
        }
    }
}
