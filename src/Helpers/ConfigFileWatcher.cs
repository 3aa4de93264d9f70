/*
 * Watches one configuration file on a one-second timer and publishes whether it is missing,
 * unlocked, locked by this instance, locked by another process or inaccessible. Each tick checks
 * that the file exists, then looks for this instance's own write stream, then probes for write
 * access. A content hash taken in WatchFile is compared after ticks that saw another process's
 * lock, and FileModified is raised when the hash differs. StartEdit holds a write stream until
 * EndEdit, which other instances' probes then see as a lock.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Threading;

namespace MbusOpcServerInterface.Helpers
{
    public class ConfigFileWatcher : PropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Ticks run on the dispatcher thread that created the watcher, so ProjectFileStatus
        /// changes and FileModified are raised there. The timer starts disabled; only WatchFile
        /// enables it.
        /// </summary>
        private readonly DispatcherTimer fileWatcherTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 1), IsEnabled = false };
        private FileStream fileStream;
        /// <summary>
        /// Status from the last completed tick; it decides whether the current tick hashes the
        /// file.
        /// </summary>
        private ProjectFileStatus previousFileStatus;
        /// <summary>
        /// Baseline hash set by WatchFile and replaced on each detected change.
        /// </summary>
        private byte[] fileHash;
        private bool disposed;
        private string configFilePath;
        private ProjectFileStatus projectFileStatus;

        public ConfigFileWatcher()
        {
            fileWatcherTimer.Tick += FileWatcher_Tick;
        }

        public ConfigFileWatcher(string configFilePath) : this()
        {
            ConfigFilePath = configFilePath;
        }

        public event EventHandler FileModified;

        public string ConfigFilePath
        {
            get { return configFilePath; }
            set
            {
                if (value != configFilePath)
                {
                    configFilePath = value;
                    OnPropertyChanged("ConfigFilePath");
                }
            }
        }

        public ProjectFileStatus ProjectFileStatus
        {
            get { return projectFileStatus; }
            set
            {
                if (value != projectFileStatus)
                {
                    projectFileStatus = value;
                    OnPropertyChanged("ProjectFileStatus");
                }
            }
        }

        /// <summary>
        /// Compares full paths case-insensitively, resolving relative paths against the current
        /// directory, so "cfg.xml" matches "C:\App\CFG.XML" when the current directory is C:\App.
        /// </summary>
        public bool IsWatchingFile(string file)
        {
            if (string.IsNullOrEmpty(file) || string.IsNullOrEmpty(ConfigFilePath)) return false;
            return Path.GetFullPath(file).ToLower().Equals(Path.GetFullPath(ConfigFilePath).ToLower());
        }

        public void WatchFile(string file)
        {
            // Releases any edit stream on the previous file first. The hash is taken before the
            // timer starts, so the first tick already has a baseline; if hashing throws, the timer
            // stays disabled.
            StopWatching();

            ConfigFilePath = file;
            fileHash = GetFileHash(ConfigFilePath);
            fileWatcherTimer.IsEnabled = true;
        }

        public void StopWatching()
        {
            fileWatcherTimer.IsEnabled = false;
            CloseFileStream();
            ConfigFilePath = null;
            fileHash = null;
        }

        public void StartEdit()
        {
            if (disposed)
                throw new ObjectDisposedException("fileStream");
            // Status comes from the timer, so it can be up to a tick old; in any other status
            // nothing is opened.
            if (ProjectFileStatus != ProjectFileStatus.Unlocked) return;

            // close read access if any
            CloseFileStream();

            try
            {
                // get write access until we're done editing
                fileStream = new FileStream(ConfigFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                // FileShare.Read lets others read and hash the file, but their write probes fail,
                // so they report LockedByOther.
                ProjectFileStatus = ProjectFileStatus.LockedByMe;
            }
            catch (IOException ioe)
            {
                // Failures with this HResult are ignored without a message; the status stays
                // Unlocked.
                if (ioe.HResult != -2147024864)
                    MessageBox.Show(ioe.ToString(), "OpenFileForEdit");
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString(), "OpenFileForEdit");
            }
        }

        /// <summary>
        /// The status stays LockedByMe until the next tick re-probes the file.
        /// </summary>
        public void EndEdit()
        {
            CloseFileStream();
        }

        /// <summary>
        /// Null unless an edit is open; the watcher keeps ownership and disposes the stream in
        /// EndEdit, StopWatching and Dispose.
        /// </summary>
        public FileStream GetFileStream()
        {
            return fileStream;
        }

        private void FileWatcher_Tick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(ConfigFilePath))
                CheckFileStatus();
        }
        private byte[] GetFileHash(string fileName)
        {
            // Uses the platform's default algorithm; only equality of the results matters.
            var hashAlgorithm = HashAlgorithm.Create();
            // FileShare.ReadWrite allows hashing while another holder writes, provided that holder
            // shares read access.
            using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return hashAlgorithm.ComputeHash(fileStream);
            }
        }

        private void CloseFileStream()
        {
            fileStream?.Dispose();
            fileStream = null;
        }

        private void CheckFileStatus()
        {
            if (!File.Exists(ConfigFilePath))
            {
                ProjectFileStatus = ProjectFileStatus.Unexisting;
                return;
            }

            // Checked before probing, because this instance's own write stream would make the
            // probe fail and be misreported as another process's lock.
            if (!disposed && fileStream != null && fileStream.CanWrite)
            {
                ProjectFileStatus = ProjectFileStatus.LockedByMe;
                return;
            }

            ProjectFileStatus = GetFileStatus();

            // Check if the file has changed if it is used by someone else, by comparing hash value
            // The new hash becomes the stored one, so each change is reported once. A file held
            // exclusively can't be hashed; the next tick tries again.
            if (previousFileStatus == ProjectFileStatus.LockedByOther)
            {
                try
                {
                    var newfileHash = GetFileHash(ConfigFilePath);
                    if (!fileHash.SequenceEqual(newfileHash))
                    {
                        fileHash = newfileHash;
                        OnFileModified();
                    }
                }
                catch (IOException)
                {
                    return;
                }
            }
            // Skipped when hashing throws, so the next tick still sees LockedByOther and hashes
            // again.
            previousFileStatus = ProjectFileStatus;
        }

        private ProjectFileStatus GetFileStatus()
        {
            FileStream readstream = null;
            try
            {
                // Append with write-only access tests whether a writer could open the file,
                // without truncating it.
                readstream = new FileStream(ConfigFilePath, FileMode.Append, FileAccess.Write);
            }
            catch (IOException)
            {
                // A sharing conflict means another holder; any other exception, such as a denied
                // permission, maps to Unauthorized.
                return ProjectFileStatus.LockedByOther;
            }
            catch
            {
                return ProjectFileStatus.Unauthorized;
            }
            finally
            {
                readstream?.Dispose();
                readstream = null;
            }
            
            return ProjectFileStatus.Unlocked;
        }

        private void OnFileModified()
        {
            FileModified?.Invoke(this, new EventArgs());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                fileWatcherTimer.IsEnabled = false;
                fileWatcherTimer.Tick -= FileWatcher_Tick;
                // The stream is not set to null; the disposed flag is what stops CheckFileStatus
                // and StartEdit from using it.
                if (fileStream != null)
                    fileStream.Dispose();
            }

            disposed = true;
        }
    }
}
