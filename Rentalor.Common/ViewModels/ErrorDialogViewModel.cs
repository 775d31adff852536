using System;
using Caliburn.Micro;

namespace Rentalor.Common.ViewModels
{
    /// <summary>
    /// An error shown in a dialog: a header, a text and the exception behind them.
    /// </summary>
    public class ErrorDialogViewModel : Screen
    {
        public ErrorDialogViewModel()
        {
            DisplayName = "Error";
        }

        public string MessageHeader { get; set; }

        public string MessageText { get; set; }

        public Exception Exception { get; set; }
    }
}
