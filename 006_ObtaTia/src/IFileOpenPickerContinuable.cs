using Windows.ApplicationModel.Activation;

namespace ObtaTia
{
    /// <summary>
    /// Implemented by the view model that receives the files picked with PickMultipleFilesAndContinue.
    /// </summary>
    interface IFileOpenPickerContinuable
    {
        void ContinueFileOpenPicker(FileOpenPickerContinuationEventArgs args);
    }
}
