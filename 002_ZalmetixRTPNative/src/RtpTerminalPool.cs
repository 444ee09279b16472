using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using Zalmetix.RTP.Native.Impl;
using Zalmetix.RTP.Native.Msg;
namespace Zalmetix.RTP.Native
{
  /// <summary>
  /// Keeps one terminal per open connection. It turns the bytes a connection receives into frames
  /// for its terminal, hands the frames a terminal sends to the connection owner, and raises the
  /// terminals' events.
  /// </summary>
  public class RtpTerminalPool : ITerminalManager, ITerminalHandler, IConnectionHandler
  {
    private readonly IMsgFormatLoader msgFormatLoader = new RtpMsgFormatLoader();

    /// <summary>
    /// Keyed by the token object itself: a token's SessionId need not be unique.
    /// </summary>
    private readonly ConcurrentDictionary<IConnectionToken, RtpTerminal> terminals = new ConcurrentDictionary<IConnectionToken, RtpTerminal>();

    /// <summary> See <see cref="IConnectionHandler.OnSendBuffer"/>. </summary>
    public event SendBufferDelegate OnSendBuffer;

    /// <summary> See <see cref="IConnectionHandler.OnCloseConnection"/>. </summary>
    public event CloseConnectionDelegate OnCloseConnection;

    /// <summary> An event of type ConnectionEventHandler. </summary>
    public event ConnectionEventHandler ConnectionEvent;

    /// <summary> An event of type FieldEvent. </summary>
    public event FieldEvent FieldEvent;

    /// <summary> An event of type ButtonEvent. </summary>
    public event ButtonEvent KeyEvent;

    /// <summary> An event of type MenuEvent. </summary>
    public event MenuEvent MenuEvent;

    /// <summary> An event of type HeartBeartEvent. </summary>
    public event HeartBeartEvent HeartBeatEvent;

    /// <summary> An event of type PayEvent. </summary>
    public event PayEvent PayEvent;

    /// <summary> An event of type EmvEvent. </summary>
    public event EmvEvent EmvEvent;

    /// <summary> An event of type EmvEvent representing the EMV ICR. </summary>
    public event EmvEvent EmvIcrEvent;

    /// <summary> An event of type EmvIcrOnlineEvent. </summary>
    public event EmvIcrOnlineEvent EmvIcrOnlineEvent;

    /// <summary> An event of type EmvDteEvent. </summary>
    public event EmvDteEvent EmvDteEvent;

    /// <summary> An event of type FirmwareProgressEvent. </summary>
    public event FirmwareProgressEvent FirmwareProgressEvent;

    /// <summary> An event of type ConfigProgressEvent. </summary>
    public event ConfigProgressEvent ConfigProgressEvent;

    /// <summary> An event of type FingerPrintEvent. </summary>
    public event FingerPrintEvent FingerPrintEvent;

    /// <summary>
    /// Creates the terminal of a new connection and starts its handshake; the terminal is
    /// announced by a Connect event once its serial number is known.
    /// </summary>
    public void ConnectionOpened(IConnectionToken token)
    {
      RtpTerminal terminal = new RtpTerminal(msgFormatLoader, this, token);
      terminals[token] = terminal;
      terminal.GetInitialSerialNumber();
    }

    /// <summary>
    /// Forgets the terminal of the connection and raises a Disconnect event. A token closed
    /// before is ignored.
    /// </summary>
    public void ConnectionClosed(IConnectionToken token)
    {
      RtpTerminal terminal;
      if(terminals.TryRemove(token, out terminal))
        fireConnectionEvent(terminal, ConnectEventType.Disconnect);
    }

    /// <summary>
    /// Reads the received bytes into frames. A frame that is not complete yet is kept in the
    /// token until the next call. A frame that fails is traced and dropped; the connection stays.
    /// </summary>
    public void ReceiveBuffer(IConnectionToken token, byte[] buffer, int offset, int len)
    {
      RtpTerminal terminal;
      if(!terminals.TryGetValue(token, out terminal))
        return;

      MemoryStream stream = new MemoryStream(buffer, offset, len);
      while(stream.Position < stream.Length)
      {
        RtpFrame frame = token.PendingFrame as RtpFrame ?? new RtpFrame(msgFormatLoader);
        token.PendingFrame = frame;
        try
        {
          frame.Write(stream);
          if(frame.IsComplete)
          {
            token.PendingFrame = null;
            terminal.OnFrameReceived(frame);
          }
        }
        catch(Exception e)
        {
          token.PendingFrame = null;
          Trace.WriteLine(e.ToString());
        }
      }
    }

    /// <summary>
    /// Gets the connected terminal with the specified serial number, or null.
    /// </summary>
    public ITerminal GetTerminal(string serialNumber)
    {
      foreach(RtpTerminal terminal in terminals.Values)
      {
        if(terminal.SerialNumber == serialNumber)
          return terminal;
      }
      return null;
    }

    /// <summary> Hands the frame's bytes to the connection owner. </summary>
    public void SendMessage(IConnectionToken userToken, RtpFrame frame)
    {
      OnSendBuffer?.Invoke(userToken, frame.MessageBuffer, 0, frame.Length);
    }

    /// <summary> Asks the connection owner to close the connection. </summary>
    public void CloseConnection(IConnectionToken token)
    {
      OnCloseConnection?.Invoke(token);
    }

    public void fireConnectionEvent(ITerminal terminal, ConnectEventType type)
    {
      ConnectionEvent?.Invoke(this, terminal, type);
    }

    public void fireFieldEvent(ITerminal terminal, FieldEventType type, NfcCardType cardType, NfcCardInfo cardInfo)
    {
      FieldEvent?.Invoke(this, terminal, type, cardType, cardInfo);
    }

    public void fireFingerEvent(ITerminal terminal, byte result, int status, FingerPTBIR template)
    {
      FingerPrintEvent?.Invoke(this, terminal, result, status, template);
    }

    public void fireKeyEvent(ITerminal terminal, TerminalButton key)
    {
      KeyEvent?.Invoke(this, terminal, key);
    }

    public void fireMenuEvent(ITerminal terminal, byte id, byte entry)
    {
      MenuEvent?.Invoke(this, terminal, id, entry);
    }

    public void firePayEvent(ITerminal terminal, PaymentStatusType status)
    {
      PayEvent?.Invoke(this, terminal, status);
    }

    public void fireHeartBeatEvent(ITerminal terminal)
    {
      HeartBeatEvent?.Invoke(this, terminal);
    }

    public void fireFirmwareProgressEvent(ITerminal terminal, string message, double progress)
    {
      FirmwareProgressEvent?.Invoke(this, terminal, message, progress);
    }

    public void fireConfigProgressEvent(ITerminal terminal, string message, double progress)
    {
      ConfigProgressEvent?.Invoke(this, terminal, message, progress);
    }

    public void fireEmvEvent(ITerminal terminal, EmvTxnStatusType status, byte[] tlv)
    {
      EmvEvent?.Invoke(this, terminal, status, tlv);
    }

    public void fireEmvIcrEvent(ITerminal terminal, EmvTxnStatusType status, byte[] tlv)
    {
      EmvIcrEvent?.Invoke(this, terminal, status, tlv);
    }

    public void fireEmvIcrOnlineEvent(ITerminal terminal, byte[] tlv)
    {
      EmvIcrOnlineEvent?.Invoke(this, terminal, tlv);
    }

    public void fireEmvDteEvent(ITerminal terminal, byte status, byte[] tlv)
    {
      EmvDteEvent?.Invoke(this, terminal, status, tlv);
    }
  }
}
