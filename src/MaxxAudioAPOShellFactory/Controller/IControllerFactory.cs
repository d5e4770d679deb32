/*
 * Builds an IController for the chosen ControllerType from the extra arguments passed by the
 * caller.
 */
namespace MaxxAudioAPOShellFactory.Controller
{
	public interface IControllerFactory
	{
		IController Create(ControllerType method, params object[] paramArray);
	}
}
