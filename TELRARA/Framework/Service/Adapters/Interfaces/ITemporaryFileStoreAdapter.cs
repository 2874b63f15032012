namespace TELRARA.Framework.Service.Adapters.Interfaces
{
    using System.IO;

    using TELRARA.Framework.Service.Adapters.Domain;

    /// <summary>
    /// Adapter for file storage
    /// </summary>
    public interface ITemporaryFileStoreAdapter
    {
        /// <summary>
        /// Creates the file with specified binary content.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="content">The content.</param>
        void WriteAllBytes(string fileName, byte[] content);

        /// <summary>
        /// Creates the file with specified text content.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="content">The content.</param>
        void WriteAllText(string fileName, string content);

        /// <summary>
        /// Reads all bytes from the file.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>Binary content</returns>
        byte[] ReadAllBytes(string fileName);

        /// <summary>
        /// Reads all text from the file.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>Text content</returns>
        string ReadAllText(string fileName);

        /// <summary>
        /// Creates the unique temp file name.
        /// </summary>
        /// <returns>The unique name.</returns>
        string GetTempFileName();

        /// <summary>
        /// Creates the unique temp directory name.
        /// </summary>
        /// <returns>The unique temp directory.</returns>
        string GetTempDirName();

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The path.</returns>
        string GetPath(string fileName);

        /// <summary>
        /// Creates the directory.
        /// </summary>
        /// <param name="directoryName">Name of the directory.</param>
        void CreateDirectory(string directoryName);

        /// <summary>
        /// Creates the directory in case it doesn't exist.
        /// </summary>
        /// <param name="directoryName">Name of the directory.</param>
        void EnsureDirectory(string directoryName);

        /// <summary>
        /// Determines whether the in the storage exists the file with specified name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns><c>true</c> in case the file exists; otherwise <c>false</c>.</returns>
        bool Exists(string fileName);

        /// <summary>
        /// Deletes the file with specified name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        void Delete(string fileName);

        /// <summary>
        /// Deletes the directory with specified name.
        /// </summary>
        /// <param name="directory">Name of the directory.</param>
        void DeleteDirectory(string directory);

        /// <summary>
        /// Creates the stream.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileMode">The file mode.</param>
        /// <param name="fileAccess">The file access.</param>
        /// <returns>Creates stream</returns>
        Stream CreateStream(string fileName, FileMode fileMode, FileAccess fileAccess);

        /// <summary>
        /// Writes the stream to the file store.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="stream">The stream.</param>
        void WriteStream(string fileName, Stream stream);

        /// <summary>
        /// Gets the info about the file represented by fileName.
        /// </summary>
        /// <param name="fileName">name of the file.</param>
        /// <returns>instance of FileStoreInfo.</returns>
        FileStoreInfo GetFileInfo(string fileName);

        /// <summary>
        /// Copy file from source to target.
        /// </summary>
        /// <param name="source">The source file.</param>
        /// <param name="target">The target file.</param>
        /// <param name="override">Whether an existing target file is overridden.</param>
        void Copy(string source, string target, bool @override);
    }
}
