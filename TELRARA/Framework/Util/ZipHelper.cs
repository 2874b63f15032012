/*
 * Packs a directory tree into a ZIP archive, written either to a file or to a byte array, and
 * unpacks an archive file or byte array into an existing folder, using SharpZipLib streams.
 * Packing walks the tree with GenerateFileList, which returns full file paths plus slash-ended
 * markers for empty folders, then cuts a fixed prefix length off each path to form the entry name.
 * Unpacking reads entries in order, resolves every target through GetEntryFullPath, which rejects
 * names resolving outside the output folder, and creates folders before writing files.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace TELRARA.Framework.Util
{
    /// <summary>
    /// ZIP辅助类
    /// </summary>
    public static class ZipHelper
    {

        /// <summary>
        /// 压缩文件夹
        /// </summary>
        /// <param name="inputFolderPath">要压缩的文件夹路径</param>
        /// <param name="outputPathAndFile">压缩文件路径</param>
        /// <param name="password">压缩密码</param>
        public static void ZipFiles(string inputFolderPath, string outputPathAndFile, string password)
        {
            // By default the source folder's own name is included in the entry names.
            ZipFiles(inputFolderPath, outputPathAndFile, password, true);
        }

        /// <summary>
        /// 压缩文件夹
        /// </summary>
        /// <param name="inputFolderPath">要压缩的文件夹路径</param>
        /// <param name="outputPathAndFile">压缩文件路径</param>
        /// <param name="password">压缩密码</param>
        /// <param name="includeRoot">是否带有根目录</param>
        public static void ZipFiles(string inputFolderPath, string outputPathAndFile, string password, bool includeRoot)
        {
            // The checks run before anything is created, so a bad argument leaves no partial
            // archive behind.
            ValidationHelper.ValidateNotNullString(inputFolderPath, "inputFolderPath");

            ValidationHelper.ValidateNotNullString(outputPathAndFile, "outputPathAndFile");

            if (!Directory.Exists(inputFolderPath))
            {
                throw new ArgumentException("Input directory path must exist");
            }

            // Path.GetDirectoryName returns an empty string for a bare file name, and
            // Directory.Exists is false for that, so the output path must include a folder part.
            if (!Directory.Exists(Path.GetDirectoryName(outputPathAndFile)))
            {
                throw new ArgumentException("Output directory path must exist");
            }

            IEnumerable<string> files = GenerateFileList(inputFolderPath);

            // TrimLength is the prefix cut from each full path. For C:\data\logs with includeRoot
            // true, the parent C:\data (7 chars) plus one separator is cut, so C:\data\logs\a.txt
            // becomes logs\a.txt. With includeRoot false, 12 plus one is cut, giving a.txt. This
            // assumes one separator between the folder path and each relative name.
            int TrimLength = (includeRoot ? Directory.GetParent(inputFolderPath).ToString() : inputFolderPath).Length;
            TrimLength += 1;  //remove '\'
            byte[] buffer;

            using (ICSharpCode.SharpZipLib.Zip.ZipOutputStream OutputStream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(outputPathAndFile)))
            {

                // The archive is encrypted only for a non-empty password.
                if (!string.IsNullOrEmpty(password))
                {
                    OutputStream.Password = password;
                }

                // Level 4 is used on SharpZipLib's 0 to 9 scale.
                OutputStream.SetLevel(4); //compression level 0 - 9

                foreach (string file in files)
                {

                    //Uses overload to get a zipentry

                    ICSharpCode.SharpZipLib.Zip.ZipEntry entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(file.Remove(0, TrimLength));
                    // Every listed path, whether a file or an empty-folder marker, gets its own
                    // entry in the order GenerateFileList produced.
                    OutputStream.PutNextEntry(entry);


                    // Marker paths from GenerateFileList end with a slash. They get an entry with
                    // no data, and the entry name keeps that trailing slash.
                    if (!file.EndsWith("/"))  //if a file ends with '/' its a directory
                    {
                        using (FileStream fs = File.OpenRead(file))
                        {
                            // Each file is read into one buffer sized to its full length, so
                            // memory use grows with the largest file.
                            buffer = new byte[fs.Length];
                            fs.Read(buffer, 0, buffer.Length);
                            OutputStream.Write(buffer, 0, buffer.Length);
                        }


                    }
                }

                // Finish writes the archive's central directory, which completes the ZIP before
                // the stream is closed.
                OutputStream.Finish();
                OutputStream.Close();

            }
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="inputFolderPath">要压缩的文件夹路径</param>
        public static byte[] ZipFiles(string inputFolderPath, bool includeRoot)
        {
            // This overload takes no password and no output path; it builds the archive in memory
            // and returns its bytes.
            ValidationHelper.ValidateNotNullString(inputFolderPath, "inputFolderPath");

            if (!Directory.Exists(inputFolderPath))
            {
                throw new ArgumentException("Input directory path must exist");
            }

            IEnumerable<string> files = GenerateFileList(inputFolderPath);

            int TrimLength = (includeRoot ? Directory.GetParent(inputFolderPath).ToString() : inputFolderPath).Length;
            TrimLength += 1;  //remove '\'
            byte[] buffer;

            byte[] bytes = new byte[] { };


            using (MemoryStream stream = new MemoryStream())
            {
                using (ICSharpCode.SharpZipLib.Zip.ZipOutputStream OutputStream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(stream))
                {
                    // Zip64 is switched off, so entries use the classic ZIP headers.
                    OutputStream.UseZip64 = ICSharpCode.SharpZipLib.Zip.UseZip64.Off;

                    OutputStream.SetLevel(4); //compression level 0 - 9

                    foreach (string file in files)
                    {

                        //Uses overload to get a zipentry

                        ICSharpCode.SharpZipLib.Zip.ZipEntry entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(file.Remove(0, TrimLength - 1));
                        // Here names are cut at TrimLength - 1, so they keep the leading
                        // separator. With C:\data\logs and includeRoot false, C:\data\logs\a.txt
                        // becomes \a.txt rather than the file overload's a.txt.
                        OutputStream.PutNextEntry(entry);


                        if (!file.EndsWith("/"))  //if a file ends with '/' its a directory
                        {
                            using (FileStream fs = File.OpenRead(file))
                            {
                                buffer = new byte[fs.Length];
                                fs.Read(buffer, 0, buffer.Length);
                                OutputStream.Write(buffer, 0, buffer.Length);
                            }


                        }
                    }

                    OutputStream.Finish();
                    OutputStream.Close();

                    // MemoryStream.ToArray still returns the contents after the stream has been
                    // closed, so the bytes include the finished central directory.
                    bytes = stream.ToArray();
                }

            }

            return bytes;
        }

        /// <summary>
        /// 生成列表
        /// </summary>
        /// <param name="dir">要压缩的文件夹路径</param>
        private static IEnumerable<string> GenerateFileList(string dir)
        {
            // The walk is depth-first: a folder's own files come first, then each subfolder's list
            // in turn. All paths are full paths as Directory.GetFiles returns them.
            List<string> list = new List<string>();
            bool Empty = true;
            foreach (string file in Directory.GetFiles(dir)) // add each file in directory
            {
                string val = file;
                list.Add(val);
                Empty = false;
            }


            // A folder with neither files nor subfolders gets a marker path ending in a slash so
            // it survives in the archive. A folder with subfolders but no files gets no marker of
            // its own.
            if (Empty)
            {
                if (Directory.GetDirectories(dir).Length == 0)
                // if directory is completely empty, add it
                {
                    list.Add(dir + "/");
                }
            }

            // Recursion descends into every subfolder, in the order Directory.GetDirectories
            // returns them.
            foreach (string directory in Directory.GetDirectories(dir)) //recursive
            {
                foreach (string file in GenerateFileList(directory))
                {
                    string val = file;
                    list.Add(val);
                }
            }

            return list;
        }

        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="zipPathAndFile">压缩文件路径</param>
        /// <param name="outputFolder">解压后的文件夹路径</param>
        /// <param name="password">解压密码</param>
        /// <param name="deleteZipFile">是否删除压缩文件</param>
        public static void UnZipFiles(string zipPathAndFile, string outputFolder, string password, bool deleteZipFile)
        {
            // Arguments are validated before the archive is opened.
            ValidationHelper.ValidateNotNullString(zipPathAndFile, "inputFolderPath");

            ValidationHelper.ValidateNotNullString(outputFolder, "outputPathAndFile");

            if (!File.Exists(zipPathAndFile))
            {
                throw new ArgumentException("Zip file must exist");
            }

            if (!Directory.Exists(outputFolder))
            {
                throw new ArgumentException("Output directory path must exist");
            }

            // Entries are read one after another from the stream, so no seeking within the file is
            // needed.
            ICSharpCode.SharpZipLib.Zip.ZipInputStream inputStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(zipPathAndFile));

            // A null or empty password leaves Password unset.
            if (password != null && password != String.Empty)
            {
                inputStream.Password = password;
            }

            ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;

            string tmpEntry = String.Empty;
            while ((theEntry = inputStream.GetNextEntry()) != null)
            {
                string directoryName = outputFolder;
                // Path.GetFileName is empty for names ending in a separator, which is how
                // directory entries are recognised below.
                string fileName = Path.GetFileName(theEntry.Name);

                // CreateDirectory does nothing for an existing folder, and the folder exists after
                // the check above.
                if (directoryName != "")
                {
                    Directory.CreateDirectory(directoryName);
                }

                if (fileName != String.Empty)
                {

                    // Any entry whose name contains .ini anywhere, such as config.ini or
                    // a.ini.bak, is not extracted.
                    if (theEntry.Name.IndexOf(".ini") < 0)
                    {
                        // The target must resolve inside outputFolder. Otherwise GetEntryFullPath
                        // throws and extraction stops, leaving files already extracted in place.
                        string fullFileName = GetEntryFullPath(directoryName, theEntry.Name);
                        string fullDirPath = Path.GetDirectoryName(fullFileName);
                        // Parent folders are created here because a file entry can come before, or
                        // without, its directory entry.
                        if (!Directory.Exists(fullDirPath)) Directory.CreateDirectory(fullDirPath);


                        // File.Create replaces any existing file with the same name.
                        FileStream streamWriter = File.Create(fullFileName);

                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {

                            // Read returns data of the current entry only and 0 at its end, which
                            // ends the copy loop.
                            size = inputStream.Read(data, 0, data.Length);

                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }

                            else
                            {

                                break;
                            }
                        }

                        streamWriter.Close();

                    }
                }
                else
                {
                    // Directory entries only create their folder, but they still pass through the
                    // containment check.
                    string fullFileName = GetEntryFullPath(directoryName, theEntry.Name);
                    string fullDirPath = Path.GetDirectoryName(fullFileName);
                    if (!Directory.Exists(fullDirPath)) Directory.CreateDirectory(fullDirPath); 
                }
            }

            inputStream.Close();


            // The archive is deleted only after all entries have been processed and the input
            // stream closed.
            if (deleteZipFile)
            {
                File.Delete(zipPathAndFile);
            }


        }

        /// <summary>
        /// Extracts an archive held in memory into an existing outputFolder with the same entry
        /// rules as the file overload, but without a password and without deleting anything.
        /// </summary>
        public static void UnZipFiles(byte[] bytes, string outputFolder)
        {
            ValidationHelper.ValidateNotNullObject(bytes, "bytes");

            ValidationHelper.ValidateNotNullString(outputFolder, "outputPathAndFile");

            if (!Directory.Exists(outputFolder))
            {
                throw new ArgumentException("Output directory path must exist");
            }

            ICSharpCode.SharpZipLib.Zip.ZipInputStream inputStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(new MemoryStream(bytes));


            ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;

            string tmpEntry = String.Empty;
            while ((theEntry = inputStream.GetNextEntry()) != null)
            {
                string directoryName = outputFolder;
                string fileName = Path.GetFileName(theEntry.Name);

                if (directoryName != "")
                {
                    Directory.CreateDirectory(directoryName);
                }

                if (fileName != String.Empty)
                {

                    // The same .ini name filter applies as in the file overload.
                    if (theEntry.Name.IndexOf(".ini") < 0)
                    {
                        // Each target path is checked against outputFolder before any file is
                        // created.
                        string fullFileName = GetEntryFullPath(directoryName, theEntry.Name);
                        string fullDirPath = Path.GetDirectoryName(fullFileName);
                        if (!Directory.Exists(fullDirPath)) Directory.CreateDirectory(fullDirPath);


                        FileStream streamWriter = File.Create(fullFileName);

                        int size = 2048;

                        byte[] data = new byte[2048];
                        while (true)
                        {

                            size = inputStream.Read(data, 0, data.Length);

                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }

                            else
                            {

                                break;
                            }
                        }

                        streamWriter.Close();

                    }
                }
                else
                {
                    string fullFileName = GetEntryFullPath(directoryName, theEntry.Name);
                    string fullDirPath = Path.GetDirectoryName(fullFileName);
                    if (!Directory.Exists(fullDirPath)) Directory.CreateDirectory(fullDirPath); 
                }
            }

            inputStream.Close();
        }

        /// <summary>
        /// 获取压缩项在解压文件夹中的完整路径
        /// </summary>
        /// <param name="directoryName">解压后的文件夹路径</param>
        /// <param name="entryName">压缩项名称</param>
        private static string GetEntryFullPath(string directoryName, string entryName)
        {
            // Folder and entry name are joined, then a single space after any separator is
            // removed. For example, out\ a\ b.txt becomes out\a\b.txt.
            string fullFileName = directoryName + Path.DirectorySeparatorChar + entryName;
            fullFileName = fullFileName.Replace(Path.DirectorySeparatorChar + " ", Path.DirectorySeparatorChar.ToString());

            // basePath gets a trailing separator so that a sibling such as C:\out2 does not pass
            // the prefix test for C:\out.
            string basePath = Path.GetFullPath(directoryName);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            string targetPath = Path.GetFullPath(fullFileName);
            // The comparison ignores case, so differently cased spellings of the output folder are
            // accepted.
            if (!targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("Zip entry is outside of the output directory: " + entryName);
            }

            // The joined path is returned, not the normalized one; after the check passes, both
            // name the same location.
            return fullFileName;
        }


    }
}
