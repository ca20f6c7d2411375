/*
 * STAND-IN for the IEExample wrapper over Internet Explorer's DHTML document: DHTMLDoc gives the
 * document as IHTMLDocument2/3 and its script object, DHTMLElement raises onClick when its element
 * is clicked (mshtml.IHTMLElement.click()). The script object has none of the page's functions, as
 * no page script runs here: invoking one by name throws MissingMethodException.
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

		/// <summary>Stands for the page's script object (its window).</summary>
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
