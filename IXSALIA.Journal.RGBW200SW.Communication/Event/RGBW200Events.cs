/*
 * Declares the handler signatures RGBW200 uses to report connection-state changes and data-set
 * read progress.
 */
namespace IXSALIA.Journal.RGBW200SW.Communication.Event
{
  #region ConnectionStateChangedEvent

  public delegate void ConnectionStateEventHandler(object sender, ConnectionStateEventArgs args);

  #endregion

  #region ReadDataSetProgressChangedEvent

  /// <summary>
  /// Progress is read tuples over expected tuples, raised only when it rises, then 1 on finish.
  /// </summary>
  public delegate void ReadDataSetProgressEventHandler(object sender, ReadDataSetProgressEventArgs args);

  #endregion
}
