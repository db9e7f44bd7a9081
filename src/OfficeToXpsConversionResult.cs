namespace OfficeDocs
{
    #region OfficeToXpsConversionResult
    /// <summary>
    /// What OfficeToXps.ConvertToXps gives back to the caller.
    /// </summary>
    public class OfficeToXpsConversionResult
    {
        public ConversionResult Result { get; private set; }

        public OfficeToXpsConversionResult(ConversionResult result)
        {
            this.Result = result;
        }
    }
    #endregion
}
