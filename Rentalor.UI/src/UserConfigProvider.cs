/*
 * Loads the two user options from XML once, at construction, and writes both back whenever Save is
 * called.
 */
using System;
using System.IO;
using System.Xml.Linq;
using NLog;

namespace Rentalor.UI
{
    /// <summary>
    /// Keeps the user's options as XML beside the other stores, in the user's local application
    /// data folder, Rentalor\UserConfig.xml. Both options are on until the user turns them off.
    /// </summary>
    public class UserConfigProvider : IUserConfigProvider
    {
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        public UserConfigProvider()
        {
            FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Rentalor", "UserConfig.xml");
            // Defaults are set before loading, so a missing file keeps both options on.
            ShowWelcomeScreen = true;
            SendUsageData = true;

            try
            {
                if (File.Exists(FilePath))
                {
                    var root = XDocument.Load(FilePath).Root;
                    // A missing element casts to null and falls back to true. An unparsable value
                    // throws, is logged below, and leaves the options after it at their defaults.
                    ShowWelcomeScreen = (bool?)root.Element(nameof(ShowWelcomeScreen)) ?? true;
                    SendUsageData = (bool?)root.Element(nameof(SendUsageData)) ?? true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public string FilePath { get; set; }

        public bool ShowWelcomeScreen { get; set; }

        public bool SendUsageData { get; set; }

        public void Save()
        {
            // Creates the Rentalor folder on the first save and leaves an existing folder as it
            // is; the whole file is rewritten each time.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            new XDocument(new XElement("UserConfig",
                new XElement(nameof(ShowWelcomeScreen), ShowWelcomeScreen),
                new XElement(nameof(SendUsageData), SendUsageData))).Save(FilePath);
        }
    }
}
