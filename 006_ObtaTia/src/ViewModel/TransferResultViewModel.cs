namespace ObtaTia.ViewModel
{
    /// <summary>
    /// The result of a finished transfer session, as TransmittedResultTable stores it.
    /// </summary>
    public class TransferResultViewModel : Utilities.Notifier
    {
        public double TransferSpeed { get; set; }
        public double TotalFileCount { get; set; }
        public double TotalFileSize { get; set; }
        public double TotalSpendTimes { get; set; }
    }
}
