/*
 * Declares the same handler signature inside EvtaTo; it is a distinct type, so it does not
 * convert to or from the global one implicitly.
 */
using AxSHDocVw;
namespace EvtaTo
{
  public delegate void DocumentCompleteEventHandler(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e);
}
