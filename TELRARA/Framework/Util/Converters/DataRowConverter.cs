using System;
using System.Data;
using Newtonsoft.Json;

namespace TELRARA.Framework.Util.Converters
{
    /// <summary>
    /// Конвертер для типа DataRow
    /// </summary>
    public class DataRowConverter : JsonConverter
    {
        #region Overrides of JsonConverter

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
            // The value must be a non-null DataRow. Its table supplies the column list, so each
            // row becomes one JSON object with one property per column, in column order.
            DataRow row = value as DataRow;
            writer.WriteStartObject();
            foreach (DataColumn c in row.Table.Columns)
            {
                writer.WritePropertyName(c.ColumnName);
                // Cells go through the serializer, so its settings and registered converters still
                // apply to each cell value after NormalizeFloatingNumber.
                serializer.Serialize(writer, ConvertHelper.NormalizeFloatingNumber(row[c]));
            }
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
            // Subclasses of DataRow, such as typed dataset rows, also match.
            return typeof(DataRow).IsAssignableFrom(valueType);
        }

        #endregion
    }
}
