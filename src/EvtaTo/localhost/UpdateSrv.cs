/*
 * Client proxy for a SOAP update service with two operations, CheckForUpdate and PingUpdate, each
 * offered as a blocking call and as a Begin/End asynchronous pair. Each method packs its inputs
 * into an object array for the SoapHttpClientProtocol base, which sends the request to Url and
 * returns the response parts as an array. Slot 0 of that array is always the return value and the
 * following slots fill the out parameters in declared order.
 */
namespace EvtaTo.localhost {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UpdateSrvSoap", Namespace="http://tempuri.org/")]
    public class UpdateSrv : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public UpdateSrv() {
            // Default endpoint set for every new instance; callers can assign Url afterwards to
            // reach another server before the first call.
            this.Url = "http://localhost/IXAAWSRC/UpdateSrv.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckForUpdate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("updateAvailable")]
        public bool CheckForUpdate(string clientVersion, out string updateUrl) {
            // Blocks until the response arrives; a SOAP fault or transport error surfaces as an
            // exception from Invoke.
            object[] results = this.Invoke("CheckForUpdate", new object[] {
                        clientVersion});
            // results[1] is the updateUrl out part, read before the return value is cast from
            // results[0].
            updateUrl = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginCheckForUpdate(string clientVersion, System.AsyncCallback callback, object asyncState) {
            // Starts the same request without blocking; the callback or the returned IAsyncResult
            // must later be passed to EndCheckForUpdate to get the answer.
            return this.BeginInvoke("CheckForUpdate", new object[] {
                        clientVersion}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndCheckForUpdate(System.IAsyncResult asyncResult, out string updateUrl) {
            // EndInvoke waits if the call is still running and rethrows any error raised during
            // the asynchronous request.
            object[] results = this.EndInvoke(asyncResult);
            updateUrl = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PingUpdate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("cmd")]
        public string PingUpdate(string clientVersion, string par1, string par2, out string updateUrl, out string updatePath) {
            // Sends three inputs in this order; the response carries the cmd result plus two out
            // values.
            object[] results = this.Invoke("PingUpdate", new object[] {
                        clientVersion,
                        par1,
                        par2});
            // Slot 1 maps to updateUrl and slot 2 to updatePath, matching the order of the out
            // parameters.
            updateUrl = ((string)(results[1]));
            updatePath = ((string)(results[2]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginPingUpdate(string clientVersion, string par1, string par2, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("PingUpdate", new object[] {
                        clientVersion,
                        par1,
                        par2}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndPingUpdate(System.IAsyncResult asyncResult, out string updateUrl, out string updatePath) {
            // Same unpacking as the blocking PingUpdate, applied to the finished asynchronous
            // result.
            object[] results = this.EndInvoke(asyncResult);
            updateUrl = ((string)(results[1]));
            updatePath = ((string)(results[2]));
            return ((string)(results[0]));
        }
    }
}
