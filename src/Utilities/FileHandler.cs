/*
 * Static helpers wrap System.IO file reads, writes and deletes, plus two Code Access Security
 * permission checks. The read and delete methods first test File.Exists. When the file is absent
 * they run the optional onFileNotFound callback and return instead of throwing, and the read
 * methods set their out value to null.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Permissions;
using UnityEngine;

namespace Utilities
{
    public static class FileHandler
    {
        public static void ReadTextFile(string path, out string response, System.Action onFileNotFound = null)
        {
            if (!File.Exists(path)) {
                onFileNotFound?.Invoke();
                response = null;
                return;
            }

            // The file is opened for reading only.
            var fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            var reader = new StreamReader(fs);

            response = reader.ReadToEnd();

            fs.Close();
        }

        public static void WriteTextFile(string path, string data)
        {
            // File.CreateText creates the file or overwrites an existing one, and the using block
            // flushes and closes the writer.
            using (var sw = File.CreateText(path))
                sw.Write(data);
        }

        public static void ReadBytesFile(string path, out byte[] response, System.Action onFileNotFound = null)
        {
            if (!File.Exists(path)) {
                onFileNotFound?.Invoke();
                response = null;
                return;
            }

            response = File.ReadAllBytes(path);
        }

        public static void WriteBytesFile(string path, byte[] data)
        {
            // WriteAllBytes likewise replaces any existing file at the path.
            File.WriteAllBytes(path, data);
        }

        public static void DeleteFile(string path, System.Action onFileNotFound = null)
        {
            if (!File.Exists(path)) {
                onFileNotFound?.Invoke();
                return;
            }

            File.Delete(path);
        }

        /// <summary>
        /// Demand throws SecurityException when read permission is not granted; that exception
        /// becomes false, while any other exception propagates.
        /// </summary>
        public static bool CheckReadPermissions (string path) 
        {
            var fileIOPermission =
            new FileIOPermission(FileIOPermissionAccess.Read, path);

            try
            {
                fileIOPermission.Demand();
                return true;
            }
            catch (SecurityException)
            {
                return false;
            }
        }

        /// <summary>
        /// Works like CheckReadPermissions but demands read and write together, so both must be
        /// granted to return true.
        /// </summary>
        public static bool CheckReadWritePermissions (string path) 
        {
            var fileIOPermission =
            new FileIOPermission(FileIOPermissionAccess.Write | FileIOPermissionAccess.Read, path);

            try
            {
                fileIOPermission.Demand();
                return true;
            }
            catch (SecurityException)
            {
                return false;
            }
        }
    }
}
