using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace TELRARA.Framework.Util
{
    /// <summary>
	/// Helper class containing method manipulating files and directories.
	/// </summary>
	public static class IOHelper
    {
        #region Public: Constants

        public const int DEFAULT_CHUNK_SIZE = 32 * 1024; // default chunk size is 32K by default

        #endregion Public:

        #region Public: Methods

        /// <summary>
        /// Copy data from one stream to another.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="target">Target.</param>
        /// <param name="chunkSize">Chunks in wich we do copy a file to smth.</param>
        /// <returns>Number of bytes copied.</returns>
        public static int Copy(Stream source, Stream target, int chunkSize)
		{
			ValidationHelper.ValidateNotNullObject(source, "source");
			ValidationHelper.ValidateNotNullObject(target, "target");
            // A seekable source is rewound, so the whole stream is copied whatever its current
            // position. A non-seekable source is copied from where it stands.
            if (source.CanSeek && source.Position != 0)
            {
                source.Seek(0, SeekOrigin.Begin);
            }

			// chunkSize must not be negative. With 0 nothing is copied and 0 is returned.
			byte[] buffer = new byte[chunkSize];
			int n = 0;
			int length = 0;
			while ((n = source.Read(buffer, 0, chunkSize)) > 0)
			{
				target.Write(buffer, 0, n);
				length += n;
			}

			return length;
		}

        /// <summary>
        /// Copy data from one stream to another with event handler.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="target">Target.</param>
        /// <param name="chunkSize">Chunks in wich we do copy a file to smth.</param>
        /// <param name="handler">Change progress event handler.</param>
        /// <returns>Number of bytes copied.</returns>
        public static int Copy(Stream source, Stream target, int chunkSize, EventHandler<StreamWithProgress.ProgressChangedEventArgs> handler)
        {
            ValidationHelper.ValidateNotNullObject(source, "source");
            ValidationHelper.ValidateNotNullObject(target, "target");
            // The source must be seekable, because Position, Seek and Length are used without a
            // CanSeek check.
            if (source.Position != 0)
            {
                source.Seek(0, SeekOrigin.Begin);
            }

            byte[] buffer = new byte[chunkSize];
            int n = 0;
            int length = 0;
            while ((n = source.Read(buffer, 0, chunkSize)) > 0)
            {
                target.Write(buffer, 0, n);
                length += n;
                if (handler != null)
                {
                    // Fires after every chunk with a null sender, the bytes copied so far and the
                    // total source length. A 100 KB stream whose reads fill each 32 KB chunk gives
                    // four calls, the last at 100 KB of 100 KB.
                    handler(null, new StreamWithProgress.ProgressChangedEventArgs(length, source.Length));
                }
            }

            return length;
        }

		/// <summary>
		/// Create all directories.
		/// </summary>
		/// <param name="dirInfo">Directory info instance.</param>
		public static void EnsureDirectory(DirectoryInfo dirInfo)
		{
			// Recursion reaches the root first, so ancestors are created top-down. The root has no
			// Parent, which ends the recursion.
			if (dirInfo.Parent != null)
			{
				EnsureDirectory(dirInfo.Parent);
			}

			if (!dirInfo.Exists)
			{
				dirInfo.Create();
			}
		}

		/// <summary>
		/// Create all directories.
		/// </summary>
		/// <param name="path">Directory.</param>
		public static void EnsureDirectory(string path)
		{
			EnsureDirectory(new DirectoryInfo(path));
		}

        /// <summary>
        /// Check that path is file.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <returns>Is file.</returns>
        public static bool IsFile(string path)
	    {
            try
            {
                // Uri throws on relative paths, and any exception gives false. True only means the
                // path parses as a file URI, not that the file exists.
                var uri = new Uri(path);
                return uri.IsFile;
            }

            catch
            {
            }

            return false;
	    }

        /// <summary>
        /// Copy directory
        /// </summary>
        /// <param name="source">Source directory path</param>
        /// <param name="target">Target directory path</param>
        public static void CopyDirectory(string source, string target)
        {
            ValidationHelper.ValidateNotNullString(source, "source");
            ValidationHelper.ValidateNotNullString(target, "target");

            // Create dir if not exists
            if (!Directory.Exists(target))
            {
                EnsureDirectory(target);
            }

            // Existing target files with the same name are overwritten. Files present only in the
            // target are left in place.
            CopyDirectoryInternal(new DirectoryInfo(source), new DirectoryInfo(target));
        }

        /// <summary>
        /// Copy directory internal.
        /// </summary>
        /// <param name="source">Source directory path.</param>
        /// <param name="target">Target directory path.</param>
        internal static void CopyDirectoryInternal(DirectoryInfo source, DirectoryInfo target)
        {
            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }

            // Copy each file into it’s new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory returns the existing directory if it is already there.
                var nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                CopyDirectoryInternal(diSourceSubDir, nextTargetSubDir);
            }
        }

        /// <summary>
        /// Cleans the specified directory.
        /// </summary>
        /// <param name="directory">The directory.</param>
        public static void CleanDirectory(string directory)
        {
            ValidationHelper.ValidateNotNullString(directory, "directory");

            // Empties the directory but keeps it. A missing directory is a no-op.
            CleanDirectoryInternal(new DirectoryInfo(directory));
        }

        /// <summary>
        /// Cleans the specified directory.
        /// </summary>
        /// <param name="directoryInfo">The directory info.</param>
        internal static void CleanDirectoryInternal(DirectoryInfo directoryInfo)
        {
            ValidationHelper.ValidateNotNullObject(directoryInfo, "directoryInfo");
            if (!directoryInfo.Exists)
            {
                return;
            }

            // Clears the read-only flag on this directory only, not on the files inside it.
            directoryInfo.Attributes = directoryInfo.Attributes & ~FileAttributes.ReadOnly;

            // Delete all files in dir.
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                fileInfo.Delete();
            }

            // Delete Dir
            foreach (DirectoryInfo subdirInfo in directoryInfo.GetDirectories())
            {
                // The subdirectory is emptied first because the non-recursive Delete fails on a
                // non-empty directory.
                CleanDirectoryInternal(subdirInfo);
                subdirInfo.Delete();
            }
        }

        /// <summary>
        /// Flag for of file exists.
        /// </summary>
        /// <param name="fullName">File path.</param>
        /// <returns>Is file exists.</returns>
        public static bool IsFileExists(string fullName)
        {
            return File.Exists(fullName);
        }

        /// <summary>
        /// Create file.
        /// </summary>
        /// <param name="path">Directory where file create.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="fileBody">File body.</param>
        /// <param name="force">if file exists then raplce it.</param>
        public static void CreateFile(string path, string fileName, byte[] fileBody, bool force)
        {
            // A missing directory makes this a silent no-op. An existing file is replaced only
            // when force is set.
            if (Directory.Exists(path))
            {
                string fullName = Path.Combine(path, fileName);
                if (!File.Exists(fullName) || force)
                {
                    File.WriteAllBytes(fullName, fileBody);
                }
            }
        }

        /// <summary>
        /// Create file.
        /// </summary>
        /// <param name="fullName">File path.</param>
        /// <param name="fileBody">File body.</param>
        /// <param name="force">if file exists then raplce it.</param>
        public static void CreateFile(string fullName, byte[] fileBody, bool force)
        {
            FileInfo fileInfo = new FileInfo(fullName);
            // Only force creates missing directories. Without it, a missing directory throws
            // DirectoryNotFoundException.
            if (force)
            {
                EnsureDirectory(fileInfo.Directory);
            }

            if (fileInfo.Directory.Exists)
            {
                if (!File.Exists(fullName) || force)
                {
                    File.WriteAllBytes(fullName, fileBody);
                }
            }
            else
            {
                throw new DirectoryNotFoundException();
            }

            
        }
        #endregion Public: Methods

        #region Public: ReadAllTextNoLock

        /// <summary>
        /// Reading all text from file with lock
        /// </summary>
        /// <param name="path">
        /// Path
        /// </param>
        /// <returns>
        /// File text
        /// </returns>
        public static string ReadAllTextNoLock(string path)
        {
            ValidationHelper.ValidateNotNullString(path, "path");
            // FileShare.Read lets other readers open the file meanwhile but refuses writers. The
            // open fails if another handle already has write access.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (StreamReader sr = new StreamReader(fs))
            {
                return sr.ReadToEnd();
            }
        }

        #endregion Public:

        // Number of tries when reading/writing a file
        private static int WRITE_NUMBER_OF_TRIES
        {
            get
            {
                // Read once from app settings and cached for the process lifetime, with "5" used
                // when the key is absent. The lock makes the first read happen only once across
                // threads.
                lock (numberOfTriesLock)
                {
                    if (numberOfTriesField == null)
                    {
                        numberOfTriesField = ConvertHelper.SafeStringToInt(ConfigurationManager.AppSettings["WRITE_NUMBER_OF_TRIES"] ?? "5");
                    }

                    return (int)numberOfTriesField;
                }
            }
        }

        // Time interval between tries when reading/writing a file
        private static int WRITE_TIME_INTERVAL_BETWEEN_TRIES
        {
            get
            {
                lock (timeIntervalBetweenTriesLock)
                {
                    // Uses the same caching as the tries count. The default "500" is passed to
                    // Thread.Sleep, so it is in milliseconds.
                    if (timeIntervalBetweenTriesField == null)
                    {
                        timeIntervalBetweenTriesField = ConvertHelper.SafeStringToInt(
                            ConfigurationManager.AppSettings["WRITE_TIME_INTERVAL_BETWEEN_TRIES"] ?? "500");
                    }

                    return (int)timeIntervalBetweenTriesField;
                }
            }
        }

        private static object numberOfTriesLock = new object();
        private static object timeIntervalBetweenTriesLock = new object();

        private static int? numberOfTriesField;
        private static int? timeIntervalBetweenTriesField;

        #region Public: WriteAllTextExclusively

        /// <summary> 
        /// Write all text to file.
        /// </summary>
        /// <param name="path">
        /// Path string
        /// </param>
        /// <param name="text">
        /// Text string
        /// </param>
        public static void WriteAllTextExclusively(string path, string text)
        {
            ValidationHelper.ValidateNotNullString(path, "path");

            // FileMode.Create truncates an existing file. FileShare.None keeps others out until
            // the writer is disposed, and a locked file is retried as configured.
            using (FileStream fs = OpenStream(path, FileMode.Create, FileAccess.Write, FileShare.None, WRITE_NUMBER_OF_TRIES, WRITE_TIME_INTERVAL_BETWEEN_TRIES))
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.Write(text);
            }
        }

        public static FileStream OpenStream(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare, int numberOfTries, int timeIntervalBetweenTries)
        {
            int attemptNo = 0;

            while (true)
            {
                try
                {
                    return new FileStream(path, fileMode, fileAccess, fileShare);
                }
                catch (IOException ex)
                {
                    // Only lock and sharing failures are retried. Any other IOException propagates
                    // at once.
                    if (!IsFileLocked(ex))
                    {
                        throw;
                    }

                    // The first open is not counted as a retry, so numberOfTries 5 means up to 6
                    // opens. With 500 ms that is about 2.5 s of sleeping before giving up.
                    if (++attemptNo > numberOfTries)
                    {
                        throw new InvalidOperationException("Unable to get exclusive lock for the file: " + ex.Message, ex);
                    }

                    // Blocks the calling thread between attempts.
                    Thread.Sleep(timeIntervalBetweenTries);
                }
            }
        }

        /// <summary>
        /// The mask (1 &lt;&lt; 16) - 1 = 0xFFFF keeps the low 16 bits of the HRESULT, so
        /// 0x80070020 becomes 0x20 = 32. Only 32 and 33 count as locked.
        /// </summary>
        private static bool IsFileLocked(IOException exception)
        {
            // HRESULT error codes - 0x20 and 0x21 correspondingly
            int errorCode = Marshal.GetHRForException(exception) & ((1 << 16) - 1);
            return errorCode == 32 || errorCode == 33;
        }
        #endregion Public:
    }
}
