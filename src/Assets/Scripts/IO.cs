/*
 * Reads and writes binary files under folders chosen by mode. PersistentDataPath and
 * TemporaryCachePath pick a "dev" or "app" subfolder from UserDataManager's UseDev flag. Write
 * streams a byte array to disk in chunks. WriteBinary and ReadBinary let a caller fill a
 * BinaryWriter or consume a BinaryReader through a callback, and the IBinaryIOItem overloads take
 * the path and callbacks from one object. All bool-returning methods catch exceptions and report
 * failure as false.
 */
using UnityEngine;
using System;
using System.IO;

namespace QuavoTo
{
    public class FileIOManager : SingletonMonoBehaviour<FileIOManager>
    {
        /// <summary>
        /// Largest slice handed to a single FileStream.Write call in Write (256 KiB).
        /// </summary>
        private const int maxWorkBufferSize = 262144;

        /// <summary>
        /// Packs four characters into an int, with id0 in the lowest byte and id3 in the highest;
        /// 'A','B','C','D' gives 0x44434241.
        /// </summary>
        public static int ToMagicID(char id0, char id1, char id2, char id3)
        {
            return (((((id3 << 8) + id2) << 8) + id1) << 8) + id0;
        }

        public static string PersistentDataPath
        {
            get
            {
                // Falls back to "app" while UserDataManager does not exist, so a path taken before
                // it loads can differ from later ones in dev mode.
                if (SingletonMonoBehaviour<UserDataManager>.Instance != null && SingletonMonoBehaviour<UserDataManager>.Instance.UseDev)
                {
                    return FileUtil.CombinePath(Application.persistentDataPath, "dev");
                }
                return FileUtil.CombinePath(Application.persistentDataPath, "app");
            }
        }

        public static string TemporaryCachePath
        {
            get
            {
                if (SingletonMonoBehaviour<UserDataManager>.Instance != null && SingletonMonoBehaviour<UserDataManager>.Instance.UseDev)
                {
                    return FileUtil.CombinePath(Application.temporaryCachePath, "dev");
                }
                return FileUtil.CombinePath(Application.temporaryCachePath, "app");
            }
        }

        public bool Write(string path, byte[] bytes)
        {
            try
            {
                FileUtil.CreateDirectoryIfNotExist(path);
                // FileMode.Create replaces any existing file at path.
                using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    int offset = 0;
                    while (true)
                    {
                        // Slices are at most maxWorkBufferSize, so 600000 bytes go out as 262144,
                        // 262144 and 75712. An empty array makes one zero-length write and stops,
                        // leaving an empty file.
                        int count = Math.Min(maxWorkBufferSize, bytes.Length - offset);
                        fileStream.Write(bytes, offset, count);
                        if ((offset += count) >= bytes.Length)
                        {
                            break;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ReadBinary(byte[] bytes, Action<BinaryReader> callbackRead)
        {
            try
            {
                // Any exception yields false, including one thrown by the callback or by reading
                // past the end of the bytes.
                using (MemoryStream input = new MemoryStream(bytes))
                {
                    using (BinaryReader binaryReader = new BinaryReader(input))
                    {
                        callbackRead(binaryReader);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ReadBinary(IBinaryIOItem item)
        {
            return ReadBinary(item.Path, item.Read);
        }

        public bool ReadBinary(string path, Action<BinaryReader> callbackRead)
        {
            try
            {
                // A missing file returns false without calling the callback.
                if (!Exists(path))
                {
                    return false;
                }
                byte[] bytes = FileReadAllBytes(path);
                return ReadBinary(bytes, callbackRead);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool WriteBinary(IBinaryIOItem item)
        {
            return WriteBinary(item.Path, item.Write);
        }

        public bool WriteBinary(string path, Action<BinaryWriter> callbackWrite)
        {
            try
            {
                FileUtil.CreateDirectoryIfNotExist(path);
                // The callback writes to memory first, and the file is written only after the
                // callback returns, so a throwing callback leaves any existing file unchanged.
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter writer = new BinaryWriter(memoryStream))
                    {
                        callbackWrite(writer);
                    }
                    FileWriteAllBytes(path, memoryStream.ToArray());
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void CreateDirectory(string path)
        {
            // Takes the directory part of path, so callers pass a file path; a folder path without
            // a trailing separator creates its parent instead.
            string directoryName = System.IO.Path.GetDirectoryName(path);
            if (!System.IO.Directory.Exists(directoryName))
            {
                System.IO.Directory.CreateDirectory(directoryName);
            }
        }

        public void DeleteDirectory(string path)
        {
            // Removes the folder containing path and everything in it, not just the named file.
            string directoryName = System.IO.Path.GetDirectoryName(path);
            if (System.IO.Directory.Exists(directoryName))
            {
                System.IO.Directory.Delete(directoryName, recursive: true);
            }
        }

        public bool Exists(string path)
        {
            return System.IO.File.Exists(path);
        }

        protected byte[] FileReadAllBytes(string path)
        {
            return System.IO.File.ReadAllBytes(path);
        }

        protected void FileWriteAllBytes(string path, byte[] bytes)
        {
            System.IO.File.WriteAllBytes(path, bytes);
        }

        public void Delete(string path)
        {
            System.IO.File.Delete(path);
        }
    }

    /// <summary>
    /// Declares the same file operations as abstract members under its own singleton; FileIOManager
    /// does not derive from it.
    /// </summary>
    public abstract class FileIOManagerBase : SingletonMonoBehaviour<FileIOManagerBase>
    {
        public abstract bool Write(string path, byte[] bytes);
        public abstract bool ReadBinary(string path, Action<BinaryReader> callbackRead);
        public abstract bool WriteBinary(string path, Action<BinaryWriter> callbackWrite);

        public abstract void CreateDirectory(string path);
        public abstract void DeleteDirectory(string path);
        public abstract bool Exists(string path);
        public abstract void Delete(string path);
    }
}
