namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// The terminal key button/
  /// </summary>
  public enum TerminalButton { 
    /// <summary> The 0 numerical key button. </summary>
    Num_0,
    
    /// <summary> The 1 numerical key button. </summary>
    Num_1,
    
    /// <summary> The 2 numerical key button </summary>
    Num_2,
    
    /// <summary> The 3 numerical key button. </summary>
    Num_3,
    
    /// <summary> The 4 numerical key button. </summary>
    Num_4,
    
    /// <summary> The 5 numerical key button. </summary>
    Num_5,
    
    /// <summary> The 6 numerical key button. </summary>
    Num_6,
    
    /// <summary> The 7 numerical key button. </summary>
    Num_7,
    
    /// <summary> The 8 numerical key button. </summary>
    Num_8,
    
    /// <summary> The 9 numerical key button. </summary>
    Num_9,
    
    /// <summary> The comma key button. </summary>
    Comma,
    
    /// <summary> The fn 1 key button. </summary>
    Fn1,
    
    /// <summary> The fn2 key button. </summary>
    Fn2,
    
    /// <summary> The fn3 key button. </summary>
    Fn3,
    
    /// <summary> The cancel key button. </summary>
    Cancel,
    
    /// <summary> The stop key button. </summary>
    Stop,
    
    /// <summary> The menu key button. </summary>
    Menu,
    
    /// <summary> The help key button. </summary>
    Help,
    
    /// <summary> The ok key button. </summary>
    Ok
  }
}
