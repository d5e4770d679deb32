/*
 * A WCF contract for dispatching a Message whose Source is an IContract interface; it returns a
 * bool.
 */
using System.ServiceModel;
using RalveZa.Contract.ClientAnnunciator;

namespace RalveZa.Contract
{
	[ServiceContract(Namespace = "Torritix.MessageListener")]
	public interface IMessageListener
	{
		[OperationContract(Name = "Dispatch")]
		bool Dispatch(Message message);
	}
}
