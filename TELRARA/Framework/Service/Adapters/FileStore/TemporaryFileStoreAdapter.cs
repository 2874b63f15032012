using System;
using System.IO;
using Braverex.Localization.Common;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using Common.Logging;

namespace TELRARA.Framework.Service.Adapters.FileStore
{
	/// <summary>
	/// Provides temporary file storage.
	/// </summary>
	public class TemporaryFileStoreAdapter : ITemporaryFileStoreAdapter
	{
		/// <summary>
		/// The logging instance.
		/// </summary>
		private static readonly ILog logger = LogManager.GetLogger(typeof(TemporaryFileStoreAdapter));

		/// <summary>
		/// The default data transfer size in bytes.
		/// </summary>
		internal const int DEFAULT_CHUNK_SIZE = 65536;

		/// <summary>
		/// Gets or sets the base directory.
		/// </summary>
		/// <value>The base directory.</value>
		protected string BaseDirectory { get; set; }

		/// <summary>
		/// Gets or sets the SID.
		/// </summary>
		/// <value>The SID.</value>
		protected string Sid { get; set; }

		/// <summary>
		/// Gets the size of the chunk in which the content will be copied over HTTP.
		/// </summary>
		/// <value>The size of the chunk.</value>
		protected int ChunkSize
		{
			// Always 65536 bytes, which is 64 KiB per copy step in WriteStream.
			get { return DEFAULT_CHUNK_SIZE; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TemporaryFileStoreAdapter"/> class.
		/// </summary>
		/// <param name="baseDir">The base dir.</param>
		public TemporaryFileStoreAdapter(string baseDir) : this(baseDir, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="TemporaryFileStoreAdapter"/> class.
		/// </summary>
		/// <param name="baseDir">The base dir.</param>
		/// <param name="sid">The sid.</param>
		public TemporaryFileStoreAdapter(string baseDir, string sid)
		{
      // The base directory is required; the sid may be null.
      ValidationHelper.ValidateNotNullString(baseDir, "baseDir");

			BaseDirectory = baseDir;
			// A null sid becomes empty because Path.Combine throws on null. Combining with an
			// empty sid yields the base directory itself.
			Sid = sid ?? "";

			string targetDirectory = Path.Combine(BaseDirectory, Sid);

			LogHelper.Debug(logger, String.Format(LocManager.LogsDebug.D2200015, targetDirectory));

      // The sid directory is created up front so that later relative writes do not fail on a
      // missing folder.
      IOHelper.EnsureDirectory(new DirectoryInfo(targetDirectory));
		}

		#region " ITemporaryFileStoreAdapter Members "
		/// <summary>
		/// Changes the base dir path.
		/// </summary>
		/// <param name="baseDir">The base dir.</param>
		public void ChangeBaseDir(string baseDir)
		{
			// The sid is reset here, so every later relative path resolves directly under the new
			// base, not under the sid given to the constructor.
			BaseDirectory = baseDir;
			Sid = "";
      IOHelper.EnsureDirectory(new DirectoryInfo(Path.Combine(BaseDirectory, Sid)));
		}

		/// <summary>
		/// Writes all the bytes to the specified file.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="content">The content.</param>
		public void WriteAllBytes(string fileName, byte[] content)
		{
      ValidationHelper.ValidateNotNullString(fileName, "fileName");
      ValidationHelper.ValidateNotNullObject(content, "content");

			// An existing file is overwritten.
			File.WriteAllBytes(GetPath(fileName), content);
		}

		/// <summary>
		/// Writes all the text to the specified file.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="content">The content.</param>
		public void WriteAllText(string fileName, string content)
		{
      ValidationHelper.ValidateNotNullString(fileName, "fileName");

			// Encoding.UTF8 writes a byte order mark at the start of the file.
			File.WriteAllText(GetPath(fileName), content, System.Text.Encoding.UTF8);
		}

		/// <summary>
		/// Reads all the bytes from the specified file.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <returns></returns>
		public byte[] ReadAllBytes(string fileName)
		{
      ValidationHelper.ValidateNotNullString(fileName, "fileName");

			return File.ReadAllBytes(GetPath(fileName));
		}

		/// <summary>
		/// Reads all the text from the specified file.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <returns></returns>
		public string ReadAllText(string fileName)
		{
      ValidationHelper.ValidateNotNullString(fileName, "fileName");

			// FileShare.Read lets other readers open the file but blocks writers while it is being
			// read.
			using (FileStream fs = new FileStream(GetPath(fileName), FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// Byte order mark detection is on, so a BOM for another encoding takes precedence
				// over UTF-8.
				using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.UTF8))
				{
					return sr.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Gets a GUID based temporary file name.
		/// </summary>
		/// <returns></returns>
		public string GetTempFileName()
		{
			// Dropping the four hyphens from the 36-character GUID text leaves 32 hex characters.
			return Guid.NewGuid().ToString().Replace("-", "");
		}

		/// <summary>
		/// Gets a GUID based temporary directory name.
		/// </summary>
		/// <returns></returns>
		public string GetTempDirName()
		{
      return Guid.NewGuid().ToString().Replace("-", "");
		}

		/// <summary>
		/// Gets a GUID based temporary file.
		/// </summary>
		/// <returns></returns>
		public string GetTempFile()
		{
			// Only the path is built; no file is created.
			return GetPath(GetTempFileName());
		}

		/// <summary>
		/// Gets the path where a given relative path would be saved.
		/// </summary>
		/// <param name="relativePath">The relative path.</param>
		/// <returns></returns>
		public string GetPath(string relativePath)
		{
			// An absolute path that parses as a file URI is returned unchanged and ignores the
			// base and sid. Anything else, including input that makes the Uri constructor throw,
			// is joined under BaseDirectory/Sid with '/' turned into the platform separator. On
			// Windows "a/b.txt" becomes base\sid\a\b.txt.
			try
			{
				Uri uri = new Uri(relativePath);
				if (uri.IsFile)
				{
					return relativePath;
				}
			}
			catch
			{
				// Ignore and use it as file name instead.
			}

			// Use the sid as the initial directory.
			return Path.Combine(Path.Combine(BaseDirectory, Sid), relativePath).Replace("/", Path.DirectorySeparatorChar.ToString());
		}

		/// <summary>
		/// Creates the directory.
		/// </summary>
		/// <param name="directoryName">Name of the directory.</param>
		public void CreateDirectory(string directoryName)
		{
      ValidationHelper.ValidateNotNullString(directoryName, "directoryName");
			Directory.CreateDirectory(GetPath(directoryName));
		}

		/// <summary>
		/// Ensures the directory.
		/// </summary>
		/// <param name="directoryName">Name of the directory.</param>
		public void EnsureDirectory(string directoryName)
		{
			EnsureDirectory(directoryName, true);
		}

		/// <summary>
		/// Ensures the directory.
		/// </summary>
		/// <param name="path">The directory path.</param>
		/// <param name="isRelative">Specifies whether the <paramref name="path">directory path</paramref> is relative to the temporary file storage root.</param>
		public void EnsureDirectory(string path, bool isRelative)
		{
      ValidationHelper.ValidateNotNullString(path, "path");

			// When isRelative is false the path is used exactly as given.
			string directoryName = isRelative ? GetPath(path) : path;

      IOHelper.EnsureDirectory(directoryName);
		}

		/// <summary>
		/// Normalizes the name of the specified file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <returns></returns>
		public static string NormalizeFileName(string fileName)
		{
			// Null or empty input is returned unchanged.
			if (string.IsNullOrEmpty(fileName) == false)
			{
				char[] array = Path.GetInvalidFileNameChars();
				if (array != null)
				{
					foreach (char ch in array)
					{
						// Path separators are also invalid file name characters, so "a/b" becomes
						// "a_b". The full set depends on the platform.
						fileName = fileName.Replace(ch, '_');
					}
				}
			}

			return fileName;
		}

		/// <summary>
		/// Normalizes the name of the specified directory.
		/// </summary>
		/// <param name="dirName">Name of the directory.</param>
		/// <returns></returns>
		public static string NormalizeDirectoryName(string dirName)
		{
			if (string.IsNullOrEmpty(dirName) == false)
			{
				// Invalid path characters do not include separators, so "a/b" is kept as is.
				char[] array = Path.GetInvalidPathChars();
				if (array != null)
				{
					foreach (char ch in array)
					{
						dirName = dirName.Replace(ch, '_');
					}
				}
			}

			return dirName;
		}

		/// <summary>
		/// Determines whether the file exists.
		/// </summary>
		/// <param name="fileName">The relative or full path of the file to locate.</param>
		/// <returns>
		/// 	<c>true</c> if the file exists; otherwise, <c>false</c>.
		/// </returns>
		public bool Exists(string fileName)
		{
      ValidationHelper.ValidateNotNullString(fileName, "fileName");
      return File.Exists(GetPath(fileName));
		}

		/// <summary>
		/// Deletes the specified file.
		/// </summary>
		/// <param name="fileName">The relative or full path of the file to locate.</param>
		public void Delete(string fileName)
		{
      ValidationHelper.ValidateNotNullString(fileName, "fileName");

			try
			{
				File.Delete(GetPath(fileName));
			}
			catch (Exception)
			{
			}
		}

    /// <summary>
    /// Deletes the specified directory.
    /// </summary>
    /// <param name="directory">directory to be deleted(the directory has to be empty).</param>
    public void DeleteDirectory(string directory)
    {
      ValidationHelper.ValidateNotNullString(directory, "directory");
      // Directory.Delete without the recursive flag throws if the directory still has contents.
      Directory.Delete(GetPath(directory));
    }

    /// <summary>
    /// Deletes recursively the specified directory.
    /// </summary>
    /// <param name="directory">directory to be deleted.</param>
    public void DeleteDirectoryRecursive(string directory)
    {
      ValidationHelper.ValidateNotNullString(directory, "directory");
      // All files and subdirectories are removed with it.
      Directory.Delete(GetPath(directory), true);
    }

		/// <summary>
		/// Determines whether the directory exists.
		/// </summary>
		/// <param name="directoryName">The relative or full path of the directory to locate.</param>
		/// <returns>
		/// 	<c>true</c> if the directory exists; otherwise, <c>false</c>.
		/// </returns>
		public bool DirectoryExists(string directoryName)
		{
      ValidationHelper.ValidateNotNullString(directoryName, "directoryName");
			return Directory.Exists(GetPath(directoryName));
		}

		/// <summary>
		/// Creates a stream using a file name and a file mode.
		/// </summary>
		/// <param name="fileName">The relative or full path of the file to locate.</param>
		/// <param name="fileMode">Specifies how the operating system should open a file.</param>
		/// <param name="fileAccess">Specifies the type of access to have to the file. A value of type <see cref="T:System.IO.FileAccess"/>.</param>
		/// <returns></returns>
		public Stream CreateStream(string fileName, FileMode fileMode, FileAccess fileAccess)
		{
			// The caller owns the returned stream and must dispose it.
			return new FileStream(GetPath(fileName), fileMode, fileAccess);
		}

		/// <summary>
		/// Saves the specified stream to file.
		/// </summary>
		/// <param name="fileName">The relative or full path of the file to locate.</param>
		/// <param name="stream">The stream to save.</param>
		public void WriteStream(string fileName, Stream stream)
		{
      ValidationHelper.ValidateNotNullString(fileName, "fileName");
      ValidationHelper.ValidateNotNullObject(stream, "stream");

			// FileMode.Create truncates an existing file before the copy.
			using (FileStream fileStream = new FileStream(GetPath(fileName), FileMode.Create, FileAccess.Write))
			{
        IOHelper.Copy(stream, fileStream, this.ChunkSize);
			}
		}

		/// <summary>
		/// Gets information about the file given its name.
		/// </summary>
		/// <param name="fileName">The relative or full path of the file to locate.</param>
		/// <returns></returns>
		public Domain.FileStoreInfo GetFileInfo(string fileName)
		{
      ValidationHelper.ValidateNotNullString(fileName, "fileName");

			// Reading Length throws FileNotFoundException when the file does not exist.
			FileInfo info = new FileInfo(GetPath(fileName));

			Domain.FileStoreInfo fileInfo = new Domain.FileStoreInfo();
			// Length is the only field that gets filled in.
			fileInfo.Length = info.Length;

			return fileInfo;
		}

		/// <summary>
		/// Copies a specific file from the source to the target.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="target">The target.</param>
		/// <param name="override">if set to <c>true</c> then override.</param>
		public void Copy(string source, string target, bool @override)
		{
      ValidationHelper.ValidateNotNullString(source, "source");
      ValidationHelper.ValidateNotNullString(target, "target");

			try
			{
				File.Copy(GetPath(source), GetPath(target), @override);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Copies the content of the directory.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="target">The target.</param>
		public void CopyDirectory(string source, string target)
		{
      ValidationHelper.ValidateNotNullString(source, "source");
      ValidationHelper.ValidateNotNullString(target, "target");

			if (!DirectoryExists(target))
			{
				EnsureDirectory(target);
			}

			// Both paths go through GetPath, so relative names resolve under the sid directory.
			CopyDirectoryInternal(new DirectoryInfo(GetPath(source)), new DirectoryInfo(GetPath(target)));
		}
		#endregion

      #region Private stuff
      /// <summary>
      /// Copies recursively. Target files with the same name are overwritten, and files that exist
      /// only in the target are left in place.
      /// </summary>
      internal static void CopyDirectoryInternal(DirectoryInfo source, DirectoryInfo target)
      {
        if (!Directory.Exists(target.FullName))
        {
          Directory.CreateDirectory(target.FullName);
        }

        foreach (FileInfo fi in source.GetFiles())
        {
          fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
        }

        foreach (DirectoryInfo subdir in source.GetDirectories())
        {
          // CreateSubdirectory succeeds when the subdirectory already exists, so merging into an
          // existing tree works.
          DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(subdir.Name);
          CopyDirectoryInternal(subdir, nextTargetSubDir);
        }
      }

      #endregion    
	}
}
