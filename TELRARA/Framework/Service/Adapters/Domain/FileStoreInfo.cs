namespace TELRARA.Framework.Service.Adapters.Domain
{
    /// <summary>
    /// Contains information about file, such as: length, creation date...
    /// </summary>
    public class FileStoreInfo
    {
        /// <summary>
        /// File length.
        /// </summary>
        public long Length { get; set; }
    }
}
