/*
 * Declares a WCF duplex service contract whose callback contract is ICallback. It groups
 * operations for saving, updating and deleting table rows and reading them back, moving files to
 * and from the service as byte arrays, and registering users by agency, division and user id. Rows
 * are passed as nested string dictionaries, and reads return byte arrays whose encoding this
 * contract does not fix. Several operations are one-way, so the caller gets no reply from them.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace DatabaseObjectDuplexLibrary
{
    [ServiceContract(CallbackContract = typeof(ICallback), Namespace = "http://Microsoft.ServiceModel.Samples")]
    public interface IDuplex
    {
        [OperationContract]
        DateTime GetTime();

        [OperationContract]
        string GetSessionId();

        [OperationContract]
        Int64 Save(string entitieName, string table, string idField, Dictionary<string, Dictionary<string, string>> row, Int64 duser_id);

        /// <summary>
        /// The default id of 0 applies only to code calling through this interface type; a remote
        /// caller sends the value explicitly.
        /// </summary>
        [OperationContract]
        bool Update(string entitieName, string table, Dictionary<string, Dictionary<string, string>> row, Int64 duser_id, string idField, Int64 id=0);

        [OperationContract]
        bool SaveProfile(string entitieName, string table, Dictionary<string,string> row, string operating, Int64 duser_id);

        [OperationContract]
        bool Delete(string entitieName, string table, Int64 duser_id, string idField, Int64 id = 0);

        [OperationContract]
        bool DeleteProfile(string entitieName, string table, Dictionary<string, string> row, Int64 duser_id);

        [OperationContract]
        byte[] GetRow(string entitieName, string table, string query, string _idField, Dictionary<string, Dictionary<string, string>> _properties, Int64 duser_id);

        [OperationContract]
        byte[] GetRows(string entitieName, string table, string query, Int64 duser_id);

        [OperationContract]
        bool UploadFile(byte[] bt, string outFilename);

        [OperationContract]
        bool MoveFile(string sourceFilename, string targetFilename);

        [OperationContract]
        bool DeleteFile(string outFilename);

        [OperationContract]
        byte[] DownloadFile(string outFilename);

        [OperationContract]
        bool BackupFile();

        /// <summary>
        /// May start a session and leaves it open; being one-way, the caller does not wait for it.
        /// </summary>
        [OperationContract(IsOneWay = true, IsInitiating = true, IsTerminating = false)]
        void SetResult(string mess);

        [OperationContract]
        void SetEnable();

        [OperationContract]
        bool IsLogin(Int64 agency_id, Int64 division_id, Int64 duser_id);

        /// <summary>
        /// One-way, so the client returns without waiting for registration to complete.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Regist(Int64 agency_id, Int64 division_id, Int64 duser_id);

        [OperationContract(IsOneWay = true)]
        void UnRegist(Int64 agency_id, Int64 division_id, Int64 duser_id);

        /// <summary>
        /// toDuser_id falls back to 0 when a direct caller omits it.
        /// </summary>
        [OperationContract(IsOneWay = true, IsInitiating = true, IsTerminating = false)]
        void DisplayMess(string key, Int64 agency_id, Int64 division_id, Int64 fromDuser_id, Int64 toDuser_id = 0);
    }
}
