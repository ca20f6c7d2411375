/*
 * STAND-IN for the IEExample wrapper over Internet Explorer's DHTML document: DHTMLDoc gives the
 * document as IHTMLDocument2/3 and its script object, DHTMLElement raises onClick when a click on
 * its element or inside it reaches it. The script object (the page's window) has the functions the
 * page's script defines as methods; invoking another name throws MissingMethodException.
 */
using System;
using mshtml;

namespace IEExample
{
	public delegate void DHTMLEvent(IHTMLEventObj e, DHTMLDoc src_doc);

	public class DHTMLDoc
	{
		public IHTMLDocument2 doc2;
		public IHTMLDocument3 doc3;

		public DHTMLDoc(object doc)
		{
			doc2 = (IHTMLDocument2)doc;
			doc3 = (IHTMLDocument3)doc;
		}

		/// <summary>The page's script object (its window).</summary>
		public object Script { get { return doc2.parentWindow; } }
	}

	public class DHTMLElement
	{
		public event DHTMLEvent onClick;

		public DHTMLElement(DHTMLDoc doc, IHTMLElement el)
		{
			((HTMLElementClass)el).Clicked += delegate(IHTMLEventObj e) { if (onClick != null) onClick(e, doc); };
		}
	}
}
