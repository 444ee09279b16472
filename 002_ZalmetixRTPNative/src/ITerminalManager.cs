namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Represents an interface for the terminal manager class to implement.
  /// </summary>
  public interface ITerminalManager
  {
    /// <summary> An event of type ConnectionEventHandler. </summary>
    event ConnectionEventHandler ConnectionEvent;

    /// <summary> An event of type FieldEvent. </summary>
    event FieldEvent FieldEvent;

    /// <summary> An event of type ButtonEvent. </summary>
    event ButtonEvent KeyEvent;

    /// <summary> An event of type MenuEvent. </summary>
    event MenuEvent MenuEvent;

    /// <summary> An event of type HeartBeartEvent. </summary>
    event HeartBeartEvent HeartBeatEvent;

    /// <summary> An event of type PayEvent. </summary>
    event PayEvent PayEvent;

    /// <summary> An event of type EmvEvent. </summary>
    event EmvEvent EmvEvent;

    /// <summary> An event of type EmvEvent representing the EMV ICR. </summary>
    event EmvEvent EmvIcrEvent;

    /// <summary> An event of type EmvIcrOnlineEvent. </summary>
    event EmvIcrOnlineEvent EmvIcrOnlineEvent;

    /// <summary> An event of type EmvDteEvent. </summary>
    event EmvDteEvent EmvDteEvent;

    /// <summary> An event of type FirmwareProgressEvent. </summary>
    event FirmwareProgressEvent FirmwareProgressEvent;

    /// <summary> An event of type ConfigProgressEvent. </summary>
    event ConfigProgressEvent ConfigProgressEvent;

    /// <summary> An event of type FingerPrintEvent. </summary>
    event FingerPrintEvent FingerPrintEvent;

    /// <summary>
    /// Gets the terminal based on the specified serial number.
    /// </summary>
    /// <returns>The terminal.</returns>
    /// <param name="serialNumber">The serial number of a terminal.</param>
    ITerminal GetTerminal(string serialNumber);
  }
}
