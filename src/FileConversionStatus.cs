/// <summary>
/// Result of a file conversion, with Success as 0 and Error as 1.
/// </summary>
public enum FileConversionStatus
{ Success, Error }
