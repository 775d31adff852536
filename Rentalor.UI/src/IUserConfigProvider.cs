namespace Rentalor.UI
{
    /// <summary>
    /// The user's options, kept until Save is called.
    /// </summary>
    public interface IUserConfigProvider
    {
        bool ShowWelcomeScreen { get; set; }

        bool SendUsageData { get; set; }

        void Save();
    }
}
