/*
 * Builds file and directory paths from Unity's persistent-data and streaming-assets roots, and
 * creates the user Data and Updates folders when they are missing. Readonly fields are computed
 * once when the class initializes, while the expression-bodied properties concatenate again on
 * each access.
 */
using System;
using UnityEngine;
using System.IO;

namespace Data
{
    public static class PathData
    {
        public static readonly string PersistentDirectory = Application.persistentDataPath;
        public static string PersistentDataDir => PersistentDirectory + "/Data";
        public static string LogfileDirectory => PersistentDirectory;

        public static string TextFieldFilename => PersistentDataDir + "/TextField.json";

        public static readonly string StreamingDirectory = Application.streamingAssetsPath;
        public static string MainBase => StreamingDirectory + "/Data/Physics_MainBase.json";
        
        /// <summary>
        /// Static initializers run in textual order, so these fields must stay below
        /// PersistentDirectory and StreamingDirectory; moved above them, they would be built from a
        /// null prefix.
        /// </summary>
        public static readonly string UserConfigFilename = PersistentDirectory + "/user.cfg";
        public static readonly string BootConfigFilename = PersistentDirectory + "/boot.cfg";

        public static readonly string Update = StreamingDirectory + "/Updates/";

        public static void CheckDirectories()
        {
            // persistent directory for user
            CheckDirectory(PersistentDataDir);
            
            // updates to download
            CheckDirectory(Update);
        }

        /// <summary>
        /// Failures are caught and logged, so CheckDirectories returns normally even when a folder
        /// could not be created.
        /// </summary>
        private static void CheckDirectory(string dir)
        {
            try
            {
                // check if directory exists, if not create it
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
            catch (Exception e)
            {
                Debug.Log("error creating directory: " + dir + " \nerror: " + e);
            }
        }

    }
}
