/*
 * Outcomes of an Office-to-XPS conversion; MainWindow displays the pages on OK and shows the name
 * of any other value in a message.
 */
namespace OfficeDocs
{
    #region ConversionResult enum
    public enum ConversionResult
    {
        OK,
        InvalidFilePath,
        InvalidFileExtension,
        UnexpectedError,
        ErrorUnableToInitializeOfficeApp,
        ErrorUnableToOpenOfficeFile,
        ErrorUnableToAccessOfficeInterop,
        ErrorUnableToExportToXps
    }
    #endregion
}
