/// <summary>
/// Handler signature for the browser's document-complete event arguments, declared in the global
/// namespace.
/// </summary>
public delegate void DocumentCompleteEventHandler(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e);
