/*
 * Fetches an XML update manifest, deserializes it into UpdateInfo and compares its version with
 * the one the service was built with. CheckForUpdate is the only step that changes state. On
 * success it stores the manifest's version, description and URL, sets UpdateAvailable, raises
 * VersionUpdated and returns the flag. On any failure it logs and throws
 * UpdateNotAvailableException, and earlier values stay as they were. Until the first successful
 * check, UpdateVersion equals CurrentVersion and UpdateAvailable is false.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using Client.GUI.Base.Properties;
using NLog;
using TradePlugin.Shared.Public.Dtos;

namespace Client.GUI.Base.Communication
{
    public interface IUpdateService
    {
        /// <summary>
        /// Set once the user has asked for the update.
        /// </summary>
        bool UpdateRequested { get; set; }

        bool UpdateAvailable { get; }

        Version UpdateVersion { get; }

        Version CurrentVersion { get; }

        string UpdateDescription { get; }

        string UpdateURL { get; }

        /// <summary>
        /// Reads the manifest and tells whether it offers a newer version.
        /// </summary>
        /// <exception cref="UpdateNotAvailableException">The manifest could not be read.</exception>
        bool CheckForUpdate();

        event Action<Version> VersionUpdated;
    }

    public class UpdateNotAvailableException : Exception
    {
        public UpdateNotAvailableException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Checks an update manifest (an UpdateInfo in XML) at an http or file address; a relative
    /// path is taken from the application's folder.
    /// </summary>
    public class UpdateService : IUpdateService
    {
        private static readonly Logger Logger = LogManager.GetLogger(nameof(UpdateService));

        private readonly string _manifestAddress;

        public UpdateService(string manifestAddress, Version currentVersion)
        {
            _manifestAddress = manifestAddress;
            CurrentVersion = currentVersion;
            // Starting at the current version means UpdateVersion is never null before a check and
            // shows no gap against CurrentVersion.
            UpdateVersion = currentVersion;
        }

        /// <summary>
        /// The empty handler lets CheckForUpdate raise the event without a null check when nobody
        /// has subscribed.
        /// </summary>
        public event Action<Version> VersionUpdated = v => { };

        public bool UpdateRequested { get; set; }

        public bool UpdateAvailable { get; private set; }

        public Version UpdateVersion { get; private set; }

        public Version CurrentVersion { get; }

        public string UpdateDescription { get; private set; }

        public string UpdateURL { get; private set; }

        public bool CheckForUpdate()
        {
            UpdateInfo info;
            Version version;
            try
            {
                var request = WebRequest.Create(GetManifestUri());
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    info = (UpdateInfo)new XmlSerializer(typeof(UpdateInfo)).Deserialize(stream);
                }

                // A missing or malformed version string, such as null or "abc", throws here and
                // falls into the catch below like a network or XML error.
                version = new Version(info.Version);
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Unable to read the update manifest " + _manifestAddress);
                throw new UpdateNotAvailableException(Translations.UpdateNotAvailable, e);
            }

            // State is assigned only after the fetch and the parse both succeeded, so a failed
            // check leaves the previous result in place.
            UpdateVersion = version;
            UpdateDescription = info.Description;
            UpdateURL = info.Url;
            UpdateAvailable = version > CurrentVersion;
            Logger.Info("Update manifest: version {0}, current {1}", version, CurrentVersion);
            VersionUpdated(version);
            return UpdateAvailable;
        }

        private Uri GetManifestUri()
        {
            Uri uri;
            // An absolute address, such as an http address or a file URI, is used as is. Anything
            // else, for example "update.xml", is joined to the base directory and becomes a file
            // URI.
            return Uri.TryCreate(_manifestAddress, UriKind.Absolute, out uri)
                ? uri
                : new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _manifestAddress));
        }
    }
}
