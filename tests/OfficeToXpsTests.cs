/*
 * Tests ConvertToXps cases that end before a document is opened, each using its own temporary
 * folder that the constructor creates and Dispose deletes with its contents.
 */
using System;
using System.IO;
using Xunit;

namespace OfficeDocs.Tests
{
    public class OfficeToXpsTests : IDisposable
    {
        /// <summary>
        /// A random name, so every test instance gets a fresh folder.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public OfficeToXpsTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Calls ConvertToXps as Button_Click does, with the XPS path beside the file.
        /// </summary>
        ConversionResult Convert(string fileName, bool create)
        {
            string filePath = Path.Combine(_folder, fileName);
            // Only existence is checked, so any text will do.
            if (create) File.WriteAllText(filePath, "content");
            string xpsFilePath = filePath + ".xps";
            return OfficeToXps.ConvertToXps(filePath, ref xpsFilePath).Result;
        }

        [Fact]
        public void PathToNoFileIsInvalidFilePath()
        {
            Assert.Equal(ConversionResult.InvalidFilePath, Convert("missing.docx", false));
        }

        [Fact]
        public void OtherExtensionIsInvalidFileExtension()
        {
            Assert.Equal(ConversionResult.InvalidFileExtension, Convert("notes.txt", true));
        }

        [Fact]
        public void WordFileWithoutOfficeCannotInitializeOfficeApp()
        {
            // An upper-case extension still reaches Word; this expects no registered Word ProgID.
            Assert.Equal(ConversionResult.ErrorUnableToInitializeOfficeApp, Convert("lesson.DOCX", true));
        }
    }
}
