/*
 * Converts a Word, Excel or PowerPoint file to XPS by driving the matching Office application over
 * COM. ConvertToXps checks that the source file exists, picks the application from the extension
 * and hands ConvertWithOffice three late-bound steps: open read-only, export to the XPS path,
 * close. ConvertWithOffice runs them in order, turns each kind of failure into its own
 * ConversionResult, and once the application has started it closes any opened document and quits
 * the application before returning.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace OfficeDocs
{
    #region OfficeToXps
    /// <summary>
    /// Has Microsoft Office convert a Word, Excel or PowerPoint file to XPS. Office is reached by
    /// ProgID and late binding, so no interop assembly is needed to build.
    /// </summary>
    public static class OfficeToXps
    {
        #region Office constants
        /// <summary>
        /// Office enumeration values are passed as plain integers, since late binding leaves the
        /// Office enum types unavailable.
        /// </summary>
        const int wdExportFormatXPS = 18;
        const int wdDoNotSaveChanges = 0;
        const int xlTypeXPS = 1;
        const int ppSaveAsXPS = 33;
        const int msoTrue = -1;
        const int msoFalse = 0;
        #endregion

        public static OfficeToXpsConversionResult ConvertToXps(string sourceFilePath, ref string xpsFilePath)
        {
            // A bad path is rejected before any Office application is launched.
            if (string.IsNullOrEmpty(sourceFilePath) || !File.Exists(sourceFilePath))
                return new OfficeToXpsConversionResult(ConversionResult.InvalidFilePath);

            // A ref parameter can't be used inside the lambdas below.
            string xpsPath = xpsFilePath;
            // Lowercasing makes the match case-insensitive, so "lesson.DOCX" gives ".docx" and
            // goes to Word, while a name with no extension gives an empty string and falls to the
            // default.
            switch (Path.GetExtension(sourceFilePath).ToLowerInvariant())
            {
                case ".doc":
                case ".docx":
                    return ConvertWithOffice("Word.Application",
                        app => app.Documents.Open(sourceFilePath, ReadOnly: true),
                        doc => doc.ExportAsFixedFormat(xpsPath, wdExportFormatXPS),
                        doc => doc.Close(wdDoNotSaveChanges));
                case ".xls":
                case ".xlsx":
                    return ConvertWithOffice("Excel.Application",
                        app => app.Workbooks.Open(sourceFilePath, ReadOnly: true),
                        book => book.ExportAsFixedFormat(xlTypeXPS, xpsPath),
                        book => book.Close(false));
                case ".ppt":
                case ".pptx":
                    return ConvertWithOffice("PowerPoint.Application",
                        app => app.Presentations.Open(sourceFilePath, ReadOnly: msoTrue, Untitled: msoFalse, WithWindow: msoFalse),
                        presentation => presentation.SaveAs(xpsPath, ppSaveAsXPS),
                        presentation => presentation.Close());
                default:
                    return new OfficeToXpsConversionResult(ConversionResult.InvalidFileExtension);
            }
        }

        /// <summary>
        /// Starts the Office application, opens the file read-only and exports it; the document
        /// is closed without saving and the application quits whatever happened.
        /// </summary>
        private static OfficeToXpsConversionResult ConvertWithOffice(string progId, Func<dynamic, dynamic> open, Action<dynamic> export, Action<dynamic> close)
        {
            dynamic app;
            try
            {
                // An unregistered ProgID makes GetTypeFromProgID return null, and CreateInstance
                // then throws; this sits outside the finally because there is nothing to quit yet.
                app = Activator.CreateInstance(Type.GetTypeFromProgID(progId));
            }
            catch (Exception)
            {
                return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToInitializeOfficeApp);
            }

            try
            {
                dynamic document = null;
                try
                {
                    try
                    {
                        document = open(app);
                    }
                    catch (COMException)
                    {
                        // Document stays null here, so the finally skips close but still quits the
                        // application.
                        return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToOpenOfficeFile);
                    }
                    try
                    {
                        export(document);
                    }
                    catch (COMException)
                    {
                        return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToExportToXps);
                    }
                    return new OfficeToXpsConversionResult(ConversionResult.OK);
                }
                finally
                {
                    if (document != null) close(document);
                    // Runs on every way out of the inner try, including the returns above; a
                    // COMException from close or Quit replaces the pending result with the one
                    // below.
                    app.Quit();
                }
            }
            catch (COMException)
            {
                return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToAccessOfficeInterop);
            }
            catch (Exception)
            {
                // Any non-COM exception from the steps, close or Quit ends up here.
                return new OfficeToXpsConversionResult(ConversionResult.UnexpectedError);
            }
        }
    }
    #endregion
}
