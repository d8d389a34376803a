/*
 * Declares the service contract that the COM wrapper's channel is built from, with one operation
 * for each wrapper method. Each operation is bound to a fixed SOAP action and reply action under
 * the contract namespace. The contract requires a session, and most operations list object[] as a
 * known type so that loosely typed parameters can carry object arrays.
 */
namespace KBpZalteroBD.ServiceReference {
    
    
    /// <summary>
    /// SessionMode.Required means the binding must support sessions and each channel carries its
    /// own session. A channel rebuilt by Set_Appserver therefore starts a new session, which is
    /// when InicializaServer replays ProgramLogin. ConfigurationName is the name that endpoint
    /// configuration entries must use for this contract. GeneratedCode marks the interface as tool
    /// output, so edits are lost if the reference is regenerated.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKBpZalteroWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public interface IKBpZalteroWCF {
        
        /// <summary>
        /// Action and ReplyAction must match the server's strings exactly, or the message is not
        /// dispatched. Delta and OwnerData are typed object, and the known type lets the
        /// DataContractSerializer send an object[] in those slots, which it would otherwise reject
        /// as an unexpected type.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKBpZalteroWCF/AS_ApplyUpdatesResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is ref object[] here, while the COM side passes ref object. That is why the
        /// wrapper wraps a single value into an array and substitutes an empty string for the
        /// returned Params. Ref parameters travel in both the request and the reply, while RecsOut
        /// travels only in the reply.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/AS_GetRecords", ReplyAction="http://kactus/IKBpZalteroWCF/AS_GetRecordsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data is object[], so the wrapper converts DBNull into {""} before calling.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/AS_DataRequest", ReplyAction="http://kactus/IKBpZalteroWCF/AS_DataRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKBpZalteroWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/AS_GetParams", ReplyAction="http://kactus/IKBpZalteroWCF/AS_GetParamsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/AS_RowRequest", ReplyAction="http://kactus/IKBpZalteroWCF/AS_RowRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/AS_Execute", ReplyAction="http://kactus/IKBpZalteroWCF/AS_ExecuteResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// Returns an int status that InicializaServer reads, with 1 meaning a failed login. The
        /// output array and error text travel only in the reply.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/ProgramLogin", ReplyAction="http://kactus/IKBpZalteroWCF/ProgramLoginResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// The integer result and the output array are passed back to the COM caller unchanged.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/Generic", ReplyAction="http://kactus/IKBpZalteroWCF/GenericResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// Only a DateTime crosses the wire, so no known type is declared. The same holds for
        /// ActualizarSalidas, which takes a single string.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKBpZalteroWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/ActualizarSalidas", ReplyAction="http://kactus/IKBpZalteroWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// Returns nothing directly; its result comes only through the out array.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKBpZalteroWCF/BuscarPathProgramaArregloResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/GenerarRMT", ReplyAction="http://kactus/IKBpZalteroWCF/GenerarRMTResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/AsignaEmpresa", ReplyAction="http://kactus/IKBpZalteroWCF/AsignaEmpresaResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Has the same shape as ProgramLogin: an int, an output array and error text. The wrapper
        /// may send it twice for one COM call, with a reconnect in between.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpZalteroWCF/EjecutarSQL", ReplyAction="http://kactus/IKBpZalteroWCF/EjecutarSQLResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
