/*
 * A WCF service contract with one one-way message operation, declaring IDuplex as its callback
 * contract.
 */
using System.ServiceModel;

namespace DatabaseObjectDuplexLibrary
{
    [ServiceContract(CallbackContract = typeof(IDuplex), Namespace = "http://Microsoft.ServiceModel.Samples")]
    public interface ICallback
    {
        [OperationContract(IsOneWay = true, IsInitiating = true, IsTerminating = false)]
        void DisplayMess(string result);
    }
}
