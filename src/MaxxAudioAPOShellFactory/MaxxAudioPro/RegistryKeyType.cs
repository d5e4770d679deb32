/*
 * Names six registry root keys, numbered zero to five in declaration order.
 */
namespace MaxxAudioPro
{
	public enum RegistryKeyType
	{
		ClassesRoot,
		CurrentConfig,
		CurrentUser,
		LocalMachine,
		PerformanceData,
		Users
	};
}
