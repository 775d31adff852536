namespace Rentalor.Common
{
    /// <summary>
    /// Gives this PC's id, the same each time.
    /// </summary>
    public interface IMachineIdGenerator
    {
        string Generate();
    }
}
