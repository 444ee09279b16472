using System;
using System.Diagnostics;

using Zalmetix.RTP.Native.Msg;
using System.Collections.Generic;

namespace Zalmetix.RTP.Native.Impl{
/// <summary>
/// Catalogue of every command, reply and event definition, indexed two ways: by name and by the
/// identifier/command/kind triple. All entries are registered once in the constructor and never
/// changed afterwards, so lookups only read the two dictionaries. Any change to the list must keep
/// names unique and identifier triples unique. Otherwise construction throws and no catalogue
/// exists at all.
/// </summary>
public class RtpMsgFormatLoader : IMsgFormatLoader 
{
  /// <summary>
  /// Keyed by the string built in getKeyMessageKey, for example "0:161:E". A command, its reply and
  /// its event can share one command id and still get separate entries, because the kind letter
  /// differs.
  /// </summary>
  private Dictionary<string, MsgDefinition> msgIDToMsg;
  /// <summary>
  /// Keyed by the exact definition name. Dictionary&lt;string, ...&gt; with the default comparer is
  /// case-sensitive, so "payment-cmd" does not find "PAYMENT-CMD".
  /// </summary>
  private Dictionary<string, MsgDefinition> msgNameToMsg;

  /// <summary>
  /// Registers the whole catalogue. Each indexMsgDefinition call uses Dictionary.Add, so a repeated
  /// name or a repeated identifier triple throws ArgumentException here. Pairs such as ECHO-CMD and
  /// ECHO-MSG are allowed only because their MsgType differs. The field order in each MsgField
  /// array is kept as written, so reordering fields changes the layout the decoders are applied in.
  /// </summary>
  public RtpMsgFormatLoader()
  {
    msgIDToMsg = new Dictionary<string, MsgDefinition>();
    msgNameToMsg = new Dictionary<string, MsgDefinition>();

    // Add internal result message (used for all except specific OUTGOING messages)
    indexMsgDefinition(
      new MsgDefinition(
        "RESULT-MSG", 
        0, 0, 0,
         MsgType.MESSAGE, 
         new MsgField[] { 
            new MsgField(
               "RESULT-FLD", 
               MsgFieldDecoderFactory.getByteDecoder())
         }
      )
    );

    // Internal echo command - for testing purposes
    indexMsgDefinition(
      new MsgDefinition(
        "ECHO-CMD", 
        0, 1, 15,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Internal echo command - for testing purposes
    indexMsgDefinition(
      new MsgDefinition(
        "ECHO-MSG", 
        0, 1, 15,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Clears the transaction log 
    indexMsgDefinition(
      new MsgDefinition(
        "LOG-CLEAR-CMD", 
        0, 4, 1,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // Clears the transaction log 
    indexMsgDefinition(
      new MsgDefinition(
        "LOG-CLEAR-MSG", 
        0, 4, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Retrieves log entries 
    indexMsgDefinition(
      new MsgDefinition(
        "LOG-GET-CMD", 
        0, 5, 0,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "STARTTIME-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "ENDTIME-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "STARTID-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "ENDID-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "LEVEL-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "ASCENDING-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Retrieves log entries 
    indexMsgDefinition(
      new MsgDefinition(
        "LOG-GET-MSG", 
        0, 5, 0,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // Message used to tell a MAXI terminal to place a message on the screen 
    indexMsgDefinition(
      new MsgDefinition(
        "SET-MESSAGE-CMD", 
        0, 6, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "SCREEN-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "MESSAGE-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // Message used to tell a MAXI terminal to place a message on the screen 
    indexMsgDefinition(
      new MsgDefinition(
        "SET-MESSAGE-MSG", 
        0, 6, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Message used to tell a MAXI terminal to clear a screen 
    indexMsgDefinition(
      new MsgDefinition(
        "CLR-DISPLAY-CMD", 
        0, 7, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "SCREEN-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Message used to tell a MAXI terminal to clear a screen 
    indexMsgDefinition(
      new MsgDefinition(
        "CLR-DISPLAY-MSG", 
        0, 7, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Plays a pattern on the PR600 buzzer
    indexMsgDefinition(
      new MsgDefinition(
        "PLAY-BUZ-CMD", 
        0, 8, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "PATTERN-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Plays a pattern on the PR600 buzzer
    indexMsgDefinition(
      new MsgDefinition(
        "PLAY-BUZ-MSG", 
        0, 8, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Plays a pattern on the PR600 leds
    indexMsgDefinition(
      new MsgDefinition(
        "PLAY-LED-CMD", 
        0, 9, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "PATTERN-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Plays a pattern on the PR600 leds
    indexMsgDefinition(
      new MsgDefinition(
        "PLAY-LED-MSG", 
        0, 9, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Message to ask terminal for it's version information 
    indexMsgDefinition(
      new MsgDefinition(
        "VERSION-CMD", 
        0, 10, 15,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "OPT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Message to ask terminal for it's version information 
    indexMsgDefinition(
      new MsgDefinition(
        "VERSION-MSG", 
        0, 10, 15,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "VERSION-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // Message to used to define a menu structure on a terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "SHOW-MENU-CMD", 
        0, 12, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "MENU-DEF-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Message to used to define a menu structure on a terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "SHOW-MENU-MSG", 
        0, 12, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Message to used to define a menu structure on a terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "SHOW-MENU-EVT", 
        0, 12, 1,
        MsgType.EVENT, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "MENU-ID-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "MENU-ENTRY-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Message to enable/disable the key events on a terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "KEY-EVENT-CMD", 
        0, 13, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "ENABLED-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Message to enable/disable the key events on a terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "KEY-EVENT-MSG", 
        0, 13, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Message to enable/disable the key events on a terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "KEY-EVENT-EVT", 
        0, 13, 1,
        MsgType.EVENT, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "KEY-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "PRESSED-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to set settings 
    indexMsgDefinition(
      new MsgDefinition(
        "SETTINGS-SET-CMD", 
        0, 17, 0,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "SETTINGS-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // This message is used to set settings 
    indexMsgDefinition(
      new MsgDefinition(
        "SETTINGS-SET-MSG", 
        0, 17, 0,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Internal message to get settings 
    indexMsgDefinition(
      new MsgDefinition(
        "SETTINGS-GET-CMD", 
        0, 16, 0,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "MASK-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "AID-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Internal message to get settings 
    indexMsgDefinition(
      new MsgDefinition(
        "SETTINGS-GET-MSG", 
        0, 16, 0,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "SETTINGS-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // Message to retreive transactions stored on the terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "TRANSACTIONS-GET-CMD", 
        0, 20, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "NR-ENTRIES-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "STARTID-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Message to retreive transactions stored on the terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "TRANSACTIONS-GET-MSG", 
        0, 20, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // This message is used to get raw data from EVADTS file 
    indexMsgDefinition(
      new MsgDefinition(
        "EVADTS-DATA-GET-CMD", 
        0, 21, 0,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "DEXHEADER-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // This message is used to get raw data from EVADTS file 
    indexMsgDefinition(
      new MsgDefinition(
        "EVADTS-DATA-GET-MSG", 
        0, 21, 0,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Internal message to retrieve transactions status 
    indexMsgDefinition(
      new MsgDefinition(
        "STATUS-CMD", 
        0, 23, 0,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // Internal message to retrieve transactions status 
    indexMsgDefinition(
      new MsgDefinition(
        "STATUS-MSG", 
        0, 23, 0,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "STATUS-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // Message to pause the cloud communication on the server 
    indexMsgDefinition(
      new MsgDefinition(
        "CLOUD-PAUSE-CMD", 
        0, 24, 0,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // Message to pause the cloud communication on the server 
    indexMsgDefinition(
      new MsgDefinition(
        "CLOUD-PAUSE-MSG", 
        0, 24, 0,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Message to set current timestamp on terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "TIME-SET-CMD", 
        0, 32, 0,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "TIMESTAMP-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Message to set current timestamp on terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "TIME-SET-MSG", 
        0, 32, 0,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Message to get current timestamp from terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "TIME-GET-CMD", 
        0, 33, 0,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // Message to get current timestamp from terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "TIME-GET-MSG", 
        0, 33, 0,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "TIMESTAMP-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Message to set capture finger print 
    indexMsgDefinition(
      new MsgDefinition(
        "FINGER-CAPTURE-CMD", 
        0, 34, 0,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "PURPOSE-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "TIMEOUT-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Message to set capture finger print 
    indexMsgDefinition(
      new MsgDefinition(
        "FINGER-CAPTURE-MSG", 
        0, 34, 0,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Message to set capture finger print 
    indexMsgDefinition(
      new MsgDefinition(
        "FINGER-CAPTURE-EVT", 
        0, 34, 0,
        MsgType.EVENT, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "STATUS-FLD", 
              MsgFieldDecoderFactory.getIntDecoder()),
           new MsgField(
              "TEMPLATE-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Message to cancel capture finger print 
    indexMsgDefinition(
      new MsgDefinition(
        "FINGER-CANCEL-CMD", 
        0, 35, 0,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // Message to cancel capture finger print 
    indexMsgDefinition(
      new MsgDefinition(
        "FINGER-CANCEL-MSG", 
        0, 35, 0,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Testing and developer internal messages 
    indexMsgDefinition(
      new MsgDefinition(
        "PVP-READ-FILE-CMD", 
        0, 37, 0,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "FILE-ADDR",
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "OFFSET",
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "LENGTH",
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Testing and developer internal messages 
    indexMsgDefinition(
      new MsgDefinition(
        "PVP-READ-FILE-MSG", 
        0, 37, 0,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DATA",
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Transaction log commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FLASH-CLEAR-LOG-CMD", 
        0, 52, 1,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // Transaction log commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FLASH-CLEAR-LOG-MSG", 
        0, 52, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Transaction log commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FLASH-GET-LOG-CMD", 
        0, 53, 0,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "OFFSET-FLD", 
              MsgFieldDecoderFactory.getIntDecoder()),
           new MsgField(
              "LENGTH-FLD", 
              MsgFieldDecoderFactory.getIntDecoder())
        }
      )
    );

    // Transaction log commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FLASH-GET-LOG-MSG", 
        0, 53, 0,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // Get transaction log configuration 
    indexMsgDefinition(
      new MsgDefinition(
        "FLASH-GET-LOGCFG-CMD", 
        0, 54, 1,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // Get transaction log configuration 
    indexMsgDefinition(
      new MsgDefinition(
        "FLASH-GET-LOGCFG-MSG", 
        0, 54, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // Set transaction log configuration 
    indexMsgDefinition(
      new MsgDefinition(
        "FLASH-SET-LOGCFG-CMD", 
        0, 55, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // Set transaction log configuration 
    indexMsgDefinition(
      new MsgDefinition(
        "FLASH-SET-LOGCFG-MSG", 
        0, 55, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to return an event ongoing on the device 
    indexMsgDefinition(
      new MsgDefinition(
        "EVENT-READ-CMD", 
        0, 56, 1,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // This message is used to return an event ongoing on the device 
    indexMsgDefinition(
      new MsgDefinition(
        "EVENT-READ-MSG", 
        0, 56, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to discard an event ongoing on the device 
    indexMsgDefinition(
      new MsgDefinition(
        "EVENT-DISCARD-CMD", 
        0, 57, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to discard an event ongoing on the device 
    indexMsgDefinition(
      new MsgDefinition(
        "EVENT-DISCARD-MSG", 
        0, 57, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to restart the device 
    indexMsgDefinition(
      new MsgDefinition(
        "RESTART-CMD", 
        0, 85, 2,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "FORCE-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "TMS-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to restart the device 
    indexMsgDefinition(
      new MsgDefinition(
        "RESTART-MSG", 
        0, 85, 2,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Message to execute the token transaction on the terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "TOKEN-CMD", 
        0, 160, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "TIMEOUT-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Message to execute the token transaction on the terminal 
    indexMsgDefinition(
      new MsgDefinition(
        "TOKEN-MSG", 
        0, 160, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Payment transaction API 
    indexMsgDefinition(
      new MsgDefinition(
        "PAYMENT-CMD", 
        0, 161, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "CENTS-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "TIMEOUT-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Payment transaction API 
    indexMsgDefinition(
      new MsgDefinition(
        "PAYMENT-MSG", 
        0, 161, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Payment transaction API 
    indexMsgDefinition(
      new MsgDefinition(
        "PAYMENT-EVT", 
        0, 161, 1,
        MsgType.EVENT, 
        new MsgField[] { 
           new MsgField(
              "STATUS-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Payason reset 
    indexMsgDefinition(
      new MsgDefinition(
        "PAYRESET-CMD", 
        0, 162, 1,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // Payason reset 
    indexMsgDefinition(
      new MsgDefinition(
        "PAYRESET-MSG", 
        0, 162, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Payment transaction API 
    indexMsgDefinition(
      new MsgDefinition(
        "BALANCE-CMD", 
        0, 163, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "TIMEOUT-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Payment transaction API 
    indexMsgDefinition(
      new MsgDefinition(
        "BALANCE-MSG", 
        0, 163, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Display cardland status 
    indexMsgDefinition(
      new MsgDefinition(
        "BUFFERINFO-CMD", 
        0, 164, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "START-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "END-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Display cardland status 
    indexMsgDefinition(
      new MsgDefinition(
        "BUFFERINFO-MSG", 
        0, 164, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "AMOUNT_BUFFERED-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "NUMBER_BUFFERED-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "AMOUNT_FAILED-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "NUMBER_FAILED-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "AMOUNT_SUCCEEDED-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "NUMBER_SUCCEEDED-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Internal PR2 message 
    indexMsgDefinition(
      new MsgDefinition(
        "TRXINFO-CMD", 
        0, 167, 1,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // Internal PR2 message 
    indexMsgDefinition(
      new MsgDefinition(
        "TRXINFO-MSG", 
        0, 167, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to return an event ongoing on the device 
    indexMsgDefinition(
      new MsgDefinition(
        "SCAN-CARD-EVT", 
        0, 175, 1,
        MsgType.EVENT, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "CARD-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "EVENT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "PTOS-RESULT-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "CARD-INFO-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to scan for a type of card 
    indexMsgDefinition(
      new MsgDefinition(
        "SCAN-CARD-CMD", 
        0, 176, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "CARD-TYPE-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "ANTENNA-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "TIMEOUT-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // This message is used to scan for a type of card 
    indexMsgDefinition(
      new MsgDefinition(
        "SCAN-CARD-MSG", 
        0, 176, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to scan for a type of card 
    indexMsgDefinition(
      new MsgDefinition(
        "SCAN-CARD-EVT2", 
        0, 176, 1,
        MsgType.EVENT, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "CARD-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to execute APDU on an connected expansion card 
    indexMsgDefinition(
      new MsgDefinition(
        "EX-CARD-APDU-CMD", 
        0, 177, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "APDU-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to execute APDU on an connected expansion card 
    indexMsgDefinition(
      new MsgDefinition(
        "EX-CARD-APDU-MSG", 
        0, 177, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "APDU-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to execute an APDU command on an connected expansion SAM 
    indexMsgDefinition(
      new MsgDefinition(
        "EX-SAM-APDU-CMD", 
        0, 178, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "SLOT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "APDU-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to execute an APDU command on an connected expansion SAM 
    indexMsgDefinition(
      new MsgDefinition(
        "EX-SAM-APDU-MSG", 
        0, 178, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "APDU-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to cancel ongoing scan card operation 
    indexMsgDefinition(
      new MsgDefinition(
        "SCAN-CANCEL-CMD", 
        0, 179, 1,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // This message is used to cancel ongoing scan card operation 
    indexMsgDefinition(
      new MsgDefinition(
        "SCAN-CANCEL-MSG", 
        0, 179, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to power on a connected expansion SAM 
    indexMsgDefinition(
      new MsgDefinition(
        "SAM-POWER-ON-CMD", 
        0, 180, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "SLOT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "VOLTAGE-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to power on a connected expansion SAM 
    indexMsgDefinition(
      new MsgDefinition(
        "SAM-POWER-ON-MSG", 
        0, 180, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "HIST-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to power off a connected expansion SAM 
    indexMsgDefinition(
      new MsgDefinition(
        "SAM-POWER-OFF-CMD", 
        0, 181, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "SLOT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to power off a connected expansion SAM 
    indexMsgDefinition(
      new MsgDefinition(
        "SAM-POWER-OFF-MSG", 
        0, 181, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to retrieve information about the connected card 
    indexMsgDefinition(
      new MsgDefinition(
        "CARD-INFO-CMD", 
        0, 182, 1,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // This message is used to retrieve information about the connected card 
    indexMsgDefinition(
      new MsgDefinition(
        "CARD-INFO-MSG", 
        0, 182, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "INFO-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to set keys used by the mifare handling commands 
    indexMsgDefinition(
      new MsgDefinition(
        "SET-MIFARE-KEYS-CMD", 
        0, 184, 15,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "IS-KEYA-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "KEYS-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to set keys used by the mifare handling commands 
    indexMsgDefinition(
      new MsgDefinition(
        "SET-MIFARE-KEYS-MSG", 
        0, 184, 15,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to read a mifare block from card 
    indexMsgDefinition(
      new MsgDefinition(
        "READ-MIFARE-CMD", 
        0, 185, 15,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "BLOCK-LIST-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to read a mifare block from card 
    indexMsgDefinition(
      new MsgDefinition(
        "READ-MIFARE-MSG", 
        0, 185, 15,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "BLOCK-DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to write a mifare block from card 
    indexMsgDefinition(
      new MsgDefinition(
        "WRITE-MIFARE-CMD", 
        0, 186, 15,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "BLOCK-DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to write a mifare block from card 
    indexMsgDefinition(
      new MsgDefinition(
        "WRITE-MIFARE-MSG", 
        0, 186, 15,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Write data to EEPROM 
    indexMsgDefinition(
      new MsgDefinition(
        "WRITE-EEPROM-CMD", 
        0, 193, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "OFFSET-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "LENGTH-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Write data to EEPROM 
    indexMsgDefinition(
      new MsgDefinition(
        "WRITE-EEPROM-MSG", 
        0, 193, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Read data from EEPROM 
    indexMsgDefinition(
      new MsgDefinition(
        "READ-EEPROM-CMD", 
        0, 194, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "OFFSET-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "LENGTH-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Read data from EEPROM 
    indexMsgDefinition(
      new MsgDefinition(
        "READ-EEPROM-MSG", 
        0, 194, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is set HW specifc test patterns on the LCD 
    indexMsgDefinition(
      new MsgDefinition(
        "SET-LCDTEST-CMD", 
        0, 208, 13,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "DISPLAY-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "PATTERN-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is set HW specifc test patterns on the LCD 
    indexMsgDefinition(
      new MsgDefinition(
        "SET-LCDTEST-MSG", 
        0, 208, 13,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is triggers HW specifc test for the Antennas 
    indexMsgDefinition(
      new MsgDefinition(
        "TESTNFC-CMD", 
        0, 209, 13,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "ANTENNA-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is triggers HW specifc test for the Antennas 
    indexMsgDefinition(
      new MsgDefinition(
        "TESTNFC-MSG", 
        0, 209, 13,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to test the external Zalmetix socket 
    indexMsgDefinition(
      new MsgDefinition(
        "EXTSOCKET-CMD", 
        0, 210, 13,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // This message is used to test the external Zalmetix socket 
    indexMsgDefinition(
      new MsgDefinition(
        "EXTSOCKET-MSG", 
        0, 210, 13,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to test the external Zalmetix flash reader 
    indexMsgDefinition(
      new MsgDefinition(
        "EXTFLASHTEST-CMD", 
        0, 211, 13,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // This message is used to test the external Zalmetix flash reader 
    indexMsgDefinition(
      new MsgDefinition(
        "EXTFLASHTEST-MSG", 
        0, 211, 13,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to test the MDB interface 
    indexMsgDefinition(
      new MsgDefinition(
        "MDBTEST-CMD", 
        0, 212, 13,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // This message is used to test the MDB interface 
    indexMsgDefinition(
      new MsgDefinition(
        "MDBTEST-MSG", 
        0, 212, 13,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to test the MAXQ 
    indexMsgDefinition(
      new MsgDefinition(
        "MAXQ-CMD", 
        0, 213, 13,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // This message is used to test the MAXQ 
    indexMsgDefinition(
      new MsgDefinition(
        "MAXQ-MSG", 
        0, 213, 13,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to test the the external Zalmetix kernel 
    indexMsgDefinition(
      new MsgDefinition(
        "LOAD-TEST-CMD", 
        0, 216, 13,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "CMD-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "LOOP-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "DELAY-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "TASK-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "STACK-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // This message is used to test the the external Zalmetix kernel 
    indexMsgDefinition(
      new MsgDefinition(
        "LOAD-TEST-MSG", 
        0, 216, 13,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Test application MAXICASH single transaction 
    indexMsgDefinition(
      new MsgDefinition(
        "TST_SINGLE_TXN-CMD", 
        0, 223, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "HID-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Test application MAXICASH single transaction 
    indexMsgDefinition(
      new MsgDefinition(
        "TST_SINGLE_TXN-MSG", 
        0, 223, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Initiate an EMV transaction 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-TRANSACTION-CMD", 
        0, 232, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "TLV-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Initiate an EMV transaction 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-TRANSACTION-MSG", 
        0, 232, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Initiate an EMV transaction 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-TRANSACTION-EVT", 
        0, 232, 1,
        MsgType.EVENT, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "TLV-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Initiate an EMV ICR transaction 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-ICR-TRANSACTION-CMD", 
        0, 237, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "TLV-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Initiate an EMV ICR transaction 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-ICR-TRANSACTION-MSG", 
        0, 237, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Initiate an EMV ICR transaction 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-ICR-TRANSACTION-EVT", 
        0, 237, 1,
        MsgType.EVENT, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "TLV-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Initiate an EMV ICR online 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-ICR-ONLINE-CMD", 
        0, 239, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "ONLINE-RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "TLV-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Initiate an EMV ICR online 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-ICR-ONLINE-MSG", 
        0, 239, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Initiate an EMV ICR online 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-ICR-ONLINE-EVT", 
        0, 239, 1,
        MsgType.EVENT, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "TLV-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Initiate an EMV DTE transaction 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-DTE-TRANSACTION-CMD", 
        0, 233, 2,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "TLV-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Initiate an EMV DTE transaction 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-DTE-TRANSACTION-MSG", 
        0, 233, 2,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Initiate an EMV DTE transaction 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-DTE-TRANSACTION-EVT", 
        0, 233, 1,
        MsgType.EVENT, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "TLV-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Cancel the current Emv transaction and discard data 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-CANCEL-CMD", 
        0, 234, 1,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // Cancel the current Emv transaction and discard data 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-CANCEL-MSG", 
        0, 234, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Send last transaction to TORN 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-TORNLOG-CMD", 
        0, 235, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "OPT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Send last transaction to TORN 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-TORNLOG-MSG", 
        0, 235, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "TLV-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Send an EMV Clearing transaction to the TORN server 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-CLEARING-CMD", 
        0, 236, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "TYPE-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "TLV-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Send an EMV Clearing transaction to the TORN server 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-CLEARING-MSG", 
        0, 236, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // External batch was produced 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-BATCH-CMD", 
        0, 144, 1,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // External batch was produced 
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-BATCH-MSG", 
        0, 144, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Inject TLV data towards the TLP. Works in the idle state only.
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-DATA-INJECT-CMD", 
        0, 145, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "TLV-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Inject TLV data towards the TLP. Works in the idle state only.
    indexMsgDefinition(
      new MsgDefinition(
        "EMV-DATA-INJECT-MSG", 
        0, 145, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to update firmware on devices 
    indexMsgDefinition(
      new MsgDefinition(
        "FIRMWARE-BLOCK-CMD", 
        0, 240, 2,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "OFFSET-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to update firmware on devices 
    indexMsgDefinition(
      new MsgDefinition(
        "FIRMWARE-BLOCK-MSG", 
        0, 240, 2,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to update firmware on devices 
    indexMsgDefinition(
      new MsgDefinition(
        "FIRMWARE-MANIFEST-CMD", 
        0, 241, 2,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // This message is used to update firmware on devices 
    indexMsgDefinition(
      new MsgDefinition(
        "FIRMWARE-MANIFEST-MSG", 
        0, 241, 2,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to update the config file using X-block protocol 
    indexMsgDefinition(
      new MsgDefinition(
        "CONFIG-BLOCK-CMD", 
        0, 242, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "IDX-FLD", 
              MsgFieldDecoderFactory.getIntDecoder()),
           new MsgField(
              "OFFSET-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to update the config file using X-block protocol 
    indexMsgDefinition(
      new MsgDefinition(
        "CONFIG-BLOCK-MSG", 
        0, 242, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to update the config file using X-block protocol 
    indexMsgDefinition(
      new MsgDefinition(
        "CONFIG-MANIFEST-CMD", 
        0, 243, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "IDX-FLD", 
              MsgFieldDecoderFactory.getIntDecoder()),
           new MsgField(
              "SIZE-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // This message is used to update the config file using X-block protocol 
    indexMsgDefinition(
      new MsgDefinition(
        "CONFIG-MANIFEST-MSG", 
        0, 243, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to set the TLV data for payment app and device 
    indexMsgDefinition(
      new MsgDefinition(
        "SET_TLV-CMD", 
        0, 244, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "TYPE-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // This message is used to set the TLV data for payment app and device 
    indexMsgDefinition(
      new MsgDefinition(
        "SET_TLV-MSG", 
        0, 244, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is used to get the TLV data for payment app and device 
    indexMsgDefinition(
      new MsgDefinition(
        "GET_TLV-CMD", 
        0, 245, 1,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "TYPE-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // This message is used to get the TLV data for payment app and device 
    indexMsgDefinition(
      new MsgDefinition(
        "GET_TLV-MSG", 
        0, 245, 1,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-LIST-CMD", 
        0, 246, 2,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "OPT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DIRECTORY-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-LIST-MSG", 
        0, 246, 2,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-READ-CMD", 
        0, 247, 2,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "ID-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "OFFSET-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "SIZE-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-READ-MSG", 
        0, 247, 2,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-WRITE-CMD", 
        0, 248, 2,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "ID-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "OFFSET-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "DATA-FLD", 
              MsgFieldDecoderFactory.getBytesDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-WRITE-MSG", 
        0, 248, 2,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-DELETE-CMD", 
        0, 249, 2,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "NAME-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-DELETE-MSG", 
        0, 249, 2,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-FORMAT-CMD", 
        0, 250, 2,
        MsgType.COMMAND, 
        new MsgField[] {}
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-FORMAT-MSG", 
        0, 250, 2,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-RELOAD-CMD", 
        0, 251, 2,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "INDEX-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-RELOAD-MSG", 
        0, 251, 2,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-OPEN-CMD", 
        0, 252, 2,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "SIZE-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "FLAGS-FLD", 
              MsgFieldDecoderFactory.getUintDecoder()),
           new MsgField(
              "NAME-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-OPEN-MSG", 
        0, 252, 2,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "ID-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-CLOSE-CMD", 
        0, 253, 2,
        MsgType.COMMAND, 
        new MsgField[] { 
           new MsgField(
              "ID-FLD", 
              MsgFieldDecoderFactory.getUintDecoder())
        }
      )
    );

    // Internal file system commands 
    indexMsgDefinition(
      new MsgDefinition(
        "FS-CLOSE-MSG", 
        0, 253, 2,
        MsgType.MESSAGE, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder())
        }
      )
    );

    // This message is sent peridically to inform controller of idle status 
    indexMsgDefinition(
      new MsgDefinition(
        "HEART-BEAT-EVT", 
        0, 255, 15,
        MsgType.EVENT, 
        new MsgField[] { 
           new MsgField(
              "RESULT-FLD", 
              MsgFieldDecoderFactory.getByteDecoder()),
           new MsgField(
              "SERIAL-FLD", 
              MsgFieldDecoderFactory.getStringDecoder())
        }
      )
    );
  }

  /** 
   * Gets MsgDefinition based on the message ID
   * @param aid message aid
   * @param commandId A byte representing the command id
   * @param type type of message command, message or event
   */
  public MsgDefinition GetMsgDefinitionForMsgId(ushort aid, byte commandId, MsgType type)
  {
    // A missing entry is reported as null rather than an exception, so callers must check for null
    // before using the result.
    try {
      return msgIDToMsg[getKeyMessageKey(aid, commandId, type)];
    } catch(KeyNotFoundException )  {
      return null;
    }
  }

  /** 
   * Gets MsgDefinition based on the message name
   * @param msgName message name
   */
  public MsgDefinition GetMsgDefinitionForMsgName(string msgName)
  {
    // The name must not be null. The Dictionary indexer throws ArgumentNullException for a null
    // key, and that exception is not caught here.
    try {
      return msgNameToMsg[msgName];
    } catch(KeyNotFoundException )  {
      return null;
    }
  }

  /// <summary>
  /// Builds the composite lookup key "aid:commandId:letter", where the letter is C, M or E. For
  /// example, aid 0, command 161 and EVENT give "0:161:E". The colons keep the parts apart, so aid
  /// 1 with command 23 ("1:23:") cannot collide with aid 12 with command 3 ("12:3:").
  /// </summary>
  private string getKeyMessageKey(ushort aid, byte commandId, MsgType type)
  {
    string result = aid + ":" +  commandId + ":";
    switch(type)
    {
      case MsgType.COMMAND:
        result += "C";
        break;
      case MsgType.MESSAGE:
        result += "M";
        break;
      case MsgType.EVENT:
        result += "E";
        break;
      // Any MsgType value other than the three above is rejected instead of producing a key that
      // could clash with another one. Adding a new MsgType member therefore also needs a new case
      // here, or both registration and lookup of that kind will throw.
      default:
        throw new ArgumentException("Unknown enum type");
    }
    return result;
  }

  /// <summary>
  /// Adds one definition to both indexes. The id map is written first. If the name then proves to
  /// be a duplicate, Add throws after the id entry is already stored. Because this only happens
  /// during construction, the half-built catalogue is never handed out.
  /// </summary>
  private void indexMsgDefinition(MsgDefinition def)
  {
    Trace.WriteLine("Indexing " + def.AID + ":" + def.CommandID);
    msgIDToMsg.Add(getKeyMessageKey(def.AID, def.CommandID, def.Type), def);
    msgNameToMsg.Add(def.Name, def);
  }
}
}
