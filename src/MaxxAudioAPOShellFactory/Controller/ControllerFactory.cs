/*
 * Builds controllers by reflection, mapping each enum member to the class of the same name in its
 * sub-namespace, as in MaxxPlay.MaxxPlayController.
 */
namespace MaxxAudioAPOShellFactory.Controller
{
    public enum ControllerType
    {
        MaxxPlay,
        RalveZa
    }

    public class ControllerFactory : IControllerFactory
    {
        public ControllerFactory() { }

        public IController Create(ControllerType method, params object[] paramArray)
        {
            string ct = System.Enum.GetName(typeof(ControllerType), method);
            string ct_i = "MaxxAudioAPOShellFactory.Controller.{0}.{0}Controller";
            // There is no null check here, so an unresolvable name makes CreateInstance throw
            // ArgumentNullException.
            var instance = System.Activator.CreateInstance(System.Type.GetType(string.Format(ct_i, ct)), paramArray);
            return (IController)instance;
        }
    }
}
