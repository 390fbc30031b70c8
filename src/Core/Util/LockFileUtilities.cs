using System.IO;

namespace Intuit.Applications.TI.Core.Util
{
    public static class LockFileUtilities
    {
        /// <summary>
        /// Opens the lock file exclusively; returns null when another holder has it.
        /// </summary>
        public static FileStream ObtainFileLock(string path)
        {
            try
            {
                // FileShare.None makes any second open fail with IOException, even from this
                // process. OpenOrCreate reuses a leftover file.
                return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// Closes first: on Windows the file can't be deleted while this stream holds it.
        /// </summary>
        public static void RemoveFileLock(FileStream stream, string path)
        {
            stream.Close();
            File.Delete(path);
        }
    }
}
