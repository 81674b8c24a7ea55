using System;
using System.IO;
using UnityEngine;

namespace Valbezo
{
    /// <summary>
    /// A data file the studio can update after release: the bundled Resources/&lt;fileName&gt;, or the newest
    /// download from baseUrl that isDownloadedOk accepted, kept under persistentDataPath. The download is
    /// looked for once (through WWW); when an accepted one arrives, reInit reloads from it.
    /// </summary>
    public class VersionedFileManager
    {
        public VersionedFileManager(Func<string, bool> isDownloadedOk, Func<bool> reInit, string baseUrl, string fileName, string applicationType)
        {
            _isDownloadedOk = isDownloadedOk;
            _reInit = reInit;
            _url = baseUrl + (applicationType.Length > 0 ? applicationType + "/" : string.Empty) + fileName + ".xml";
            _fileName = fileName;
            _localName = fileName + applicationType + ".xml";
        }

        public string GetVersionedFileContent()
        {
            if (File.Exists(_localPath))
                return File.ReadAllText(_localPath);

            TextAsset bundled = Resources.Load(_fileName) as TextAsset;
            return bundled != null ? bundled.text : null;
        }

        /// <summary>Cheap: starts the download the first time, then only looks whether it has ended.</summary>
        public void RefreshFileAndCheckForDownload()
        {
            if (_download == null)
            {
                if (!_downloadStarted)
                {
                    _downloadStarted = true;
                    _download = new WWW(_url);
                }
                return;
            }
            if (!_download.isDone)
                return;

            string downloaded = string.IsNullOrEmpty(_download.error) ? _download.text : null;
            _download = null;
            if (string.IsNullOrEmpty(downloaded) || downloaded == GetVersionedFileContent() || !_isDownloadedOk(downloaded))
                return;

            Debug.Log("[VersionedFileManager] A new " + _fileName + " has been downloaded.");
            File.WriteAllText(_localPath, downloaded);
            _reInit();
        }

        private Func<string, bool> _isDownloadedOk;
        private Func<bool> _reInit;
        private string _url;
        private string _fileName;
        private string _localName;
        private string _localPath { get { return Path.Combine(Application.persistentDataPath, _localName); } }
        private WWW _download;
        private bool _downloadStarted;
    }
}
