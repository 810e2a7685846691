namespace ObroVik.Projects.Common
{
  
  /// <summary>
  /// Timeout action result
  /// </summary>
  internal enum TimeoutResult
  {
    Default = 0x0,
    
    Cancel = 0x1,
    
    Timeout = 0x2,
  }
}
