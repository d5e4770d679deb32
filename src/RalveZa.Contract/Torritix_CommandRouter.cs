/*
 * A WCF contract that runs a method chosen by contract name and method name, with untyped
 * arguments.
 */
using System.ServiceModel;

namespace RalveZa.Contract
{
	[ServiceContract(Namespace = "Torritix.CommandRouter")]
	public interface ICommandRouter
	{
		[OperationContract(Name = "Execute")]
		object Execute(ClientInfo clientInfo, string contractName, string methodName, params object[] args); 
	}
}
