/*
 * Generates the two HTML pages as text appended to a TStr buffer: LoadJobsViewPage writes the
 * paged, filtered, sortable list and LoadDetailsPage writes one job's fields. Each loader creates
 * an HTDB on demand, reads rows through an IDataReader, and writes its body between a header
 * method and a footer method that open and close the document and its form. It then closes the
 * connection and drops the HTDB. Filter, sort and paging state travel in a JobsViewParams passed
 * by reference, which the database call and the page-count step update. Embedded scripts turn user
 * actions into an action name plus value written to hidden form fields.
 */
using System;
using System.IO;
using System.Data ;
using System.Web;
using IXUTIL;

namespace EvtaTo
{
    public class HTMLLib
    {
        public string HTMLFileName = "";
        /// <summary>
        /// Set by the constructor to the HTML file's directory; stylesheet and image links are
        /// built from it with a CSS subfolder appended.
        /// </summary>
        public string HTMLDir = "";
        /// <summary>
        /// Created lazily by each page loader and set back to null after CloseConnection, so every
        /// page load works on a fresh HTDB; add_td reads through this field and so only works while
        /// a loader has it set.
        /// </summary>
        HTDB     db   = null;

        /// <summary>
        /// Only stores the path and derives the asset directory; nothing is read from the database
        /// until a loader runs.
        /// </summary>
        public HTMLLib(string _HTMLFileName)
        {
            HTMLFileName = _HTMLFileName;
            HTMLDir = Path.GetDirectoryName(HTMLFileName);
        }

