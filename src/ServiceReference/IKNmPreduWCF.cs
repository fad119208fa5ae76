namespace KNmPreduBD.ServiceReference {

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmPreduWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
  public interface IKNmPreduWCF {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmPreduWCF/AS_ApplyUpdatesResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmPreduWCF/AS_GetRecordsResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmPreduWCF/AS_DataRequestResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_DataRequest(string ProviderName, object[] Data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmPreduWCF/AS_GetProviderNamesResponse")]
    object AS_GetProviderNames();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/AS_GetParams", ReplyAction="http://kactus/IKNmPreduWCF/AS_GetParamsResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_GetParams(string ProviderName, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmPreduWCF/AS_RowRequestResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/AS_Execute", ReplyAction="http://kactus/IKNmPreduWCF/AS_ExecuteResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/ProgramLogin", ReplyAction="http://kactus/IKNmPreduWCF/ProgramLoginResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/Generic", ReplyAction="http://kactus/IKNmPreduWCF/GenericResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int Generic(object[] pDataIN, out object[] pDataOUT);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmPreduWCF/BuscarFechaServidorResponse")]
    System.DateTime BuscarFechaServidor();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmPreduWCF/ActualizarSalidasResponse")]
    void ActualizarSalidas(string pStCodProg);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmPreduWCF/BuscarPathProgramaArregloResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/GenerarRMT", ReplyAction="http://kactus/IKNmPreduWCF/GenerarRMTResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int GenerarRMT(object[] pDataIN);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmPreduWCF/AsignaEmpresaResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    void AsignaEmpresa(object[] pDataIN);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPreduWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmPreduWCF/EjecutarSQLResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
  }
}
