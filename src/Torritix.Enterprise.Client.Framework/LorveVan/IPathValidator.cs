namespace LorveVan
{
  /// <summary>
  /// Each check comes as a pair of overloads, one taking a directory and a file name and one taking
  /// a full path. On success, canonicalFilePath holds the normalized path. Passing checkDirectory
  /// as false skips the check that the path lies inside an allowed directory.
  /// </summary>
  public interface IPathValidator
  {
    /// <summary>
    /// Constraints relative path, also checks if file exists.
    /// </summary>
    bool ValidateExistedFilePath(string directory, string fileName, out string canonicalFilePath, bool checkDirectory = true);

    /// <summary>
    /// Constraints filepath and filename are both valid, also checks if file exists.
    /// </summary>
    /// <param name="filePath">file path to validate. Is constrained</param>
    /// <param name="canonicalFilePath">same path, but normalized</param>
    /// <param name="checkDirectory">If false, don't perform the constraint check checking to see if the filePath is within a safe directory.
    /// This option is really only for internal testing and functions used for mocking.</param>
    /// <returns></returns>
    bool ValidateExistedFilePath(string filePath, out string canonicalFilePath, bool checkDirectory = true);

    /// <summary>
    /// Constraints relative path.
    /// </summary>
    bool ValidatePath(string directory, string fileName, out string canonicalFilePath, bool checkDirectory = true);

    /// <summary>
    /// Constraints filepath and filename are both valid.
    /// </summary>
    /// <param name="filePath">file path to validate. Is constrained</param>
    /// <param name="canonicalFilePath">same path, but normalized</param>
    /// <param name="checkDirectory">If false, don't perform the constraint check checking to see if the filePath is within a safe directory.
    /// This option is really only for internal testing and functions used for mocking.</param>
    /// <returns></returns>
    bool ValidatePath(string filePath, out string canonicalFilePath, bool checkDirectory = true);
  };
}