        /// <summary>
        /// Opens the list page: doctype, title, stylesheet link, inline styles, the row hover and
        /// selection script, the document event bindings, and the opening body and form with its
        /// hidden fields. JobsViewFooter must follow later to close the form, body and HTML that
        /// are left open here.
        /// </summary>
        public void JobsViewHeader(TStr  buf) {
            buf.add(new String[]{ "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">",
            "<TITLE>Evtato</TITLE>",
            "<meta content=\"JavaScript\" name=\"vs_defaultClientScript\">",
            "<HTML><HEAD>\r\n","<LINK href='"+HTMLDir+"\\CSS\\evtato.css' rel='stylesheet'>\r\n",
            "<STYLE> .HeadBtn { FONT-WEIGHT: bolder; FONT-SIZE: 7pt; COLOR: black; BACKGROUND-COLOR:#dfe4e8; font-variant:small-caps; }\r\n\t    SPAN { COLOR:dodgerblue; FONT-SIZE:10pt; }\r\n\t    .TitleMain { cursor: default; }\r\n       </STYLE>"});
            // Script shared state: AlreadySelId holds the id of the highlighted row, and the hover
            // handlers skip that row so hovering never wipes the selection colour. sbm is the
            // single exit point; it writes the action into hdnAction and the parameter into
            // hdnVal1, then clicks hdnAction. SelectJob remembers the neighbouring rows' ids for
            // SelPrev and SelNext. A next row whose id equals 0 sets SelIdNext to -1, which
            // SelNext neither follows nor treats as 0. SelNext with SelIdNext at 0 starts at
            // rows(3), the first job row after the filter, navigation and sort-header rows.
            buf.add(new String[]{ @"
<script language='javascript' id='clientEventHandlersJS'>

var ItemStyleBg = '#dfe4e8';
var AlternatingItemStyleBg = '#F7F7F7';

function document_onmouseout(){
	if(window.event.srcElement == null )
		return;
	if (AlreadySelId!=0 && window.event.srcElement.parentElement.id == AlreadySelId)
	  return;
	  
	if (window.event.srcElement.parentElement.className == 'ItemStyle'){
		window.event.srcElement.parentElement.style.backgroundColor = ItemStyleBg; 
	}
	if (window.event.srcElement.parentElement.className == 'AlternatingItemStyle'){
		window.event.srcElement.parentElement.style.backgroundColor = AlternatingItemStyleBg; 
	}
}	

function document_onmouseover(){
	if(window.event.srcElement == null )
		return;
	if (AlreadySelId!=0 && window.event.srcElement.parentElement.id == AlreadySelId)
	  return;
	
	if (window.event.srcElement.parentElement.className == 'ItemStyle'){
		window.event.srcElement.parentElement.style.backgroundColor = '#B0C4DE';
	}
	if (window.event.srcElement.parentElement.className == 'AlternatingItemStyle'){
		window.event.srcElement.parentElement.style.backgroundColor = '#B0C4DE'; 
	}
}		
    
function SubmitMe(action, par1){
  document.EvtaTo.hdnVal1.value=par1;
  document.EvtaTo.hdnAction.value=action;
  //alert(document.EvtaTo.hdnAction.value);
  document.EvtaTo.hdnAction.click();
  alert('SubmitMe:'+action);
  return;
}
//--------------------------------------
//--------------------------------------
//--------------------------------------
// http://localhost/RWA/Reconcile/ttt.html

/*
document.getElementById(sIDValue)
*/

var SelId = 0; 
var SelIdPrev = 0;
var SelIdNext = 0;
var AlreadySelId=0;
var AlreadySel_className=null;
var AlreadySel_backgroundColor=null;
var SelbackgroundColor= '#d9c4de'; 
var bNoScroll = false;

function FindTR(id){
  if(id==null || id.length<1) return(null);
  var el = document.getElementById(id);
  //alert('FindTR:'+el.tagName);
  return (el);
}

function SelectShow(id){
  if(AlreadySelId!=0){ // hide prev selected
    var prvtr = FindTR(AlreadySelId);
    //prvtr.className = AlreadySel_className;
    if(AlreadySel_className == 'ItemStyle')   
      prvtr.style.backgroundColor=ItemStyleBg;
    else if(AlreadySel_className == 'AlternatingItemStyle')   
      prvtr.style.backgroundColor= AlternatingItemStyleBg;
    //prvtr.style.backgroundColor=AlreadySel_backgroundColor;
  }
  var tr = FindTR(id);
  AlreadySel_className = tr.className; 
  AlreadySel_backgroundColor = tr.style.backgroundColor;
  AlreadySelId = id;
  //tr.className='SelItemStyle'; 
  tr.style.backgroundColor=SelbackgroundColor;
  //-- try 
  if(!bNoScroll){
   tr.scrollIntoView(false); // true<- top  false <- bottom 
  }
  
}

function SelectJob(id){
  //debugger
  var tr = FindTR(id); 
  if(tr==null) return;
  SelId = id;
  if(tr.previousSibling!=null)
    SelIdPrev = tr.previousSibling.id;
  if(tr.nextSibling!=null){
    if(tr.nextSibling.id!=0){
      SelIdNext = tr.nextSibling.id;
    } else SelIdNext = -1;
  }
  
  SelectShow(SelId);
  sbm('Detail',id);
  //alert(SelId+ ' ,'+SelIdPrev+' ,'+SelIdNext);
  
}

function tblMainClick(){
 var source=event.srcElement;
 // if (source.tagName=='TR'||source.tagName=='TABLE') return;
 while(source.tagName!='TR') {
  source=source.parentElement;
  if(source==null) return;
 }
 var id = source.id;
 
 if(id!=null && id.length>0){
   bNoScroll = true;
   SelectJob(id);
   bNoScroll = false;
 }
 //alert('SelJob:'+source.tagName+' : '+source.id);
}

function SelPrev(){
 if(SelIdPrev != 0)
   SelectJob(SelIdPrev);
}
function SelNext(){
 if(SelIdNext != 0)
   SelectJob(SelIdNext);
 else if(SelIdNext == 0) {
   var tblm = document.getElementById('tblMain');
   //var id = tblm.rows(1).id; //alert(id);
   var id = tblm.rows(3).id; //alert(id);
   if(id!=null) SelectJob(id);
 }
}

function PopUpPrev(){
 SelPrev();
 if(AlreadySelId!=0)
  sbm('DblClick',AlreadySelId);
}

function PopUpNext(){
 SelNext();
 if(AlreadySelId!=0)
  sbm('DblClick',AlreadySelId);
}

function tblMainDblClick(){
 var source=event.srcElement;
 // if (source.tagName=='TR'||source.tagName=='TABLE') return;
 while(source.tagName!='TR') {
  source=source.parentElement;
  if(source==null) return;
 }
 var id = source.id;
 if(id==null || id.length<1) return;
 sbm('DblClick',id);
}

//--------------------------------------
//--------------------------------------
// className  style.backgroundColor  javascript
//--------------------------------------
function key(){
 alert('key');
 event.returnValue=true;

}
function foo(){
}
function document_contextmenu(){
 //alert('document_contextmenu');
 return false;  // todo ???
}

function sbm(action, par1){
  document.EvtaTo.hdnVal1.value=par1;
  document.EvtaTo.hdnAction.value=action;
  //alert(document.EvtaTo.hdnAction.value);
  document.EvtaTo.hdnAction.click();
  return;
}

function document_onsubmit(){
 sbm('DocSubmit', '');
 window.event.returnValue = false;
}
</script> 
"});  
	    // The FOR/EVENT script blocks bind the hover handlers to the document. The form is named
	    // EvtaTo because the scripts reach it as document.EvtaTo. Its onsubmit calls
	    // document_onsubmit, which sends DocSubmit through sbm and cancels the real post, so the
	    // Search button and the date-range select both arrive as that action.
	    buf.add(new String[]{ @"
        <script LANGUAGE='javascript' FOR='document' EVENT='onmouseover'>
	      document_onmouseover()
       </script>
       <script LANGUAGE='javascript' FOR='document' EVENT='onmouseout'>
	      document_onmouseout()
       </script>
      </HEAD>",
      "\n",
      @"<body leftMargin=3 topMargin=1>
  <form id='EvtaTo' name='EvtaTo' method='post' onsubmit=document_onsubmit();  >
  <input type='hidden' id='hdnAction' name='hdnAction'>
  <input type='hidden' id='hdnVal1' name='hdnVal1'>
  <input type='hidden' id='hdnVal2' name='hdnVal2'>
"}); 
        }

        /// <summary>
        /// Closes the form, body and HTML opened by JobsViewHeader; LoadJobsViewPage calls it last.
        /// </summary>
        void JobsViewFooter(TStr buf)
        {
            buf.add(new String[]{ "</form>\n   </body>  \n</HTML>"});
        }

 /// <summary>
 /// Opens the details page with the same stylesheet, form name and hidden fields as the list page,
 /// so sbm works unchanged. The hover-binding script blocks sit inside an HTML comment, so the
 /// hover handlers defined here are never attached. The form has no onsubmit handler.
 /// </summary>
 public void DetailsHeader(TStr buf) {
            buf.add(new String[]{ "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">",
            "<TITLE>Evtato</TITLE>",
            "<meta content=\"JavaScript\" name=\"vs_defaultClientScript\">",
            "<HTML><HEAD>",
            "<LINK href='"+HTMLDir+"\\CSS\\evtato.css' rel='stylesheet'>",
            "<STYLE>\r\n\t    .HeadBtn { FONT-WEIGHT: bolder; FONT-SIZE: 7pt; COLOR: black; BACKGROUND-COLOR:#dfe4e8; font-variant:small-caps; }\r\n\t    SPAN { COLOR:dodgerblue; FONT-SIZE:10pt; }\r\n\t    .TitleMain { cursor: default; }\r\n       </STYLE>",
            @"<script language='javascript' id='clientEventHandlersJS'>",
            @"
    function document_onmouseout(){
	    if(window.event.srcElement == null )
		    return;
	    if (window.event.srcElement != null)
		    if (window.event.srcElement.parentElement.className == 'ItemStyle'){
			    window.event.srcElement.parentElement.style.backgroundColor = '#dfe4e8'; 
		    }
		    if (window.event.srcElement.parentElement.className == 'AlternatingItemStyle'){
			    window.event.srcElement.parentElement.style.backgroundColor = '#F7F7F7'; 
		    }
    }	

    function document_onmouseover(){
	    if(window.event.srcElement == null )
		    return;
	    if (window.event.srcElement != null)
		    if (window.event.srcElement.parentElement.className == 'ItemStyle'){
			    window.event.srcElement.parentElement.style.backgroundColor = '#B0C4DE';
		    }
		    if (window.event.srcElement.parentElement.className == 'AlternatingItemStyle'){
			    window.event.srcElement.parentElement.style.backgroundColor = '#B0C4DE'; 
		    }
    }		
function sbm(action, par1){
  document.EvtaTo.hdnVal1.value=par1;
  document.EvtaTo.hdnAction.value=action;
  //alert(document.EvtaTo.hdnAction.value);
  document.EvtaTo.hdnAction.click();
  return;
}
      ", "</script> \n",
      @" 
        <!-- <script LANGUAGE='javascript' FOR='document' EVENT='onmouseover'>
	      document_onmouseover()
       </script>
       <script LANGUAGE='javascript' FOR='document' EVENT='onmouseout'>
	      document_onmouseout()
       </script> -->
      </HEAD>",
      "\n",
      @"<body leftMargin=3 topMargin=1>
<form id='EvtaTo' name='EvtaTo' method='post'  >
<input type='hidden' id='hdnAction' name='hdnAction'>
<input type='hidden' id='hdnVal1' name='hdnVal1'>
<input type='hidden' id='hdnVal2' name='hdnVal2'>
"}); 
        }
        /// <summary>
        /// Closes the tags DetailsHeader leaves open; LoadDetailsPage calls it last.
        /// </summary>
        void DetailsFooter(TStr buf)
        {
            buf.add(new String[]{ "</form>\n   </body>  \n</HTML>"});
        }

        /// <summary>
        /// Convenience overload that passes an empty extra-attribute string.
        /// </summary>
        public void RenderSelect(TStr buf, string lbxID, System.Web.UI.WebControls.ListItemCollection lic, string selVal)
        {
            RenderSelect(buf, lbxID, lic, selVal, "");
        }
        
        public void RenderSelect(TStr buf, string lbxID, System.Web.UI.WebControls.ListItemCollection lic, string selVal, string attr)
        {
            // attr is inserted into the tag unchanged, so a caller can attach a handler such as
            // onchange. The select carries an id but no name attribute.
            buf.add(new String[]{"<select id='"+lbxID+"' class='HeadBtn' style='WIDTH: 50pt' " + attr + " >"});
            // Items are written in collection order, duplicates included; every item whose value
            // equals selVal gets the selected attribute.
            foreach (System.Web.UI.WebControls.ListItem li in lic)
            {
                LoadOption(buf,li.Text, li.Value, selVal);
            }
            buf.add(new String[] { "</select>" });
        }

        /// <summary>
        /// Compares values with ordinal string equality, so a null or differently cased selval
        /// marks nothing selected. Text and value are written without encoding.
        /// </summary>
        public void LoadOption(TStr b, string text, string val, string selval)
        {
            if (val == selval)
            {
                b.add(new string[] { " <option value='" + val + "' selected >" + text+ "</option> " });
            }
            else
            {
                b.add(new string[] { " <option  value='" + val + "'>" + text + "</option> " });
            }
        }

        /// <summary>
        /// Integer form used for the page-size list; the number serves as both value and text. The
        /// buffer is turned into the returned string by its cast.
        /// </summary>
        public string LoadOption(int val, int selval)
        {
            TStr buf = TStr.New;
            if (val == selval)
            {
                buf.add(new string[] { " <option value='" + val + "' selected >" + val + "</option> " });
            }
            else
            {
                buf.add(new string[] { " <option  value='" + val + "'>" + val + "</option> " });
            }
            return((string)buf);
        }

        /// <summary>
        /// Returns the sort arrow markup only for the column whose name equals vp.SortFld, so at
        /// most one header shows an arrow.
        /// </summary>
        string sortimage(string fld_name, JobsViewParams vp, string sortimg)
        {
            if(vp.SortFld == fld_name ) {
                return(sortimg);}
            return("");
        }

        /// <summary>
        /// Builds the whole list page in order: header, filter row, top navigation, sortable column
        /// headers, one row per record, bottom navigation, footer. ViewParam is passed on by
        /// reference to GetAllDATA before TotalRecords is read, so the record count and page count
        /// here reflect that query.
        /// </summary>
        public void LoadJobsViewPage(TStr buf, ref JobsViewParams ViewParam)
        {
            if(db == null) {db = new HTDB();}
            
            IDataReader dr = db.GetAllDATA(ref ViewParam);

            // Page count by hand with integer division. With 23 records and a page size of 10, rem
            // is 3 and dval is 20/10+1 = 3. With 20 records, rem is 0 and dval is 2. With 0
            // records TotalPages is 0, which RenderNav treats like a single page. A PageSize of 0
            // throws DivideByZeroException at the modulo.
            double dval = 1;
            int rem;
            int totalrec = ViewParam.TotalRecords;
            rem = totalrec % ViewParam.PageSize;
            if (rem > 0)
            {
                dval = ((totalrec - rem) / ViewParam.PageSize) + 1;
            }
            else dval = totalrec / ViewParam.PageSize;
            // dval already holds a whole number, so Math.Ceiling leaves it unchanged.
            ViewParam.TotalPages = Convert.ToInt32(Math.Ceiling(dval)); 

            JobsViewHeader(buf);
            // The table's click and double-click handlers climb from the clicked element to its TR
            // and use that row's id as the job id. Header and navigation rows carry no id, so
            // clicks on them send nothing.
            buf.add(new String[]{ "<table id='tblMain' width='100%' class='tableJobs' "+
                    "onclick=tblMainClick(); ondblclick=tblMainDblClick(); >  \r\n" +
                    "      <tr class='TableRow' >\r\n" +
                    "\t\t  <td class='TableRow' nowrap='nowrap' colspan=6 >"});
            buf.addnl(new String[] { "<b>Filter</b>:&nbsp;" });
            
            System.Web.UI.WebControls.ListItemCollection lic = new System.Web.UI.WebControls.ListItemCollection();
            // Option values are the database column names the filter selects submit; the same
            // collection feeds all three filter selects before being cleared.
            lic.AddRange(new System.Web.UI.WebControls.ListItem[] {
               new System.Web.UI.WebControls.ListItem("Job Title","jtitle"),
               new System.Web.UI.WebControls.ListItem("Company", "company"),
               new System.Web.UI.WebControls.ListItem("Location", "location"),
               new System.Web.UI.WebControls.ListItem("Site", "website"),
               new System.Web.UI.WebControls.ListItem("Location", "location"),
               new System.Web.UI.WebControls.ListItem("Description", "description"),
               new System.Web.UI.WebControls.ListItem("Email", "contemail")});

            RenderSelect(buf, "lsbFltr1", lic, ViewParam.Filter1Fld);
            // Filter text is HTML-encoded before it goes into the value attribute, so typed markup
            // is shown, not interpreted.
            buf.addnl(new String[] { "<input class='JobFltrTxt' id='Filter1Val'  maxLength=30 value='" + HttpUtility.HtmlEncode(ViewParam.Filter1Val) + "' >&nbsp;" });
            RenderSelect(buf, "lsbFltr2", lic, ViewParam.Filter2Fld);
            buf.addnl(new String[] { "<input class='JobFltrTxt' id='Filter2Val'  maxLength=30 value='" + HttpUtility.HtmlEncode(ViewParam.Filter2Val) + "' >&nbsp;" });
            RenderSelect(buf, "lsbFltr3", lic, ViewParam.Filter3Fld);
            buf.addnl(new String[] { 
            "<input class='JobFltrTxt' id='Filter3Val'  maxLength=30 value='"+HttpUtility.HtmlEncode(ViewParam.Filter3Val)+"' >"});

            // The collection is reused; clearing it between selects is safe because RenderSelect
            // writes its options immediately.
            lic.Clear();
            lic.AddRange(new System.Web.UI.WebControls.ListItem[] {
               new System.Web.UI.WebControls.ListItem("Posted","postid"),
               new System.Web.UI.WebControls.ListItem("Found", "insert_date"),
            });

            RenderSelect(buf, "lsbFilterDateFld", lic, ViewParam.FilterDateFld);

            lic.Clear();
            lic.AddRange(new System.Web.UI.WebControls.ListItem[] {
               new System.Web.UI.WebControls.ListItem("At any time", "0") ,
               new System.Web.UI.WebControls.ListItem("Today", "1") ,
               new System.Web.UI.WebControls.ListItem("Past 2 days", "2") ,
               new System.Web.UI.WebControls.ListItem("Past 7 days", "7"),
               new System.Web.UI.WebControls.ListItem("Past 30 days", "30")});

            // The extra attribute makes a change of date range submit at once through
            // document_onsubmit, with no press of Search.
            RenderSelect(buf, "lsbFilterDateVal", lic, ViewParam.FilterDateVal, "onchange=document_onsubmit();");
            
            buf.addnl(new String[] { 
            "<input type='submit' id='btnSubm' value='Search' class='Bsbttn' NAME='btnSubm' style='WIDTH: 30pt'>&nbsp;"});
            // The icon sends SaveSearch with the value 10 through sbm.
            buf.addnl(new String[] { 
            "<img src='file:///"+this.HTMLDir+"\\CSS\\foldbl.ico' onclick=javascript:sbm('SaveSearch','10'); alt='Save search result to folder.' align='absMiddle' class='ItemStyle' >&nbsp;"});
            
            // Changing the page size sends PageSize with the chosen number straight away.
            buf.add(new String[] { 
            "&nbsp;&nbsp;<b>Page size:</b><select name='drlPageSize' id='drlPageSize' class='HeadBtn' onchange=sbm('PageSize',this.value); title='Page Size'>"});
            // A PageSize not in this fixed list leaves no option marked selected.
            buf.add(new String[] { LoadOption(10, ViewParam.PageSize) });
            buf.add(new String[] { LoadOption(15, ViewParam.PageSize) });
            buf.add(new String[] { LoadOption(20, ViewParam.PageSize) });
            buf.add(new String[] { LoadOption(30, ViewParam.PageSize) });
            buf.add(new String[] { LoadOption(50, ViewParam.PageSize) });
            buf.add(new String[] { LoadOption(100, ViewParam.PageSize) });
            buf.add(new String[] { LoadOption(500, ViewParam.PageSize) });
            buf.addnl(new String[] { "</select>&nbsp;&nbsp;" });

            // Top navigation row; the bottom row repeats the same RenderNav output and total.
            buf.add(new String[] { "</td></tr>\r\n" +
                      "      <tr class='tableHeadSort'>\r\n" +
                      "        <td colspan=6>" + RenderNav(ViewParam.CurPage, ViewParam.TotalPages) + "\r\n " +
                       "        &nbsp;<span class='TotLable'>Total:" + ViewParam.TotalRecords.ToString() + "</span>\r\n" +
                      "        </td></tr>"
                  });
            // The chosen path ends with a closing quote, and the next line prepends the opening
            // quote, giving src='…' around the arrow image.
            string img_opts =(ViewParam.SortDesc ? "file:///"+this.HTMLDir+"\\CSS\\sort_desc.jpg'" : "file:///"+this.HTMLDir+"\\CSS\\sort_asc.jpg'");
            img_opts = "'" + img_opts;
            string myImg = "<img align=absmiddle src="+img_opts+">";
            // Each header cell sends Sort with its column name; sortimage puts the arrow only on
            // the current sort column.
            buf.addnl(new String[] {
                                "\r\n <tr class='tableHeadSort'>\r\n"+
                                "  <td width=500pt onclick=sbm('Sort','jtitle');>"+ sortimage("jtitle", ViewParam, myImg)+"&nbsp;Job Title&nbsp;</td>\r\n"+
                                "  <td width=300pt onclick=sbm('Sort','company');>"+sortimage("company", ViewParam, myImg)+"&nbsp;Company&nbsp;</td>\r\n"+
                                "  <td width=100pt onclick=sbm('Sort','location');>"+sortimage("location", ViewParam, myImg)+"&nbsp;Location&nbsp;</td>\r\n"+
                                "  <td width=100pt onclick=sbm('Sort','website');>"+sortimage("website", ViewParam, myImg)+"&nbsp;Site&nbsp;</td>\r\n"+
                                "  <td width=50pt onclick=sbm('Sort','postid');>"+sortimage("postid", ViewParam, myImg)+"&nbsp;Posted&nbsp;</td>\r\n"+
                                "  <td width=50pt onclick=sbm('Sort','insert_date');>"+sortimage("insert_date", ViewParam, myImg)+"&nbsp;Found&nbsp;</td>\r\n"+
                                " </tr>\r\n"});

            // b flips before its first use, so the first job row gets AlternatingItemStyle, the
            // second ItemStyle, and so on.
            bool b = true;
            string sID;
            while(dr != null && dr.Read()) {
                // The record id becomes the TR id, which FindTR, SelectJob and the click handlers
                // use as the job id sent back with Detail and DblClick.
                sID = db.dbv(dr["id"]);
                buf.add(new String[] { "<tr id=" + sID + " "});
                b = !b;
                if(b)
                    {buf.addnl(new String[] { " class='ItemStyle' >" });}
                else
                    {buf.addnl(new String[] { " class='AlternatingItemStyle' >" });}
                    
                // Text fields are shortened with ut.CutLen to 50, 40 and 30 and then HTML-encoded;
                // the site name is encoded without shortening.
                buf.add(new String[] { "<td nowrap>" 
                    + HttpUtility.HtmlEncode(ut.CutLen(db.dbv(dr["jtitle"]),50)) + "</td>\n" });
                buf.add(new String[] { "<td nowrap>" 
                    + HttpUtility.HtmlEncode(ut.CutLen(db.dbv(dr["company"]),40)) + "</td>\n" });
                buf.add(new String[] { "<td nowrap>" 
                    + HttpUtility.HtmlEncode(ut.CutLen(db.dbv(dr["location"]),30)) + "</td>\n" });
                buf.add(new String[] { "<td nowrap>" 
                    + HttpUtility.HtmlEncode(db.dbv(dr["website"])) + "</td>\n" });
                // Date cells come from dbvDateFrmt and are written without HTML encoding.
                buf.add(new String[] { "<td nowrap align=center>" + db.dbvDateFrmt(dr, "postid") + "&nbsp;</td>\n" });
                buf.add(new String[] { "<td nowrap align=center>" + db.dbvDateFrmt(dr, "insert_date") + "</td> \n</tr>" });
            }

            buf.add(new String[] { "\r\n      <tr class='tableHeadSort'>\r\n" +
                      "        <td colspan=6>" + RenderNav(ViewParam.CurPage, ViewParam.TotalPages) + "\r\n " +
                       "        &nbsp;<span class='TotLable'>Total:" + ViewParam.TotalRecords.ToString() + "</span>\r\n" +
                      "        </td></tr>"
                  });
                    buf.addnl(new String[] { "</table>"});
            // Closes the connection and drops the HTDB once the reader is exhausted, so the next
            // page load creates a new one.
            db.CloseConnection();
            db = null;
            JobsViewFooter(buf);
        }

        /// <summary>
        /// Writes one label and value row only when ut.IsStrSet accepts the value. cnt counts
        /// written rows, so skipped empty fields keep the ISt/AltISt banding unbroken. Returns
        /// whether a row was written.
        /// </summary>
        bool add_td(TStr buf, IDataReader dr, string fname, string title, ref int cnt)
        {
            string s = db.dbv(dr[fname]);
            if (!ut.IsStrSet(s)) return (false);
            cnt++;

            // Even counts give ISt, odd give AltISt; the first written row has cnt 1 and is
            // AltISt.
            string sCSSstyle = cnt % 2 == 0 ? "ISt" : "AltISt";
            buf.add(new String[] { "<tr class='" + sCSSstyle+ "'><td>"+ 
                title+ "</td> <td nowrap>" + HttpUtility.HtmlEncode(s) + "</td></tr>\n" });
            return (true);
        }
        
        /// <summary>
        /// Overload for callers that need only the markup; the filled JDATA_DETAIL is discarded.
        /// </summary>
        public void LoadDetailsPage(string id, TStr buf)
        {
            JDATA_DETAIL jdet=new JDATA_DETAIL();
            LoadDetailsPage(id, buf, ref jdet);
        }
        
        /// <summary>
        /// Writes the summary table for one job and copies its id, title, contact email, memo and
        /// saved flag into jdet for the caller. An unset id returns at once, before any header is
        /// written.
        /// </summary>
        public void LoadDetailsPage(string id, TStr buf, ref JDATA_DETAIL jdet)
        {
          if (!ut.IsStrSet(id)) return;
          DetailsHeader(buf);
          buf.add(new String[] {"<table id='tblMain' width='100%' cellSpacing='0' cellPadding='0' border='0'  class='tableHead'>\r\n<tr class='tableHead'>\r\n <td COLSPAN='2'>Summary:</td>\r\n</tr>"
        });
            // Uses the same lazy create, close and drop cycle as the list page, so add_td below
            // can reach the open HTDB.
            if (db == null) { db = new HTDB(); }
            IDataReader dr = db.GetDetails(id);
            int cnt=0;
            // Only the first row returned by GetDetails is read.
            if (dr.Read()) {
                jdet.id = db.dbvInt(dr, "id");
                jdet.jtitle = db.dbv(dr["jtitle"]);
                jdet.contemail = db.dbv(dr["contemail"]);
                jdet.memo = db.dbv(dr["memo"]);
                jdet.saved = db.dbvBool(dr, "saved");
                
                // Always written and never counted, so the first counted row after it starts the
                // banding at AltISt.
                buf.add(new String[] { @"<tr class='ISt'><td width=25% >Job Title:</td><td nowrap>" + HttpUtility.HtmlEncode(jdet.jtitle) + "</td></tr>\n"});

                add_td(buf, dr, "company", "Company Name:", ref cnt);
                // The cnt++ is for the Date Posted row written next, which add_td does not handle.
                // Example: with company and location both present, cnt is 2, becomes 3, and Date
                // Posted gets AltISt.
                add_td(buf, dr, "location", "Location:", ref cnt); cnt++;

                string sCSSstyle = cnt % 2 == 0 ? "ISt" : "AltISt"; 
                buf.add(new String[] { "<tr class='" + sCSSstyle+ "'><td>Date Posted:</td><td nowrap>" + db.dbvDateFrmt(dr, "postid") + "</td></tr>\n" });
                add_td(buf, dr, "jobid", "Job Code:", ref cnt);
                add_td(buf, dr, "status", "Job Status:", ref cnt);
                add_td(buf, dr, "industry", "Industry:", ref cnt);
                add_td(buf, dr, "refcode", "Ref Code:", ref cnt);
                add_td(buf, dr, "salary", "Salary:", ref cnt);
                add_td(buf, dr, "qualifications", "Qualifications:", ref cnt);
                add_td(buf, dr, "education", "Education:", ref cnt);
                add_td(buf, dr, "contactinfo", "Contact Information:", ref cnt);
                add_td(buf, dr, "contemail", "Contact E-Mail:", ref cnt);
                add_td(buf, dr, "contemail2", "Contact E-Mail2:", ref cnt);
                // Again cnt++ reserves a band step for the Website row that follows.
                cnt++;
                sCSSstyle = cnt % 2 == 0 ? "ISt" : "AltISt";
                // The link opens in the window named webjob. Both its URL and its text are
                // HTML-encoded; a URL that is not an http or https address becomes about:blank,
                // since another scheme (javascript:) would run in the page.
                string jurl = db.dbv(dr["jurl"]);
                if (!jurl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !jurl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    jurl = "about:blank";
                buf.add(new String[] { "<tr class='" + sCSSstyle+ "'><td>Website:</td><td nowrap>"+
                    "<a target=webjob class='JobLink' href='"+HttpUtility.HtmlEncode(jurl)+"'>"+HttpUtility.HtmlEncode(db.dbv(dr["website"]))+"</a>" +
                    "</td></tr>\n" });
                // Band step for the Date Found row.
                cnt++;
                sCSSstyle = cnt % 2 == 0 ? "ISt" : "AltISt"; 
                buf.add(new String[] { "<tr class='" +sCSSstyle+"'><td>Date Found:</td><td nowrap>" + 
                                    db.dbvDateFrmt(dr, "insert_date") + "</td></tr>\n" });

                buf.add(new String[] { "<tr><td COLSPAN='2' >Descriptin:</td></tr>\n" });
                // Encoding runs before uttxt.CleanNewLineBR, so markup that call adds is not
                // escaped while markup in the stored text is.
                string s = HttpUtility.HtmlEncode(db.dbv(dr["description"]));
                s = uttxt.CleanNewLineBR(s); 
                buf.add(new String[] { "<tr><td COLSPAN='2' class='JobDescr' >" + s + "</td></tr>\n" });
                buf.add(new String[] { "</table>" });
            }
            // Runs even when no row was read, so the connection is always closed.
            db.CloseConnection();
            db = null;
            DetailsFooter(buf);
        }

        /// <summary>
        /// Builds the pager HTML: Prev, page 1, up to four numbered links on each side of
        /// CurrentPage, "..." links that jump just past that window, the last page, and Next. Each
        /// link calls sbm with Page and the number. Example, page 10 of 20: Prev 1 …(5) 6 7 8 9 10
        /// 11 12 13 14 …(15) 20 Next.
        /// </summary>
        string RenderNav(int CurrentPage, int TotalPage)
        {
            // With fewer than two pages, including zero from an empty result, no pager is shown.
            if (TotalPage < 2) { return ""; }

            int i, start;
            int zmniejszenie = 0;
            int zwiekszenie = CurrentPage;
            int end;
            int poprzednia = CurrentPage - 1;
            int nastepna = TotalPage - CurrentPage;
            bool dodac = false;
            bool odjac = false;
            System.Text.StringBuilder currNav = new System.Text.StringBuilder("");
            // %%% is replaced with the page number in both the sbm argument and, for SubmLinkN,
            // the link text.
            string SubmLinkN = "<a href=javascript:sbm('Page','%%%');>%%%</a>";
            string SubmLinkDot = "<a href=javascript:sbm('Page','%%%');>...</a>";
            // The access-key links also send their command on focus, so reaching them with the key
            // is enough to page.
            string NextPageLink = "&nbsp;<a href=javascript:sbm('NextPage',''); onfocus=javascript:sbm('NextPage',''); accesskey=1 title='Next Page Alt-1' >Next</a>";
            string PrevPageLink = "<a href=javascript:sbm('PrevPage',''); onfocus=javascript:sbm('PrevPage',''); accesskey=2 title='Prev Page Alt-2' >Prev</a>&nbsp;";

            //Prev
            if (CurrentPage - 1 > 1)
            {
                // zmniejszenie stays 0 when CurrentPage is 1 or 2, because page 1 is always
                // written separately and needs no link here.
                zmniejszenie = CurrentPage - 1;
            }
            //from Start
            if (poprzednia < 3)
            {
                // Two or fewer pages before the current one: start is 0 or 1 and the left loop
                // covers at most the page just before, since page 1 is already shown.
                start = zmniejszenie;
            }
            else if (poprzednia > 5)
            {
                // More than five pages before: the window begins four pages back and odjac adds a
                // "..." link to the page before the window.
                start = CurrentPage - 4;
                odjac = true;
            }
            else
            {
                // Three to five pages before: start works out to 2, so every page between 1 and
                // the current one is listed.
                start = CurrentPage - (poprzednia - 1);
            }
            //to End
            if (CurrentPage + 1 < TotalPage)
            {
                // zwiekszenie stays at CurrentPage when the next page is the last, so no
                // right-hand link duplicates the final page.
                zwiekszenie = CurrentPage + 1;
            }
            if (nastepna < 3)
            {
                // Fewer than three pages after: end equals zwiekszenie, giving at most one link
                // between the current and last page.
                end = zwiekszenie;
            }
            else if (nastepna > 5)
            {
                // More than five pages after: four links follow the current page and dodac adds a
                // "..." link to the page after them.
                end = CurrentPage + 4;
                dodac = true;
            }
            else
            {
                // Three to five pages after: end works out to TotalPage - 1, listing every page up
                // to the last.
                end = CurrentPage + (nastepna - 1);
            }
            // The current page is plain text, never a link. Page 1 is written here, and the last
            // page is written at the end.
            if (CurrentPage == 1)
            {
                currNav.Append("1 ");
            }
            else
            {
                currNav.Append(PrevPageLink);
                currNav.Append(SubmLinkN.Replace("%%%", "1"));
                currNav.Append(" ");
            }
            // Skipped when start is 0, which happens only while CurrentPage is below 3.
            if (start > 0)
            {
                if (odjac)
                {
                    currNav.Append(SubmLinkDot.Replace("%%%", (start - 1).ToString()));
                    currNav.Append(" ");
                }
                for (i = start; i <= zmniejszenie; i++)
                {
                    currNav.Append(SubmLinkN.Replace("%%%", i.ToString()));
                    currNav.Append(" ");
                }
            }
            // Pages 1 and TotalPage are written elsewhere, so the current page is written here
            // only between them.
            if (CurrentPage > 1 && CurrentPage != TotalPage)
            {
                currNav.Append(CurrentPage.ToString());
                currNav.Append(" ");
            }
            // Skipped when end equals CurrentPage, which means there is no page between the
            // current and last page.
            if (zwiekszenie > 0 && end != CurrentPage)
            {
                for (i = zwiekszenie; i <= end; i++)
                {
                    currNav.Append(SubmLinkN.Replace("%%%", i.ToString()));
                    currNav.Append(" ");
                }
                if (dodac)
                {
                    currNav.Append(SubmLinkDot.Replace("%%%", (end + 1).ToString()));
                    currNav.Append(" ");
                }
            }
            // Always true after the earlier return; on the last page its number is plain text and
            // Next is left out.
            if (TotalPage > 1)
            {
                if (CurrentPage == TotalPage)
                {
                    currNav.Append(TotalPage.ToString());
                }
                else
                {
                    currNav.Append(SubmLinkN.Replace("%%%", TotalPage.ToString()));
                    currNav.Append(NextPageLink);
                }
            }
            // Example, page 1 of 3: start is 0, the right loop gives page 2, and the result is "1
            // 2 3 Next" with 2 and 3 as links.
            return currNav.ToString();
        }
        // end RenderNav
    }
}
